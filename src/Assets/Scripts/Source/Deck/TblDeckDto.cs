using System;

[Serializable]
public class TblDeckDto : CommonJoExtentions
{
    public int deckId;

    public int unitId1;

    public int unitId2;

    public int unitId3;

    public int unitId4;

    public TblDeckDto()
    {
    }

    // 編成順のユニットID（TblUnitDto.id、空きは0）
    public int[] unitId
    {
        get
        {
            return new int[] { unitId1, unitId2, unitId3, unitId4 };
        }
    }

    /// <summary>
    /// デッキに入っているか（0は空きなので入っていない扱い）
    /// </summary>
    public bool IsExist(int _tblUnitId)
    {
        if (_tblUnitId == 0)
        {
            return false;
        }

        int[] ids = unitId;
        for (int i = 0; i < ids.Length; i++)
        {
            if (ids[i] == _tblUnitId)
            {
                return true;
            }
        }

        return false;
    }

    public void SetUnitId(int _value, int _idx)
    {
        switch (_idx)
        {
            case 0:
                unitId1 = _value;
                break;
            case 1:
                unitId2 = _value;
                break;
            case 2:
                unitId3 = _value;
                break;
            case 3:
                unitId4 = _value;
                break;
        }
    }
}
