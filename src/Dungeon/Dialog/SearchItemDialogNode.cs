/*
 * Renders one way of obtaining an item and handles the tap on it. `SetInfo` reads the drop-spot
 * value as a `SearchItemType` and decides whether the row is unlocked, using quest progress, the
 * buildings found through the owning dialog's `buildingCreator`, or the survival check. It stores
 * the type, the spot number and any linked building that `OnClick` later uses. `OnClick` then
 * opens the matching dialog, or moves the camera tween toward the building, and closes the search
 * and item dialogs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SearchItemDialogNode : MonoBehaviour
{
    /// <summary>
    /// Owning dialog set by `SetInfo`. `OnClick` and the building checks read it, so `SetInfo` must
    /// run before either.
    /// </summary>
    private SearchItemDialog searchItemDialog;

    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _difficulty;
    [SerializeField]
    private GameObject onLock;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image flame;

    private SearchItemType type;
    private int _dropSpotNo;
    /// <summary>
    /// First building of the spot's type, set only for open building spots; `OnClick` moves the
    /// tween toward it.
    /// </summary>
    private BuildingBase rinkBuilding;

    public void SetInfo(int dropSpot, int dropSpotNo, string title, SearchItemDialog sid)
    {
        this.searchItemDialog = sid;
        // The numeric drop spot is cast straight to the enum, so master-data values must match the
        // `SearchItemType` numbers.
        this.type = (SearchItemType)dropSpot;
        this._dropSpotNo = dropSpotNo;

        // Cleared first because rows are pooled, so a reused row cannot keep a building from its
        // previous item.
        this.rinkBuilding = null;

        if (this.type == SearchItemType.Quest)
        {
            var isOpen = true;

            // General quest and summon rows are always unlocked.
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
        }
        else if (this.type == SearchItemType.QuestNormal)
        {
            var mdq = CityDataManager.LoadNewestNormal();
            // Unlocked when the newest quest id is at least the required spot number. For example,
            // newest id 120 with spot 125 gives a locked row, and no newest quest also locks it.
            var isOpen = mdq != null && !(mdq.id < dropSpotNo);

            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
        }
        else if (this.type == SearchItemType.QuestHard)
        {
            var mdq = CityDataManager.LoadNewestHard();
            var isOpen = mdq != null && !(mdq.id < dropSpotNo);
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
        }
        else if (this.type == SearchItemType.Mine)
        {
            // 採掘場開放判定
            List<BuildingBase> mine = this.searchItemDialog.buildingCreator.LoadBuildingFromType(BuildingType.Mine);
            // Each building spot unlocks once at least one building of that type exists, and the
            // first one becomes the click target.
            var isOpen = mine != null && mine.Count > 0;
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
            if (isOpen)
            {
                this.rinkBuilding = mine[0];
            }
        }
        else if (this.type == SearchItemType.Food)
        {
            // 食料調達所開放判定
            List<BuildingBase> food = this.searchItemDialog.buildingCreator.LoadBuildingFromType(BuildingType.Food);
            var isOpen = food != null && food.Count > 0;
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
            if (isOpen)
            {
                this.rinkBuilding = food[0];
            }
        }
        else if (this.type == SearchItemType.Cave)
        {
            // 鍾乳洞開放判定
            List<BuildingBase> cave = this.searchItemDialog.buildingCreator.LoadBuildingFromType(BuildingType.Cave);
            var isOpen = cave != null && cave.Count > 0;
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
            if (isOpen)
            {
                this.rinkBuilding = cave[0];
            }
        }
        else if (this.type == SearchItemType.Fishing)
        {
            // 釣り場開放判定
            List<BuildingBase> Fishing = this.searchItemDialog.buildingCreator.LoadBuildingFromType(BuildingType.Fishing);
            var isOpen = Fishing != null && Fishing.Count > 0;
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
            if (isOpen)
            {
                this.rinkBuilding = Fishing[0];
            }
        }
        else if (this.type == SearchItemType.Wood)
        {
            // 木こり小屋開放判定
            List<BuildingBase> Wood = this.searchItemDialog.buildingCreator.LoadBuildingFromType(BuildingType.Wood);
            var isOpen = Wood != null && Wood.Count > 0;
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
            if (isOpen)
            {
                this.rinkBuilding = Wood[0];
            }
        }
        else if (this.type == SearchItemType.Summmon)
        {
            var isOpen = true;
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
        }
        else if (this.type == SearchItemType.Survival)
        {
            // Survival unlocks based on `ExtraIcon.IsSurvivalOpen`.
            var isOpen = ExtraIcon.IsSurvivalOpen();
            this.ButtonSetting(isOpen);
            this._difficulty.text = string.Empty;
        }
        // An unmatched type skips every branch, so the lock state, difficulty text and building
        // stay as they were; only the title is always replaced.
        this._title.text = title;
        // The icon is replaced only when a sprite exists for this spot value, otherwise the row
        // keeps its previous sprite.
        if (this.searchItemDialog.SearchItemIcons[dropSpot] != null)
        {
            this.icon.sprite = this.searchItemDialog.SearchItemIcons[dropSpot];
        }
    }

    /// <summary>
    /// Locked rows show the lock overlay, refuse taps and have a gray frame; unlocked rows hide the
    /// overlay and have a white frame.
    /// </summary>
    public void ButtonSetting(bool open)
    {
        this.onLock.SetActive(!open);
        this.button.interactable = open;
        this.flame.color = !open ? Color.gray : Color.white;
    }

    public void OnClick()
    {
        // Each quest, summon or survival branch opens its target dialog and closes both this
        // search dialog and the item dialog behind it.
        if (this.type == SearchItemType.Quest)
        {
            this.searchItemDialog.questAreaDialog.Open();
            this.searchItemDialog.Close();

            // ドロップ詳細画面も閉じる
            this.searchItemDialog.itemDialog.Close();
        }
        else if (this.type == SearchItemType.QuestNormal)
        {
            // Normal and hard quests look up the quest by spot number and start it in its area;
            // the boolean is true for normal and false for hard.
            var mq = CityDataManager.LoadMstQuestFromId(this._dropSpotNo);

            this.searchItemDialog.questAreaDialog.Open();
            this.searchItemDialog.itemDialog.Close();
            this.searchItemDialog.questAreaDialog.StartQuestFromItemSearch(mq.areaId, true, mq.no);
            this.searchItemDialog.Close();
        }
        else if (this.type == SearchItemType.QuestHard)
        {
            var mq = CityDataManager.LoadMstQuestFromId(this._dropSpotNo);

            this.searchItemDialog.questAreaDialog.Open();
            this.searchItemDialog.questAreaDialog.StartQuestFromItemSearch(mq.areaId, false, mq.no);
            this.searchItemDialog.Close();

            // ドロップ詳細画面も閉じる
            this.searchItemDialog.itemDialog.Close();
        }
        else if (this.type == SearchItemType.Summmon)
        {
            this.searchItemDialog.summonDialog.Open();
            this.searchItemDialog.Close();

            // ドロップ詳細画面も閉じる
            this.searchItemDialog.itemDialog.Close();
        }
        else if (this.type == SearchItemType.Survival)
        {
            this.searchItemDialog.extraDialog.Open();
            this.searchItemDialog.extraDialog.OpenSurvivalFromSearchItemDialog();
            this.searchItemDialog.Close();

            // ドロップ詳細画面も閉じる
            this.searchItemDialog.itemDialog.Close();
        }
        else if (this.rinkBuilding != null)
        {
            // Tweens from the tween object's current position to the linked building, replayed
            // forward; this runs only for building spots that were unlocked.
            this.searchItemDialog.tweenPos.from = this.searchItemDialog.tweenPos.transform.position;
            this.searchItemDialog.tweenPos.to = this.rinkBuilding.transform.position;
            this.searchItemDialog.tweenPos.RePlay(uTools.PlayDirection.Forward);
            this.searchItemDialog.Close();

            // ドロップ詳細画面も閉じる
            this.searchItemDialog.itemDialog.Close();
        }
        // Runs after every branch, so an open item detail dialog is closed even when the type
        // matched none of them.
        if (this.searchItemDialog.itemDetailDialog != null && this.searchItemDialog.itemDetailDialog.IsOpend())
        {
            this.searchItemDialog.itemDetailDialog.Close();
        }
    }

    /// <summary>
    /// Values match the drop-spot numbers in item master data and also index `SearchItemIcons`.
    /// </summary>
    private enum SearchItemType
    {
        Quest = 1,
        QuestNormal = 2,
        QuestHard = 3,
        Mine = 4,
        Food = 5,
        Cave = 6,
        Fishing = 7,
        Wood = 8,
        Summmon = 9,
        Survival = 10,
    }
}
