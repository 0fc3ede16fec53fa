/// <summary>
/// 実績の種類（AchieveDto.type、AchieveDialogのタブ番号）
/// </summary>
public enum AchieveType
{
    /// <summary>
    /// Values run 0 to 3 in declaration order, so reordering changes the stored type and tab
    /// numbers.
    /// </summary>
    Daily,
    Total,
    Weekly,
    Quest,
}
