/*
 * Runs a building's timed menu action. StartAction and LoadAction compute the duration the same
 * way: the menu time, halved when buildingMenuValue2 is 2, then scaled by
 * GetAbilityTimeDownRateAtDojo. StartAction counts from the current server time, while LoadAction
 * counts from the stored startDatetime and, if the building has no units, cancels the action.
 * FinishAction asks the server to finish, and the result handler applies the returned items, units
 * and building record. While monsters are shown, their animations cycle through a fixed sequence.
 */
using UnityEngine;

public class BuildingDojo : BuildingBase
{
	int animationIdx;
	float animationTime;

	/// <summary>
	/// Parallel to animationCount; both hold seven entries to match animationNum.
	/// </summary>
	string[] animationName  = { "Idle", "Attack", "Attack", "Attack", "Skill", "Attack", "Skill" };
	float[]  animationCount = {  3,      3,        3,        3,        3,       3,        3 };

	public override void SelectMenu ()
	{
		base.SelectMenu ();

		this.bu.SelectUnit ();
	}

	public override void StartAction ( MstBuildingMenuDto _bm )
	{
		this.bm = _bm;
		this.isAction = true;

		GameObject go = Instantiate ( this.timer );

		this.bt = go.GetComponent<BuildingTimer>();
		this.bt.transform.SetParent ( this.timerArea.transform, false );
		this.bt.target = this.timerPosition.transform;
		this.bt.cc = this.cc;

		double time = _bm.time;
		// For example, a 600-second menu becomes 300 seconds here.
		if(this.Tbl.buildingMenuValue2 == 2) time /= 2.0;

		double rate = this.GetAbilityTimeDownRateAtDojo(23);
		time *= rate;

		// The start time is also saved to Tbl so LoadAction can rebuild the same deadline later.
		this.buildTime = Service.ServerTime.AddSeconds( time );
		this.buildTimeAll = (float)( time );
		this.Tbl.startDatetime = Service.ServerTime;
		this.Tbl.buildingMenuId = _bm.id;

		if(this.assetBundleAudioControllerSt) this.assetBundleAudioControllerSt.Play();
	}

	private double GetAbilityTimeDownRateAtDojo(int mstAbilityId)
	{
		// 戦闘時間短縮スキル（ユニットスキルとそうび）
		TblUnitDto[] tu = CityDataManager.GetTblUnitDataByBuildingId(this.Tbl.id);
		MstAbilityDto ma = CityDataManager.LoadMstAbilityFromId(mstAbilityId);

		// With no units in the building the rate is 1, so the time is not reduced.
		if(tu == null || tu.Length <= 0) return 1;
		int val = CityDataManager.GetHaveAbilityCount(tu, ma.id);

		if(this.Tbl.buildingMenuValue2 == 1)
		{
			TblItemDto ti = CityDataManager.LoadTblItemFromId(this.Tbl.buildingMenuValue);
			// When buildingMenuValue2 is 1, a matching item referenced by buildingMenuValue
			// removes one from the count, and the count never goes below zero.
			if(ti != null && ti.mstType == (int)ItemTypes.Sword && ti.mstId == 23) val -= 1;

			if(val < 0) val = 0;
		}

		// For example, a count of 2 with ma.value 10 gives 1 - 0.2 = 0.8, so 300 seconds becomes
		// 240.
		return 1.0 - (val * ma.value * 0.01);
	}

	public override void FinishAction ()
	{
		base.FinishAction ();

		Service.Execute<FinishBuildingMenuResult>
		(
			ServiceAuthor.Cytevel, Cytevel.FinishBuildingMenu,
			new int?[]{ this.Tbl.id },
			null,
			null,
			true,
			ResultFinishBuildingMenuResult,
			() =>
			{
				Debug.Log ( "Failure" );
			}
		);
	}

	void ResultFinishBuildingMenuResult ( FinishBuildingMenuResult _fbm )
	{
		for( int i = 0; i < _fbm.itemList.Count; ++ i )
		{
			CityDataManager.UpdateTblItem( _fbm.itemList[i] );
		}
		for(int i = 0; i < _fbm.unitList.Count; i++)
		{
			CityDataManager.UpdateTblUnit (_fbm.unitList [i]);
			BuildingHouse.AddUnit ( new int[]{ _fbm.unitList[i].id } );

			this.bu.OpenUnitDetailDojo ( _fbm.unitList[i] );
		}

		// Tbl is replaced only after every returned item and unit has been applied.
		this.Tbl = _fbm.building;
	}

	private int animationNum{ get { return 7; } }
	protected override void UpdateMonsterAnimation()
	{
		base.UpdateMonsterAnimation();

		if(this.mas == null) return;

		this.animationTime -= Time.deltaTime;
		if(this.animationTime <= 0)
		{
			// Both fields start at 0, so the first update moves to index 1, and the index then
			// wraps from 6 back to 0.
			this.animationIdx = (this.animationIdx+1)%this.animationNum;	
			this.animationTime = this.animationCount[this.animationIdx];

			for(int i = 0, iMax = this.mas.Length;i < iMax;++i){
				this.mas[i].SetTrigger ( this.animationName[this.animationIdx] );
			}
		}
	}

	protected override void LoadAction()
	{
		this.bm = CityDataManager.GetMenuFromId(this.Tbl.buildingMenuId);

		this.isAction = true;

		// An existing timer is reused so a reload does not create a second one.
		if ( this.bt == null )
		{
			GameObject go = Instantiate ( this.timer );

			this.bt = go.GetComponent<BuildingTimer>();
			this.bt.transform.SetParent ( this.timerArea.transform, false );
			this.bt.target = this.timerPosition.transform;
			this.bt.cc = this.cc;
		}

		double time = this.bm.time;
		if(this.Tbl.buildingMenuValue2 == 2) time /= 2.0;

		double rate = this.GetAbilityTimeDownRateAtDojo(23);
		time *= rate;

		this.buildTime = this.Tbl.startDatetime.AddSeconds( time );
		this.buildTimeAll = (float)( time );

		TblUnitDto[] tu = CityDataManager.GetTblUnitDataByBuildingId(this.Tbl.id);
		if( tu != null && tu.Length > 0 )
		{
			int[] unitIds = new int[tu.Length];
			for ( int i = 0, max = tu.Length; i < max; ++ i )
			{
				unitIds[i] = tu[i].id;
			}

			this.CreateMonsterPrefab(unitIds);
		}
		else
		{
			// With no units present, the action is cancelled and any timer is removed.
			this.isAction = false;

			if ( this.bt != null )
			{
				Object.DestroyObject(this.bt.gameObject);
				this.bt = null;
			}

			return;
		}
	}
}
