/*
 * Runs a building whose timed task takes its length from the arms master row for the chosen menu
 * value, multiplied by an ability rate. On finish it asks the server to complete the menu and
 * stores the returned building, units and items locally. While busy it shows monsters at fixed
 * spots with smoke and switches them between two animator triggers.
 */
using UnityEngine;

public class BuildingBlackSmith : BuildingBase
{
	/// <summary>
	/// Local position for each monster slot; slot i uses pos[i].
	/// </summary>
	private Vector2[] pos = { new Vector2(0, -100), new Vector2(-150, -30), new Vector2(150, -30) };

	int animationIdx;
	float animationTime;

	string[] animationName = { "Idle", "Run" };
	float[]  animationCount = {  5,  5 };

	public override void SelectMenu ()
	{
		base.SelectMenu ();

		bu.SelectUnit ();
	}

	protected override void LoadAction()
	{
		base.LoadAction();

		// The rate multiplies the arms build time, for example 600 seconds at rate 0.8 ends 480
		// seconds after the saved start time.
		double rate = this.GetAbilityTimeDownRate(25);

		MstArmsDto temp = CityDataManager.LoadMstArmsFromId(this.Tbl.buildingMenuValue);
		this.buildTime = this.Tbl.startDatetime.AddSeconds (temp.buildTime * rate);
		this.buildTimeAll = (float)(temp.buildTime * rate);
	}

	public override void StartAction ( MstBuildingMenuDto _bm )
	{
		base.StartAction ( _bm );

		double rate = this.GetAbilityTimeDownRate(25);

		MstArmsDto temp = CityDataManager.LoadMstArmsFromId (this.Tbl.buildingMenuValue);
		// A newly started task counts from the current server time instead of the stored start
		// time.
		this.buildTime = Service.ServerTime.AddSeconds(temp.buildTime*rate);
		this.buildTimeAll = (float)(temp.buildTime*rate);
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
		Debug.Log ( "そうびID" + this.bm.value + "を生成！！" );

		// Each returned unit is written to the unit table and added to the house.
		this.Tbl = _fbm.building;
		for(int i = 0; i < _fbm.unitList.Count; i++) {
			CityDataManager.UpdateTblUnit (_fbm.unitList [i]);
			BuildingHouse.AddUnit (new int[]{ _fbm.unitList [i].id });
		}

		// The item table is only updated when addItemList is present.
		if( _fbm.addItemList != null )
		{
			for( int i = 0; i < _fbm.itemList.Count; ++ i )
			{
				CityDataManager.UpdateTblItem( _fbm.itemList[i] );
			}
		}

		// The obtained-item dialog opens only when at least one item was added.
		if(_fbm.addItemList != null && _fbm.addItemList.Count > 0) this.bu.OpenObtainItemDialog(ObtainItemDialog.Types.Blacksmith, _fbm.addItemList.ToArray());
	}

	public override void CreateMonsterPrefab ( params int[] _unitIds )
	{
		// Returns early when there are no ids or monsters already exist, so repeated calls don't
		// duplicate them.
		if ( _unitIds == null || _unitIds.Length == 0 || this.mas != null )	return;

		this.mas = new MonsterAnimation[_unitIds.Length];
		for ( int i = _unitIds.Length - 1; i >= 0; i-- )
		{
			int unitId = _unitIds[i];
			TblUnitDto tu = CityDataManager.LoadTblUnitFromId(unitId);
			// Each unit id is resolved through the unit table, the master unit and the unit base,
			// and the base id picks the prefab Monster{id}.
			MstUnitDto mu = CityDataManager.LoadMstUnitFromId(tu.unitId);
			MstUnitBaseDto mub = CityDataManager.LoadMstUnitBaseFromId(mu.unitBaseId);

			GameObject go = Object.Instantiate( Resources.Load<GameObject>("Prefabs/Monster/Monster" + mub.id.ToString()) );
			go.SetActive ( true );
			go.transform.SetParent ( this.transform, false );
			go.transform.SetLocalPosition ( this.pos[i] );
			go.transform.SetLocalScale ( 1.25f );
			this.mas[i] = go.AddComponent<MonsterAnimation>();

			go = ObjectPool.instance.GetGameObject ( this.smokePrefab );
			go.transform.SetParent ( this.transform, false );
			// Smoke sits in front at z -1.1 minus 0.1 per slot, so slot 2 is at -1.3.
			go.transform.SetLocalPosition ( 0f, 0f, -1.1f-i*0.1f );
			go.transform.SetLocalScale ( 1.25f );
		}
	}

	private int animationNum{ get { return 2; } }
	protected override void UpdateMonsterAnimation()
	{
		base.UpdateMonsterAnimation();

		if(this.mas == null) return;

		// Counts down; at zero it moves to the other trigger and resets the timer to that
		// trigger's duration, so Idle and Run alternate every 5 seconds. The timer starts at 0, so
		// the first call switches to Run at once.
		this.animationTime -= Time.deltaTime;
		if(this.animationTime <= 0)
		{
			this.animationIdx = (this.animationIdx+1)%this.animationNum;	
			this.animationTime = this.animationCount[this.animationIdx];

			for(int i = 0, iMax = this.mas.Length;i < iMax;++i){
				this.mas[i].SetTrigger ( this.animationName[this.animationIdx] );
			}
		}
	}
}
