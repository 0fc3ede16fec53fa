/*
 * Serializable list of lesson-class master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstLessonClass : CommonJoExtentions
{
    public List<MstLessonClassDto> list;
}
