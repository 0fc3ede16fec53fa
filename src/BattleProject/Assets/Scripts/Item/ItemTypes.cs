/// <summary>
/// 道場で覚えさせるアイテムの種類（TblItemDto.mstType）
/// </summary>
public enum ItemTypes
{
	Sword = 6,
}
