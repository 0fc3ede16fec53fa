/*
 * Runs a cave building whose timer is the menu's own time multiplied by an ability rate. On finish
 * it sends the building id to the server, stores the returned building, units and items, and shows
 * newly added items in a dialog. Units taking part appear as icons under iconContent, whose first
 * child is never removed.
 */
using UnityEngine;

public class BuildingCave : BuildingBase
{
	[SerializeField]
	GameObject iconContent, iconPrefab;

	public override void SelectMenu ()
	{
		base.SelectMenu ();

		bu.SelectUnit ();
	}

	public override void StartAction ( MstBuildingMenuDto _bm )
	{
		base.StartAction ( _bm );

		double rate = this.GetAbilityTimeDownRate(22);

		// For example a 300-second menu at rate 0.5 ends 150 seconds after the current server
		// time.
		this.buildTime = Service.ServerTime.AddSeconds( _bm.time * rate );
		this.buildTimeAll = (float)( _bm.time * rate );
	}

	protected override void LoadAction()
	{
		base.LoadAction();

		double rate = this.GetAbilityTimeDownRate(22);

		this.buildTime = this.Tbl.startDatetime.AddSeconds (this.bm.time*rate);
		this.buildTimeAll = (float)(this.bm.time * rate);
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
		Debug.Log ( "洞窟探検終了ォ!!" );

		this.Tbl = _fbm.building;
		for(int i = 0; i < _fbm.unitList.Count; i++)
		{
			CityDataManager.UpdateTblUnit(_fbm.unitList[i]);
			BuildingHouse.AddUnit(new int[]{ _fbm.unitList[i].id });
		}

		// Each returned item row is written to the local item table.
		for( int i = 0; i < _fbm.itemList.Count; ++ i )
		{
			CityDataManager.UpdateTblItem( _fbm.itemList[i] );
		}

		if(_fbm.addItemList != null && _fbm.addItemList.Count > 0) this.bu.OpenObtainItemDialog(ObtainItemDialog.Types.Dungeon, _fbm.addItemList.ToArray());
	}

	public override void CreateMonsterPrefab ( int[] _unitIds )
	{
		// More than one child means icons already exist, so nothing is added again.
		if ( _unitIds == null || _unitIds.Length == 0 || this.iconContent.transform.childCount > 1 )	return;

		for ( int i = 0; i < _unitIds.Length; i++ )
		{
			int unitId = _unitIds[i];
			TblUnitDto tu = CityDataManager.LoadTblUnitFromId(unitId);
			MstUnitDto mu = CityDataManager.LoadMstUnitFromId(tu.unitId);

			GameObject go = Object.Instantiate( this.iconPrefab );
			go.SetActive ( true );
			go.transform.SetParent ( this.iconContent.transform, false );
			go.transform.SetLocalScale ( 1.0f );

			ObtainItemIcon oii = go.GetComponentsInChildren<ObtainItemIcon>(true)[0];
			// Each icon is filled from the master unit id found through the unit table.
			oii.SetInfo(3, mu.id, 0);
		}
	}

	protected override void DeleteMonsterPrefab()
	{
		// Removes icons from the last child down to index 1, keeping child 0.
		for ( int i = this.iconContent.transform.childCount - 1; i >= 1; i-- )
		{
			Object.DestroyObject(this.iconContent.transform.GetChild(i).gameObject);
		}
	}
}
