/*
 * Serializable list of lesson history rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HstLesson : CommonJoExtentions
{
    public List<HstLessonDto> list;
}
