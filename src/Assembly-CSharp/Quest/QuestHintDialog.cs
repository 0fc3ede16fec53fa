using UnityEngine;

/// <summary>
/// クエスト失敗時の強くなるためのヒント。閉じると街に戻り、同じクエストの準備画面を開く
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
        CityDataManager.open = CityDataManager.Open.QuestRetry;
        MainManager.LoadScene(null, Scene.City);
    }
}
