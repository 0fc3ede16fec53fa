using System;
using System.Collections.Generic;

[Serializable]
public class HorDeckDto : CommonJoExtentions
{
	public int type;
	public TblDeckDto startDeck;
	public TblDeckDto supportDeck;
	public int enemyLevel;
	public string enemyName;
	public List<TblUnitDto> tblUnitDtoList;
	public List<TblItemDto> tblItemDtoList;

	// 相手のユニットをTblUnitDto.idから取得
	public TblUnitDto LoadTblUnitFromId(int _id)
	{
		// Returns the first unit whose id matches. Returns null when the list is null or nothing
		// matches, and skips null entries.
		if(tblUnitDtoList == null)
			return null;
		for(int i = 0, max = tblUnitDtoList.Count; i < max; i++)
		{
			if(tblUnitDtoList[i] != null && tblUnitDtoList[i].id == _id)
				return tblUnitDtoList[i];
		}
		return null;
	}
}
