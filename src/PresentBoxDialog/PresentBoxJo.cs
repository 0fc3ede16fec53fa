/*
 * Serializable response for the present box screen. Its base-class accessors map onto the three
 * serialized lists, which are filled from the response fields named tblPresentBoxList, tblItemList
 * and itemAddDataList.
 */
using System.Collections.Generic;

[System.Serializable]
public class PresentBoxJo<Data> : RewardScrollDialogJoBase<Data> where Data : INodeData
{
    public List<Data> tblPresentBoxList;
    public List<TblItemDto> tblItemList;
    public List<ItemAddData> itemAddDataList;
    public override List<Data> DataList
    {
        get
        {
            return tblPresentBoxList;
        }
    }

    public override List<ItemAddData> ItemAddDataList
    {
        get
        {
            return itemAddDataList;
        }
    }

    public override List<TblItemDto> TblItemList
    {
        get
        {
            return tblItemList;
        }
    }

    /// <summary>
    /// Null here reports that present box entries carry no time limit.
    /// </summary>
    public override int? TimeLimit
    {
        get
        {
            return null;
        }

    }
}
