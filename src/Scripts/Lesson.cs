/// <summary>
/// 授業
/// </summary>
public static class Lesson
{
    /// <summary>
    /// 授業の受講回数の扱い（LessonIcon.SetInfoの回数）
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// The only member. Its value 0 is also the default of any Result.
        /// </summary>
        Success = 0,
    }
}
