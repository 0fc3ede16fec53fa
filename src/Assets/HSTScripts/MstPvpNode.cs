using System;
using UnityEngine;
using UnityEngine.UI;

public class MstPvpNode : NodeBase {

	[SerializeField]
	private Image[]	_rewardIcons	= null;

	[SerializeField]
	private Text[]	_rewardTexts	= null;

	public override void Set(INodeData data, Action<INodeData> onClick)
	{
		base.Set(data, onClick);
		MstPvpDto mstPvpDto = data as MstPvpDto;
		if (mstPvpDto == null) {
			Active = false;
			return;
		}

		if (this._icon != null) {
			this._icon.sprite = Define.GetRankSprite(mstPvpDto.rank);
		}

		for (int i = 0, len = this._rewardTexts.Length; i < len; i++) {
			MstPvpDto reward = (mstPvpDto.mstPvpDtoList != null && i < mstPvpDto.mstPvpDtoList.Count) ? mstPvpDto.mstPvpDtoList[i] : null;
			this._rewardTexts[i].gameObject.SetActive(reward != null);
			if (i < this._rewardIcons.Length) {
				this._rewardIcons[i].gameObject.SetActive(reward != null);
			}
			if (reward == null) continue;

			this._rewardTexts[i].text = "x" + reward.rewardValue;
			if (i < this._rewardIcons.Length) {
				this._rewardIcons[i].sprite = Resources.Load<Sprite>(Define.GetItemIcon(reward.rewardId));
			}
		}
	}
}
