/*
 * Fills one building-shop entry from a building record, the player's current and maximum count of
 * that building, and whether the list shows buildings. SetInfo sets the name, price, icon, build
 * time, owned count, a notice flag read from PlayerPrefs and language-dependent texts, then
 * decides whether the buy button can be pressed from user level, count limit and tutorial state.
 * The stored record is later used by Click and the help button, so SetInfo must run before either.
 * Click sends the player to the coin shop or passes the record to the owning dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingIcon : MonoBehaviour {

	/// <summary>
	/// The building type's enum name is appended to this prefix to form a PlayerPrefs key; a stored
	/// value of 1 shows the notice.
	/// </summary>
	private const string Key			= "BuildingIcon.NoticeStatus.Key.";

	[SerializeField]
	private Image		icon;
	[SerializeField]
	private Text		buildingName;
	[SerializeField]
	private Text		buildtTime;
	[SerializeField]
	private Text		price;
	[SerializeField]
	private Button		button;
	[SerializeField]
	private Text		unlock;
	[SerializeField]
	private Text		possession;
	[SerializeField]
	private Text		plusValue;
	//エフェクト表示にするかどうか
	[SerializeField]
	private GameObject	effect;
	[SerializeField]
	private Button helpButton;
	//お知らせ表示用
	[SerializeField]
	private GameObject	notice;

	/// <summary>
	/// Set by SetInfo and read by HelpPush and Click.
	/// </summary>
	private MstBuildingDto data;

	[HideInInspector]
	public BuildingDialog bd;

	public void SetInfo(MstBuildingDto _data,int _curNum,int _maxNum,bool _isBuilding){
		data = _data;

        buildingName.text = data.name;
        price.text = data.buyPrice.ToString();

		//画像
		if(_data.category==0){
			// Category 0 loads from the Building folder and any other category from Decoration;
			// the name joins type and imageLevel.
			icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Building/building_" + _data.type.ToString() + "_" + _data.imageLevel.ToString(),string.Empty);
		}else{
			icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Decoration/building_" + _data.type.ToString() + "_" + _data.imageLevel.ToString(),string.Empty);
		}

		if (_data.category == 0) {
			// A missing key defaults to 0, which hides the notice.
			notice.SetActive ((PlayerPrefs.GetInt (Key + ((BuildingType)this.data.type).ToString (), 0) == 1));
		} else {
			notice.SetActive (false);
		}

		// 宿舎のメッセージ　ベッド回復強化
		if (plusValue) {
			if (_data.type == (int)BuildingType.Bed) {
				if (CityDataManager.Language == Language.English) {
					plusValue.text = "Monster stress recovery\n " +
					CityDataManager.unitStressRecoverDialog.BedRecoverString () + "+" + CityDataManager.unitStressRecoverDialog.NextBedLevelSubString () + "/h";
				} else {
					plusValue.text = "モンスターストレス回復\n " +
					CityDataManager.unitStressRecoverDialog.BedRecoverString () + "+" + CityDataManager.unitStressRecoverDialog.NextBedLevelSubString () + "/h";
				}
			} else {
				plusValue.text = string.Empty;
			}
		}

		//建設時間
		//ゼロだったら表示しないようにする
		buildtTime.gameObject.SetActive(_data.buildTime>0);
		// Only the two largest units are shown: 90061 seconds gives day 1, hour 1, min 1, sec 1,
		// so the text is "1d 1h".
		int day = _data.buildTime / 86400;//日
		int hour = (_data.buildTime % 86400) / 3600;//時
		int min = (_data.buildTime % 3600) / 60;//分
		int sec2 = _data.buildTime % 60;//秒
		if(day>0){//日を優先で伝える
			buildtTime.text = day.ToString() + "d " + hour.ToString() + "h"; 
		}else if (hour > 0) {
			buildtTime.text = hour.ToString () + "h " + min.ToString () + "m"; 
		} else if (min > 0) {
			buildtTime.text = min.ToString () + "m " + sec2.ToString () + "s"; 
		} else {
			buildtTime.text = sec2.ToString () + "s";
		}

		//所持数
		if(_isBuilding){
			possession.text = _curNum.ToString() + "/" + _maxNum.ToString();
			possession.gameObject.SetActive(true); 
		}else{
			possession.gameObject.SetActive(false);
		}

		// Reset on every call so a reused icon does not keep an earlier tutorial effect.
		effect.SetActive(false);
		TblUserDto user = CityDataManager.User;
		//解放確認
		if(user.level >= data.unlockUserLevel){
			unlock.transform.parent.gameObject.SetActive(false);
			button.interactable = true;

			//減らず上限チェック
			if(_curNum >= _maxNum){
				button.interactable = false;
				if (CityDataManager.Language == Language.English) {
					price.text = "Reached the\nupper limit";
				} else {
					price.text = "上限に達しました";
				}
			} else if(user.coin < data.buyPrice){
				price.text = Define.TEXT_RED (price.text);
			}

			//チュートリアル中は宝庫以外選択出来ないように変更
			if(TutorialManagerBase.isTutorial){
				if(data.type != (int)BuildingType.TreasureHouse){
					button.interactable = false;
				}else{
					//宝庫のみ押せるようにし、エフェクトも表示
					effect.SetActive(true);
				}
			}else{
				//エフェクトは非表示にしておく
				effect.SetActive(false);
			}
		}else{
			// 解放条件が満たされていない
			if (CityDataManager.Language == Language.English) {
				unlock.text = "Required\nLv." + data.unlockUserLevel.ToString ();
			} else {
				unlock.text = "Lv." + data.unlockUserLevel.ToString () + "\nで解放";
			}
			unlock.transform.parent.gameObject.SetActive(true);
			button.interactable = false;
		}

		if (_isBuilding) {
			helpButton.gameObject.SetActive (true);
			// Clearing first keeps repeated SetInfo calls from stacking handlers.
			helpButton.onClick.RemoveAllListeners ();
			helpButton.onClick.AddListener (() => HelpPush ());
		} else {
			helpButton.gameObject.SetActive (false);
		}
	}

	//ヘルプボタン
	private void HelpPush(){
		// Help pages are indexed one above the building type value.
		CityDataManager.helpMessage.OpenFromIndex (data.type + 1);
	}


	public void Click() {
		// 資金不足
		if (CityDataManager.User.coin < data.buyPrice) {
			bd.OpenCoinShop ();
		} else {
			bd.ClickIcon(data);
		}
	}


}
