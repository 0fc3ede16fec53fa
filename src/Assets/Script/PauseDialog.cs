using UnityEngine;

/// <summary>
/// バトルの一時停止 (BattleManagerBase.TouchPauseButton が時間を止めて開く)。閉じると再開する
/// </summary>
public class PauseDialog : DialogScale
{
    [SerializeField]
    private BattleManagerBase bm;

    public override void Close()
    {
        base.Close();
        bm.ResetTime();
    }
}
