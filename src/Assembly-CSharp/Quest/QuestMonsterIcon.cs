using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル画面下の味方モンスターのアイコン: HPとスキルゲージ、操作中の印、戦闘不能の表示
/// ゲージが満タンの時にタップするとスキルを使う
/// </summary>
public class QuestMonsterIcon : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image element;
    [SerializeField]
    private Image lifeGauge;
    [SerializeField]
    private Image skillGauge;
    [SerializeField]
    private GameObject skillReady;
    [SerializeField]
    private GameObject controll;
    [SerializeField]
    private GameObject death;

    private MonsterBase mb;

    public void SetInfo(MonsterBase _mb)
    {
        mb = _mb;
        icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mb.mstUnitBase.id.ToString());
        if (element != null)
        {
            element.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mb.mstUnitBase.element.ToString());
        }
        death.SetActive(false);
        SetLife(mb.status.Hp, mb.status.HpMax);
    }

    public void SetLife(int _hp, int _hpMax)
    {
        lifeGauge.fillAmount = _hpMax > 0 ? (float)Mathf.Max(_hp, 0) / _hpMax : 0f;
    }

    public void SetSkill(float _cur, float _max)
    {
        skillGauge.fillAmount = _max > 0f ? _cur / _max : 0f;
        skillReady.SetActive(_cur >= _max && mb != null && !mb.isDead);
    }

    /// <summary>
    /// 操作中のモンスターの印
    /// </summary>
    public void SetControll(bool _controll)
    {
        controll.SetActive(_controll);
    }

    public void SetDeath()
    {
        death.SetActive(true);
        controll.SetActive(false);
        skillReady.SetActive(false);
        lifeGauge.fillAmount = 0f;
    }

    /// <summary>
    /// アイコンのタップ: スキルを使う
    /// </summary>
    public void TouchIcon()
    {
        if (mb == null || mb.isDead || !mb.isBattle)
        {
            return;
        }
        if (mb.StartSkill())
        {
            skillReady.SetActive(false);
        }
    }
}
