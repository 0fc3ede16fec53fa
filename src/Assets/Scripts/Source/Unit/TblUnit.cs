using System;
using System.Collections.Generic;

[Serializable]
public class TblUnit : CommonJoExtentions
{
    public List<TblUnitDto> list;
}
