using System;
using System.Collections.Generic;

/// <summary>
/// Serializable state of one login-reward campaign: counters, display name and description,
/// validity window, and the reward rows it grants. It also implements INodeData through four
/// read-only properties, and its nested enum names three kinds of login reward.
/// </summary>
[Serializable]
public class RewardLoginProgressDto : INodeData
{
    public enum RewardLoginType
    {
        Limit,
        Stamp,
        StartDash
    }

    public int now;

    public int get;

    public int mstRewardLoginId;

    public int hstRewardLoginId;

    public int type;

    public int count;

    public int imageId;

    public string name;

    public string description;

    public DateTime startDatetime;

    public DateTime endDatetime;

    public DateTime insertDatetime;

    /// <summary>
    /// Reward rows of this campaign, one per granted item.
    /// </summary>
    public List<MstRewardLoginDataDto> mstRewardLoginDataDtoList;

    public int day;

    public int Type
    {
        get
        {
            return 0;
        }
    }

    public int GetId
    {
        get
        {
            return 0;
        }
    }

    public int GetVolume
    {
        get
        {
            return 0;
        }
    }

    public int GetStatus
    {
        get
        {
            return 0;
        }
    }
}
