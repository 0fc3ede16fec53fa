/*
 * Base for reward dialogs that show one of several `Content` panels, each filled from the same
 * loaded data list. On `Open` it either loads through the subclass's `ServiceLoad` or reuses the
 * stored response. A tap on a node calls `ServiceGet` with the node id, and a
 * positive-then-expired `TimeLimit` triggers a reload from `Update`. Each response is kept in a
 * static field shared by every instance with the same type arguments, and assigning it pushes the
 * data to all panels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class RewardScrollDialogBase<Content, Data, Jo> : DialogScale where Content : ContentBase<Data> where Data : INodeData where Jo : RewardScrollDialogJoBase<Data>
{
    #region UnityField

    /// <summary>
    /// 初期表示インデックス
    /// </summary>
    [SerializeField]
    protected int _defaultIndex;

    /// <summary>
    /// 取得アイテム表示
    /// </summary>
    [SerializeField]
    protected ObtainItemDialog _obtainItemDialog;

    /// <summary>
    /// 取得アイテム表示タイプ
    /// </summary>
    [SerializeField]
    protected ObtainItemDialog.Types _obtainItemDialogType;

    /// <summary>
    /// 表示対象コンテント
    /// </summary>
    [SerializeField]
    protected Content[] _content;

    [SerializeField]
    protected LevelUpDialog lud;


    #endregion Field

    #region Field

    /// <summary>
    /// When false, `Open` skips the server and redraws from the stored response.
    /// </summary>
    protected bool connection = true;

    /// <summary>
    /// Static, so one response is shared per closed generic type and survives this dialog being
    /// closed or recreated.
    /// </summary>
    private static Jo _jsonObject;

    #endregion Field

    #region Property

    public virtual int CurrentIndex { get; private set; }

    protected virtual Jo JsonObject
    {
        get { return RewardScrollDialogBase<Content, Data, Jo>._jsonObject; }
        set
        {
            // Storing the response also hands its `DataList` and the click handler to every
            // assigned panel; a null value is stored without updating the panels.
            RewardScrollDialogBase<Content, Data, Jo>._jsonObject = value;
            if (this._content != null && this._content.Length > 0 && RewardScrollDialogBase<Content, Data, Jo>._jsonObject != null)
            {
                for (int i = 0, n = this._content.Length; i < n; i++)
                {
                    var content = this._content[i];
                    if (content == null)
                    {
                        continue;
                    }

                    content.Set(RewardScrollDialogBase<Content, Data, Jo>._jsonObject.DataList, this.OnClick);
                }
            }
        }
    }

    protected abstract Action<Action<Jo>, Action> ServiceLoad { get; }

    protected abstract Action<int, Action<Jo>, Action> ServiceGet { get; }

    #endregion Property

    public override void Open()
    {
        base.Open();
        
        // コールバックで設定するとindexが正しく初期化されないため、ここで設定する 
        this.CurrentIndex = this._defaultIndex;
        DebugDisplay.AddText("CurrentIndex = _defaultIndex:OK");
        // A loading overlay covers the request, and `ServiceLoadSuccess` removes it.
        if (this.connection)
        {
            LoadingServiceCanvas.Create();
            DebugDisplay.AddText("LoadingServiceCanvas.Create():OK");
            this.ServiceLoad(this.ServiceLoadSuccess, null);
            DebugDisplay.AddText("ServiceLoad(ServiceLoadSuccess, null):OK");
        }
        else
        {
            this.Set();
        }
    }

    #region Method

    protected virtual void Update()
    {
        if (this.JsonObject == null || !this.JsonObject.TimeLimit.HasValue)
        {
            return;
        }

        // An expired limit clears the stored response and reloads. The null makes later frames
        // return early until the new data arrives, so only one reload is sent.
        if (this.JsonObject.TimeLimit.Value <= 0)
        {
            this.JsonObject = null;
            LoadingServiceCanvas.Create();
            this.ServiceLoad(this.ServiceLoadSuccess, null);
        }
    }

    protected virtual void ServiceLoadSuccess(Jo jo)
    {
        this.JsonObject = jo;
        this.Set();
        LoadingServiceCanvas.Destroy();
    }

    public virtual void Set()
    {
        this.Set(this.CurrentIndex);
    }

    public virtual void Set(int index)
    {
        this.Set((int?)index);
    }

    public virtual void Set(int? index)
    {
        // A null index falls back to `_defaultIndex`.
        if (index == null)
        {
            index = this._defaultIndex;
        }

        // インデックス再設定
        this.JsonObject = this.JsonObject;

        this.CurrentIndex = (int)index;
        for (int i = 0, n = this._content.Length; i < n; i++)
        {
            var content = this._content[i];
            if (content == null)
            {
                continue;
            }
            // Only the panel at `index` stays active; an index outside the array deactivates every
            // panel.
            content.Active = i == index;
        }
    }

    protected virtual void ServiceGetSuccess(Jo jo)
    {
        this.JsonObject = jo;
        // Redraws at the current index so a claim does not switch tabs, then removes the overlay
        // opened by `OnClick`.
        this.Set(this.CurrentIndex);
        LoadingServiceCanvas.Destroy();

        if (this.JsonObject == null)
        {
            return;
        }

        // When the claim added items, the item table is updated and the obtain dialog lists them.
        if (this.JsonObject.ItemAddDataList != null && this.JsonObject.ItemAddDataList.Count > 0)
        {
            CityDataManager.UpdateTblItem(this.JsonObject.TblItemList);
        }
        if (this.JsonObject.ItemAddDataList != null && this.JsonObject.ItemAddDataList.Count > 0)
        {
            this._obtainItemDialog.SetInfo(this._obtainItemDialogType, this.JsonObject.ItemAddDataList.ToArray());
        }
    }

    protected virtual void OnClick(INodeData data)
    {
        if (data == null)
        {
            return;
        }

        LoadingServiceCanvas.Create();
        // Requests the reward for the tapped node's id; the overlay is removed in
        // `ServiceGetSuccess`.
        this.ServiceGet(data.GetId, this.ServiceGetSuccess, null);
    }

    #endregion Method
}
