/*
 * A dialog that opens with a scale animation and then shows its description and button one after
 * the other. Clicking the button opens the achievement dialog and closes this one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ExtensionDialog : DialogScale {

	[SerializeField]
	private uTools.uTweenScale des;
	[SerializeField]
	private uTools.uTweenScale button;

	[SerializeField]
	private AchieveDialog ad;

	protected override Vector3 closeScale
	{
		// Zero Y and Z scale means a closed dialog is fully collapsed.
		get{ return new Vector3(1.0f, 0.0f, 0.0f); }
	}

	public void SetInfo()
	{
		// Both parts are hidden before opening so their tweens replay from the start on each open.
		des.gameObject.SetActive(false);
		button.gameObject.SetActive(false);
		this.Open();
	}

	protected override void OpenComplete()
	{
		base.OpenComplete();
		StartCoroutine(UpdateOpen());
	}

	/// <summary>
	/// The button appears 0.5 seconds after the description starts its tween.
	/// </summary>
	private IEnumerator UpdateOpen()
	{
		des.gameObject.SetActive(true);
		des.RePlay(uTools.PlayDirection.Forward);
		yield return new WaitForSeconds(0.5f);

		button.gameObject.SetActive(true);
		button.RePlay(uTools.PlayDirection.Forward);
	}

	public void ClickButton()
	{
		ad.Open();
		this.Close();
	}
}
