/*
 * Serializable lesson history row: lesson, step, unit, index and state flags.
 */
using System;

[Serializable]
public class HstLessonDto : CommonJoExtentions
{
    public int id;

    public int lessonId;

    public int lessonStep;

    public int unitId;

    public int freeFlag;

    public int idx;

    public int finish;
}
