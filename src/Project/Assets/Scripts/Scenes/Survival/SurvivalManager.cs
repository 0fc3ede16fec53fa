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
			// ステージのクエストで、サバイバルデッキが対戦相手 (SurvivalReadyDialog.tsdList) と戦う (クエストのバトルが読む)
			if (questDto != null)
				QuestManager.questDto = questDto;
			bm.CreateMonster();
		}
		LoadingServiceCanvas.Destroy();
	}
}
