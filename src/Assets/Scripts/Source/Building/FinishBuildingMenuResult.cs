/*
 * Serializable container that bundles user, building, unit, item, added-item and lesson records
 * into one result object through public fields.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FinishBuildingMenuResult : CommonJoExtentions
{
    public TblUserDto user;

    public TblBuildingDto building;

    public List<TblUnitDto> unitList;

    public List<TblItemDto> itemList;

    public List<ItemAddData> addItemList;

    public HstLessonDto hstLesson;
}
