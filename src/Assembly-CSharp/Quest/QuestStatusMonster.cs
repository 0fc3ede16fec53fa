using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル結果のステータス一覧の1体分: モンスターと与えたダメージ
/// 情報は "ユニットベースID_レベル_レア_クラス_ダメージ" (CityDataManager.GetDeckInfoString の1体分)
/// </summary>
public class QuestStatusMonster : MonoBehaviour
{
    [SerializeField]
    private CityMonsterIcon cityMonsterIcon;
    [SerializeField]
    private Text damage;
    [SerializeField]
    private Image meter;

    public void SetInfo(string _info, int _maxDamage)
    {
        string[] param = _info.Split('_');
        HstPvpNode.ConvertAndSetInfo(param, cityMonsterIcon);

        int damageNum = 0;
        int idx = (int)HstPvpNode.UnitParam.Damage;
        if (idx < param.Length)
        {
            int.TryParse(param[idx], out damageNum);
        }
        damage.text = damageNum.ToString();
        meter.fillAmount = _maxDamage > 0 ? (float)damageNum / _maxDamage : 0f;
    }
}
