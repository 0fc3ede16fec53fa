/*
 * Reward entry inside an achievement row, using the base behaviour unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchieveRewardNode : RewardNodeBase
{

}
