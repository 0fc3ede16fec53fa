/*
 * Shows the time left on a building's running job and, for buildings of type 4, lets the player
 * spend three kinds of items to cut that time. SetBuilding records the building and its end time,
 * fills the item rows from master and owned-item data, and opens the dialog. Update then redraws
 * the countdown every frame and closes the dialog once server time reaches the end. ClickArrow and
 * UpdateSlider keep itemCur, the sliders and the time-cut label in step, DoSkipLesson sends the
 * chosen counts to the server, and ResultSkipBuildingMenu applies the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Skip lesson dialog.
/// </summary>
public class SkipLessonDialog : DialogScale
{

    #region Member

    private BuildingBase selectBb;

    /// <summary>
    /// End time compared against Service.ServerTime; SetBuilding replaces this initial DateTime.Now
    /// value with the building's buildTime.
    /// </summary>
    private DateTime finish = DateTime.Now;

    [SerializeField]
    private Text time;

    [SerializeField]
    private Text[] itemVolumes;

    [SerializeField]
    private Slider[] itemSliders;

    [SerializeField]
    private Text timeCut;

    /// <summary>
    /// itemMax, itemCur and itemTime are parallel arrays of length itemTypeNum holding the owned
    /// count, the chosen count and the seconds cut per item.
    /// </summary>
    int[] itemMax;

    int[] itemCur;

    int[] itemTime;

    private int itemTypeNum = 3;

    /// <summary>
    /// Item master ids are itemStartId + i, so the three rows map to ids 6, 7 and 8.
    /// </summary>
    private int itemStartId = 6;

    [SerializeField]
    private Button lessonButton;

    #endregion

    #region Methods
    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();

    }

    public void SetBuilding(BuildingBase _bb)
    {
        selectBb = _bb;

        isConnecting = false;

        MstBuildingMenuDto data = CityDataManager.GetMenuFromId(selectBb.Tbl.buildingMenuId);
        double lesson = data.time;

        if(selectBb.mst.type == 5 && selectBb.Tbl.buildingMenuValue2 == 2)
        {
            //bundle
            lesson = lesson/2;
        }
        else if(selectBb.mst.type == 4)
        {
            HstLessonDto hstLess = CityDataManager.LoadLastHstLessonFromUnitId(CityDataManager.GetTblUnitDataByBuildingId(selectBb.Tbl.id)[0].id);
            MstLessonDto mstLess = CityDataManager.LoadMstLessonFromId(hstLess.lessonId);
            lesson = mstLess.time;
        }

        finish = selectBb.buildTime;

        // Item rows are built only for type 4, and this branch allocates the arrays that
        // ClickArrow, UpdateSlider and DoSkipLesson read.
        if(selectBb.mst.type == 4)
        {
            MstItemDto mstItem = null;
            TblItemDto tblItem = null;
            itemMax = new int[itemTypeNum];
            itemCur = new int[itemTypeNum];
            itemTime = new int[itemTypeNum];
            for(int i = 0;i < itemTypeNum; i++)
            {
                mstItem = CityDataManager.LoadMstItemFromId(itemStartId + i);
                // A null owned-item record counts as none owned, so that row's maximum and slider
                // range are 0.
                tblItem = CityDataManager.LoadTblItemFromMstTypeAndMstId(2,mstItem.id);

                itemTime[i] = mstItem.int3;
                if(tblItem != null)
                {
                    itemMax[i] = tblItem.volumeCurrent;
                }
                else
                {
                    itemMax[i] = 0;
                }

                itemCur[i] = 0;

                itemVolumes[i].text = "0/" + itemMax[i];
                itemSliders[i].value = 0;
                itemSliders[i].maxValue = itemMax[i];


            }

            timeCut.text = "0s";

            // The skip button stays disabled until a selection cuts some time.
            lessonButton.interactable = false;
        }

        Open();
    }

    void Update()
    {
        DateTime now = Service.ServerTime;
        TimeSpan lefttime = finish - now;
        float totalSecond = (float)lefttime.TotalSeconds;
        if (totalSecond < 0) totalSecond = 0;

        // Seconds are split into days, hours, minutes and seconds; zero day, hour and minute parts
        // are dropped, but seconds always print, so 3725 s shows as 1h 2m 5s.
        int day = (int)totalSecond / 86400;
        int hour = ((int)totalSecond % 86400) / 3600;
        int minutes = ((int)totalSecond % 3600) / 60;
        int second = (int)totalSecond % 60;

        time.text = string.Empty;
        if(day > 0)
        {
            time.text += day + "d ";
        }
        if(hour > 0)
        {
            time.text += hour + "h ";
        }
        if(minutes > 0)
        {
            time.text += minutes + "m ";
        }
            time.text += second + "s";

        //skip
        if(now >= finish)
        {
            // Once server time reaches the end time, the dialog closes itself.
            Close();
            return;
        }
    }

    public void ClickArrow(int _idx)
    {
        // _idx packs both the row and the direction: an even value decrements and an odd value
        // increments, so _idx 3 means row 1, +1.
        int idx = _idx / 2;
        int pnit = (_idx %2)* 2 -1;

        // Counts stay within 0..itemMax; a step outside that range is ignored.
        if(itemCur[idx] + pnit > itemMax[idx] || itemCur[idx] + pnit < 0)
        {
            return;
        }

        int tmp = itemCur[idx];
        itemCur[idx] += pnit;

        itemSliders[idx].value = itemCur[idx];

        itemVolumes[idx].text = itemCur[idx] + "/" + itemMax[idx];

        int cut = 0;
        int i;
        for(i=0;i < itemTypeNum;i++)
        {
            cut += itemTime[i] * itemCur[i];
        }

        DateTime now = Service.ServerTime;
        TimeSpan lefttime = finish - now;
        float totalSecond = (float)lefttime.TotalSeconds;


        // An increase is undone only when the total minus one of this item's cut already exceeds
        // the remaining seconds, so the last item added may overshoot. For example, with 100 s
        // left and 60 s per item, 2 items are allowed but not 3, because 180 - 60 = 120 > 100.
        if(pnit > 0 && cut - itemTime[idx]>totalSecond)
        {
            itemCur[idx] = tmp;
            itemSliders[idx].value = tmp;
            itemVolumes[idx].text = itemCur[idx] + "/" + itemMax[idx];
            return;
        }
        if(cut < 0)
        {
            cut = 0;
        }
        int day = cut / 86400;
        int hour = (cut % 86400) / 3600;
        int minutes = (cut % 3600) / 60;
        int second = cut % 60;

        timeCut.text = string.Empty;
        if(day > 0)
        {
            timeCut.text += day + "d ";
        }
        if(hour > 0)
        {
            timeCut.text += hour + "h ";
        }
        if(minutes > 0)
        {
            timeCut.text += minutes + "m ";
        }
            timeCut.text += second + "s";

        // The button is enabled only while the selection cuts some time.
        lessonButton.interactable = cut >0;
    }

    /// <summary>
    /// Slider counterpart of ClickArrow: the slider value, truncated to int, becomes the chosen
    /// count for that row.
    /// </summary>
    public void UpdateSlider(int _idx)
    {
        int tmp = itemCur[_idx];

        itemCur[_idx] = (int)itemSliders[_idx].value;

        int cut = 0;
        int i;
        for(i=0;i < itemTypeNum;i++)
        {
            cut += itemTime[i] * itemCur[i];
        }

        DateTime now = Service.ServerTime;
        TimeSpan lefttime = finish - now;
        float totalSecond = (float)lefttime.TotalSeconds;

        // The overshoot test subtracts only one item's cut, even when the slider moved several
        // steps at once; on rejection the slider is put back and the volume label keeps its old
        // text.
        if(tmp < itemCur[_idx] && cut - itemTime[_idx]>totalSecond)
        {
            itemCur[_idx] =tmp;
            itemSliders[_idx].value = tmp;
            return;
        }

        itemVolumes[_idx].text = itemCur[_idx] + "/" + itemMax[_idx];

        if(cut < 0)
        {
            cut = 0;
        }
        int day = cut / 86400;
        int hour = (cut % 86400) / 3600;
        int minutes = (cut % 3600) / 60;
        int second = cut % 60;

        timeCut.text = string.Empty;
        if(day > 0)
        {
            timeCut.text += day + "d ";
        }
        if(hour > 0)
        {
            timeCut.text += hour + "h ";
        }
        if(minutes > 0)
        {
            timeCut.text += minutes + "m ";
        }
            timeCut.text += second + "s";
        lessonButton.interactable = cut >0;
    }

    /// <summary>
    /// Set while a skip request is outstanding, so repeated clicks send only one request;
    /// ResultSkipBuildingMenu clears it.
    /// </summary>
    private bool isConnecting = false;

    public void DoSkipLesson()
    {
        if (isConnecting)
        {
            return;
        }

        isConnecting = true;

        int allItem = 0;
        int i;
        for(i=0;i < itemTypeNum;i++)
        {
            allItem += itemCur[i];
        }
        if(allItem <= 0)
        {
            return;
        }

        // Sends the building id followed by the three counts in item order; the failure callback
        // only logs.
        Service.Execute<FinishBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.SkipLesson, new int?[]{selectBb.Tbl.id, itemCur[0], itemCur[1], itemCur[2]}, null, null, ResultSkipBuildingMenu, ()=>
            {
                Debug.Log("Failure");
            });
    }

    private void ResultSkipBuildingMenu(FinishBuildingMenuResult _fbmr)
    {
        isConnecting = false;


        // The server's building record replaces the local one before the building reloads, and
        // each returned item record then updates the local item store.
        selectBb.Tbl = _fbmr.building;
        selectBb.LoadBuilding();

        if(_fbmr.itemList != null && _fbmr.itemList.Count > 0)
        {
            for(int i = 0,max = _fbmr.itemList.Count;i < max;i++)
            {
                CityDataManager.UpdateTblItem(_fbmr.itemList[i]);
            }
        }
        Close();
    }



    #endregion
}
