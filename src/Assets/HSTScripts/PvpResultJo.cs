/*
 * Battle result wrapper: point values, rank, and lists of updated units, items and item additions.
 */
using System.Collections.Generic;
using UnityEngine;

public class PvpResultJo : CommonJoExtentions	{

	public int		pointBefore;
	public int		pointAfter;
	public int		pointRest;
	public int		rank;
	public List<TblUnitDto> tblUnitList;
	public List<TblItemDto> tblItemList;
	public List<ItemAddData> itemAddList;
}
