/*
 * Header menu widget whose open state is kept in PlayerPrefs and read on every redraw.
 */
using UnityEngine;

public class CityFrontUIMenu : CityFrontUIBase 
{
	[SerializeField] uTools.uTweenPosition _uTweenPosition;

	bool			_toggle;

	string IsOpenKey		= "CityFrontUIUser.IsOpen";
	public bool IsOpen
	{ 
		// A missing key counts as open; writes are saved immediately.
		get {return PlayerPrefs.GetInt( IsOpenKey, 1) == 1;}
		set 
		{
			PlayerPrefs.SetInt( IsOpenKey, value == false ? 0 : 1);
			PlayerPrefs.Save();
		}
	}

	protected override void Set()
	{
		bool open	= IsOpen;
		SetPosition( open);
	}

	public void SetPosition( bool open)
	{
	}

	/// <summary>
	/// Snaps the tweened transform to the tween's end for Forward or its start for Reverse, without
	/// playing it.
	/// </summary>
	public void SetPosition( uTools.PlayDirection playDirection)
	{
		switch( playDirection)
		{
		case uTools.PlayDirection.Forward:	_uTweenPosition.transform.localPosition = _uTweenPosition.to;break;
		case uTools.PlayDirection.Reverse:	_uTweenPosition.transform.localPosition = _uTweenPosition.from;break;
		}
	}

	public void OnClick()
	{
	}

	void OnFinishedTweenPosition()
	{
		TouchInvalid.Off();
	}
}
