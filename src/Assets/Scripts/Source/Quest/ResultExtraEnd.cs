using System;
using System.Collections.Generic;

[Serializable]
public class ResultExtraEnd : CommonJoExtentions
{
    public TblQuestDto tblQuestDto;

    public List<TblUnitDto> unitList;

    public List<TblItemDto> tblItemList;

    public int pointBonus;

    public int surviveBonus;

    public int getVolume;
}
