using System;
using System.Collections.Generic;

[Serializable]
public class MstUnit : CommonJoExtentions
{
    public List<MstUnitDto> list;
}
