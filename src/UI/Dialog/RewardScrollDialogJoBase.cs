/*
 * Response shape read by the reward scroll dialog: node data, added items, item table rows and an
 * optional countdown.
 */
using System.Collections.Generic;

[System.Serializable]
public abstract class RewardScrollDialogJoBase<Data> : CommonJoExtentions where Data : INodeData
{
    public abstract List<Data> DataList { get; }

    public abstract List<ItemAddData> ItemAddDataList { get; }

    public abstract List<TblItemDto> TblItemList { get; }

    public abstract int? TimeLimit { get; }
}
