/*
 * Fills one entry of a building's menu list from a menu master record and passes its tap to the
 * BuildingMenuDialog held in bmd, which must be assigned beforehand. SetInfo hides the entry when
 * given null. Otherwise it writes the name, yield, price, stress, required unit level and
 * duration, and picks a yield icon by building type. It enables the button only when the
 * building's level reaches the entry's buildingLevel. Click sends the stored record to bmd, or
 * opens the coin shop if coins fall short of the price.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイコン拡張クラス
/// </summary>
public class BuildingMenuIcon : MonoBehaviour
{

	/// <summary>
	/// アイコン
	/// </summary>
	[SerializeField]
	private Image icon;

	/// <summary>
	/// メニュー名
	/// </summary>
	[SerializeField]
	private Text menuName;

	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField]
	private Button button;

	/// <summary>
	/// 時間
	/// </summary>
	[SerializeField]
	private Text time;

	/// <summary>
	/// 値
	/// </summary>
	[SerializeField]
	private Text value;

	/// <summary>
	/// [小]値
	/// </summary>
	[SerializeField]
	private Image valueIcon;

	/// <summary>
	/// 必要Lv
	/// </summary>
	[SerializeField]
	private Text needLv;

	/// <summary>
	/// 金額
	/// </summary>
	[SerializeField]
	private Text price;

	/// <summary>
	/// ストレス
	/// </summary>
	[SerializeField]
	private Text stress;

	/// <summary>
	/// アンロック
	/// </summary>
	[SerializeField]
	private Text unlock;

	/// <summary>
	/// 金額オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject priceObject;

	/// <summary>
	/// 文言オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject textObject;

	/// <summary>
	/// 情報
	/// </summary>
	private MstBuildingMenuDto data;

	/// <summary>
	/// 建物メニューダイアログ
	/// </summary>
	[HideInInspector]
	public BuildingMenuDialog bmd;

	/// <summary>
	/// エフェクト
	/// </summary>
	[SerializeField]
	private GameObject effect;

	/// <summary>
	/// 情報受け渡し
	/// </summary>
	/// <param name="_data">データ</param>
	/// <param name="_bb">建物</param>
	public void SetInfo( MstBuildingMenuDto _data, BuildingBase _bb )
	{
		data = _data;

		// A null record hides the entry and leaves data null, and Click reads data.price, so a
		// hidden entry cannot be handled by Click.
		if( data == null )
		{
			this.gameObject.SetActive( false );
			return;
		}

		// アイコン
		icon.sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/MenuIcon/menu_" + _data.imageId, string.Empty );
		// 名前
		menuName.text = data.name;
		// 値
		if( data.buildingType == (int)BuildingType.Bed )
		{
			// Bed entries show their stress figure in the yield slot; every other type shows
			// value.
			value.text = data.stress.ToString();
		}
		else
		{
			value.text = data.value.ToString();
		}
		// 金額
		price.text = data.price.ToString();
		// The price block shows only for a price above zero, and the price turns red when the
		// user's coins are below it; at price 0 the text block is shown instead.
		priceObject.SetActive( data.price > 0 );
		if( CityDataManager.User.coin < data.price )
		{
			price.text = Define.TEXT_RED( price.text );
		}
		// 文言
		textObject.SetActive( data.price <= 0 );
		// 時間
		time.text = "d";
		// 必要Lv.
		if( CityDataManager.Language == Language.English )
		{
			needLv.text = "Required Lv." + data.unitNeedLevel;
		}
		else
		{
			needLv.text = "必要Lv." + data.unitNeedLevel;
		}
		needLv.gameObject.SetActive( data.unitNeedLevel > 0 );
		// ストレス
		stress.text = data.stress.ToString().Replace( "-", string.Empty );
		// Stress shows only when negative, with the minus sign stripped, so -15 displays as 15.
		stress.gameObject.SetActive( data.stress < 0 );

		switch( (BuildingType)data.buildingType )
		{
			case BuildingType.Food:
				valueIcon.sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/Common/food", string.Empty );
				break;
			case BuildingType.Mine:
				valueIcon.sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/Common/coin", string.Empty );
				break;
			case BuildingType.Wood:
				// For Wood, value is a 1-based index into the wood master list, so value 3 reads
				// list[2]. The label is overwritten with that row's own amount, while the
				// visibility test below still uses the index.
				MstWoodDto wd = CityDataManager.mstWood.list[_data.value - 1];
				valueIcon.sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/ItemIcon/item_" + wd.itemId, string.Empty );
				value.text = wd.value.ToString();
				break;
			default:
				break;
		}
		value.gameObject.SetActive( data.value > 0 );

		// The duration replaces the placeholder set above and shows only the two largest nonzero
		// units: 90061 seconds gives 1d 1h, 3725 gives 1h 2m, and 45 gives 45s.
		int day = _data.time / 86400;
		int hour = ( _data.time % 86400 ) / 3600;
		int min = ( _data.time % 3600 ) / 60;
		int sec = ( _data.time % 60 );
		if( day > 0 )
		{
			time.text = day + "d " + hour + "h";
		}
		else if( hour > 0 )
		{
			time.text = hour + "h " + min + "m";
		}
		else if( min > 0 )
		{
			time.text = min + "m " + sec + "s";
		}
		else
		{
			time.text = sec + "s";
		}

		effect.SetActive( false );

		// アンロック
		if( _bb.mst.level >= data.buildingLevel )
		{
			unlock.transform.parent.gameObject.SetActive( false );
			button.interactable = CityDataManager.User.coin >= data.price;
			button.interactable = true;
			// チュートリアル
			if( TutorialManagerBase.isTutorial )
			{
				// During the tutorial only the entry with id 1 can be pressed, and its highlight
				// effect is shown.
				button.interactable = ( data.id == 1 );
				effect.SetActive( button.interactable );
			}
		}
		else
		{
			if( CityDataManager.Language == Language.English )
			{
				unlock.text = "Releaed in the facility Lv." + data.buildingLevel;
			}
			else
			{
				unlock.text = "建物Lv." + data.buildingLevel + "\nで解放";
			}
			unlock.transform.parent.gameObject.SetActive( true );
			button.interactable = false;
		}
	}

	/// <summary>
	/// クリック
	/// </summary>
	public void Click()
	{
		// Coins are checked again at tap time, so an entry priced above the current coins goes to
		// the coin shop rather than to the dialog.
		if( CityDataManager.User.coin < data.price )
		{
			bmd.OpenCoinShop();
		}
		else
		{
			bmd.ClickIcon( data );
		}
	}
}
