using System;

[Serializable]
public class UserShopJo : CommonJoExtentions
{
    public int dailyBuyCount;

    public ShopDto shop;

    public TblItemDto item;
}
