/*
 * Shows two login reward boards, a daily stamp card and a start-dash card, each filled from a
 * `RewardLoginService` response. `loginState` blocks repeat requests while one is pending or a
 * board is shown, and `Close` resets it. `CheckOpen` runs both requests in a quiet mode that only
 * opens the stamp board when there is a reward to claim and only refreshes start-dash notices and
 * tab. Each success callback updates its notice flag, which feeds a combined stamp badge count,
 * and merges any items received into the item table.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardLoginDialog : DialogScale
{
    #region UnityField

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

    [SerializeField]
    private GameObject _stamp;

    [SerializeField]
    private GameObject _startDash;

    [SerializeField]
    private GameObject _stampButton;

    [SerializeField]
    private GameObject _tabStartDash;

    [SerializeField]
    private GameObject _tabStampActive;

    [SerializeField]
    private GameObject _tabStartDashActive;

    [SerializeField]
    private GameObject _stampNotice;

    [SerializeField]
    private GameObject _startDashNotice;

    [SerializeField]
    private RewardLoginContent _rewardLoginContent;

    [SerializeField]
    private RewardLoginContent _rewardLoginContentStartDash;

    [SerializeField]
    private Text _totalText;

    [SerializeField]
    private Text _totalTextStartDash;

    #endregion Field

    #region Field

    // 未取得の報酬
    public bool get = false;

    private bool noticeCountStamp = false;

    private bool noticeCountStartDash = false;

    /// <summary>
    /// `Connect` while a request is pending, `Stamp` or `StartDash` while that board is shown, and
    /// `None` after closing or a failed, empty or quiet result.
    /// </summary>
    private LoginState loginState = LoginState.None;

    /// <summary>
    /// Quiet-mode flags set by `CheckOpen`; each success callback clears its own flag.
    /// </summary>
    private bool checkOpen = false;

    private bool checkOpenStartDash = false;

    [HideInInspector]
    public bool isConnecting = false;

    /// <summary>
    /// Local positions captured on the first enable, so content scrolled by the player can be put
    /// back when the dialog opens again.
    /// </summary>
    private Vector3 initializePosition = Vector3.zero;

    private Vector3 initializePositionStartDash = Vector3.zero;

    #endregion Field

    #region Property

    private bool NoticeCountStamp
    {
        get { return this.noticeCountStamp; }
        // Setting either flag toggles its badge and recomputes the shared stamp notice.
        set
        {
            this.noticeCountStamp = value;
            if (this._stampNotice != null)
            {
                this._stampNotice.SetActive(value);
            }

            this.SetNotice();
        }
    }

    private bool NoticeCountStartDash
    {
        get { return this.noticeCountStartDash; }
        set
        {
            this.noticeCountStartDash = value;
            if (this._startDashNotice != null)
            {
                this._startDashNotice.SetActive(value);
            }

            this.SetNotice();
        }
    }

    #endregion Property

    public enum LoginState
    {
        None = 0,
        Connect,
        Stamp,
        StartDash
    } 

    #region Method

    private void SetNotice()
    {
        // The badge count is the number of boards with something to claim, from 0 to 2.
        UINotice.SetNotice(UINoticeType.Stamp, (this.NoticeCountStamp ? 1 : 0) + (this.NoticeCountStartDash ? 1 : 0));
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void OnEnable()
    {
        // While the inherited `initialize` flag is set, the content positions are recorded; on
        // later enables the stamp content is moved back to its recorded position.
        if (this.initialize)
        {
            if (this._rewardLoginContent)
            {
                this.initializePosition = this._rewardLoginContent.gameObject.transform.localPosition;
            }
            if (this._rewardLoginContentStartDash)
            {
                this.initializePositionStartDash = this._rewardLoginContentStartDash.gameObject.transform.localPosition;
            }
        }
        else
        {
            if (this._rewardLoginContent)
            {
                this._rewardLoginContent.gameObject.transform.localPosition = this.initializePosition;
            }
        }
        base.OnEnable();
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }

    protected override void Reset()
    {
        base.Reset();
    }

    private void Update()
    {

    }

    public override void Open()
    {
        // A pending request or a stamp board that is already shown makes `Open` do nothing;
        // `Close` resets the state to allow the next call.
        if (loginState == LoginState.Connect || loginState == LoginState.Stamp)
        {
            return;
        }
        if (!this.initialize)
        {
            if (this._rewardLoginContent)
            {
                this._rewardLoginContent.gameObject.transform.localPosition = this.initializePosition;
            }
        }

        this.loginState = LoginState.Connect;


        // The stamp and limit requests are sent together, and their callbacks run independently.
        RewardLoginService.LoginStamp(this.LoginStampSuccess, null, false);
        RewardLoginService.LoginLimit(this.LoginLimitSuccess, null);
    }

    /// <summary>
    /// Both flags must be set before the two opens so that their callbacks see quiet mode. Because
    /// `OpenStartDash` skips its own guard in quiet mode, it still sends its request after `Open`
    /// has set `Connect`.
    /// </summary>
    public void CheckOpen()
    {
        this.checkOpen = true;
        this.checkOpenStartDash = true;
        this.Open();
        this.OpenStartDash();
    }

    public void OpenStartDash()
    {
        if (!this.checkOpenStartDash)
        {
            if (loginState == LoginState.Connect || loginState == LoginState.StartDash)
            {
                return;
            }

            // Outside quiet mode, the start-dash content is scrolled back to its recorded position
            // before the request.
            if (this._rewardLoginContentStartDash)
            {
                this._rewardLoginContentStartDash.gameObject.transform.localPosition = this.initializePositionStartDash;
            }

            this.loginState = LoginState.Connect;
        }
        RewardLoginService.LoginStartDash(this.LoginStartDashSuccess, null, false);
    }

    public void ClickStamp()
    {
        if (this.isConnecting)
        {
            return;
        }

        // Marks the request as pending until `LoginStampSuccess` clears `isConnecting`.
        this.isConnecting = true;

        this.loginState = LoginState.Connect;

        RewardLoginService.LoginStamp(this.LoginStampSuccess, null, true);
    }


    private void LoginStampSuccess(RewardLoginJo jo)
    {
        // Cleared before the validity checks so that a failed or empty response leaves no badge
        // and no pending flag.
        this.NoticeCountStamp = false;
        this.isConnecting = false;
        if (jo == null || jo.progress == null || jo.progress.Count <= 0 || this._rewardLoginContent == null)
        {
            this.loginState = LoginState.None;
            return;
        }

        var get = jo.get > 0;

        this.loginState = LoginState.Stamp;

        if (this.checkOpen)
        {
            // Quiet mode shows the board only when a reward is claimable and the total is
            // positive; otherwise it resets to `None` without opening.
            if (!get || jo.total <= 0)
            {
                this.loginState = LoginState.None;
                this.checkOpen = false;

                return;
            }
        }
        this.checkOpen = false;
        this.get = get;

        if (this._stamp != null)
        {
            this._stamp.gameObject.SetActive(true);
        }

        if (this._startDash != null)
        {
            this._startDash.gameObject.SetActive(false);
        }

        if (this._stampButton != null)
        {
            // The claim button appears only when a reward is claimable and the total is positive,
            // and the stamp badge later mirrors it.
            this._stampButton.SetActive(this.get && jo.total > 0);
        }

        if (this._tabStampActive != null)
        {
            this._tabStampActive.gameObject.SetActive(false);
        }

        if (this._tabStartDashActive != null)
        {
            this._tabStartDashActive.gameObject.SetActive(true);
        }

        if (this._rewardLoginContent != null)
        {
            this._rewardLoginContent.Set(jo.progress, null);
        }

        if (this._totalText != null)
        {
            if (CityDataManager.Language == Language.English)
            {
                // A total of 0 or below falls back to the number of progress entries. For example,
                // total 0 with 7 entries reads "Total sign in 7".
                this._totalText.text = "Total sign in " + (jo.total <= 0 ? jo.progress.Count : jo.total);
            }
            else
            {
                this._totalText.text = "通算スタンプ" + (jo.total <= 0 ? jo.progress.Count : jo.total) + "日";
            }
        }

        // The dialog becomes visible only here, after the board is filled.
        base.Open();
        if (CityDataManager.User.level >= 30)
        {
            UINotice.SetNotice(UINoticeType.Hor, true);
        }

        this.NoticeCountStamp = this._stampButton != null && this._stampButton.activeSelf;

        this.UpdateTblItem(jo);
    }

    /// <summary>
    /// A positive `limitGet` triggers a refresh of the present count; other responses are ignored.
    /// </summary>
    private void LoginLimitSuccess(RewardLoginJo jo)
    {
        if (jo == null || jo.limitGet <= 0)
        {
            return;
        }
        PresentUINotice.GetPresentCount();
    }

    public void LoginStartDashSuccess(RewardLoginJo jo)
    {
        this.NoticeCountStartDash = false;
        this.isConnecting = false;
        if (jo == null || jo.progress == null || jo.progress.Count <= 0)
        {
            return;
        }

        var get = jo.get > 0;

        if (get)
        {
            for (int i = 0, n = jo.progress.Count; i < n; i++)
            {
                if (jo.progress[i] == null)
                {
                    continue;
                }

                // The start-dash badge lights only when a reward is claimable and some day has
                // `now` equal to 1.
                if (jo.progress[i].now == 1)
                {
                    this.NoticeCountStartDash = true;

                    break;
                }
            }
        }

        bool hasGotDayReward = false;

        for (int i = 0, n = jo.progress.Count; i < n; i++)
        {
            if (jo.progress[i] == null)
            {
                continue;
            }

            // The start-dash tab shows once any day has a nonzero `now`.
            if (jo.progress[i].now != 0)
            {
                hasGotDayReward = true;

                break;
            }
        }

        if (this._tabStartDash != null)
        {
            this._tabStartDash.SetActive(hasGotDayReward);
        }

        // Quiet mode stops here, after updating the badge and tab, without showing the start-dash
        // board.
        if (this.checkOpenStartDash)
        {
            this.checkOpenStartDash = false;

            return;
        }
        this.checkOpenStartDash = false;

        this.get = get;

        this.loginState = LoginState.StartDash;

        if (this._stamp != null)
        {
            this._stamp.gameObject.SetActive(false);
        }

        if (this._startDash != null)
        {
            this._startDash.gameObject.SetActive(true);
        }

        if (this._tabStampActive != null)
        {
            this._tabStampActive.gameObject.SetActive(true);
        }

        if (this._tabStartDashActive != null)
        {
            this._tabStartDashActive.gameObject.SetActive(false);
        }

        if (this._rewardLoginContentStartDash != null)
        {
            this._rewardLoginContentStartDash.Set(jo.progress, null);
        }

        if (this._totalTextStartDash != null)
        {
            if (CityDataManager.Language == Language.English)
            {
                this._totalTextStartDash.text = "Total login " + (jo.total <= 0 ? jo.progress.Count : jo.total);
            }
            else
            {
                this._totalTextStartDash.text = "通算ログイン" + (jo.total <= 0 ? jo.progress.Count : jo.total) + "日";
            }
        }

        this.UpdateTblItem(jo);
    }

    private void UpdateTblItem(RewardLoginJo jo)
    {
        // Both steps require a non-empty `itemAddDataList`. The item table is updated from
        // `tblItemList`, then the obtain dialog lists the added items if it is assigned.
        if (jo.itemAddDataList != null && jo.itemAddDataList.Count > 0)
        {
            CityDataManager.UpdateTblItem(jo.tblItemList);
        }

        if (jo.itemAddDataList != null && jo.itemAddDataList.Count > 0 && this._obtainItemDialog != null)
        {
            this._obtainItemDialog.SetInfo(this._obtainItemDialogType, jo.itemAddDataList.ToArray());
        }
    }

    public override void Close()
    {
        base.Close();
        // Resetting to `None` lets the next `Open` or `OpenStartDash` send a request again.
        this.loginState = LoginState.None;
    }

    #endregion Method
}
