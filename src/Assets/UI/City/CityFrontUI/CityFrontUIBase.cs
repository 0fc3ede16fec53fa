/*
 * Base for city header widgets: Set stores the user record and master list in a new UserDto,
 * registers both update handlers for successful service results and calls the subclass Set to
 * redraw. Each handler replaces one part of UserDto and redraws.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CityFrontUIBase : MonoBehaviour
{
	protected static List <MstUserDto>_mstUserDtoList;

	public virtual UserDto			UserDto { get; set; }

	public virtual void Set( TblUserDto tblUserDto, List <MstUserDto> mstUserDtoList)
	{
		// Unity's == reports destroyed components as null, so these guards stop the handlers from
		// touching a destroyed widget.
		if( this is Object && this == null) return;
		UserDto						= new UserDto();
		UserDto.TblUserDto			= tblUserDto;
		UserDto.MstUserDtoList		= mstUserDtoList;

		Service.RegisterResultSuccess( UpdateTblUserDto);
		Service.RegisterResultSuccess( UpdateMstUserDto);

		Set();
	}

	protected virtual void UpdateTblUserDto(CommonJoExtentions commonJoExtentions)
	{
		if( this is Object && this == null) return;
		if( commonJoExtentions == null || commonJoExtentions.tblUserDto == null ) return;

		UserDto.TblUserDto			= commonJoExtentions.tblUserDto;

		Set();		
	}

	protected virtual void UpdateMstUserDto( CommonJoExtentions commonJoExtentions)
	{
		if( this is Object && this == null) return;
		// Only UserJo results carry a master list; an empty list is ignored and the current one
		// kept.
		if( commonJoExtentions is UserJo)
		{
			UserJo				userExtensions	= (UserJo)commonJoExtentions;
			if( userExtensions.mstUserDtoList == null || userExtensions.mstUserDtoList.Count <= 0) return;

			UserDto.MstUserDtoList	= userExtensions.mstUserDtoList;
			Set();
		}
	}

	protected abstract void Set();
}
