/*
 * Shows one unit's monster sprite, found through its master unit and base records, and keeps the
 * unit record. It passes itself to the dialog on click and exposes SetCheck for the dialog's check
 * mark.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersonalUnitIcon : MonoBehaviour
{
    [SerializeField]
    private GameObject checkMark;
    [SerializeField]
    private Image unitIcon;

    [HideInInspector]
    public PersonalUnitIconSelectDialog dialog;
    [HideInInspector]
    public TblUnitDto data;

    public void SetInfo(TblUnitDto tud)
    {
        data = tud;

        MstUnitDto mud = CityDataManager.LoadMstUnitFromId(tud.unitId);
        MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);

        unitIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id.ToString());

    }

    public void Click()
    {
        dialog.ClickIcon(this);
    }

    public void SetCheck(bool _active)
    {
        checkMark.SetActive(_active);
    }
}
