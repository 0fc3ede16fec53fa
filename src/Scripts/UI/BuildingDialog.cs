/*
 * Lists building choices in a slide-in dialog under three categories, and passes the chosen master
 * entry to BuildingCreator. Open reapplies the last category through ClickCategory. Each Sort
 * method walks the building master list and keeps one category. It reuses pooled icons by running
 * index, instantiating more as needed, and hides the rest. For normal buildings it also counts
 * existing buildings per type and looks up each type's limit in the current user-level row, giving
 * both to each icon. Picking an icon creates the building and closes the dialog; closing the coin
 * shop redraws the current category.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class BuildingDialog : DialogPosition {
	[SerializeField] private GameObject content;
	[SerializeField] private GameObject iconPrefab;
	[SerializeField] public BuildingCreator bc;
	/// <summary>
	/// Icon pool shared by all three categories; it only grows, and unused entries are hidden.
	/// </summary>
	private List<BuildingIcon> biList = new List<BuildingIcon>();
	private Vector3 initializePosition = Vector3.zero;
	[SerializeField] private Image buildingButton;
	[SerializeField] private Image decorationButton;
	/// <summary>
	/// Last chosen category index, reapplied by Open and after the coin shop closes.
	/// </summary>
	private int selectOld;
	[SerializeField] private ShopDialog sd;
	
	public override void Initialize(){
		base.Initialize();
		selectOld = 0;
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
	/// Open this instance.
	/// </summary>
	public override void Open() {
		base.Open();
		UINotice.SetNotice(UINoticeType.Building, false);
		// Redraws so owned counts and limits reflect the buildings now placed.
		ClickCategory(selectOld);
		
		if(TutorialManagerBase.isTutorial) {
			//建築対象を選択
			TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
		}
	}
	
	/// <summary>
	/// アイコンをクリックした時の処理.
	/// </summary>
	/// <param name="_data">Data.</param>
	public void ClickIcon(MstBuildingDto _data) {
		bc.CreateBuilding(_data);
		Close();
	}
	
	/// <summary>
	/// Clicks the category.
	/// </summary>
	/// <param name="_idx">Index.</param>
	public void ClickCategory(int _idx) {
		selectOld = _idx;
		// 0 shows buildings, 1 decorations, 2 obstacles; obstacles leave the button tints
		// unchanged, and any other index does nothing.
		switch(_idx) {
			case 0:
				buildingButton.color = Color.white;
				decorationButton.color = new Color (0.4f, 0.4f, 0.4f);
				SortBuilding();
				break;
			case 1:
				decorationButton.color = Color.white;
				buildingButton.color = new Color (0.4f, 0.4f, 0.4f);
				SortDecoration();
				break;
			case 2:
				SortObstacle();
				break;
		}
	}
	
	/// <summary>
	/// Sorts the building.
	/// </summary>
	private void SortBuilding() {
		// num[type - 1] counts owned buildings of types 1 to 8; e.g. two type-3 buildings make
		// num[2] = 2, and other types are not counted.
		int[] num = new int[8];
		List<BuildingBase> bb = bc.LoadBuilding ();
		for (int i = 0, imax = bb.Count; i < imax ; i++) {
			switch(bb[i].mst.type) {
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					num [bb [i].mst.type - 1]++;
					break;
			}
		}
		List<MstBuildingDto> list = CityDataManager.mstBuilding.list;
		// Sorts the shared master list in place, so later readers of that list see this order too.
		list.Sort (MstBuildingDto.CompareFromTypeAndImage);
		// User-level rows are indexed from zero, so level 1 reads row 0.
		MstUserDto userData = CityDataManager.mstUserDtoList[CityDataManager.User.level - 1];
		int loopCount = 0;
		for (int i = 0, imax = list.Count; i < imax; i++) {
			// Only level-1 entries are offered, and types 9 to 11 are skipped, which also keeps
			// num[type - 1] within its eight slots for the types shown.
			if (list [i].level != 1 || list[i].type==9||list[i].type==10||list[i].type==11) {
				continue;
			}
			
			if(list[i].category != 0) {
				continue;
			}
			
			
			GameObject icon;
			BuildingIcon bi;
			// Grows the pool only when more entries pass the filter than there are icons.
			if (biList.Count <= loopCount) {
				icon = Instantiate(iconPrefab);
				bi = icon.GetComponent<BuildingIcon>();
				bi.bd = this;
				biList.Add(bi);
				icon.transform.SetParent(content.transform, false);
			}
			biList[loopCount].gameObject.SetActive(true);
			int unitNum = 0;
			if(list[i].category == 0) {
				switch(list[i].type) {
					case 1: unitNum = userData.food;
						break;
					case 2: unitNum = userData.bed;
						break;
					case 3: unitNum = userData.dig;
						break;
					case 4: unitNum = userData.lesson;
						break;
					case 5: unitNum = userData.dojo;
						break;
					case 6: unitNum = userData.dungeon;
						break;
					case 7: unitNum = userData.blacksmith;
						break;
					case 8: unitNum = userData.wood;
						break;
				}
			}
			// Each icon gets the owned count, the per-type limit taken from the user-level row,
			// and a flag that is true for normal buildings.
			biList[loopCount].SetInfo(list[i], num[list[i].type-1], unitNum, list[i].category==0);
			loopCount++;
		}
		
		// Hides pooled icons left over from a category with more entries.
		for (int i = loopCount, imax = biList.Count; i < imax; i++) {
			biList[i].gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Sorts the decoration.
	/// </summary>
	private void SortDecoration() {
		List<MstBuildingDto> list = CityDataManager.mstBuilding.list;
		list.Sort (MstBuildingDto.CompareFromTypeAndImage);
		int loopCount = 0;
		for (int i = 0, imax = list.Count; i < imax; i++) {
			if(list[i].category != 2) {
				continue;
			}
			
			GameObject icon;
			BuildingIcon bi;
			if (biList.Count <= loopCount) {
				icon = Instantiate(iconPrefab);
				bi = icon.GetComponent<BuildingIcon>();
				bi.bd = this;
				biList.Add(bi);
				icon.transform.SetParent(content.transform, false);
			}
			biList[loopCount].gameObject.SetActive(true);
			// Decorations show no owned count and a fixed limit of 100.
			biList[loopCount].SetInfo(list[i], 0, 100, list[i].category==0);
			loopCount++;
		}
		for (int i = loopCount, imax = biList.Count; i < imax; i++) {
			biList[i].gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Sorts the obstacle.
	/// </summary>
	private void SortObstacle() {
		// No sort here, so obstacles keep whatever order the shared list was last left in.
		List<MstBuildingDto> list = CityDataManager.mstBuilding.list;
		int loopCount = 0;
		for (int i = 0, imax = list.Count; i < imax; i++) {
			if(list[i].category != 1) {
				continue;
			}
			
			GameObject icon;
			BuildingIcon bi;
			if (biList.Count <= loopCount) {
				icon = Instantiate(iconPrefab);
				bi = icon.GetComponent<BuildingIcon>();
				bi.bd = this;
				biList.Add(bi);
				icon.transform.SetParent(content.transform, false);
			}
			biList[loopCount].gameObject.SetActive(true);
			biList[loopCount].SetInfo(list[i], 0, 100, list[i].category==0);
			loopCount++;
		}
		for (int i = loopCount, imax = biList.Count; i < imax; i++) {
			biList[i].gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// コインショップを開く。
	/// </summary>
	public void OpenCoinShop() {
		// When the shop closes, the current category is redrawn; the action then removes itself so
		// it runs only once.
		sd.SetCloseAction(()=>{
			ClickCategory( selectOld );
			sd.RemoveCloseAction();
		});
		sd.Open( 1 );
	}
}
