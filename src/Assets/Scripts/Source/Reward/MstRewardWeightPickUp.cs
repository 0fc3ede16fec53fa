using System;
using System.Collections.Generic;

[Serializable]
public class MstRewardWeightPickUp : CommonJoExtentions
{
    public List<MstRewardWeightPickUpDto> list;
}
