using System;

[Serializable]
public class MstRewardWeightDto : CommonJoExtentions
{
    public int id;

    public string name;

    public string Description;

    public int buyPrice;

    public int buyType;
}
