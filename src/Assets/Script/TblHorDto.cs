using System;

/// <summary>
/// One row per type, with a search count and reward amounts.
/// </summary>
[Serializable]
public class TblHorDto : CommonJoExtentions
{
	public int type;
	public int searchCount;
	public int rewardVolume;
	public int rewardDiamond;
}
