/*
 * Shows a unit's monster icon and element frame by unit id.
 */
using UnityEngine;

public class CityFrontUIUserIcon : MonoBehaviour 
{
	public int UnitId{ get; private set;}

	[SerializeField] UnityEngine.UI.Image	_icon;
	[SerializeField] UnityEngine.UI.Image	_frame;

	public void Set( int unitId)
	{
		// UnitId is kept even when no master unit exists, and the sprites then stay as they were.
		UnitId = unitId;
		MstUnitDto mstUnitDto		= CityDataManager.LoadMstUnitFromId( UnitId);
		if( mstUnitDto == null) return;
		
		MstUnitBaseDto mstUnitBaseDto	= CityDataManager.LoadMstUnitBaseFromId( mstUnitDto.unitBaseId);
		_icon.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mstUnitBaseDto.id);
		_frame.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/MonsterFrame/monster_frame_" + mstUnitBaseDto.element);
	}
}
