using System;
using UnityEngine;

/// <summary>
/// ログインボーナスの1日分 (日数・報酬・受け取り済みのスタンプ)
/// </summary>
public class RewardLoginNode : NodeBase
{
    /// <summary>報酬のアイテム</summary>
    [SerializeField]
    private ObtainItemIcon _rewardIcon;

    /// <summary>受け取り済みのスタンプ</summary>
    [SerializeField]
    private GameObject _stamp;

    /// <summary>今日の分の印</summary>
    [SerializeField]
    private GameObject _today;

    public override void Set(INodeData data, Action<INodeData> onClick)
    {
        base.Set(data, onClick);

        // Data of any other type, or null, hides the whole node and leaves the texts and icons as
        // they were.
        RewardLoginProgressDto progress = data as RewardLoginProgressDto;
        if (progress == null)
        {
            this.Active = false;
            return;
        }

        // Each view part is optional, and a part that is not assigned is simply skipped.
        if (_number != null)
        {
            _number.text = progress.day.ToString();
        }
        if (_title != null)
        {
            _title.text = progress.name;
        }
        if (_description != null)
        {
            _description.text = progress.description;
        }
        if (_rewardIcon != null)
        {
            MstRewardLoginDataDto reward = null;
            // Only the first reward of the day is shown. A null or empty list hides the icon.
            if (progress.mstRewardLoginDataDtoList != null && progress.mstRewardLoginDataDtoList.Count > 0)
            {
                reward = progress.mstRewardLoginDataDtoList[0];
            }
            _rewardIcon.gameObject.SetActive(reward != null);
            if (reward != null)
            {
                _rewardIcon.SetInfo(reward.mstType, reward.mstId, reward.volume);
            }
        }
        if (_stamp != null)
        {
            // get and now are flags: only the value 1 shows the stamp or the today mark, and any
            // other value hides it.
            _stamp.SetActive(progress.get == 1);
        }
        if (_today != null)
        {
            _today.SetActive(progress.now == 1);
        }
    }
}
