using UnityEngine;

/// <summary>
/// クエスト失敗時の強くなるためのヒント。閉じると街に戻り、同じクエストの準備画面 (サバイバルはマップ) を開く
/// </summary>
public class QuestHintDialog : DialogScale
{
    private bool isLoad;

    public override void Close()
    {
        if (isLoad)
        {
            return;
        }
        isLoad = true;

        base.Close();
        CityDataManager.open = QuestManager.questDto.difficulty == 3 ? CityDataManager.Open.SurvivalStage : CityDataManager.Open.QuestRetry;
        MainManager.LoadScene(null, Scene.City);
    }
}
