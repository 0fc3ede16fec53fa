using System;

[Serializable]
public class TblQuestDto : CommonJoExtentions
{
    public int questId;

    public int rank;

    public int dailyCount;

    public int resetCount;

    public DateTime updateDatetime;
}
