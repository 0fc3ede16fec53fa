using System;
using System.Collections.Generic;

[Serializable]
public class MstQuestData : CommonJoExtentions
{
    public List<MstQuestDataDto> list;
}
