/*
 * Response of the achievement service, mapping its raw lists and time limit onto the reward dialog
 * base's accessors.
 */
using System.Collections.Generic;

public class AchieveJo<Data> : RewardScrollDialogJoBase<Data> where Data : INodeData
{

    /**************************************************
    * field
    **************************************************/
    public List<Data> achieveDtoList;
    public List<TblItemDto> tblItemList;
    public List<ItemAddData> itemAddDataList;
    public int timeLimit;
    /// <summary>
    /// Set when the object is constructed, which anchors the TimeLimit countdown.
    /// </summary>
    private float loadTime = UnityEngine.Time.realtimeSinceStartup;

    /**************************************************
    * property
    **************************************************/

    public override List<Data> DataList
    {
        get
        {
            return achieveDtoList;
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
    /// Counts down from the received timeLimit by whole seconds elapsed since construction. A limit
    /// of 60 read 12.7 s later gives 60 − 12 = 48. The value keeps falling below zero.
    /// </summary>
    public override int? TimeLimit
    {
        get
        {
            return timeLimit - (int)(UnityEngine.Time.realtimeSinceStartup - loadTime);
        }
    }
}
