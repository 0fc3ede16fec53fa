/*
 * Serializable list of building-menu master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstBuildingMenu : CommonJoExtentions
{
    public List<MstBuildingMenuDto> list;
}
