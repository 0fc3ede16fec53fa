/*
 * Serializable building-menu master row: the building type and level it belongs to, display data,
 * price, reward links, time, stress and unit requirements.
 */
using System;

[Serializable]
public class MstBuildingMenuDto : CommonJoExtentions
{
    public int id;

    public int buildingType;

    public int buildingLevel;

    public int imageId;

    public string name;

    public string description;

    public int value;

    public int price;

    public int rewardPercentGroup;

    public int rewardWeightId;

    public int time;

    public int stress;

    public int unitNeedLevel;

    public int unitNeedCount;
}
