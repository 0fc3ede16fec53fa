/*
 * Runs the dialog where the player picks which of their units to assign to a building menu action.
 * CreatePrefab builds one icon per master unit once, and SetBuilding fills them from the player's
 * units, greys out ineligible ones and resets the selection. ClickIcon toggles selections up to
 * the required count and enables the execute button only at exactly that count. ClickExecute hands
 * the chosen unit ids to the BuildingUI. The sort control and the stress-recovery dialog both feed
 * back into SetBuilding, so any re-sort or recovery rebuilds the list from current data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SelectUnitDialog : DialogScale
{
	[SerializeField]
	GameObject content;
	[SerializeField]
	GameObject iconPrefab;
	[SerializeField]
	Button executeButton;
	[SerializeField]
	Button stressRecovorButton;
	[SerializeField]
	Text unitNum;
	CityMonsterIcon[] cmis;
	MstBuildingMenuDto selectbm;
	List<int> selectUnit = new List<int>();
	[SerializeField]
	BuildingUI bu;
	int unitNeedCount;
	[SerializeField]
	Text needLevel;
	[SerializeField]
	GameObject warningText;
	[SerializeField]
	CityMonsterSort cityMonsterSort;

	/// <summary>
	/// Remembers the content's starting local position so the list reopens scrolled back to where
	/// it first was.
	/// </summary>
	Vector3 initializePosition = Vector3.zero;
	public override void Initialize()
	{
		base.Initialize();
		if (cityMonsterSort != null)
			cityMonsterSort.SetOnValueChengeAction(SortFromSortDialog);
	}
	protected override void OnEnable()
	{
		// While the base class's initialize flag is set the position is recorded; on every later
		// enable it is restored.
		if (initialize)
			initializePosition = content.gameObject.transform.localPosition;
		else
			content.gameObject.transform.localPosition = initializePosition;

		base.OnEnable();
	}
	public override void CreatePrefab()
	{
		base.CreatePrefab();
		// Icons are created only once and reused. The array is sized to the master unit list, not
		// to the player's current units.
		if (cmis == null)
		{
			List<MstUnitDto> mstUnitList = CityDataManager.mstUnit.list;
			cmis = new CityMonsterIcon[mstUnitList.Count];
			for (int i = 0, count = mstUnitList.Count; i < count; i++)
			{
				GameObject iconObject = Instantiate<GameObject>(iconPrefab);
				iconObject.transform.SetParent(content.transform, false);
				// The search includes inactive children, and the first match is taken. SetBuilding
				// later toggles this icon's parent object to show it.
				cmis[i] = iconObject.GetComponentsInChildren<CityMonsterIcon>(true)[0];
				cmis[i].SetClickAction(ClickIcon);
				iconObject.SetActive(false);
			}
		}
	}

	BuildingBase bb;
	int buildingNum;
	/// <summary>
	/// ユニット選択ダイアログ開く
	/// </summary>
	public void SetBuilding(BuildingBase _bb, MstBuildingMenuDto _bm, int _buildingNum = 1)
	{
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();

		bb = _bb;
		selectbm = _bm;
		buildingNum = _buildingNum;
		selectUnit.Clear();

		// The required count scales with the number of buildings. For example, a menu needing 2
		// units used with _buildingNum 3 requires 6 selections.
		unitNeedCount = selectbm.unitNeedCount * _buildingNum;

		unitNum.text = selectUnit.Count.ToString() + "/" + unitNeedCount.ToString();
		// With a fresh, empty selection this is false unless the required count is zero.
		executeButton.interactable = (selectUnit.Count == unitNeedCount);

		List<TblUnitDto> units = CityDataManager.userUnit.list;
        if (cityMonsterSort != null)
            cityMonsterSort.Sort(units);
        else
            units.Sort(TblUnitDto.CompareList);

		if (cmis == null)
			CreatePrefab();

		for (int i = 0, count = units.Count; i < count; i++)
		{
			cmis[i].SetInfoBuildingMenu(units[i]);
			cmis[i].transform.parent.gameObject.SetActive(true);

			cmis[i].SetCheck(false);
            //ストレスが溜まっていたら
            if((units[i].stress >= 100 && _bb.mst.type != (int)BuildingType.Product && _bb.mst.type != (int)BuildingType.Downloadble) ||
                units[i].level < _bm.unitNeedLevel || units[i].buildingId != 0)
            {
                cmis[i].SetCover(true);
            }else
            {
                cmis[i].SetCover(false);
            }
		}

		if (_bm.unitNeedLevel > 0)
		{
            if (CityDataManager.Language == Language.English)
            {
                needLevel.text = "Monster\nrequire Lv." + _bm.unitNeedLevel.ToString();
            }
            else
            {
                needLevel.text = "モンスター\n必要Lv." + _bm.unitNeedLevel.ToString();
            }
			needLevel.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			needLevel.transform.parent.gameObject.SetActive(false);
		}

		if (stressRecovorButton)
		{
			stressRecovorButton.gameObject.SetActive(CityDataManager.unitStressRecoverDialog.HaveRecoverItem());
		}

		Open();
	}

	public void OpenStressRecoverDialog()
	{
		// Removing first keeps repeated opens from stacking duplicate InfoUpdate listeners on the
		// close event.
		CityDataManager.unitStressRecoverDialog.closeEvent.RemoveListener(InfoUpdate);
		CityDataManager.unitStressRecoverDialog.closeEvent.AddListener(InfoUpdate);
		CityDataManager.unitStressRecoverDialog.Open();
	}

	public void InfoUpdate()
	{
		// Rebuilding with the stored arguments refreshes stress and cover states, but it also
		// clears the current selection.
		SetBuilding(bb, selectbm, buildingNum);
	}

    private void ClickIcon(CityMonsterIcon _cmi)
    {
        TblUnitDto tblUnitDto = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
        // A selected unit is unchecked. An unselected one is added only while there is room, so
        // clicks beyond the required count are ignored.
        if (selectUnit.IndexOf(tblUnitDto.id) > -1)
        {
            selectUnit.Remove(tblUnitDto.id);
            _cmi.SetCheck(false);
        }
        else
        {
			if (unitNeedCount > selectUnit.Count)
			{
				selectUnit.Add(tblUnitDto.id);
				_cmi.SetCheck(true);
			}
        }
        unitNum.text = selectUnit.Count.ToString() + "/" + unitNeedCount.ToString();
        executeButton.interactable = (selectUnit.Count == unitNeedCount);
    }

    public void ClickExecute()
    {
        bu.DoAction(selectUnit.ToArray());
    }

	public void SortFromSortDialog()
	{
		if (cityMonsterSort == null)
			return;

		// The ids of icons whose ActiveCheck returns true are saved before SetBuilding clears the
		// selection.
		List<int> sortUnit = new List<int>();

		for (int i = 0, count = cmis.Length; i < count; i++)
		{
			if (cmis[i].ActiveCheck() == true)
			{
				sortUnit.Add(cmis[i].unitId);
			}
		}
		SetBuilding(bb, selectbm, buildingNum);
		cityMonsterSort.Refine(cmis);

		// Each saved unit is then re-selected through ClickIcon, so the count label, the button
		// state and the selection cap are all applied again.
		selectUnit.Clear();
		bool noneDisplay = true;
		for (int i = 0, count = cmis.Length; i < count; i++)
		{
			if (cmis[i].ActiveSelf() == true)
			{
				noneDisplay = false;
			}

			cmis[i].SetCheck(false);
			if (sortUnit.Contains(cmis[i].unitId))
			{
				ClickIcon(cmis[i]);
			}
		}
		if (warningText != null)
		{
			// The warning shows when no icon is active after refinement.
			warningText.SetActive(noneDisplay);
		}
	}

	public override void Open()
	{
		base.Open();

		if(cityMonsterSort!=null)
		cityMonsterSort.Open();
	}
	public override void Close()
	{
		base.Close();
		if(cityMonsterSort != null)
		cityMonsterSort.Close();
	}
}
