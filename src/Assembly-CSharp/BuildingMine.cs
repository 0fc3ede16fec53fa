/*
 * Runs a mine building's menu cycle much like the food building, but with coin. Selecting the menu
 * opens unit selection, and the chosen units appear as icons under iconContent. Finishing saves
 * the coin total, asks the server to finish the menu, and on the reply updates the building row,
 * passes the returned units to BuildingHouse and shows the coins gained as floating text and
 * flying coin icons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingMine : BuildingBase
{
	[SerializeField]
	private GameObject iconContent;

	[SerializeField]
	private GameObject iconPrefab;

	private int objectNum;

	public BuildingMine()
	{
	}

	/// <summary>
	/// Destroys every icon child except the first one, which is never removed.
	/// </summary>
	protected override void DeleteMonsterPrefab()
	{
		for (int i = this.iconContent.transform.childCount - 1; i >= 1; i--)
		{
			UnityEngine.Object.DestroyObject(this.iconContent.transform.GetChild(i).gameObject);
		}
	}

	public override void FinishAction()
	{
		base.FinishAction();
		// Saved so the reply handler can work out the gain.
		this.objectNum = CityDataManager.User.coin;
		Service.Execute<FinishBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.FinishBuildingMenu, new int?[] { this.Tbl.id }, null, null, new System.Action<FinishBuildingMenuResult>(this.ResultFinishBuildingMenuResult), () => Debug.Log("Failure"));
	}

	private void ResultFinishBuildingMenuResult(FinishBuildingMenuResult _fbm)
	{
		if (_fbm == null)
		{
			return;
		}
		if (_fbm.building != null)
		{
			this.Tbl = _fbm.building;
		}
		if (_fbm.unitList != null)
		{
			for (int i = 0; i < _fbm.unitList.Count; i++)
			{
				CityDataManager.UpdateTblUnit(_fbm.unitList[i]);
				BuildingHouse.AddUnit(new int[] { _fbm.unitList[i].id });
			}
		}
		// The gain is the new coin total minus the saved one, e.g. 500 before and 530 after shows
		// "+30"; the flying coins below are capped at 20.
		this.objectNum = CityDataManager.User.coin - this.objectNum;
		this.CreateMoveText(string.Concat("+", this.objectNum.ToString()));
		Sprite sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/coin");
		GameObject acquisitionPrefab = Resources.Load<GameObject>("Prefabs/City/AcquisitionObject");
		Vector3 from = Camera.main.WorldToScreenPoint(base.transform.position);
		Vector3 to = this.bu.coinRect.position;
		if (this.objectNum > 20)
		{
			this.objectNum = 20;
		}
		for (int j = 0; j < this.objectNum; j++)
		{
			GameObject acquisition = ObjectPool.instance.GetGameObject(acquisitionPrefab);
			acquisition.transform.SetParent(this.timerArea.transform, false);
			acquisition.transform.SetLocalScale(1f);
			acquisition.GetComponent<AcquisitionObject>().SetStart(sprite, from, to, UnityEngine.Random.Range(0.75f, 1.5f));
		}
	}

	public override void SelectMenu()
	{
		base.SelectMenu();
		this.bu.SelectUnit();
	}

	public override void StartAction(MstBuildingMenuDto _bm)
	{
		base.StartAction(_bm);
	}

	public override void CreateMonsterPrefab(int[] _unitIds)
	{
		// Does nothing when no ids are given or icons beyond the first child are already present,
		// so icons are not added twice.
		if (_unitIds == null || _unitIds.Length == 0 || this.iconContent.transform.childCount > 1)
		{
			return;
		}
		for (int i = 0; i < _unitIds.Length; i++)
		{
			TblUnitDto tblUnitDto = CityDataManager.LoadTblUnitFromId(_unitIds[i]);
			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(tblUnitDto.unitId);
			GameObject icon = UnityEngine.Object.Instantiate<GameObject>(this.iconPrefab);
			icon.SetActive(true);
			icon.transform.SetParent(this.iconContent.transform, false);
			icon.transform.SetLocalScale(1f);
			// Uses the first ObtainItemIcon found, including inactive ones.
			icon.GetComponentsInChildren<ObtainItemIcon>(true)[0].SetInfo(3, mstUnitDto.id, 0);
		}
	}
}
