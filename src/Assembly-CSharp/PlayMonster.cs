using UnityEngine;

/// <summary>
/// 家の周りで遊ぶモンスター (BuildingHouse が状態と移動を進める)
/// </summary>
public class PlayMonster : MonoBehaviour
{
	public enum PlayMonsterState
	{
		idle,
		walk,
		win,
	}

	public MonsterAnimation animation;

	public PlayMonsterState playMonsterState;

	/// <summary>今の状態になってからの時間</summary>
	public float stateTime;

	/// <summary>状態ごとの長さ (walk は歩く距離から BuildingHouse が決める)</summary>
	public float[] stateTimeMax = new float[] { 3f, 3f, 2f };

	/// <summary>歩いて行く先</summary>
	public Vector3 targetPosi;

	/// <summary>歩き始めた位置</summary>
	public Vector3 backPosi;
}
