/// <summary>
/// MstItemDto.int1 の分類
/// </summary>
public enum ItemCategory
{
	Unit = 3,	// ユニット（かけら・レアリティアップ）
}
