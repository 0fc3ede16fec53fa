/*
 * Previews a building's next level and starts construction when the player confirms. SetBuilding
 * loads the building image and gets the next-level entry from CityDataManager. If there is none,
 * or its unlock level is above MaxLevel, the warning panel is shown. Otherwise it fills in build
 * time, levels, needed item and coin price, and enables OK only when the needed item is held.
 * LevelUp sends the player to the coin shop when coins are short and reopens the preview
 * afterwards; otherwise it starts construction on the building and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingLevelUpDialog : DialogScale {
	private BuildingBase selectBb;
	private MstBuildingDto targetDto;
	[SerializeField] private Image buildingIcon;
	[SerializeField] private GameObject levelUp;
	[SerializeField] private GameObject warning;
	[SerializeField] private GameObject item;
	[SerializeField] private Text beforeLevel;
	[SerializeField] private Text afterLevel;
	[SerializeField] private Text buildTime;
	[SerializeField] private Text coinVolume;
	[SerializeField] private Image itemIcon;
	[SerializeField] private Text itemVolume;
	[SerializeField] private Button okButton;
	[SerializeField] private GameObject cover;
	[SerializeField] private Text coverText;
	[SerializeField] private Text plusValueText;
	[SerializeField] private ShopDialog sd;
	
	
	//無期限にAwake.
	protected override void OnEnable() {
		base.OnEnable();
	}
	
	public override void Initialize() {
		base.Initialize();
	}
	
	public override void CreatePrefab() {
		base.CreatePrefab ();
	}
	
	public void SetBuilding(BuildingBase _bb){
		selectBb = _bb;
		// Image path is made from the building type and imageLevel.
		buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Building/"+ "building_" + selectBb.mst.type + "_" + selectBb.mst.imageLevel);
		if(plusValueText)plusValueText.text=string.Empty;
		targetDto = CityDataManager.BuildingLevelUp(selectBb.mst);
		// A next level above the reachable maximum is treated the same as no next level.
		if(targetDto != null && targetDto.unlockUserLevel > CityDataManager.MaxLevel())targetDto=null;
		if (targetDto != null) {
			levelUp.SetActive(true);
			warning.SetActive(false);
			// Only the two largest units are shown, e.g. 90061 s gives "1d 1h" and 3725 s gives
			// "1h 2m".
			int daySec = targetDto.buildTime / 86400;
			int hourSec = targetDto.buildTime % 86400 / 3600;
			int minSec = targetDto.buildTime % 3600 / 60;
			int sec = targetDto.buildTime % 60;
			if(daySec > 0) {
				buildTime.text = daySec.ToString() + "d " + hourSec.ToString() + "h";
			}
			else if(hourSec > 0) {
				buildTime.text = hourSec.ToString() + "h " + minSec.ToString() + "m";
			}
			else if(minSec > 0) {
				buildTime.text = minSec.ToString() + "m " + sec.ToString() + "s";
			}
			else {
				buildTime.text = sec.ToString() + "s";		
			}
			beforeLevel.text = "Lv." + _bb.mst.level.ToString();
			afterLevel.text = "Lv." + targetDto.level.ToString();
			// Bed buildings (type 2) also show current and added stress recovery per hour.
			if(plusValueText && _bb.mst.type==2)plusValueText.text = "モンスターストレス回復\n "+CityDataManager.unitStressRecoverDialog.BedRecoverString()
				+"+"+CityDataManager.unitStressRecoverDialog.NextBedLevelSubString() + "/h";
			// Only the item check sets this; a coin shortage is caught later in LevelUp.
			bool statusOk = true;
			if (targetDto.needItemId > 0) {
				item.SetActive(true);
				itemIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/" + "item_" + targetDto.needItemId);
				// Looks up the held item with master type 2 and the needed item id.
				TblItemDto itemDto = CityDataManager.LoadTblItemFromMstTypeAndMstId(2, targetDto.needItemId);
				string vol = string.Empty;
				if (itemDto != null) {
					statusOk = (itemDto.volumeCurrent >= targetDto.needItemCount);
					if (statusOk) {
						vol = itemDto.volumeCurrent.ToString();
					}
					else {
						// A short count is shown in rich-text color; a missing item row counts as
						// 0 held.
						vol = "<color=#ff88aaff>" + itemDto.volumeCurrent + "</color>";
					}
				}
				else {
					statusOk = false;
					vol = "<color=#ff88aaff>" + 0 + "</color>";
				}
				itemVolume.text = vol + "/" + targetDto.needItemCount;
			}
			else {
				item.SetActive(false);
			}
			coverText.text = "必要Lv." + targetDto.unlockUserLevel;
			// The cover is shown while the user's level is below the unlock level.
			cover.SetActive(CityDataManager.User.level < targetDto.unlockUserLevel);
			coinVolume.text = targetDto.buyPrice.ToString();
			// Price text turns red when coins are short, but OK stays enabled.
			if (CityDataManager.User.coin < targetDto.buyPrice) {
				coinVolume.text = Define.TEXT_RED( coinVolume.text );
			}
			okButton.interactable = statusOk;
		}
		else {
			levelUp.SetActive(false);
			warning.SetActive(true);
		}
		Open();
	}
	
	public void LevelUp() {
		// With too few coins the shop opens instead, and its close action reopens this preview for
		// the same building.
		if( CityDataManager.User.coin < targetDto.buyPrice )
		{
			sd.SetCloseAction(()=>{
				SetBuilding( selectBb );
				sd.RemoveCloseAction();
			});
			sd.Open( 1 );
			return;
		}
		selectBb.StartConstruction(targetDto);
		Close();
	}
}
