/// <summary>
/// Reward row type for a present's contents, inheriting all behaviour unchanged.
/// </summary>
public class PresentBoxRewardNode : RewardNodeBase
{
}
