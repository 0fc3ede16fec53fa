/*
 * Fills one row of the blacksmith list with an arms entry and forwards the row's clicks to the
 * owning dialog. SetInfo stores the arms, the building and the lesson menu that Click and
 * ClickIcon later read, so it must run first. A null arms hides the row instead. The dialog
 * reference bsd must be assigned before either click.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlacksmithIcon : MonoBehaviour
{
	[SerializeField]
	private Image icon;
	[SerializeField]
	private Text menuName;
	[SerializeField]
	private Button button;
	[SerializeField]
	private Text time;
	[SerializeField]
	private Text value;
	[SerializeField]
	private Text price;
	[SerializeField]
	private Text unlock;
	[SerializeField]
	private Image itemIcon;

	private MstBuildingMenuDto menu;
	private MstArmsDto arms;
	private BuildingBase bb;

	[HideInInspector]
	public BlacksmithDialog bsd;
	
	public void SetInfo(MstArmsDto _arms,BuildingBase _bb)
	{
		arms = _arms;
		bb = _bb;
		if(arms == null)
		{
			this.gameObject.SetActive(false);
			return;
		}
		//オブジェクトとUI設定
		menu = CityDataManager.GetLessonMenuFromArmsDto (arms);
		icon.sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Icon/ArmsIcon/arms_" + _arms.id.ToString ());
		menuName.text = arms.name;
		//制作時間
		time.text = "d";
		// Splits seconds into units and shows only the two largest, e.g. 90061 gives 1 day, 1
		// hour, 1 minute and 1 second, so the text is "1d 1h".
		int day = arms.buildTime / 86400;
		int hour = (arms.buildTime % 86400) / 3600;
		int minute = (arms.buildTime % 3600) / 60;
		int second = arms.buildTime % 60;
		if(day > 0)
		{
			time.text = day.ToString () + "d " + hour.ToString () + "h";
		}
		else if(hour > 0)
		{
			time.text = hour.ToString () + "h " + minute.ToString () + "m";
		}
		else if(minute > 0)
		{
			time.text = minute.ToString () + "m " + second.ToString () + "s";
		}
		else
		{
			time.text = second.ToString () + "s";
		}
		//指定アイテムのUI
		MstItemDto mstItem = CityDataManager.LoadMstItemFromInt(8,arms.id);
		TblItemDto tblItem = CityDataManager.LoadTblItemFromMstTypeAndMstId(2,mstItem.id);
		// Stays 0 when no owned record exists.
		int havItemNum = 0;
		if(tblItem != null)
		{
			havItemNum = tblItem.volumeMax;
		}
		string num = string.Empty;
		// Shown as owned/required; an owned count below int3 is wrapped in a color tag.
		if(havItemNum >= mstItem.int3)
		{
			num = havItemNum.ToString ();
		}
		else
		{
			num = "<color=#ff88aaff>" + havItemNum.ToString () + "</color>";
		}
		value.text = num + "/" + mstItem.int3.ToString ();
		itemIcon.sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Icon/ItemIcon/item_" + mstItem.id.ToString ());
		//アンロック
		if(bb.mst.level >= menu.buildingLevel)
		{
			// The unlock panel is hidden once the building level reaches menu.buildingLevel;
			// otherwise it shows the required level.
			unlock.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if(CityDataManager.Language == Language.English)
			{
				unlock.text = "Released in Lv." + menu.buildingLevel.ToString () + "\n";
			}
			else
			{
				unlock.text = "Lv." + menu.buildingLevel.ToString () + "\nで解放";
			}
			unlock.transform.parent.gameObject.SetActive(true);
		}
		price.text = arms.buyPrice.ToString ();
		// A coin shortage only tints the price and leaves the button enabled; Click handles that
		// case.
		if(CityDataManager.User.coin < arms.buyPrice)
		{
			price.text = Define.TEXT_RED (price.text);
		}
		//ボタン処理
		button.interactable = (havItemNum >= mstItem.int3 && bb.mst.level >= menu.buildingLevel);
	}

	/// <summary>
	/// With too few coins, the coin shop opens instead of the purchase confirmation.
	/// </summary>
	public void Click()
	{
		//装備購入か確認画面を開く
		if (CityDataManager.User.coin < arms.buyPrice)
		{
			bsd.OpenCoinShop ();
        }
        else
        {
			bsd.ClickIcon (menu, arms);
		}
	}

	/// <summary>
	/// Passes only the arms id, unlike Click.
	/// </summary>
	public void ClickIcon()
	{
		bsd.ClickIcon (arms.id);
	}
}
