using System;
using System.Collections.Generic;

[Serializable]
public class MstRewardPercent : CommonJoExtentions
{
    public List<MstRewardPercentDto> list;
}
