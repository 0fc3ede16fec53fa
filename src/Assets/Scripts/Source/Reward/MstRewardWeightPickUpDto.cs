using System;

[Serializable]
public class MstRewardWeightPickUpDto : CommonJoExtentions
{
    public int id;

    public int mstType;

    public int mstId;

    public DateTime startDatetime;

    public DateTime endDatetime;
}
