/*
 * Serializable lesson master row: name, time and requirements.
 */
using System;

[Serializable]
public class MstLessonDto : CommonJoExtentions
{
    public int id;

    public string name;

    public int time;

    public int needCount;

    public int needLevel;
}
