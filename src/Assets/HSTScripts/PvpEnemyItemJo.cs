/*
 * Response wrapper holding a list of TblItemDto records.
 */
using System.Collections.Generic;

public class PvpEnemyItemJo : CommonJoExtentions	{

	public List<TblItemDto> tblItemDtoList;
}
