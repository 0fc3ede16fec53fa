/*
 * Shows the user's name, level, experience and life, and recovers life over time: while life is
 * below the current maximum, Update recomputes it from server time each frame and writes it back
 * into the shared user record. lifeBase and lifeBaseDatetime anchor that recovery.
 */
using UnityEngine;
using System;

public class CityFrontUIUser : CityFrontUIBase
{
	[SerializeField] UnityEngine.UI.Text[]	_name;
	[SerializeField] UnityEngine.UI.Text[]	_level;
	[SerializeField] UnityEngine.UI.Image[]	_levelMeter;
	[SerializeField] UnityEngine.UI.Text[]	_exp;
	[SerializeField] UnityEngine.UI.Text[]	_life;
	[SerializeField] UnityEngine.UI.Image[]	_lifeMeter;
	[HideInInspector] public int lifeBase;
	[HideInInspector] public int lifeOld;
	DateTime lifeBaseDatetime;

	[SerializeField] LifeInfoDialog lifeInfoDialog;

	protected override void Set()
	{
		if( UserDto == null || UserDto.TblUserDto == null || UserDto.MstUserDtoList == null || UserDto.MstUserDtoList.Count <= 0) return;

		for( int i = 0, iMax = _name.Length; i < iMax; i++)
		{
			_name[i].text		= UserDto.TblUserDto.name;
		}
		for( int i = 0, iMax = _level.Length; i < iMax; i++)
		{
			_level[i].text		= "Lv.\n" + UserDto.TblUserDto.level;
		}

		for( int i = 0, iMax = _levelMeter.Length; i < iMax; i++)
		{
			_levelMeter[i].fillAmount	= UserDto.ExpRate;
		}

		// The record's life equals lifeOld when this widget wrote it, and rebasing then would
		// count recovered points twice; only an outside change or a new update time resets the
		// anchor.
		if( UserDto.TblUserDto.life != lifeOld || UserDto.TblUserDto.lifeUpdateDatetime != lifeBaseDatetime)
		{
			lifeBase			= UserDto.TblUserDto.life;
			lifeBaseDatetime	= UserDto.TblUserDto.lifeUpdateDatetime;
		}

		// Resetting lifeOld makes the next UpdateLife write and refresh unless life computes to 0.
		lifeOld				= 0;
		if( UserDto != null && UserDto.TblUserDto != null && UserDto.TblUserDto.life < UserDto.CurrentMstUserDto.life)
		{
			UpdateLife();
		}

		for( int i = 0, iMax = _life.Length; i < iMax; i++)
		{
			_life[i].text		 = UserDto.TblUserDto.life + "/" + UserDto.CurrentMstUserDto.life;
			// Life above the maximum is shown in green.
			_life[i].color = UserDto.TblUserDto.life > UserDto.CurrentMstUserDto.life ? new Color(0f,1f,0f) : Color.white;
		}

		for( int i = 0, iMax = _lifeMeter.Length; i < iMax; i++)
		{
			_lifeMeter[i].fillAmount	= UserDto.LifeRate;
		}

		for( int i = 0, iMax = _exp.Length; i < iMax; i++)
		{
			// Example: an ExpRate of 0.456 shows as 45%.
			_exp[i].text = Mathf.Floor( UserDto.ExpRate * 100f).ToString( "0") + "%";
		}
	}

	void Update()
	{
		if( UserDto != null && UserDto.TblUserDto != null && UserDto.TblUserDto.life < UserDto.CurrentMstUserDto.life)
		{
			UpdateLife();
		}
	}

	void UpdateLife()
	{
		DateTime	lifeUpdateDateTime;
		DateTime	nowDateTime;
		TimeSpan	timeSpan;
		{
			lifeUpdateDateTime	= UserDto.TblUserDto.lifeUpdateDatetime;
			nowDateTime			= Service.ServerTime;
			timeSpan			= nowDateTime - lifeUpdateDateTime;
		}

		// The cast applies to TotalSeconds before integer division, so only whole intervals count;
		// with a recovery time of 300 seconds, 650 elapsed seconds give 2, and a base of 3 gives
		// 5, capped at the maximum.
		int plus =  (int)timeSpan.TotalSeconds / Define.LIFE_RECOVERY_TIME;
		int life = plus + lifeBase;

		if( life > UserDto.CurrentMstUserDto.life)
		{
			life = UserDto.CurrentMstUserDto.life;
		}

		if( life != lifeOld)
		{
			CityDataManager.User.life			= life;
			UserDto.TblUserDto.life				= life;
			lifeOld								= life;
			UpdateUI();
		}
	}
	
	void UpdateUI()
	{
		if( _life != null)
		{
			for( int i = 0, iMax = _life.Length; i < iMax; i++)
			{
				if( _life[i] != null)
				{
					_life[i].text				= UserDto.TblUserDto.life + "/" + UserDto.CurrentMstUserDto.life;
				}
			}
		}

		if( _lifeMeter != null)
		{
			for( int i = 0, iMax = _lifeMeter.Length; i < iMax; i++)
			{
				if( _lifeMeter[i] != null)
				{
					_lifeMeter[i].fillAmount	= UserDto.LifeRate;
				}
			}
		}
	}
}
