/// <summary>
/// List of login progress rows. All of its behaviour comes from ContentBase.
/// </summary>
public class RewardLoginContent : ContentBase<RewardLoginProgressDto> { }
