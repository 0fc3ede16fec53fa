using System;
using System.Collections.Generic;

[Serializable]
public class TblQuest : CommonJoExtentions
{
    public List<TblQuestDto> list;
}
