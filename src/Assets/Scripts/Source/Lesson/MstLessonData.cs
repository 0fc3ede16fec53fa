/*
 * Serializable list of lesson-data master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstLessonData : CommonJoExtentions
{
    public List<MstLessonDataDto> list;
}
