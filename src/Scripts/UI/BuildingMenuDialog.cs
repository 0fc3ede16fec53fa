/*
 * Lists a building type's menus and starts the chosen one on one or more buildings of that type in
 * a single server call. SetBuilding hides all pooled icons, then shows one per menu for the type.
 * ClickIcon collects active buildings of high enough level into bbList and caps their count by the
 * idle units that qualify. It then either asks BuildingProductionDialog for a count or goes
 * straight to BuildingUI with one; SetUseBuildingNum stores that choice. Execute posts the ids;
 * ResultStartBuildingMenu applies the results in bbList order, splits the units evenly across
 * buildings, closes the dialogs and tweens toward the first building.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using uTools;

public class BuildingMenuDialog : DialogPosition {
	[SerializeField] private Text title;
	[SerializeField] private GameObject content;
	[SerializeField] private GameObject iconPrefab;
	private List<BuildingMenuIcon> bmis = new List<BuildingMenuIcon>();
	private BuildingBase selectBb;
	private MstBuildingMenuDto selectMenu;
	[SerializeField] private BuildingUI bu;
	[SerializeField] private BuildingCreator bc;
	[SerializeField] private BuildingProductionDialog bpd;
	/// <summary>
	/// Sorted, filtered buildings for the chosen menu; Execute sends the ids of the first
	/// useBuildingNum entries, and the result is matched to them by index.
	/// </summary>
	private List<BuildingBase> bbList = new List<BuildingBase>();
	private int useBuildingNum;
	[SerializeField] private uTweenPosition tween;
	private Vector3 initializePosition = new Vector3();
	/// <summary>
	/// Blocks repeat Execute calls until a result arrives.
	/// </summary>
	private bool isExecute = false;
	[SerializeField] private ShopDialog sd;
	
	public override void Initialize(){
		base.Initialize();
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
	/// Prefab生成.
	/// </summary>
	public override void CreatePrefab() {
		base.CreatePrefab();
	}
	
	/// <summary>
	/// ステータス更新.
	/// </summary>
	public void SetBuilding(BuildingBase _bb){
		selectBb = _bb;
		if (title != null) {
			title.text = BuildingTypeExt.DisplayName((BuildingType)selectBb.mst.type);
		}
		
		// Hides every pooled icon first, so a type with fewer menus leaves none of the old icons
		// visible.
		foreach(BuildingMenuIcon bmi in bmis) {
			bmi.gameObject.SetActive(false);
		}
		MstBuildingMenuDto[] menuList = CityDataManager.GetMenuFromType(selectBb.mst.type);
		for(int i = 0, imax = menuList.Length; i < imax; i++) {
			if (bmis.Count <= i) {
				GameObject icon = Instantiate(iconPrefab);
				BuildingMenuIcon bmi = icon.GetComponent<BuildingMenuIcon>();
				bmi.bmd = this;
				icon.transform.SetParent(content.transform, false);
				bmis.Add(bmi);
			}
			bmis[i].gameObject.SetActive(true);
			bmis[i].SetInfo(menuList[i], _bb);
		}
		isExecute = false;
		Open();
	}
	
	/// <summary>
	/// メニューをクリックした時の処理.
	/// </summary>
	/// <param name="_data">Data.</param>
	public void ClickIcon(MstBuildingMenuDto _data) {
		selectMenu = _data;
		List<BuildingBase> buildingList = bc.LoadBuildingFromType(selectBb.mst.type);
		// Sorted with CompareBuilding, so that order decides which buildings are used first.
		buildingList.Sort(BuildingCreator.CompareBuilding);
		bbList.Clear();
		for(int i = 0, imax = buildingList.Count; i < imax; i++){
			// Only buildings in state 1 whose level meets the menu's building level qualify.
			if (buildingList [i].Tbl.buildingState == 1 && buildingList[i].mst.level >= selectMenu.buildingLevel) {
				bbList.Add (buildingList [i]);
			}
		}
		
		int maxBuildingNum = bbList.Count;
		
		// Idle units are counted only when more than one building qualifies; e.g. 3 buildings and
		// 2 idle units cap the count at 2.
		if (maxBuildingNum > 1) {
			int selectableUnitNum = CountSelectableUnits (_data, 1);
			if (selectableUnitNum < maxBuildingNum) {
				maxBuildingNum = selectableUnitNum;
			}
		}
		
		if(maxBuildingNum > 1) {
			bpd.SetInfo(selectMenu, maxBuildingNum);
		}
		else {
			// With zero or one building, one is used and unit selection opens directly.
			useBuildingNum = 1;
			bu.SelectMenu(selectMenu, 1);
		}
	}
	
	
	private int CountSelectableUnits(MstBuildingMenuDto _bm, int _buildingNum = 1){
		//所持ユニットをカウント.
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
		List<TblUnitDto> unitList = CityDataManager.userUnit.list;
		int num = 0;
		for (int i = 0, imax = unitList.Count; i < imax; i++) {
			// A unit counts if its stress is below 100 (ignored for building types 2 and 9), its
			// level meets the menu's need and it has no building id.
			if (!(unitList[i].stress < 100d || _bm.buildingType == 2 || _bm.buildingType == 9) 		//ストレスオーバーは不可(建物種別2,9を除く)
					|| unitList[i].level < _bm.unitNeedLevel || unitList[i].buildingId != 0) {		// モンスターLvが足りない		//施設に配属されてる
				continue;
			}
			num++;
		}
		return num;
	}
	
	
	/// <summary>
	/// 施設追加数選択.
	/// </summary>
	/// <param name="_num">数.</param>
	public void SetUseBuildingNum(int _num) {
		useBuildingNum = _num;
		bu.SelectMenu(selectMenu, _num);
	}
	
	/// <summary>
	/// Execute the specified unitId.
	/// </summary>
	/// <param name="unitId">Unit identifier.</param>
	public void Execute(int[] unitId = null){
		
		if(isExecute) {
			return;
		}
		isExecute = true;
		
		// Layout is menu id, building count, building ids, then unit ids; e.g. menu 10, buildings
		// 4 and 7, units 1 and 2 give [10, 2, 4, 7, 1, 2].
		List<Nullable<int>> paramList = new List<Nullable<int>>();
		
		//メニューids.
		paramList.Add(selectMenu.id);
		
		//使用施設数.
		paramList.Add(useBuildingNum);
		
		//使用する施設ids.
		for (int i = 0; i < useBuildingNum; i++) {
			// Needs useBuildingNum to be no larger than bbList.Count.
			paramList.Add(bbList[i].Tbl.id);
		}
		
		//人ids.
		if(unitId != null) {
			for (int i = 0, imax = unitId.Length; i < imax; i++) {
				paramList.Add (unitId [i]);
			}
		}
		
		//施設メニュー開始.
		Service.Execute<MultiBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.StartMultiBuildingMenu, paramList.ToArray(),
			null, null, true, ResultStartBuildingMenu, 
			() => {
				Debug.Log("Failure");
		});
	}
	
	/// <summary>
	///	結果:選択した施設メニューを開始.
	/// </summary>
	/// <param name='_mbmr'>
	/// _building.
	/// </param>
	private void ResultStartBuildingMenu(MultiBuildingMenuResult _mbmr) {
		isExecute = false;
		
		//育成中のモンスターステータスを更新.
		if (_mbmr.unitList != null && _mbmr.unitList.Count > 0) {
			for (int i = 0, imax = _mbmr.unitList.Count; i < imax; i++) {
				CityDataManager.UpdateTblUnit(_mbmr.unitList[i]);
			}
		}
		
		//選択していた建物に更新分を代入して、開始を取る.
		if (_mbmr.buildingList != null && _mbmr.buildingList.Count > 0) {
			for (int i = 0, imax = _mbmr.buildingList.Count; i < imax; i++) {
				// Returned building rows are paired with bbList by index and each one starts the
				// selected menu.
				bbList[i].Tbl = _mbmr.buildingList[i];
				bbList[i].StartAction(selectMenu);
				
				//人可動を選択表示する.
				if (_mbmr.unitList != null && _mbmr.unitList.Count > 0) { 
					// Units are split evenly by integer division; e.g. 6 units over 3 buildings
					// gives 2 each, and building 1 gets units at indexes 2 and 3.
					int[]	unitLists = new int[_mbmr.unitList.Count / _mbmr.buildingList.Count];		//Dialogから渡ってこないのでここで蓄積する用.
					for (int j = 0, jmax = unitLists.Length; j < jmax; j++) {
						unitLists [j] = _mbmr.unitList [j + i * (_mbmr.unitList.Count / _mbmr.buildingList.Count)].id;
					}
					bbList[i].CreateMonsterPrefab(unitLists);
				}
			}
		}
		
		//自身を閉じる.
		Close();
		bu.CloseUnitDialog();
		// The production-count dialog is closed too, in case it was used.
		bpd.Close();
		
		tween.from = tween.transform.position;
		// Moves the tween from its current position to the first started building.
		tween.to = bbList[0].transform.position;
		tween.RePlay(PlayDirection.Forward);
		
		// During the tutorial, starting a menu moves to the next step.
		if(TutorialManagerBase.isTutorial) {
			//施設メニューを開始
			TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
		}
	}
	/// <summary>
	/// コインショップを開く。
	/// </summary>
	public void OpenCoinShop() {
		// When the shop closes, the menu list is rebuilt for the same building; the action then
		// removes itself so it runs only once.
		sd.SetCloseAction(()=>{
			SetBuilding(selectBb);
			sd.RemoveCloseAction();
		});
		sd.Open( 1 );
	}
}
