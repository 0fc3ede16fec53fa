using System;
using System.Collections.Generic;

[Serializable]
public class MstWood : CommonJoExtentions
{
    public List<MstWoodDto> list;
}
