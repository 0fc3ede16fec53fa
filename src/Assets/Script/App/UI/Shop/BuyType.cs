/// <summary>
/// 支払い方法（ShopDto.buyType、購入通貨アイコンの番号）
/// </summary>
public enum BuyType
{
    Genkin = 0,
    Coin = 1,
    Jewel = 2,
    Survival = 3,
    PvP = 4,
    Shard = 5,
}
