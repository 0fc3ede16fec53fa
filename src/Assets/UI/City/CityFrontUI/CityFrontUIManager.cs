/*
 * Pushes the current user record and master user list into every assigned header widget each time
 * the object is enabled or Initialize is called.
 */
using UnityEngine;

public class CityFrontUIManager : MonoBehaviour 
{
	TblUserDto _tblUserDto;
	[SerializeField] CityFrontUIBase[]	cityFrontUI;

	void OnEnable()
	{
		Initialize();
	}

	public void Initialize()
	{	
		Initialize( CityDataManager.User, CityDataManager.mstUserDtoList);
	}

	public void Initialize( TblUserDto tblUserDto, System.Collections.Generic.List <MstUserDto> mstUserDtoList)
	{
		_tblUserDto = tblUserDto;

		for( int i = 0, iMax = cityFrontUI.Length; i < iMax; i++)
		{
			cityFrontUI[i].Set( _tblUserDto, mstUserDtoList);
		}
	}	
}
