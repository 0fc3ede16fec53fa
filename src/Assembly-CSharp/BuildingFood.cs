/*
 * Runs a food building's menu cycle: selecting the menu also starts the action through bu, and
 * finishing it saves the user's food total and sends the server request that completes the
 * building menu. The reply updates the building row, passes any returned units to BuildingHouse,
 * shows the food gained as floating text and flies pooled food icons from the building to the food
 * counter.
 */
using System;
using UnityEngine;

public class BuildingFood : BuildingBase
{
	/// <summary>
	/// Holds the food total taken just before the finish request, then the gain once the reply has
	/// been handled.
	/// </summary>
	private int objectNum;

	public BuildingFood()
	{
	}

	public override void SelectMenu()
	{
		base.SelectMenu();
		bu.StartAction();
	}

	public override void StartAction(MstBuildingMenuDto _bm)
	{
		base.StartAction(_bm);
	}

	public override void FinishAction()
	{
		base.FinishAction();
		this.objectNum = CityDataManager.User.food;
		Service.Execute<FinishBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.FinishBuildingMenu, new int?[] { this.Tbl.id }, null, null, new System.Action<FinishBuildingMenuResult>(this.ResultFinishBuildingMenuResult), () => Debug.Log("Failure"));
	}

	private void ResultFinishBuildingMenuResult(FinishBuildingMenuResult _fbm)
	{
		// Without a reply the saved total is left as is and nothing is shown.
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
				// Each unit is saved first, because AddUnit reads it back by id to pick its
				// monster prefab.
				BuildingHouse.AddUnit(new int[] { _fbm.unitList[i].id });
			}
		}
		// The gain is the new total minus the one saved in FinishAction, e.g. 120 before and 155
		// after gives 35 and the text "+35".
		this.objectNum = CityDataManager.User.food - this.objectNum;
		this.CreateMoveText(string.Concat("+", this.objectNum.ToString()));
		Debug.Log(string.Concat(this.bm.name, " ゲットォ!!"));
		Sprite sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/food");
		GameObject acquisitionPrefab = Resources.Load<GameObject>("Prefabs/City/AcquisitionObject");
		Vector3 from = Camera.main.WorldToScreenPoint(base.transform.position);
		Vector3 to = this.bu.foodRect.position;
		// Caps the number of flying icons, so a gain of 35 spawns 20; the text above has already
		// shown the full amount.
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

	public override void CreateMonsterPrefab(params int[] _unitIds)
	{
	}
}
