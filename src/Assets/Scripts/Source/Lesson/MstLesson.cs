/*
 * Serializable list of lesson master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstLesson : CommonJoExtentions
{
    public List<MstLessonDto> list;
}
