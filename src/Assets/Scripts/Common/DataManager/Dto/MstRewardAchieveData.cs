using System;

[Serializable()]
public class MstRewardAchieveData : INodeData
{
	/// <summary> 報酬登録ID </summary>
	public int id;

	/// <summary> 達成ID </summary>
	public int achieveId;

	/// <summary> 1:エリア 2:アイテム 3:かけら 4:ユニット </summary>
	public int mstType;

	public int Type { get { return mstType; } }

	/// <summary> mstType:1 ＝＞ areaId <br /> mstType:2 ＝＞ 	itemId<br /> mstType:3 ＝＞ 	shardId<br /> mstType:4 ＝＞ 	mstUnitId </summary>
	public int mstId;

	public int GetId { get { return mstId; } }

	/// <summary> mstTypeの個数、1の時は「-」表示 </summary>
	public int volume;

	public int GetVolume { get { return volume; } }

	public int GetStatus { get { return 0; } }
}
