using System;
using System.Collections.Generic;

[Serializable]
public class MstQuest : CommonJoExtentions
{
    public List<MstQuestDto> list;
}
