/// <summary>
/// アイテムの種類（TblItemDto.mstType、ItemAddData.type）
/// </summary>
public enum ItemType
{
	Item = 2,
	Unit = 3,
	Ability = 6,
	Weapon = 8,

	// 別名
	Material = Item,
	Silver = Item,
	Monster = Unit,
}
