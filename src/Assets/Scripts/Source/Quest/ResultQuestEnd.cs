using System;
using System.Collections.Generic;

[Serializable]
public class ResultQuestEnd : CommonJoExtentions
{
    public TblQuestDto tblQuestDto;

    public List<TblUnitDto> unitList;

    public List<TblItemDto> tblItemList;

    public List<ItemAddData> itemAddList;
}
