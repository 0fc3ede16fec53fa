using System;
using System.Collections.Generic;

[Serializable]
public class MstRewardWeight : CommonJoExtentions
{
    public List<MstRewardWeightDto> list;
}
