using System;

[Serializable]
public class ShopDto : CommonJoExtentions
{
    public int id;

    public int shopId;

    public int itemId;

    public int sortId;

    public int buyType;

    public int buyPrice;

    public int buyCount;

    public int dailyLimit;

    public int unlockUserLevel;

    public int getCount;
}
