using UnityEngine;

/// <summary>
/// クエストシーンの開始: 出撃するクエストを持ち、バトルを作る
/// </summary>
public class QuestManager : MonoBehaviour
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
