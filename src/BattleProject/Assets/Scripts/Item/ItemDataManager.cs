/// <summary>
/// アイテム詳細を開くときの種類
/// </summary>
public static class ItemDataManager
{
	public enum ItemType
	{
		BlacksmithItem = 8,	// 鍛冶工房の武器（MstArmsDto.id）
	}
}
