/*
 * Serializable list of building master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstBuilding : CommonJoExtentions
{
    public List<MstBuildingDto> list;
}
