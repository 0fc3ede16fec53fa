using System;
using System.Collections.Generic;

[Serializable]
public class MstShop : CommonJoExtentions
{
    public List<MstShopDto> list;
}
