/*
 * One ability entry in the dojo dialog. SetInfo fills the name, coin price, formatted duration and
 * material requirement, and hides the entry when there is no ability or no matching type-6 master
 * item. The requirement is the whole ability item (need 1) when one is in stock, otherwise shards
 * counted against mid.int3. SetLock shows a lock label over an entry that stays visible. Click and
 * ClickIcon forward to the DojoDialog in dd, which must be assigned before either runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アビリティアイコン
/// </summary>
public class DojoIcon : MonoBehaviour
{
    [SerializeField]
    private Image abilityIcon;
    [SerializeField]
    private Text abilityName;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Text time;
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private Text itemValue;
    [SerializeField]
    private Text price;
    [SerializeField]
    private Text unlock;

    /// <summary>カテゴリー</summary>
    public int category { get; private set; }

    /// <summary>マスタ</summary>
    private MstBuildingMenuDto menu;
    /// <summary>マスタ</summary>
    private MstAbilityDto ability;
    /// <summary>ユーザー</summary>
    private TblItemDto shard;
    /// <summary>ユーザー</summary>
    private TblItemDto mass;

    /// <summary>ダイアログ</summary>
    [HideInInspector]
    public DojoDialog dd;

    /// <summary>
    /// 情報をセット
    /// </summary>
    public void SetInfo(MstAbilityDto _ability)
    {
        ability = _ability;
        // A null ability hides the entry and returns before any field is touched.
        if (ability == null)
        {
            gameObject.SetActive(false);
            return;
        }

        category = ability.category;
        menu = CityDataManager.GetBuildingMenuFromAbilityDto(ability);
        abilityName.text = ability.name;
        price.text = menu.price.ToString();
        if (CityDataManager.User.coin < menu.price)
        {
            // Runs only when the user's coins are below the price.
            price.text = Define.TEXT_RED(price.text);
        }
        abilityIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + _ability.id.ToString());

        // Splits seconds into parts and shows the two largest units that apply. Example: 90061 →
        // "1d 1h"; 3725 → "1h 2m"; 45 → "45s".
        int day = menu.time / (60 * 60 * 24);
        int hour = (menu.time % (60 * 60 * 24)) / (60 * 60);
        int minute = (menu.time % (60 * 60)) / (60);
        int second = menu.time % 60;

        if(day > 0)
        {
            time.text = day.ToString() + "d " + hour.ToString() + "h";
        }
        else if (hour > 0)
        {
            time.text = hour.ToString() + "h " + minute.ToString() + "m";
        }
        else if (minute > 0)
        {
            time.text = minute.ToString() + "m " + second.ToString() + "s";
        }
        else
        {
            time.text = second.ToString() + "s";
        }

        // Without a type-6 master item for this ability, the entry is hidden and the steps below,
        // including clearing the lock, are skipped.
        MstItemDto mid = CityDataManager.LoadMstItemFromInt(6, ability.id);
        gameObject.SetActive(mid != null);
        if (!gameObject.activeSelf)
        {
            return;
        }

        // 破片の方
        shard = CityDataManager.LoadTblItemFromMstTypeAndMstId(2, mid.id);
        // 実物の方
        mass = CityDataManager.LoadTblItemFromMstTypeAndMstId(6, ability.id);

        int itemVolume = 0;

        // 実物がある場合はそちらの方を表示
        if (mass != null && mass.volumeCurrent > 0)
        {
            // Whole ability items in stock take priority and need only 1.
            itemVolume = mass.volumeCurrent;
            button.interactable = itemVolume >= 1;
            string text = string.Empty;
            if (itemVolume >= 1)
            {
                text = itemVolume.ToString();
            }
            else
            {
                text = "<color=#ff88aaff>" + itemVolume.ToString() + "</color>";
            }
            itemValue.text = text + "/1";
            itemIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + _ability.id.ToString());
        }
        else
        {
            if (shard != null)
            {
                // Shards are counted by volumeMax, or 0 with no record. Example: int3 10 with 4
                // shards shows a coloured "4" over "/10" and disables the button.
                itemVolume = shard.volumeMax;
            }
            button.interactable = itemVolume >= mid.int3;
            string text = string.Empty;
            if (itemVolume >= mid.int3)
            {
                text = itemVolume.ToString();
            }
            else
            {
                text = "<color=#ff88aaff>" + itemVolume.ToString() + "</color>";
            }
            itemValue.text = text + "/" + mid.int3.ToString();
            itemIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + mid.id.ToString());
        }

        // ロックはここでは外す
        unlock.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// ロックをセット
    /// ロックがかかっている場合は見えなくするのではなく、ロックを付けるのみ
    /// </summary>
    /// <param name="_str"></param>
    public void SetLock(string _str)
    {
        // Null or empty text leaves the lock as SetInfo left it, hidden.
        if (string.IsNullOrEmpty(_str))
        {
            return;
        }
        unlock.text = _str;
        unlock.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// ボタンを押したとき
    /// </summary>
    public void Click()
    {
        // Opens the coin shop when coins fall short, but still goes on to call ClickIcon below.
        if (CityDataManager.User.coin < menu.price)
        {
            dd.OpenCoinShop();
        }

        TblItemDto tid = null;

        // Uses the same choice as SetInfo: the whole item if any is in stock, otherwise the shard
        // record, which may be null.
        if (mass != null && mass.volumeCurrent > 0)
        {
            tid = mass;
        }
        else
        {
            tid = shard;
        }

        dd.ClickIcon(menu, tid);
    }

    /// <summary>
    /// アイコンを押した
    /// </summary>
    public void ClickIcon()
    {
        // Passes only the ability id, for the dialog to act on.
        dd.ClickIcon(ability.id);
    }
}
