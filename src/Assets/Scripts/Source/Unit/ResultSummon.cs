using System;
using System.Collections.Generic;

[Serializable]
public class ResultSummon : CommonJoExtentions
{
    public List<TblUnitDto> tblUnit;

    public List<TblItemDto> tblItem;

    public List<ItemAddData> itemAdd;
}
