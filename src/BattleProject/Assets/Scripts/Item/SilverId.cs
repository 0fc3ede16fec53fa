/// <summary>
/// シルバー召喚で使うアイテムのID（MstItemDto.id）
/// </summary>
public enum SilverId
{
	CallTicket = 3,
}
