/*
 * Shows a slide-in dialog with one blacksmith weapon icon per arms master entry, and asks the
 * server to start the chosen weapon's menu. SetBuilding fills the icons and opens the dialog.
 * OpenFromItemBox does the same for the first blacksmith building, then scrolls to a weapon. An
 * icon calls ClickIcon, which stores the menu and weapon and passes them to BuildingUI. Execute
 * then posts building, menu, unit and arms ids, and ResultStartBuildingMenu applies the returned
 * building, items and units, starts the action and closes. isConnecting blocks a second request
 * until the success callback clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using uTools;

public class BlacksmithDialog : DialogPosition {
	[SerializeField] private ItemDetailDialog idd;
	[SerializeField] private GameObject content;
	private RectTransform					contentRect;
	[SerializeField] private GameObject iconPrefab;
	private BuildingBase selectBb;
	private MstBuildingMenuDto selectMenu;
	private MstArmsDto selectArms;
	[SerializeField] private BuildingUI bu;
	[SerializeField] private BuildingCreator bc;
	[SerializeField] private Text coinText;
	private BlacksmithIcon[] bsis;
	/// <summary>
	/// Content scroll position, recorded on the first enable and restored on every later enable so
	/// the list reopens at its starting place.
	/// </summary>
	private Vector3 initializePosition = Vector3.zero;
	private int[] unitId;
	private bool isConnecting = false;
	[SerializeField] private ShopDialog sd;
	
	/// <summary>
	/// Horizontal anchor for weapon id 1; spanPosX moves one icon width per id.
	/// </summary>
	private float startPosX { get { return 270f; } }
	private float spanPosX { get { return -250f; } }
	private List<BuildingBase>		blacksmithList;		//鍛冶屋Building格納用.
	private bool							isFromItem;			//Itemからのアクセスか判定用.
	
	public override void Initialize(){
		base.Initialize();
		
		contentRect = content.GetComponent<RectTransform>();
		
	}
	
	//無期限にAwake.
	protected override void OnEnable() {
		if (initialize) {
			initializePosition = content.gameObject.transform.localPosition;
		}
		else {
			content.gameObject.transform.localPosition = initializePosition;
		}
		base.OnEnable();
	}
	
	/// <summary>
	/// ダイアログを開く.
	/// </summary>
	public override void Open() {
		base.Open();
	}
	
	/// <summary>
	/// Prefab生成.
	/// </summary>
	public override void CreatePrefab() {
		base.CreatePrefab();
		if (bsis != null){
			return;
		}
		// One icon per arms master entry, built once; later calls return early because bsis is
		// already set.
		bsis = new BlacksmithIcon[CityDataManager.mstArms.list.Count];
		for (int i = 0, imax = bsis.Length; i < imax; i++) {
			GameObject icon = Instantiate(iconPrefab);
			BlacksmithIcon bsi = icon.GetComponent<BlacksmithIcon>();
			bsi.bsd = this;
			icon.transform.SetParent(content.transform, false);
			bsis[i] = bsi;
		}
	}
	
	/// <summary>
	/// ステータス更新.
	/// </summary>
	public void SetBuilding(BuildingBase _bb){
		
		selectBb = _bb;
		if(bsis == null){
			CreatePrefab();
		}
		if (coinText != null) {
			coinText.text = CityDataManager.User.coin.ToString();
		}
		
		isConnecting = false;
		// Icons and master entries are paired by index, which assumes the list has not grown since
		// CreatePrefab sized bsis.
		MstArmsDto[] lvList = CityDataManager.mstArms.list.ToArray();
		for (int i = 0, imax = lvList.Length; i < imax; i++) {
			bsis[i].SetInfo(lvList[i], _bb);
		}
		
		
		Open();
		// Reset after Open, so a caller that wants item-box mode must set the flag again
		// afterwards, as OpenFromItemBox does.
		isFromItem = false;
	}
	
	/// <summary>
	/// Itemからのアクセス.
	/// </summary>
	/// <param name="_armsId">Arms identifier.</param>
	public void OpenFromItemBox(int _armsId)	{
		
		//鍛冶屋ビルの情報を取得.
		blacksmithList = bc.LoadBlackSmithBuilding();
		
		//鍛冶屋ビルがアクティブなら開いて、選択中の武器へ移動させる.
		if(blacksmithList.Count > 0 && blacksmithList[0].Tbl.buildingState == 1){
			
			SetBuilding(blacksmithList[0]);
			// Scrolls so the requested weapon is in view, e.g. _armsId 3 gives 270 + (-250 × 2) =
			// -230.
			contentRect.anchoredPosition = new Vector2(startPosX + spanPosX * (_armsId - 1), 0f);
			// The dialog is already open from SetBuilding, so DialogPosition.Open returns at once
			// here.
			Open();
			isFromItem = true;
		}
	}
	
	
	/// <summary>
	/// 武器アイコンクリック時の処理.
	/// </summary>
	/// <param name="_menu">Menu.</param>
	/// <param name="_arms">Arms.</param>
	public void ClickIcon(MstBuildingMenuDto _menu, MstArmsDto _arms){
		
		selectMenu = _menu;
		selectArms = _arms;
		// In item-box mode the blacksmith building is passed explicitly; otherwise null is passed.
		bu.SelectMenu(selectMenu, 1, (isFromItem ? blacksmithList[0] : null));
	}
	
	/// <summary>
	/// Execute the specified _unitId.
	/// </summary>
	/// <param name="_unitId">Unit identifier.</param>
	public void Execute(int[] _unitId = null){
		// Drops repeat taps while a request is in flight.
		if(isConnecting) {
			return;
		}
		isConnecting = true;
		
		Nullable<int>[]		param;
		// Kept so the result callback can show these units on the building.
		unitId = _unitId;		//Icon側が参照.
		
		// Layout is building id, menu id, unit ids in order, then arms id; e.g. units {5, 9} give
		// [building, menu, 5, 9, arms].
		if(_unitId == null){
			param = new Nullable<int>[]{
				selectBb.Tbl.id,	//Building Userテーブルid
				selectMenu.id,		//mst_building_menu id
				selectArms.id		//mst_building_arms id
			};
		}
		else{
			
			//param配列を再生生成.
			param = new Nullable<int>[3 + _unitId.Length];
			// Unit ids fill slots from index 2, before the fixed ids are written around them.
			for(int i = 0, imax = _unitId.Length; i < imax; i++){
				param[2 + i] = _unitId[i];
			}
			
			param[0] = selectBb.Tbl.id;
			param[1] = selectMenu.id;
			param[2 + _unitId.Length] = selectArms.id;
			
		}
		
		//BuildingMenu開始.
		Service.Execute<FinishBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.StartBuildingMenu, param,
			null, null, ResultStartBuildingMenu, 
			() => {
				Debug.Log("Failure");
		});
	}
	
	
	/// <summary>
	/// Resultbs the start building menu.
	/// </summary>
	/// <param name="_bbd">Building build data.</param>
	void ResultStartBuildingMenu(FinishBuildingMenuResult _bbd) {
		
		// Clears the request guard once the server has answered.
		isConnecting = false;
		
		//選択していた建物に更新分を代入する.
		selectBb.Tbl = _bbd.building;
		
		//人可動を選択表示する.
		selectBb.CreateMonsterPrefab(unitId);
		
		//アイテム情報を更新.
		CityDataManager.tblItem.SortList = _bbd.itemList;
		
		//育成中のモンスターステータスを更新.
		for (int i = 0, imax = _bbd.unitList.Count; i < imax; i++) {
			// Each returned unit replaces its cached row.
			CityDataManager.UpdateTblUnit(_bbd.unitList[i]);
		}
		
		//選択していた建物を開始する.
		selectBb.StartAction(selectMenu);
		
		//自身を閉じる.
		Close();
		// Unit selection is closed as well, since the menu has started.
		bu.CloseUnitDialog();
		
		//所持金更新してるんだぜ。
		if (coinText != null) {
			// Coin text is refreshed again because the server result may have changed the user's
			// coins.
			coinText.text = CityDataManager.User.coin.ToString();
		}
	}
	
	/// <summary>
	/// 所持金を更新したいとき用
	/// </summary>
	public void CoinTextUpdate() {
		if (coinText != null) {
			coinText.text = CityDataManager.User.coin.ToString();
		}
	}
	
	/// <summary>
	/// Clicks the icon.
	/// </summary>
	/// <param name="_armsId">Identifier.</param>
	public void ClickIcon(int _armsId) {
		// Overload taking only an id: shows the weapon's details as a blacksmith item.
		idd.SetInfo((int)ItemDataManager.ItemType.BlacksmithItem, _armsId);
	}
	/// <summary>
	/// コインショップを開く。
	/// </summary>
	public void OpenCoinShop() {
		// When the shop closes, the icons and coins are refreshed for the same building; the
		// action then removes itself so it runs only once.
		sd.SetCloseAction(()=>{
			SetBuilding( selectBb );
			sd.RemoveCloseAction();
		});
		sd.Open( 1 );
	}
}
