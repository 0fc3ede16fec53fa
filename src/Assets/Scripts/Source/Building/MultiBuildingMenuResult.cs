/*
 * Serializable container that holds lists of building and unit records as public fields.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MultiBuildingMenuResult : CommonJoExtentions
{
    public List<TblBuildingDto> buildingList;

    public List<TblUnitDto> unitList;
}
