/*
 * Shows how long a building's construction or sale still runs and its jewel price to finish now,
 * and sends the skip request. SetBuilding fixes the finish time and opens the dialog; Update
 * recounts price and countdown each frame from server time and closes at the end. DoFast either
 * opens the shop or sends one request, guarded by isConnecting, whose handler updates the building
 * and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FastConstructDialog : DialogScale {
	
	private BuildingBase selectBb;
	/// <summary>
	/// Moment the running work ends on server time, set by SetBuilding and read every frame by
	/// Update.
	/// </summary>
	private DateTime finish = DateTime.Now;
	[SerializeField]
	private Image buildingIcon;
	
	[SerializeField]
	private Text needVolume;
	private int needJewel;
	[SerializeField]
	private Text time;
	
	private bool isConnecting;
	[SerializeField]
	private ShopDialog sd;
	
	public override void Initialize ()
	{
		base.Initialize ();
	}
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	public override void CreatePrefab ()
	{
		base.CreatePrefab();
	}
	public void SetBuilding (BuildingBase _bb)
	{
		selectBb = _bb;

		isConnecting = false;
		
		// Category 0 loads a building sprite, category 2 a decoration sprite, and any other
		// category falls back to one fixed building sprite.
		if(selectBb.mst.category == 0){
			buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Building/building_" + selectBb.mst.type + "_" + selectBb.mst.imageLevel, string.Empty);
		}else if(selectBb.mst.category == 2){
			buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Decoration/building_" + selectBb.mst.type + "_" + selectBb.mst.imageLevel, string.Empty);
		}else{
			buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Building/building_" + 31 + "_" + 1, string.Empty);
		}
		
		var serverTime = Service.ServerTime;
		
		// State 0 counts the build duration from the start time; every other state uses the sale
		// duration.
		if(selectBb.Tbl.buildingState == 0){
			finish = selectBb.Tbl.startDatetime.AddSeconds (selectBb.mst.buildTime);
		}else{
			finish = selectBb.Tbl.startDatetime.AddSeconds (selectBb.mst.saleTime);
		}
		
		var tempTime = finish - serverTime;
		// Remaining seconds over seconds per jewel, truncated, plus one: 125 s left at a rate of
		// 60 gives 2 + 1 = 3 jewels.
		needJewel =  (int)((float)tempTime.TotalSeconds / Define.TIME_PER_JEWEL) + 1;
		needVolume.text = needJewel.ToString ();
		Open ();
	}

	private void Update ()
	{
		var serverTime = Service.ServerTime;
		var timeSpan = finish - serverTime;
		var totalTime = (float)timeSpan.TotalSeconds;
		needJewel = (int)(totalTime / Define.TIME_PER_JEWEL) + 1;
		needVolume.text = needJewel.ToString ();
		
		// The price above uses the unclamped value; only the countdown is held at zero. 90061 s
		// splits into 1 d, 1 h, 1 m, 1 s and shows as "1d 1h 1m 1s", leaving out zero days, hours
		// or minutes.
		if(totalTime < 0) totalTime = 0f;
		
		var day = (int)totalTime / (24 * 60 * 60);
		var hour = (int)totalTime % (24 * 60 * 60) / (60 * 60);
		var min = (int)totalTime % (60 * 60) / 60;
		var second = (int)totalTime % 60;
		
		time.text = string.Empty;
		if (day > 0){
			time.text += day + "d ";
		}
		
		if (hour > 0){
			time.text += hour + "h ";
		}
		
		if (min > 0){
			time.text += min + "m ";
		}
		time.text += second + "s";
		
		if (serverTime >= finish) {
			Close ();
		}
	}
	
	public void DoFast ()
	{
		// Too few jewels: on shop close SetBuilding runs again to refresh the price and reopen
		// this dialog.
		if (CityDataManager.User.jewel < needJewel) {
			sd.SetCloseAction (delegate() {
				SetBuilding (selectBb);
				sd.RemoveCloseAction(); 
			});
			sd.Open (0);
			return;
		}
		
		// Blocks a second request while one is in flight; only states 0 and 3 send anything.
		if (isConnecting) return;
		if(selectBb.Tbl.buildingState == 0){
			isConnecting = true;
			Service.Execute<UserBuildingJo> (ServiceAuthor.Cytevel,
			                             Cytevel.SkipBuild,
			                             new int?[]{selectBb.Tbl.id},
			                             null, null,
			                             ResultSkipBuild,
			                             () => {Debug.Log("Failure");}
			);
		}else if(selectBb.Tbl.buildingState == 3){
			isConnecting = true;
			Service.Execute<UserBuildingJo> (ServiceAuthor.Cytevel,
			                             Cytevel.SkipSaleBuilding,
			                             new int?[]{selectBb.Tbl.id},
			                             null, null,
			                             ResultSkipSaleBuilding,
			                             () => {Debug.Log("Failure");}
			);
		}
	}
	
	private void ResultSkipBuild (UserBuildingJo _ub)
	{
		isConnecting = false;
		
		selectBb.FinishConstruction ();
		
		Close ();
	}
	
	private void ResultSkipSaleBuilding (UserBuildingJo _ub)
	{
		isConnecting = false;
		
		// The returned record replaces the building's table before it is reloaded.
		selectBb.Tbl = _ub.building;
		selectBb.LoadBuilding ();
		
		Close ();
	}
}
