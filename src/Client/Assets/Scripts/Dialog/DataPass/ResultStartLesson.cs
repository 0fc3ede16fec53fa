/*
 * Result data from starting a lesson: building, unit and lesson history.
 */
using System.Collections.Generic;

public class ResultStartLesson : CommonJoExtentions
{
	public TblBuildingDto building;
	public TblUnitDto tblUnitDto;
	public List<HstLessonDto> hstLessonList;
}
