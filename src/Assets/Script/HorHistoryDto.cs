using System;

[Serializable]
public class HorHistoryDto : INodeData
{
	public int id;
	public int enemyIcon;
	public int enemyLevel;
	public string enemyName;
	// 1:攻撃した側 0:防衛した側
	public int user;
	public bool userWin;
	// 防衛報酬 1:受け取り可能
	public int get;
	public string userDeck;
	public string enemyDeck;
	public DateTime insertDatetime;

	/// <summary>
	/// The INodeData view: Type is the side flag (1 attacked, 0 defended), the status is the reward
	/// flag, and the volume is always 0.
	/// </summary>
	public int Type { get { return user; } }
	public int GetId { get { return id; } }
	public int GetVolume { get { return 0; } }
	public int GetStatus { get { return get; } }
}
