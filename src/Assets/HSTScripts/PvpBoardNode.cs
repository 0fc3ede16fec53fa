/*
 * Shows one leaderboard row: its rank sprite, its points and, on the player's own rank, the
 * player's icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PvpBoardNode : NodeBase {

	[SerializeField]
	private Text	_point	= null;

	[SerializeField]
	private CityFrontUIUserIcon _userIcon = null;

	public override void Set(INodeData data, Action<INodeData> onClick)
	{
		base.Set(data, onClick);
		PvpBoardDto pvpBoardDto = data as PvpBoardDto;
		if (pvpBoardDto == null) {
			Active = false;
			return;
		}

		if (this._icon != null) {
			this._icon.sprite = Define.GetRankSprite(pvpBoardDto.rank);
		}
		if (this._point != null) {
			this._point.text = pvpBoardDto.point.ToString();
		}
		if (this._userIcon != null) {
			// Shown only when the row's rank equals PvpDialog.PlayerRank and user data exists. The
			// activeSelf check below then guards reading CityDataManager.User.
			this._userIcon.gameObject.SetActive((PvpDialog.PlayerRank == pvpBoardDto.rank) && (CityDataManager.User != null));
			if (this._userIcon.gameObject.activeSelf) {
				this._userIcon.Set(CityDataManager.User.iconNum);
			}
		}
	}
}
