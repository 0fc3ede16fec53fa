/*
 * Draws a reward icon for an item, monster, ability or arms entry, or for an enemy, and reports
 * the shown reward to registered handlers when clicked. SetInfo records type, id and volume, then
 * picks the sprite, frame, size, element badge and rarity stars by type. SetInfoEnemy draws a
 * mirrored monster without touching the stored reward.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ObtainItemIcon : MonoBehaviour , IPointerClickHandler {

    [SerializeField]
    private Image frame;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private RectTransform iconRect;
    [SerializeField]
    private Text volume;
    [SerializeField]
    private Image element;
    [SerializeField]
    private GameObject[] raritys;
    //取得アイテムの種別、Id
    protected int mstType;
    protected int mstId;
    protected int itemVolume;

    public void SetInfo(ItemAddData _iad)
    {
        SetInfo(_iad.type,_iad.id,_iad.volume);
    }

    public void SetInfo(int _mstType,int _mstId,int _volume)
    {
        mstType = _mstType;
        mstId = _mstId;
        itemVolume = _volume;
        // Undoes the horizontal flip SetInfoEnemy applies, so a reused icon faces normally again.
        icon.transform.SetLocalScaleX(Math.Abs(icon.transform.localScale.x));

        MstUnitDto mud = null;
        MstUnitBaseDto mubd = null;
        Sprite tex = null;
        // Types without a case leave tex null, which clears the sprite, and keep the frame,
        // element and stars from before.
        switch(_mstType)
        {
            case 2:
                tex = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + _mstId.ToString());
                frame.gameObject.SetActive(false);
                iconRect.sizeDelta = new Vector2(80,80);
                DeactiveRarity();
                MstItemDto mid = CityDataManager.LoadMstItemFromId(_mstId);
                // When the item record's int1 is 3, int2 is read as a unit id and that unit's
                // element badge is shown.
                if (mid.int1 == 3)
                {
                    mud = CityDataManager.LoadMstUnitFromId(mid.int2);
                    mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
                    ElementSprite(Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element.ToString()));
                    ElementActive(true);
                }
                else
                {
                    ElementActive(false);
                }
                break;
            case 3:
                mud = CityDataManager.LoadMstUnitFromId(_mstId);
                mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
                tex = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id.ToString());
                ElementSprite(Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_"+mubd.element.ToString()));
                ElementActive(true);
                frame.gameObject.SetActive(true);
                iconRect.sizeDelta = new Vector2(73,74);

                // Lights the first rare star objects: rare 3 with five objects shows three.
                for (int i = 0, max = raritys.Length; i < max; i++)
                {
                    raritys[i].SetActive(mubd.rare > i);
                }
                break;
            case 6:
                tex = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + _mstId.ToString());
                frame.gameObject.SetActive(false);
                ElementActive(false);
                iconRect.sizeDelta = new Vector2(80,80);
                DeactiveRarity();
                break;
            case 8:
                tex = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ArmsIcon/arms_" + _mstId.ToString());
                frame.gameObject.SetActive(false);
                ElementActive(false);
                iconRect.sizeDelta = new Vector2(80, 80);
                DeactiveRarity();
                break;

        }

        icon.sprite = tex;

        // A volume of 1 or less shows no count, and 5 shows "x5".
        if (_volume > 1)
        {
            volume.text = "x" + _volume.ToString();
        }
        else
        {
            volume.text = string.Empty;
        }
    }

    private void DeactiveRarity()
    {
        for (int i = 0, max = raritys.Length; i < max; i++)
        {
            raritys[i].SetActive(false);
        }
    }

    /// <summary>
    /// Leaves mstType, mstId and itemVolume unchanged, so a click reports whatever SetInfo stored
    /// last; the element badge is also left as it was.
    /// </summary>
    public void SetInfoEnemy(int _enemyId)
    {
        MstEnemyDto med = CityDataManager.LoadMstEnemyFromId(_enemyId);
        MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(med.unitBaseId);
        icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id.ToString());
        icon.transform.SetLocalScaleX(-Math.Abs(icon.transform.localScale.x));
        frame.gameObject.SetActive(true);
        iconRect.sizeDelta = new Vector2(73, 74);
        volume.text = string.Empty;
        DeactiveRarity();
    }

    protected Action<int,int,int> clickAction;

    public void SetClickAction(Action<int,int,int> _action)
    {
        // Removing first keeps the same delegate from being added twice.
        clickAction -= _action;
        clickAction += _action;
    }

    public void ClearClickAction()
    {
        clickAction = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickAction != null)
        {
            clickAction.Invoke(mstType,mstId,itemVolume);
        }
    }

    public void SetRaycastTarget()
    {
        if (icon != null)
        {
            icon.raycastTarget = true;
        }
    }

    /// <summary>
    /// Null-checked so an icon without an element image still works; ElementActive does the same.
    /// </summary>
    private void ElementSprite(Sprite _sp)
    {
        if (element != null)
        {
            element.sprite = _sp;
        }
    }

    private void ElementActive(bool _active)
    {
        if (element != null)
        {
            element.gameObject.SetActive(_active);
        }
    }
}
