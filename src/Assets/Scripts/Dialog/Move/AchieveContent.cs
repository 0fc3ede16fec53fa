/*
 * Cuts the full achievement list down to the entries one tab shows, then passes them to the list
 * base. The daily, total and weekly tabs keep one unreceived entry per category. The quest tab
 * groups entries by category, sorts the groups by category id and shows the group chosen by the
 * static SelectAreaId, recording in PlayerPrefs when every entry in that group has been received.
 * Before display, it counts the claimable entries for the tab's badge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchieveContent : ContentBase<AchieveDto>
{
    [SerializeField]
    private AchieveType _type = AchieveType.Daily;

    [SerializeField]
    private GameObject _tab = null;

    public AchieveType AchieveType
    {
        get { return _type; }
    }

    public override bool Active
    {
        get { return base.Active; }
        // The tab object is shown only while this content is inactive, so the two never show
        // together.
        set
        {
            base.Active = value;
            if (_tab != null)
            {
                _tab.gameObject.SetActive(!Active);
            }
        }
    }

    [SerializeField]
    private GameObject _notice;

    [SerializeField]
    private Text _noticeCount;

    /// <summary>
    /// Static, so it is shared by every instance and must be set before Set runs for the quest tab.
    /// </summary>
    public static int SelectAreaId { get; set; }

    public override void Set(List<AchieveDto> data, System.Action<INodeData> onClick)
    {
        List<AchieveDto> setData = new List<AchieveDto>();
        int setCategoryId = -1;
        int type = (int)_type;
        switch (_type)
        {
            case AchieveType.Daily:
            case AchieveType.Total:
            case AchieveType.Weekly:
                for (int i = 0, imax = data.Count; i < imax; i++)
                {
                    AchieveDto dto = data[i];
                    if (dto == null) { continue; }
                    // get < 2 drops entries whose reward was already received. The setCategoryId
                    // check only skips a row whose category matches the last one added. Rows of a
                    // category added earlier fall through to the inner search instead. So if two
                    // category-5 rows with get 0 and then get 1 are adjacent, the first is kept.
                    // If another category lies between them, the get 1 row replaces the first.
                    if (dto.type == type && setCategoryId != dto.categoryId && dto.get < 2)
                    {
                        bool add = false;
                        for (int j = 0, jmax = setData.Count; j < jmax; j++)
                        {
                            AchieveDto _dto = setData[j];
                            if (_dto == null) { continue; }
                            if (dto.categoryId == _dto.categoryId)
                            {
                                add = true;
                                // A higher get wins, so a claimable row (1) replaces an unfinished
                                // one (0).
                                if (dto.get > _dto.get)
                                {
                                    setData[j] = dto;
                                }
                                break;
                            }
                        }
                        if (!add)
                        {
                            setData.Add(dto);
                            setCategoryId = dto.categoryId;
                        }
                    }
                }
                break;
            case AchieveType.Quest:
                List<QuestAchieve> categoryList = new List<QuestAchieve>();
                for (int j = 0, jmax = data.Count; j < jmax; j++)
                {
                    AchieveDto _dto = data[j];
                    if (_dto == null || _dto.type != type) { continue; }
                    bool add = true;
                    for (int k = 0, kmax = categoryList.Count; k < kmax; k++)
                    {
                        QuestAchieve qa = categoryList[k];
                        if (qa == null) { continue; }
                        if (qa.CategoryId == _dto.categoryId)
                        {
                            qa.Add(_dto);
                            add = false;
                            break;
                        }
                    }
                    if (add)
                    {
                        categoryList.Add(new QuestAchieve(_dto.categoryId, _dto));
                    }
                }
                categoryList.Sort((a, b) => { return a.CategoryId - b.CategoryId; });
                // SelectAreaId counts from 1 into the sorted groups, so area 1 picks the lowest
                // category id. Values out of range leave setData empty.
                int index = SelectAreaId - 1;
                if (index >= 0 && index < categoryList.Count)
                {
                    setData = categoryList[index].Data;
                    // Every group holds at least one entry, and complete means all of them have
                    // get 2. For area 3 the key becomes "QuestAchieveComplete.Area3".
                    bool complete = true;
                    for (int k = 0, kmax = setData.Count; k < kmax; k++)
                    {
                        if (setData[k].get != 2)
                        {
                            complete = false;
                            break;
                        }
                    }
                    if (complete)
                    {
                        PlayerPrefs.SetInt("QuestAchieveComplete.Area" + SelectAreaId.ToString(), 1);
                    }
                }
                break;
        }
        // The badge counts entries with get 1 among those shown. It is hidden at zero, but its
        // text is still set.
        if (_notice != null && _noticeCount != null)
        {
            int count = 0;
            for (int i = 0, imax = setData.Count; i < imax; i++)
            {
                if (setData[i] == null) { continue; }
                if (setData[i].get == 1)
                {
                    count++;
                }
            }
            _notice.SetActive(count > 0);
            _noticeCount.text = count.ToString();
        }
        base.Set(setData, onClick);
    }

    /// <summary>
    /// Collects quest achievements that share a category, in input order. Its Data list is the one
    /// later passed to the base.
    /// </summary>
    public class QuestAchieve
    {
        public int CategoryId { get; private set; }
        public List<AchieveDto> Data { get; private set; }
        public QuestAchieve(int categoryId, AchieveDto achieveDto)
        {
            CategoryId = categoryId;
            Data = new List<AchieveDto>();
            Data.Add(achieveDto);
        }

        public void Add(AchieveDto achieveDto)
        {
            Data.Add(achieveDto);
        }
    }
}
