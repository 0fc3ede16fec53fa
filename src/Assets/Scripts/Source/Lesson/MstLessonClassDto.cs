/*
 * Serializable lesson-class row linking pattern, step and number to a lesson.
 */
using System;

[Serializable]
public class MstLessonClassDto : CommonJoExtentions
{
    public int id;

    public int pattern;

    public int step;

    public int no;

    public int lessonId;
}
