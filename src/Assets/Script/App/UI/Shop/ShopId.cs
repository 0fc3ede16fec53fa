/// <summary>
/// ショップの種類（ShopDto.shopId、ShopDialogのタブ番号+1）
/// </summary>
public enum ShopId
{
    Jewel = 1,
    Coin,
    Food,
    Item,
    PvP,
    Survival,
    Shard = 7,
}
