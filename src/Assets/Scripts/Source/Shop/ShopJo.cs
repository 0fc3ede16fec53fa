using System;
using System.Collections.Generic;

[Serializable]
public class ShopJo : CommonJoExtentions
{
    // 品揃え更新までの秒数
    public int timeLimit;

    public List<ShopDto> shopDtoList;
}
