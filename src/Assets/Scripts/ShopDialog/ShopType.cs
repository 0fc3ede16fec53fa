/// <summary>
/// ShopScrollが表示するショップ（ShopDto.shopId）
/// </summary>
public enum ShopType
{
    Jewel = 1,
    Coin,
    Food,
    Item,
    PvP,
    Survival,
    Shard = 7,
}
