/*
 * Shows the user's jewel, coin and food counts, leaving the texts unchanged until the user record
 * and a non-empty master list are present.
 */
using UnityEngine;

public class CityFrontUIShop : CityFrontUIBase
{
	[SerializeField] UnityEngine.UI.Text	_jewel;
	[SerializeField] UnityEngine.UI.Text	_coin;
	[SerializeField] UnityEngine.UI.Text	_food;

	protected override void Set()
	{
		if( UserDto == null || UserDto.TblUserDto == null || UserDto.MstUserDtoList == null || UserDto.MstUserDtoList.Count <= 0) return;

		 _jewel.text = UserDto.TblUserDto.jewel.ToString();
		 _coin.text	 = UserDto.TblUserDto.coin.ToString();
		 _food.text	 = UserDto.TblUserDto.food.ToString();
	}
}
