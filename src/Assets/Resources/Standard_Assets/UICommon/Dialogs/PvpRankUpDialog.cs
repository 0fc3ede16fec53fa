/*
 * Shows a rank-up dialog: SetInfo puts the sprites for the old and new rank into whichever image
 * slots are assigned, then opens the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;

public class PvpRankUpDialog : DialogScale
{
	[SerializeField] private Image _oldRankImage;
	[SerializeField] private Image _newRankImage;

	public void SetInfo(int _oldRank, int _newRank)
	{
		if (_oldRankImage != null)
		{
			_oldRankImage.sprite = Define.GetRankSprite(_oldRank);
		}

		if (_newRankImage != null)
		{
			_newRankImage.sprite = Define.GetRankSprite(_newRank);
		}

		Open();
	}
}
