using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Finishes a building's current menu early in exchange for jewels.
/// </summary>
public class SkipActionDialog : DialogScale {
	BuildingBase selectBb;
	[SerializeField] Image buildingIcon;
	[SerializeField] Text needVolume;
	int needJewel;
	[SerializeField] Text time;
	System.DateTime finish = System.DateTime.Now;

	[SerializeField] GameObject[] tutorialObject;
	bool isConnecting;

	[SerializeField]
	private ShopDialog sd;

	public override void Initialize(){
		base.Initialize ();
	}

	static System.Action po;
	protected override void OnEnable() {
		base.OnEnable ();
	}

	public override void CreatePrefab(){
		base.CreatePrefab ();
	}

	public void SetBuilding(BuildingBase _bb){
		selectBb = _bb;
		isConnecting = false;
		MstBuildingMenuDto mbm = CityDataManager.GetMenuFromId (selectBb.Tbl.buildingMenuId);
		buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Building/building_" + selectBb.mst.type.ToString () + "_" + selectBb.mst.imageLevel.ToString(), string.Empty);

		System.DateTime nowTime = Service.ServerTime;
		double time = mbm.time;

		// 修行場を加速していたら所要時間半分
		if (selectBb.mst.type == (int)BuildingType.Dojo && selectBb.Tbl.buildingMenuValue2 == (int)DojoState.Speeding) {
			time /= 2;
		} else if (selectBb.mst.type == (int)BuildingType.Rest) {
			HstLessonDto lastlesson =CityDataManager.LoadLastHstLessonFromUnitId (CityDataManager.GetTblUnitDataByBuildingId (selectBb.Tbl.id)[0].id);
			MstLessonDto target = CityDataManager.LoadMstLessonFromId (lastlesson.lessonId);

			time = target.time;

		}

		for(int i=0;i<tutorialObject.Length;i++){
			tutorialObject [i].SetActive(TutorialManagerBase.isTutorial);
		}

		finish = selectBb.buildTime;

		System.TimeSpan ts = finish - nowTime;

		// One jewel is charged per started span, so the cost is at least 1. For example, 2.5 spans
		// remaining gives 2 + 1 = 3.
		needJewel = (int)((float)ts.TotalSeconds / Define.TIME_PER_JEWEL)+1;
		needVolume.text = needJewel.ToString ();

		Open ();
	}

	void Update(){
		System.DateTime now = Service.ServerTime;
		System.TimeSpan ts = finish - now;
		float second = (float)ts.TotalSeconds;
		needJewel = (int)(second / Define.TIME_PER_JEWEL)+1;
		needVolume.text = needJewel.ToString ();
		// The clamp affects only the displayed time, since needJewel is already computed.
		if (second < 0) {
			second = 0;
		}

		// For example, 90061 s shows "1d 1h 1m 1s". Zero units are omitted, but seconds are always
		// shown.
		int dayTime = ((int)second / 86400);
		int hourTime = ((int)second % 86400) / 3600;
		int minutTime = ((int)second % 3600) / 60;
		int secondTime = ((int)second % 60);

		time.text = string.Empty;
		if (dayTime > 0) {
			time.text += dayTime.ToString () + "d ";
		}
		if (hourTime > 0) {
			time.text += hourTime.ToString() + "h ";
		}
		if (minutTime > 0) {
			time.text += minutTime.ToString () + "m ";
		}
		time.text += secondTime.ToString () + "s";

		if (now >= finish) {
			Close();
		}
	}

	public void DoSkip(){
		// Opens the shop. When it closes, the cost is recomputed, and the action removes itself so
		// it runs once.
		if (needJewel > CityDataManager.User.jewel) {
			sd.SetCloseAction (() => {
				SetBuilding(selectBb);
				sd.RemoveCloseAction();
			});
			sd.Open (0);
			return;
		}
		// Blocks duplicate requests. The flag is cleared by SetBuilding or by a successful result.
		if (isConnecting) {
			return;
		}
		isConnecting = true;

		Service.Execute<UserBuildingJo>(ServiceAuthor.Cytevel ,Cytevel.SkipBuildingMenu, new int?[]{selectBb.Tbl.id},null, null, true, ResultSkipBuildingMenu, () => {Debug.Log("Failure");});
	}

	void ResultSkipBuildingMenu(UserBuildingJo _ub){
		isConnecting = false;
		selectBb.Tbl = _ub.building;
		selectBb.LoadBuilding ();
		Close ();
	}
}
