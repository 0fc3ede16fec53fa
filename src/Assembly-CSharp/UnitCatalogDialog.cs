/*
 * Shows the user's units as a grid of pooled icons whose content and click handling depend on the
 * building the catalog was opened for. CreatePrefab builds one icon per master unit. Sort orders
 * the user's units, using the sort panel when one is assigned, fills the first icons and hides the
 * rest. The sort panel's change callback re-sorts, filters the icons and shows a warning when none
 * remain. The stress recovery dialog re-sorts the list when it closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitCatalogDialog : DialogScale
{
	[SerializeField] GameObject content;
	[SerializeField] GameObject iconPrefab;

	CityMonsterIcon[] cmis;
	[SerializeField] UnitDetailDialog udd;

	BuildingType type = BuildingType.Bed;

	[SerializeField] Button stressRecovorButton;

	[SerializeField] GameObject warningText;
	[SerializeField] CityMonsterSort cityMonsterSort;

	Vector3 initializePosition = Vector3.zero;

	public override void Initialize()
	{
		// On the first initialization the content's starting position is recorded; on later ones
		// the content is moved back to it, so a reopened list starts from that recorded position.
		if (initialize)
		{
			initializePosition = content.gameObject.transform.localPosition;
		}
		else
		{
			content.gameObject.transform.localPosition = initializePosition;
		}
		base.Initialize ();
		if (cityMonsterSort != null)
		{
			cityMonsterSort.SetOnValueChengeAction (SortFromSortDialog);
		}
	}

	protected override void OnEnable()
	{
		if (initialize)
		{
			initializePosition = content.gameObject.transform.localPosition;
		}
		else
		{
			content.gameObject.transform.localPosition = initializePosition;
		}
		base.OnEnable ();
		UINotice.SetNotice(UINoticeType.Unit, false);
		if (stressRecovorButton) {
			stressRecovorButton.gameObject.SetActive (false);
		}
		Sort ();
	}

	public void Sort()
	{
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck ();

		// Icons exist only after CreatePrefab; until then, only the stress check runs.
		if (cmis == null)
		{
			return;
		}
		var list = CityDataManager.userUnit.list;
		if (cityMonsterSort != null)
		{
			cityMonsterSort.Sort (list);
		}
		else
		{
			list.Sort (TblUnitDto.CompareList);
		}
		// Icons are indexed by list position, so the user's unit count must not exceed the master
		// unit count that sized cmis.
		for (int i = 0, max = list.Count; i < max; ++i)
		{
			switch (type) {
			// In building menus, units already placed in a building or with stress of 100 or more
			// are covered.
			case BuildingType.TrainingCenter:
				cmis [i].SetInfoBuildingMenu (list [i]);
				cmis [i].SetCover (list [i].buildingId > 0 || list[i].stress >= 100.0f);
				if (stressRecovorButton) {
					stressRecovorButton.gameObject.SetActive (CityDataManager.unitStressRecoverDialog.HaveRecoverItem ());
				}
				break;
			case BuildingType.Dojo:
				cmis [i].SetInfoBuildingMenu (list [i]);
				cmis [i].SetCover (list [i].buildingId > 0 || list[i].stress >= 100.0f);
				if (stressRecovorButton) {
					stressRecovorButton.gameObject.SetActive (CityDataManager.unitStressRecoverDialog.HaveRecoverItem ());
				}
				break;
			default:
				cmis [i].SetInfo (list [i]);
				cmis [i].SetCover (false);
				break;
			}
			cmis [i].transform.parent.gameObject.SetActive (true);
			cmis [i].SetClickAction (ClickIcon);
		}
		// Leftover icons beyond the user's units are hidden by disabling their parent object.
		for (int i = list.Count, max = cmis.Length; i < max; ++i)
		{
			cmis [i].transform.parent.gameObject.SetActive (false);
		}
	}

	public void SortFromSortDialog()
	{
		if (cityMonsterSort == null)
		{
			return;
		}
		Sort ();
		cityMonsterSort.Refine (cmis);
		bool isSortOut = true;
		for (int i = 0, max = cmis.Length; i < max; ++i)
		{
			if (cmis [i].ActiveSelf ())
			{
				isSortOut = false;
			}
		}
		if (warningText != null)
		{
			warningText.SetActive (isSortOut);
		}
	}

	public void OpenStressRecoverDialog()
	{
		// Removing the listener first keeps Sort from being registered twice when this dialog is
		// opened repeatedly.
		CityDataManager.unitStressRecoverDialog.closeEvent.RemoveListener (Sort);
		CityDataManager.unitStressRecoverDialog.closeEvent.AddListener (Sort);
		CityDataManager.unitStressRecoverDialog.Open ();
	}

    public override void CreatePrefab()
	{
		base.CreatePrefab ();
		if (cmis == null)
		{
			var list = CityDataManager.mstUnit.list;
			cmis = new CityMonsterIcon[list.Count];
			for (int i = 0, max = list.Count; i < max; ++i)
			{
				var newObject = Instantiate (iconPrefab);
				newObject.transform.SetParent (content.transform, false);
				// Takes the first CityMonsterIcon found under the new object, including inactive
				// children.
				cmis [i] = newObject.GetComponentsInChildren<CityMonsterIcon> (true) [0];
				newObject.SetActive (false);
			}
		}
	}

	public void OpenFromUI()
	{
		// Food falls into Sort's default case, which gives plain icons with no cover.
		type = BuildingType.Food;
		Open ();
	}

	public void Open(BuildingType _type)
	{
		type = _type;
		Open ();
	}
	public override void Open ()
	{
		base.Open ();
		if (cityMonsterSort != null)
		{
			cityMonsterSort.Open ();
		}
	}

	void ClickIcon(CityMonsterIcon _cmi)
	{
		var tud = CityDataManager.LoadTblUnitFromUnitId (_cmi.unitId);
		if (type == BuildingType.Dojo)
		{
			udd.SetUnitInDojo (tud);
		}
		else if(type == BuildingType.TrainingCenter)
		{
			udd.SetUnitInLesson (tud);
		}
		else
		{
			udd.SetUnit (tud);
		}
		udd.Open ();

	}
    public override void Close()
    {
        base.Close();
        if (cityMonsterSort != null)
        {
            cityMonsterSort.Close();
        }
    }
}
