using System;
using System.Collections.Generic;

[Serializable]
public class MstUnitBase : CommonJoExtentions
{
    public List<MstUnitBaseDto> list;
}
