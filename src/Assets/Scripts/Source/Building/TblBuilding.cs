/*
 * Serializable list of placed-building rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TblBuilding : CommonJoExtentions
{
    public List<TblBuildingDto> list;
}
