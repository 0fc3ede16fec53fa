/*
 * Serializable lesson-data row with a type and value for one lesson.
 */
using System;

[Serializable]
public class MstLessonDataDto : CommonJoExtentions
{
    public int id;

    public int lessonId;

    public int type;

    public int value;

    /// <summary>
    /// Sorts value descending, then type ascending, then id ascending: values 5 and 3 put 5 first,
    /// and equal values fall back to the lower type.
    /// </summary>
    public static int CompareData(MstLessonDataDto a, MstLessonDataDto b)
    {
        if (a.value > b.value)
        {
            return -1;
        }

        if (a.value < b.value)
        {
            return 1;
        }

        if (a.type < b.type)
        {
            return -1;
        }

        if (a.type > b.type)
        {
            return 1;
        }

        if (a.id < b.id)
        {
            return -1;
        }

        if (a.id > b.id)
        {
            return 1;
        }

        return 0;
    }
}
