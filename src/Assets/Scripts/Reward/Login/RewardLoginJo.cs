/*
 * Login-reward service response: counters, campaign progress entries, added items and item rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RewardLoginJo : CommonJoExtentions
{
    public int get;
    public int total;
    public int limitGet;
    public List<RewardLoginProgressDto> progress;
    public List<ItemAddData> itemAddDataList;
    public List<TblItemDto> tblItemList;
}
