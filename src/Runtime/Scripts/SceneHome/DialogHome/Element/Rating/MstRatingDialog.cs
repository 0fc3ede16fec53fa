/*
 * Prompts the user to rate the app at configured level or stage milestones. Awake stores itself as
 * the static Instance, hides the canvas and loads the rating masters from the server. The static
 * Check methods look up a master by id, use its value and interval to decide whether this call is
 * a milestone, and open the dialog with that master. The positive and negative buttons report the
 * choice to the server, whose reply replaces the master list. A positive choice also refreshes the
 * present count once that reply arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class MstRatingDialog : DialogScale
{
    // 定数
    const string IntervalKey = "MstRatingDialog.IntervalKey";

    public enum RatingType
    {
        LevelUp = 1, // CityMenu.
    }

    // 静的メンバ変数
    static MstRatingDialog Instance;

	// メンバ変数
    [SerializeField]
    RatingContent _ratingContent;

	[SerializeField]
	private Canvas _canvas;

    List<MstRatingDto> _mstRatingDtoList = new List<MstRatingDto>();
    MstRatingDto _currentMstRatingDto;

    bool checkPresent = false;

    /// <summary>
    /// Stored per rating id under IntervalKey plus the id, so id 3 uses
    /// 'MstRatingDialog.IntervalKey3'. An unset key reads 0.
    /// </summary>
    public static int GetInterval(int ratingId) {
        return PlayerPrefs.GetInt(IntervalKey + ratingId, 0);
    }

    public static void SetInterval(int ratingId, int value) {
        PlayerPrefs.SetInt(IntervalKey + ratingId, value);
    }


	void Awake()
    {
        MstRatingDialog.Instance = this;

        if (this._canvas != null)
        {
            this._canvas.gameObject.SetActive(false);
        }

        // サーバーから取得
        Service.Execute<MstRatingDtoMirror>(
            ServiceAuthor.Peltetix,
            Peltetix.LoadMstRating,
            null,
            null,
            null,
            false,// isRetry
            LoadSuccess,
            () =>
            {
                Debug.LogError("失敗");
                return;
            });
	}

    void LoadSuccess(MstRatingDtoMirror jo) {
        // The list is replaced by the reply's list. If that list is null, the Check methods do
        // nothing.
        if (jo == null) { return; }

        this._mstRatingDtoList = jo.mstRatingDtoList;

        // checkPresent is set only by ClickPositive, so the present count is refreshed once after
        // each positive choice's reply.
        if (this.checkPresent) {
            this.checkPresent = false;
            PresentUINotice.GetPresentCount();
        }
    }


	public override void Open() 
    { 
        base.Open();

        if (this._canvas != null)
        {
            this._canvas.gameObject.SetActive(true);
        }
    }

    protected override void CloseComplete()
    {
        base.CloseComplete();
        
        if (this._canvas != null)
        {
            this._canvas.gameObject.SetActive(false);
        }
    }

    public static void CheckLevelUpOpen(int ratingId, int level) {
        // Nothing happens before Awake has run or before the master list has loaded.
        if (MstRatingDialog.Instance == null) { return; }
        if (MstRatingDialog.Instance._mstRatingDtoList == null) { return; }

        MstRatingDto findTarget = null;
        for (int i=0, j=MstRatingDialog.Instance._mstRatingDtoList.Count; i<j; ++i) {
            if (MstRatingDialog.Instance._mstRatingDtoList[i] == null) { continue; }
            if (MstRatingDialog.Instance._mstRatingDtoList[i].id == ratingId) {
                findTarget = MstRatingDialog.Instance._mstRatingDtoList[i];
                break;
            }
        }

        if (findTarget == null) { return; }

        // Levels below the master's value, or not positive, never trigger the prompt.
        if (level < findTarget.value || level <= 0) {
            return;
        }

        if (findTarget.interval > 0) {
            // With a positive interval, the prompt fires only at value plus whole multiples of it:
            // value 10 with interval 5 opens at 10, 15 and 20 but not at 12. An interval of 0 or
            // less opens at every level from value up.
            if ((level - findTarget.value) % findTarget.interval != 0) {
                return;
            }
        }

        MstRatingDialog.Instance._currentMstRatingDto = findTarget;
        MstRatingDialog.Instance._ratingContent.SetInfo(MstRatingDialog.Instance._currentMstRatingDto);

        MstRatingDialog.Instance.Open();
    }

    public static void CheckStageResultOpen(int ratingId, int stageNo) {
        if (MstRatingDialog.Instance == null) { return; }
        if (MstRatingDialog.Instance._mstRatingDtoList == null) { return; }

        MstRatingDto findTarget = null;
        for (int i=0, j=MstRatingDialog.Instance._mstRatingDtoList.Count; i<j; ++i) {
            if (MstRatingDialog.Instance._mstRatingDtoList[i] == null) { continue; }
            if (MstRatingDialog.Instance._mstRatingDtoList[i].id == ratingId) {
                findTarget = MstRatingDialog.Instance._mstRatingDtoList[i];
                break;
            }
        }

        if (findTarget == null) { return; }

        // Stages below value, or not positive, return before the counter is touched, so they do
        // not count toward the interval.
        if (stageNo <= 0 || stageNo < findTarget.value) {
            return;
        }

        // Stages use a persisted call counter instead of the stage number. The code reads the
        // counter, stores (counter+1) mod interval, and opens only when the value read was 0. With
        // interval 3, the first qualifying result opens, the next two skip and the fourth opens.
        if (findTarget.interval > 0) {
            int myInterval = GetInterval(ratingId);
            SetInterval(ratingId, (myInterval+1) % findTarget.interval);

            if (myInterval % findTarget.interval != 0) {
                return;
            }
        }

        MstRatingDialog.Instance._currentMstRatingDto = findTarget;
        MstRatingDialog.Instance._ratingContent.SetInfo(MstRatingDialog.Instance._currentMstRatingDto);

        MstRatingDialog.Instance.Open();
    }

    public void ClickPositive() {
        if (this._currentMstRatingDto == null) { return; }

        checkPresent = true;

        // The URL is opened before the server call, and an empty URL simply skips it.
        if (!string.IsNullOrEmpty(this._currentMstRatingDto.url)) {
            Application.OpenURL(this._currentMstRatingDto.url);
        }

        // The second parameter 0 marks a positive answer. The dialog closes without waiting for
        // the reply.
        Service.Execute<MstRatingDtoMirror>(
            ServiceAuthor.Peltetix,
            Peltetix.GetRatingItem,
            new int?[] { this._currentMstRatingDto.id, 0 }, // Positiveボタン押した
            null,
            null,
            false,// isRetry
            LoadSuccess,
            () =>
            {
                Debug.LogError("失敗");
                return;
            });

        this.Close();
    }

    public void ClickNegative() {
        if (this._currentMstRatingDto == null) { return; }

        // The second parameter 1 marks a negative answer, and no present refresh is requested.
        Service.Execute<MstRatingDtoMirror>(
            ServiceAuthor.Peltetix,
            Peltetix.GetRatingItem,
            new int?[] { this._currentMstRatingDto.id, 1 }, // Negativeボタン押した
            null,
            null,
            false,// isRetry
            LoadSuccess,
            () =>
            {
                Debug.LogError("失敗");
                return;
            });

        this.Close();
    }

    /// <summary>
    /// Closes without any server call, so the stored counter and masters stay as they are.
    /// </summary>
    public void ClickLater()
    {
        this.Close();
    }
}
