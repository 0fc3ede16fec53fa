/*
 * Fishing building: on its first enable outside a running action, it shows a notice until the
 * fishing tutorial flag is stored. Action times are scaled by `GetAbilityTimeDownRate(24)`.
 * Finishing reports to the server and restores units and items. Its monsters are laid out
 * diagonally.
 */
using UnityEngine;

public class BuildingFishing : BuildingBase
{
	protected override void OnEnable()
	{
		base.OnEnable();
		// Once the flag is 1, or an action is already running (state 2), no notice is shown, and
		// the flag is stored so later enables skip it.
		if(PlayerPrefs.GetInt("TutorialType_Fishing", 0) == 1 || Tbl.buildingState == 2)
		{
			PlayerPrefs.SetInt("TutorialType_Fishing", 1);
			return;
		}
		if(timerArea == null)
		{
			// Borrows the creator's `timerArea` when none is assigned yet.
			timerArea = bc.timerArea;
		}
		uiNotice = Instantiate (notice);
		uiNotice.GetComponent<WorldToScreenCityObject> ().target = noticePosition.transform;
		uiNotice.GetComponent<WorldToScreenCityObject> ().cc = cc;
		uiNotice.transform.SetParent(timerArea.transform,false);
		uiNotice.SetActive(true);
	}

    //釣り開始
	public override void StartAction(MstBuildingMenuDto _bm)
	{
		base.StartAction(_bm);
		double bs = GetAbilityTimeDownRate (24);
		// For example, a 600 s menu at rate 0.8 lasts 480 s.
		buildTime = Service.ServerTime.AddSeconds(_bm.time * bs);
		buildTimeAll = (float)(_bm.time * bs);
	}

    //負荷搭乗時の釣りの処理
	protected override void LoadAction()
	{
		// The base sets unscaled times first; they are overwritten here with the scaled ones.
		base.LoadAction();
		
		double bs = GetAbilityTimeDownRate (24);
		buildTime = Tbl.startDatetime.AddSeconds(bm.time * bs);
		buildTimeAll = (float)(bm.time * bs);
	}

	public override void TouchBuilding()
	{
		base.TouchBuilding ();
		// Outside the tutorial, a notice still showing after the base handles the tap is removed.
		if(!TutorialManagerBase.isTutorial && uiNotice != null)
		{
			Destroy(uiNotice);
		}
	}

	public override void SelectMenu()
	{
		base.SelectMenu ();
		bu.SelectUnit ();
    }

    //釣り終了(通信)
	public override void FinishAction()
	{
		base.FinishAction();
		Service.Execute<FinishBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.FinishBuildingMenu, new int?[]{Tbl.id}, null, null, true, ResultFinishBuildingMenuResult, () => 
        {
            Debug.Log("Failure");
        });
	}

    //釣り終了の報酬を回収
	private void ResultFinishBuildingMenuResult(FinishBuildingMenuResult _fbm)
	{
		Debug.Log("釣り終了ォ!!");
		Tbl = _fbm.building;
		for (int i = 0, max = _fbm.unitList.Count; i < max; ++i)
		{
			CityDataManager.UpdateTblUnit (_fbm.unitList[i]);
			BuildingHouse.AddUnit(new int[]{_fbm.unitList[i].id});
		}
		for(int i=0,max=_fbm.itemList.Count;i<max;++i)
		{
			CityDataManager.UpdateTblItem (_fbm.itemList[i]);
		}
		// The obtained-items dialog opens only when new items were added.
		if(_fbm.addItemList != null && _fbm.addItemList.Count > 0)
		{
            bu.OpenObtainItemDialog(ObtainItemDialog.Types.Fishing, _fbm.addItemList.ToArray());
		}
	}

    //モンスター表示処理(3個くらい表示するつもりでクソ高度なことやってます)
	public override void CreateMonsterPrefab(params int[] _unitIds)
	{
		if (_unitIds == null || _unitIds.Length == 0 || mas != null)
		{
			return;
		}
		mas = new MonsterAnimation[_unitIds.Length];

		// Runs from last to first. Index 0 sits at (-315, -40), index 1 at (-165, 50) and index 2
		// at (-15, 140); even indices are mirrored on x.
		for (int i = _unitIds.Length-1; i >= 0; --i)
		{
			int unitId = _unitIds[i];
			TblUnitDto tud = CityDataManager.LoadTblUnitFromId(unitId);
			MstUnitDto mud = CityDataManager.LoadMstUnitFromId(tud.unitId);
			MstUnitBaseDto mub = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
			GameObject g = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mub.id));
			g.SetActive(true);
			g.transform.SetParent(transform, false);
			g.transform.SetLocalPosition(-315 + 150 * i, -40 + 90 * i, 0);
			g.transform.SetLocalScale(monsterScl);
			if(i % 2 == 0)
			{
				g.transform.SetLocalScaleX(-monsterScl);
			}
			
			mas[i] = g.AddComponent<MonsterAnimation>();
			mas[i].Play("Fishing");
			
			g = ObjectPool.instance.GetGameObject(smokePrefab);
        	g.transform.SetParent(transform, false);
        	g.transform.SetLocalPosition(-315,-40,0.0f);
			g.transform.SetLocalScale(1.25f);
		}
	}

	//吹き飛びは領域的にきつくない？
	public override void SetMove(BuildingCollider _bc)
	{
	}
}
