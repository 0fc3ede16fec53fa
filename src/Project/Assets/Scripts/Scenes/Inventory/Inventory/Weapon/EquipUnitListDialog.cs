/*
 * Shows the units that have a given item equipped, or a supplied list of units, as clickable
 * icons. When there are none, it shows a warning and greys the background. A click sends the
 * chosen unit and the stored detail tab to the item dialog and closes this one. Icons come from a
 * pool that grows on demand and hides entries left over from earlier calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EquipUnitListDialog : DialogScale {
	
	[SerializeField]
	private ItemDialog iDialog;
	
	[SerializeField]
	private GameObject monsterIconPrefab;
	[SerializeField]
	private GameObject monsterIconContent;
	
	[SerializeField]
	private GameObject warning;
	[SerializeField]
	private Image back;
	
	private List<CityMonsterIcon> cmiList = new List<CityMonsterIcon>();

	/// <summary>
	/// Tab passed on click. It keeps its value between calls and starts at Status.
	/// </summary>
	private UnitDetailDialog.RightTab unitDetailTab = UnitDetailDialog.RightTab.Status;

	public override void Initialize ()
	{
		base.Initialize ();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	
	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}
	
	public void SetInfo (TblItemDto tid)
	{
		var itemId = tid.id;
		var tudList = new List<TblUnitDto> (CityDataManager.LoadTblUnitByEquipedItem (itemId));
		tudList.Sort (TblUnitDto.CompareList);

		for (int i = 0, max = tudList.Count; i < max; i++) {
			if(cmiList.Count <= i){
				var clone = Instantiate (monsterIconPrefab);
				clone.transform.SetParent(monsterIconContent.transform, false);
				// Searches inactive children too and takes the first CityMonsterIcon found.
				cmiList.Add(clone.GetComponentsInChildren<CityMonsterIcon>(true)[0]);
				cmiList[i].SetClickAction(ClickIcon);
			}
			cmiList[i].SetInfo(tudList[i]);
		
			cmiList[i].SetActive(true);
		}
		for (int i = tudList.Count, max = cmiList.Count; i < max; i++) {
			cmiList[i].SetActive(false);
		}
		
		bool noneEquip = (tudList == null) || !(tudList.Count > 0);
		warning.SetActive (noneEquip);

		back.color = (noneEquip)? Color.gray : Color.white;

		// Item type 8 selects Arms and type 6 selects Skill. Any other type keeps the tab set by
		// the previous call.
		if(tid.mstType == 8){
			unitDetailTab = UnitDetailDialog.RightTab.Arms;
		}else if(tid.mstType == 6){
			unitDetailTab = UnitDetailDialog.RightTab.Skill;
		}
		Open ();
	}
	
	/// <summary>
	/// Sorts the caller's list in place. A null list skips the icon update, so earlier icons stay
	/// as they were, and the warning is shown.
	/// </summary>
	public void SetInfo (List<TblUnitDto> tuds)
	{
		
		if (tuds != null) {
			tuds.Sort (TblUnitDto.CompareList);
			for (int i = 0, max = tuds.Count; i < max; i++) {
				if(cmiList.Count <= i){
					var clone = Instantiate (monsterIconPrefab);
					clone.transform.SetParent(monsterIconContent.transform, false);
					cmiList.Add(clone.GetComponentsInChildren<CityMonsterIcon>(true)[0]);
					cmiList[i].SetClickAction(ClickIcon);
				}
				cmiList[i].SetInfo(tuds[i]);					
				cmiList[i].SetActive(true);
			}
			for (int i = tuds.Count, max = cmiList.Count; i < max; i++) {
				cmiList[i].SetActive(false);
			}
		}
		
		bool noneEquip = (tuds == null) || !(tuds.Count > 0);
		warning.SetActive (noneEquip);
		back.color = (noneEquip)? Color.gray : Color.white;

		unitDetailTab = UnitDetailDialog.RightTab.Skill;
		Open ();
	}
	
	private void ClickIcon (CityMonsterIcon _cmi)
	{
		// The unit is reloaded by the icon's unitId instead of being taken from the list.
		iDialog.GoUnitDitailDialog (CityDataManager.LoadTblUnitFromUnitId (_cmi.unitId), unitDetailTab);
		Close();
	}
}
