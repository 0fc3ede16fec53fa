/*
 * Serializable reward row keyed by rank and period. Its INodeData members all return 0,
 * MstPvpContent fills mstPvpDtoList, and MstPvpJo wraps a list of rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MstPvpDto : INodeData {

	public int		rank;
	public int		dayOrWeek;
	public int		rewardId;
	public int		rewardValue;
	public List<MstPvpDto>	mstPvpDtoList;

    public int Type { get { return 0; } }
    public int GetId { get { return 0; } }
    public int GetVolume { get { return 0; } }
    public int GetStatus { get { return 0; } }
	
}

public class MstPvpJo : CommonJoExtentions	{

	public List<MstPvpDto> mstPvpDtoList;
}
