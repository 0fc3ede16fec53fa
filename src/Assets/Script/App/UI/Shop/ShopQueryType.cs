/// <summary>
/// ショップを開くときのタブ（ShopDialog.Openの番号）
/// </summary>
public enum ShopQueryType
{
    Jewel,
    Coin,
    Food,
    Item,
    PvP,
    Survival,
    Other,
}
