/*
 * Lists the units tied to one item id as pooled clickable icons, and sends a clicked unit to the
 * unit detail dialog to be removed. Icons are made only when the pool is too small, and pooled
 * icons beyond the current count are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EquipUnitDialog : DialogScale {

	[SerializeField]
	UnitDetailDialog udd;

	[SerializeField]
	private GameObject monsterIconPrefab;
	[SerializeField]
	private GameObject monsterIconContent;

	List<CityMonsterIcon> cmiList = new List<CityMonsterIcon>();

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}

	public void SetInfo (int _tblItemId)
	{
		Debug.Log(_tblItemId);
		List<TblUnitDto> tudl = new List<TblUnitDto>(CityDataManager.LoadTblUnitByArmsId(_tblItemId));
		tudl.Sort(TblUnitDto.CompareList);

		for(int i = 0, cnt = tudl.Count; i < cnt; i++)
		{
			// For example, with 5 pooled icons and 3 units, no new icon is made and icons 3 and 4
			// are hidden by the loop below.
			if(cmiList.Count < i + 1)
			{
				GameObject obj = Instantiate(monsterIconPrefab);
				obj.transform.SetParent(monsterIconContent.transform, false);
				cmiList.Add(obj.GetComponentsInChildren<CityMonsterIcon>(true)[0]);

				cmiList[i].SetClickAction(this.ClickIcon);
			}

			cmiList[i].SetInfo(tudl[i]);
			cmiList[i].SetActive(true);
		}

		for (int i = tudl.Count, cnt = cmiList.Count; i < cnt; i++)
		{
			cmiList[i].SetActive(false);
		}

		this.Open();
	}

	/// <summary>
	/// The icon's unitId is used to look up the unit record, and that record's id goes to
	/// SelectRemoveUnit.
	/// </summary>
	private void ClickIcon(CityMonsterIcon _cmi)
	{
		TblUnitDto tud = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
		udd.SelectRemoveUnit(tud.id);
	}
}
