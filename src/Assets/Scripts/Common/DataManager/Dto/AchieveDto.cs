/*
 * Serializable record of one achievement that joins master fields (type, texts, category,
 * needCount) with the user's progress row and its reward list. It exposes these through the
 * INodeData accessors, so list nodes can read type, id and status the same way for every kind of
 * entry.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class AchieveDto : INodeData
{
	/// <summary>マスターに登録されているID.</summary>
	public int mstId;

	/// <summary>タイプ.</summary>
	public int type;

	public int Type { get { return type; } }

	/// <summary>画像名.</summary>
	public string imageName;

	/// <summary>名前.</summary>
	public string name;

	/// <summary>説明.</summary>
	public string description;

	/// <summary>カテゴリID.</summary>
	public int categoryId;

	/// <summary>カテゴリ内No.</summary>
	public int categoryNo;

	/// <summary>必要数.</summary>
	public int needCount;
	
	/// <summary>テーブルのID.</summary>
	public int tblId;

	/// <summary>
	/// The INodeData id is the table row id, not mstId.
	/// </summary>
	public int GetId { get { return tblId; } }

	/// <summary>ユーザーID.</summary>
	public int userId;

	/// <summary>進捗.</summary>
	public int progress;

	/// <summary>
	/// An achievement has no quantity, so its volume is fixed at zero.
	/// </summary>
	public int GetVolume { get { return 0; } }

	/// <summary>報酬受領状況.<br />未達成：０<br />達成：１<br />受領：２.</summary>
	public int get;

	public int GetStatus { get { return get; } }

	/// <summary>
	/// True once progress reaches needCount: with needCount 5, progress 5 gives true and progress 4
	/// gives false.
	/// </summary>
	public bool Complete { get { return (needCount <= progress); } }

	/// <summary>更新日時.</summary>
	public DateTime updateDatetime;

	public List<MstRewardAchieveData> mstRewardAchieveDataList;
}
