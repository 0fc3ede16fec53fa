/*
 * Serializable leaderboard row with rank, points and update time. Its INodeData members all return
 * 0, PvpBoardContent fills pvpBoardDtoDtoList, and PvpBoardJo wraps a list of rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PvpBoardDto : INodeData {

	public int		rank;
	public int		point;
	public DateTime	updateDatetime;
	public List<PvpBoardDto>	pvpBoardDtoDtoList;

    public int Type { get { return 0; } }
    public int GetId { get { return 0; } }
    public int GetVolume { get { return 0; } }
    public int GetStatus { get { return 0; } }
	
}

public class PvpBoardJo : CommonJoExtentions	{

	public List<PvpBoardDto> tblPvpBoardDtoList;
}
