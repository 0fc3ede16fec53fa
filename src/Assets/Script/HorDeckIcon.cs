/*
 * Shows or hides a support check mark on a deck monster icon and reports whether that mark is
 * currently active.
 */
using UnityEngine;

public class HorDeckIcon : CityMonsterIcon
{
	[SerializeField]
	private GameObject checkMarkSupport;

	public override void SetCheckSupport(bool _active)
	{
		checkMarkSupport.SetActive (_active);
	}

	public override bool ActiveCheckSupport()
	{
		return checkMarkSupport.activeSelf;
	}
}
