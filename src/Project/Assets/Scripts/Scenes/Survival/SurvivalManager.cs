using UnityEngine;

/// <summary>
/// サバイバルシーンの開始: 挑むステージのクエストを持ち、バトルを作る
/// </summary>
public class SurvivalManager : MonoBehaviour
{
	public static MstQuestDto questDto;

	[SerializeField]
	private BattleManagerBase bm;

	void Start()
	{
		if (bm)
		{
			bm.CreateMonster();
		}
		LoadingServiceCanvas.Destroy();
	}
}
