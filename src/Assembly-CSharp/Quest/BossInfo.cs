/*
 * Shows a boss's icon, element, name, class bonus and HP in the battle screen. SetInfo fills the
 * fixed parts once, and UpdateInfo is called again whenever HP changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossInfo : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image element;
    [SerializeField]
    private Text name;
    [SerializeField]
    private Text currentClass;
    [SerializeField]
    private Text lifeText;
    [SerializeField]
    private Image lifeGauge;

    public void SetInfo(MstUnitBaseDto _mubd, MstQuestEnemyDto _mqed)
    {
        icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + _mubd.id.ToString());
        element.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + _mubd.element.ToString());
        name.text = _mubd.name;
        // The class bonus shows as "+N" only when it is above zero; otherwise it is blank.
        if (_mqed.currentClass > 0)
        {
            currentClass.text = "+" + _mqed.currentClass.ToString();
        }
        else
        {
            currentClass.text = "";
        }
    }

    public void UpdateInfo(int _hp, int _hpMax)
    {
        // Negative HP is shown as 0. The gauge fill is the HP ratio, so 250 of 1000 shows
        // "250/1000" and fills 0.25.
        if (_hp < 0)
        {
            _hp = 0;
        }
        lifeText.text = _hp.ToString() + "/" + _hpMax.ToString();
        lifeGauge.fillAmount = _hp / (float)_hpMax;
    }
}
