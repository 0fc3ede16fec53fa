using System;

[Serializable]
public class MstRewardPercentDto : CommonJoExtentions
{
    public int id;

    public int group;

    public int type;

    public int typeId;
}
