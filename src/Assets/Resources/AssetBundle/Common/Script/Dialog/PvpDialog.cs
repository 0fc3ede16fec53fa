/*
 * Runs the PVP dialog. On Open it makes sure the deck list is cached and, if no PVP deck exists,
 * creates one by copying the quest deck. It then loads the player's PVP record and shows the top
 * screen with deck icons, rank and points. Buttons open the search, history, reward, board, ready
 * and deck dialogs; most of these fetch their data with Service.Execute and show a loading canvas
 * until the success callback removes it. Enemy data is kept in static fields through SetEnemyInfo.
 * StartPvp sends EnemyNo, and its success path loads monster, quest and skill-effect asset bundles
 * through this class's IAssetBundleManagerEvent callbacks before loading the Pvp scene, while
 * Update recomputes PVP life every frame from server time.
 */
using JALNEDOR;
/// <summary>
/// ダイアログPVP
/// </summary>
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IAssetBundleManagerEvent so that the AssetBundleManager built in StartPvpSuccess
/// reports its progress and completion back to this instance.
/// </summary>
public class PvpDialog : DialogScale, IAssetBundleManagerEvent
{
	/// <summary>
	/// Hidden by Open and shown again by SetTop, so the top content only appears once deck and PVP
	/// user data have been resolved.
	/// </summary>
	[SerializeField] private GameObject		_activeObject;

    /// <summary>
    /// SetDeckIcons reads tdd.unitId[i] for every icon index i, so none of these icon arrays may be
    /// longer than a deck's unitId array.
    /// </summary>
    [SerializeField] private CityMonsterIcon[]  _topDeckIcons;
    [SerializeField] private CityMonsterIcon[]  _readyDeckIcons;
    [SerializeField] private CityMonsterIcon[]  _readyDeckEnemyIcons;

    [SerializeField] private Button             _pvpLifeButton;
	[SerializeField] private Image              _pvpLifeMeter;
    [SerializeField] private Text               _pvpLifeText;
    [SerializeField] private Text               _pvpCoinText;
    [SerializeField] private List<Image>	    _pvpRankImageList;
    [SerializeField] private Text               _playerNameText;
    [SerializeField] private Image	            _enemyRankImage;
    [SerializeField] private Text	            _enemyNameText;
    [SerializeField] private Text               _pvpPointText;
    [SerializeField] private PvpLifeBuyDialog   _pvpLifeBuyDialog;
	[SerializeField] private DialogScale		_serachDialog;
	[SerializeField] private Button			    _searchCountButton;
    [SerializeField] private Text               _searchCountText;
    [SerializeField] private DialogScale		_historyDialog;
    [SerializeField] private DialogScale		_rewardDialog;
    [SerializeField] private DialogScale		_boardDialog;
    [SerializeField] private DialogScale		_readyDialog;
    [SerializeField] private DeckDialog		    _deckDialog;

    [SerializeField] private PvpEnemyContent    _pvpEnemyContent;
    [SerializeField] private HstPvpContent      _hstPvpContent;
    [SerializeField] private MstPvpContent      _mstPvpContent;
    [SerializeField] private PvpBoardContent    _pvpBoardContent;
    [SerializeField] private Text               _pvpBoardUpdateTime;
    [SerializeField] private ItemDetailDialog   _itemDetailDialog;

    /// <summary>
    /// アセットバンドルマネージャー
    /// </summary>
    private AssetBundleManager assetBundleManager;

    /// <summary>
    /// アセットバンドルロードパラメータ
    /// </summary>
    private AssetBundleLoadParameter[] ablp;
    /// <summary>
    /// Set true when a refresh request is sent and set false only in UpdateSearchSuccess; while it
    /// is true, further UpdateSearchWindow calls return at once.
    /// </summary>
    private bool searchWindowConecting = false;

    /// <summary>
    /// Cached PVP record: LoadPvpUser only calls the server while this is null, so later opens
    /// reuse it.
    /// </summary>
    private PvpUserJo _pvpUserJo;
    public PvpUserJo PvpUserJo { get { return _pvpUserJo; } private set { _pvpUserJo = value; } }
    private PvpDeckJo _pvpDeckJo;
    /// <summary>
    /// Static so the values outlive this dialog. EnemyName is set by SetEnemyInfo, and PlayerDeck
    /// and EnemyDeck are filled by RegisterHstPvp.
    /// </summary>
    public static string EnemyName = string.Empty;
    public static string PlayerDeck = string.Empty;
    public static string EnemyDeck = string.Empty;

    /// <summary>
    /// Gives every icon in all three arrays the same click handler, which opens the unit detail
    /// dialog.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0, n = _topDeckIcons.Length; i < n; i++)
        {
            _topDeckIcons[i].SetClickAction(ClickMonsterIcon);
        }
        for (int i = 0, n = _readyDeckIcons.Length; i < n; i++)
        {
            _readyDeckIcons[i].SetClickAction(ClickMonsterIcon);
        }
        for (int i = 0, n = _readyDeckEnemyIcons.Length; i < n; i++)
        {
            _readyDeckEnemyIcons[i].SetClickAction(ClickMonsterIcon);
        }
    }

    /// <summary>
    /// Registers SetUserData as a success handler with Service; SetUserData refreshes the coin text
    /// and the life baseline from the tblUserDto it receives.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        Service.RegisterResultSuccess(SetUserData);
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }

    protected override void Reset()
    {
        base.Reset();
    }

    /// <summary>
    /// Recomputes life every frame so the meter and countdown follow server time without a request.
    /// </summary>
    private void Update()
    {
        UpdateLife();
    }

    /// <summary>
    /// Set by OpenRewardWindow; in OpenRewardSuccess a value of 0 activates the weekly tab object
    /// and any other value activates the daily one.
    /// </summary>
    public static int Weekly = 0;

    /// <summary>
    /// The order matters: _activeObject is hidden first, and CheckDeck then starts the load chain
    /// that ends in SetTop making it visible again.
    /// </summary>
    public override void Open()
    {
        base.Open();

        if (_activeObject != null) _activeObject.SetActive(false);

        CheckDeck();
    }

    /// <summary>
    /// From and to are both set to one, so the replayed tween keeps the dialog at full size instead
    /// of scaling it up.
    /// </summary>
    public void OpenScaleOne()
    {
        Open();
        if (dialog != null)
        {
            dialog.from = Vector3.one;
            dialog.to = Vector3.one;
            dialog.easeType = uTools.EaseType.easeOutBack;
            dialog.RePlay();
        }
    }

    void CheckDeck()
    {
        // いきなり寄り道イベントから始まると
        // デッキ情報が取得されてないので
        // 取得してない場合は取ってくる
        if (CityDataManager.tblDeck == null)
        {
			LoadingServiceCanvas.Create ();
            Service.Execute(
                ServiceAuthor.QUEST,
                Cytevel.LoadTblDeck,
                null,
                null,
                null,
                true,
                (TblDeck res) =>
                {
                    // After caching the fetched list, CheckDeck calls itself again so that the
                    // else branch runs with data.
                    CityDataManager.tblDeck = res;
                    CheckDeck();
                },
                () =>
                {
                    Debug.LogError("失敗");
                }
            );
        }
        else
        {
            // Null entries are skipped; the deck counts as present only when an entry's deckId
            // equals Define.PVP_DECK.
            bool isSet = false;
            for (int i = 0, n = CityDataManager.tblDeck.list.Count; i < n; i++)
            {
                if (CityDataManager.tblDeck.list[i] == null) continue;
                if (CityDataManager.tblDeck.list[i].deckId == Define.PVP_DECK)
                {
                    isSet = true;
                    break;
                }
            }
            // With no PVP deck, one is created first, and RegisterPvpDeck's callback brings
            // control back here; otherwise the PVP record is loaded.
            if (!isSet)
            {
                RegisterPvpDeck();
            }
            else
            {
                LoadPvpUser();
            }
        }
    }

    void RegisterPvpDeck()
    {
        int questDeckId = Define.QUEST_DECK;
        TblDeckDto tblDeckDto = CityDataManager.LoadTblDeckFromDeckId(questDeckId);
        // If the quest deck is not cached, a new DTO with only deckId set is sent, so the PVP deck
        // gets whatever unit ids that DTO holds by default.
        if (tblDeckDto == null) tblDeckDto = new TblDeckDto() { deckId = questDeckId };
		LoadingServiceCanvas.Create ();
        // Parameter order is the target deck id followed by the four unit ids copied from the
        // quest deck.
        Service.Execute(
            ServiceAuthor.QUEST,
            Cytevel.UpdateTblDeck,
            new int?[]
            {
                Define.PVP_DECK,
                tblDeckDto.unitId1,
                tblDeckDto.unitId2,
                tblDeckDto.unitId3,
                tblDeckDto.unitId4
            },
            null,
            null,
            true,
            (TblDeckDto res) =>
            {
                // Clearing the cache makes CheckDeck fetch the deck list again, which now contains
                // the PVP deck, so the chain continues to LoadPvpUser.
                CityDataManager.tblDeck = null;
                CheckDeck();
            },
            () =>
            {
                Debug.Log("Failure");
            }
        );
    }

    void LoadPvpUser()
    {
        // PVP権利を取得
        if (PvpUserJo == null)
        {
			LoadingServiceCanvas.Create ();
            Service.Execute<PvpUserJo>(
                ServiceAuthor.PVP,
                Peltetix.LoadTblPvpUser,
                null,
                null,
                null,
                LoadSuccess,
                () =>
                {
                    Debug.Log("Failure");
                }
            );
        }
        else
        {
            SetTop();
        }
    }

    /// <summary>
    /// Returns early when the result or its tblUserDto is null, leaving the coin text and life as
    /// they were.
    /// </summary>
    private void SetUserData(CommonJoExtentions jo)
    {
        if (jo == null) return;
        if (jo.tblUserDto == null) return;
        if (_pvpCoinText != null)
        {
            _pvpCoinText.text = jo.tblUserDto.pvpCoin.ToString();
        }
        SetLife();
    }

    /// <summary>
    /// PVP権利を取得したので
    /// 取得成功
    /// </summary>
    private void LoadSuccess(PvpUserJo jo)
    {
        // The record is stored, the top screen is shown and the loading canvas is removed. When
        // the record is not null, its rank goes into static PlayerRank and onto every rank image,
        // and its points get a "pt" suffix, so a point of 120 shows "120pt".
        PvpUserJo = jo;
        SetTop();
        LoadingServiceCanvas.Destroy();

        if (PvpUserJo != null)
        {
            PlayerRank = PvpUserJo.rank;
            for (int i = 0, n = _pvpRankImageList.Count; i < n; i++)
            {
                if (_pvpRankImageList[i] == null) continue;
                _pvpRankImageList[i].sprite = Define.GetRankSprite(PlayerRank);
            }
            if (_pvpPointText != null)
            {
                _pvpPointText.text = PvpUserJo.point + "pt";
            }
        }
    }

    /// <summary>
    /// For each icon slot i, looks for the unit whose id equals tdd.unitId[i]: in tudList when one
    /// is given (the last match wins), otherwise among the player's own units through
    /// CityDataManager. For example, unitId {5, 9, …} with a tudList holding only id 9 hides slot 0
    /// and shows unit 9 in slot 1; a null tdd hides every slot.
    /// </summary>
    public static void SetDeckIcons(CityMonsterIcon[] icons, TblDeckDto tdd, List<TblUnitDto> tudList)
    {
        if (icons == null) return;
        if (tdd != null)
        {
            for (int i = 0, n = icons.Length; i < n; i++)
            {
                TblUnitDto tud = null;
                if (tudList != null)
                {
                    for (int j = 0, m = tudList.Count; j < m; j++)
                    {
                        if (tudList[j].id == tdd.unitId[i])
                        {
                            tud = tudList[j];
                        }
                    }
                }
                else
                {
                    tud = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
                }
                if (tud != null)
                {
                    icons[i].gameObject.SetActive(true);
                    icons[i].SetInfo(tud);
                }
                else
                {
                    icons[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0, n = icons.Length; i < n; i++)
            {
                icons[i].gameObject.SetActive(false);
            }
        }
    }

    public static void SetRandomDeckIcons(CityMonsterIcon[] icons, List<TblUnitDto> tudList)
    {
        if (icons == null) return;
        for (int i = 0, n = icons.Length; i < n; i++)
        {
            TblUnitDto tud = null;
            if (tudList != null)
            {
                // Random.Range with int arguments excludes the maximum, so the index runs from 0
                // to Count-1. Each slot is drawn on its own, so the same unit can appear more than
                // once; a null tudList hides all slots.
                tud = tudList[UnityEngine.Random.Range(0, tudList.Count)];
            }
            if (tud != null)
            {
                icons[i].gameObject.SetActive(true);
                icons[i].SetInfo(tud);
            }
            else
            {
                icons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// メインに戻る
    /// </summary>
    void SetTop()
    {
        // Redraws the top icons from the cached PVP deck, passing a null unit list so units
        // resolve through LoadTblUnitFromId.
        if (_activeObject != null) _activeObject.SetActive(true);
        SetDeckIcons(_topDeckIcons, CityDataManager.LoadTblDeckFromDeckId(Define.PVP_DECK), null);
    }

    /// <summary>
    /// 検出ウインドウを開く
    /// </summary>
    public void OpenSearchWindow()
    {
        // The previous search result is dropped, and the request sends argument 0, whereas
        // UpdateSearchWindow sends 1.
        _pvpDeckJo = null;
		LoadingServiceCanvas.Create ();
        Service.Execute<PvpDeckJo>(
                ServiceAuthor.PVP,
                Peltetix.GetTblPvpUserRandom,
                new int?[] { 0 },
                null,
                null,
                OpenSearchSuccess,
                () =>
                {
                    Debug.Log("Failure");
                }
         );
    }

    /// <summary>
    /// 検出ウインドウを開く
    /// 成功
    /// </summary>
    private void OpenSearchSuccess(PvpDeckJo jo)
    {
        LoadingServiceCanvas.Destroy();
        // A null result leaves the search dialog closed, but the loading canvas has already been
        // removed above.
        if (jo == null) return;
        _pvpDeckJo = jo;
        if (_pvpEnemyContent != null)
        {
            _pvpEnemyContent.Set(_pvpDeckJo.pvpDeckDtoList);
        }
        if (_serachDialog != null)
        {
            _serachDialog.Open();
        }
        UpdateSearchCount(_pvpDeckJo.searchCount);
    }

    /// <summary>
    /// Unlike the other requests, this one shows no loading canvas; the searchWindowConecting flag
    /// alone keeps it from being sent again while one is outstanding.
    /// </summary>
    public void UpdateSearchWindow()
    {
        if (searchWindowConecting) return;
        searchWindowConecting = true;
        Service.Execute<PvpDeckJo>(
                ServiceAuthor.PVP,
                Peltetix.GetTblPvpUserRandom,
                new int?[] { 1 },
                null,
                null,
                UpdateSearchSuccess,
                () =>
                {
                    Debug.Log("Failure");
                }
         );
    }

    /// <summary>
    /// Clears the flag before the null check, so a null result still allows the next refresh.
    /// </summary>
    private void UpdateSearchSuccess(PvpDeckJo jo)
    {
        searchWindowConecting = false;
        if (jo == null) return;
        if (_pvpEnemyContent != null)
        {
            _pvpEnemyContent.Set(jo.pvpDeckDtoList);
        }
        UpdateSearchCount(jo.searchCount);
    }

    private void UpdateSearchCount(int count)
    {
        // The remaining count is 3 - (count - 1), that is 4 - count: count 1 shows 3, and count 4
        // shows 0.
        count = count - 1;
        int remainder = 3 - count;
        if (_searchCountText != null)
        {
            if (CityDataManager.Language == Language.English)
            {
                _searchCountText.text = "Update(" + remainder + ")";
            }
            else
            {
                _searchCountText.text = "更新(" + remainder + ")";
            }
        }
        if (_searchCountButton != null)
        {
            bool interactable = remainder > 0;
            _searchCountButton.interactable = interactable;
            // When the remaining count drops to zero or below, the button is disabled and gets the
            // bt_3 sprite; otherwise it stays enabled with bt_1.
            _searchCountButton.image.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_" + (!interactable ? "3" : "1"));
        }
    }

    /// <summary>
    /// 対戦履歴ウインドウを開く
    /// </summary>
    public void OpenHistoryWindow()
    {
		// Opens the battle history window after loading the history list from the server.
		LoadingServiceCanvas.Create ();
        Service.Execute<HstPvpJo>(
                ServiceAuthor.PVP,
                Peltetix.LoadHstPvp,
                null,
                null,
                null,
                OpenHistorySuccess,
                () =>
                {
                    Debug.Log("Failure");
                }
         );
    }

    /// <summary>
    /// A null result passes a null list to the content, and the history dialog still opens.
    /// </summary>
    private void OpenHistorySuccess(HstPvpJo jo)
    {
        LoadingServiceCanvas.Destroy();
        if (_hstPvpContent != null)
        {
            _hstPvpContent.Set(jo != null ? jo.hstPvpDtoList : null);
        }
        if (_historyDialog != null)
        {
            _historyDialog.Open();
        }
    }

    /// <summary>
    /// 報酬一覧ウインドウを開く
    /// </summary>
    public void OpenRewardWindow(int weekly)
    {
        // Weekly is stored before the request because OpenRewardSuccess reads it to choose the
        // tab.
        Weekly = weekly;
        LoadingServiceCanvas.Create();
        Service.Execute<MstPvpJo>(
                ServiceAuthor.PVP,
                Peltetix.LoadMstPvp,
                null,
                null,
                null,
                OpenRewardSuccess,
                () =>
                {
                    Debug.Log("Failure");
                }
         );
    }
    /// <summary>
    /// Reward master data kept across opens: OpenRewardSuccess stores a response only while this is
    /// null, so later responses are ignored once it is set.
    /// </summary>
    MstPvpJo mstPvpJo;

    private void OpenRewardSuccess(MstPvpJo jo)
    {
        LoadingServiceCanvas.Destroy();
        if (mstPvpJo == null)
        {
            mstPvpJo = jo;
        }

        // リザルトからのデータがなかったらダメです
        if(mstPvpJo == null) { return; }
 
        if (_mstPvpContent != null)
        {
            _mstPvpContent.Set(mstPvpJo != null ? mstPvpJo.mstPvpDtoList : null);
        }
        if (_rewardDialog != null)
        {
            _rewardDialog.Open();
        }
        // The two tab objects are set to opposite states, so exactly one of them is active for a
        // given Weekly value.
        if (_tabDailyActive != null)
        {
            _tabDailyActive.SetActive(Weekly != 0);
        }
        if (_tabWeeklyActive != null)
        {
            _tabWeeklyActive.SetActive(Weekly == 0);
        }
        _mstPvpContent.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 対戦ボードウインドウを開く
    /// </summary>
    public void OpenBoardWindow()
    {
        LoadingServiceCanvas.Create();
        Service.Execute<PvpBoardJo>(
                ServiceAuthor.PVP,
                Peltetix.LoadTblPvpBoard,
                null,
                null,
                null,
                OpenBoardSuccess,
                () =>
                {
                    Debug.Log("Failure");
                }
         );
    }
    /// <summary>
    /// Board data cached the same way as mstPvpJo: only the first non-null response is kept.
    /// </summary>
    PvpBoardJo pvpBoardJo;

    private void OpenBoardSuccess(PvpBoardJo jo)
    {
        LoadingServiceCanvas.Destroy();

        if (pvpBoardJo == null)
        {
            pvpBoardJo = jo;
        }
        // リザルトからのデータがなかったらダメです
        if (pvpBoardJo == null) { return; }

        if (_pvpBoardContent != null)
        {
            _pvpBoardContent.Set(pvpBoardJo != null ? pvpBoardJo.tblPvpBoardDtoList : null);
        }
        if (_boardDialog != null)
        {
            _boardDialog.Open();
        }
        if (_pvpBoardUpdateTime != null)
        {
            // Shows how long ago the board changed, using the first non-null entry whose
            // updateDatetime is not default and breaking after it. If no entry qualifies, the text
            // stays empty.
            _pvpBoardUpdateTime.text = string.Empty;
            if(pvpBoardJo.tblPvpBoardDtoList != null)
            {
                for (int i = 0, n = pvpBoardJo.tblPvpBoardDtoList.Count; i < n; i++)
                {
                    if (pvpBoardJo.tblPvpBoardDtoList[i] == null) continue;
                    if ( pvpBoardJo.tblPvpBoardDtoList[i].updateDatetime != default(DateTime))
                    {
                        TimeSpan timeSpan = Service.ServerTime - pvpBoardJo.tblPvpBoardDtoList[i].updateDatetime;
                        // The cast applies before the division, so whole days are divided by 365:
                        // 400 days gives year 1, and 364 days gives 0.
                        int year = (int)timeSpan.TotalDays / 365;
                        int day = (int)timeSpan.TotalDays;
                        int hours = (int)timeSpan.TotalHours;
                        int minutes = (int)timeSpan.TotalMinutes;
                        int seconds = (int)timeSpan.TotalSeconds;
                        // The largest whole unit wins. For example, 2 days 3 hours shows "2 days
                        // ago", 45 minutes shows "45 minutes ago", and anything under a minute
                        // shows seconds, which can be 0.
                        if (year > 0)
                        {
                            _pvpBoardUpdateTime.text = year + (CityDataManager.Language != Language.English ? "年前" : " years ago");
                        }
                        else if (day > 0)
                        {
                            _pvpBoardUpdateTime.text = day + (CityDataManager.Language != Language.English ? "日前" : " days ago");
                        }
                        else if (hours > 0)
                        {
                            _pvpBoardUpdateTime.text = hours + (CityDataManager.Language != Language.English ? "時間前" : " hours ago");
                        }
                        else if (minutes > 0)
                        {
                            _pvpBoardUpdateTime.text = minutes + (CityDataManager.Language != Language.English ? "分前" : " minutes ago");
                        }
                        else
                        {
                            _pvpBoardUpdateTime.text = seconds + (CityDataManager.Language != Language.English ? "秒前" : " seconds ago");
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// バトル準備ウインドウを開く
    /// </summary>
    public void OpenReadyWindow(PvpDeckDto d, string enemyName)
    {
        // The player name is drawn only when a user is cached; the enemy rank, name and deck come
        // from d and enemyName.
        if (CityDataManager.User != null)
        {
            if (_playerNameText != null)
            {
                _playerNameText.text = "Lv." + CityDataManager.User.level + " " + CityDataManager.User.name;
            }
        }
        if (_enemyRankImage != null)
        {
            _enemyRankImage.sprite = Define.GetRankSprite(d.rank);
        }
        if (_enemyNameText != null)
        {
            _enemyNameText.text = enemyName;
        }
        if (_readyDialog != null)
        {
            _readyDialog.Open();
        }
        // The player's icons resolve against local units (null list), while the enemy's icons
        // resolve against the unit list carried in d.
        SetDeckIcons(_readyDeckIcons, CityDataManager.LoadTblDeckFromDeckId(Define.PVP_DECK), null);
        SetDeckIcons(_readyDeckEnemyIcons, d.tblDeckDto, d.tblUnitDtoList);
    }

	/// <summary>
	/// デッキ選択ウインドウを開く
	/// </summary>
	public void OpenDeckDialog()
	{
		// Play actions are deleted before StartPvp is set. The close action redraws both the top
		// and the ready icons from the cached PVP deck, which the deck dialog may have edited.
		if (_deckDialog != null)
		{
			_deckDialog.DeletePlayAction ();
			_deckDialog.SetPlayAction (StartPvp);
			_deckDialog.SetCloseAction (() =>
            {
                SetTop();
                SetDeckIcons(_readyDeckIcons, CityDataManager.LoadTblDeckFromDeckId(Define.PVP_DECK), null);
            });
			_deckDialog.SetInfo (Define.PVP_DECK);
		}
	}

	/// <summary>
	/// PVP開始
	/// </summary>
	public void StartPvp()
	{
		// Nothing happens without a cached user; with zero or negative life, the buy dialog opens
		// instead of a battle request.
		if(CityDataManager.User == null) { return; }

		if (CityDataManager.User.pvpLife <= 0)
		{
			OpenPvpLifeBuyDialog();
		}
		else
		{
			// サーバーでPVP権利を減らす
			LoadingServiceCanvas.Create();
			// EnemyNo must already have been set by SetEnemyInfo, since it is the only argument
			// sent.
			Service.Execute<PvpEnemyItemJo>(
					ServiceAuthor.PVP,
					Peltetix.StartPvp,
					new int?[] { EnemyNo },
					null,
					null,
					StartPvpSuccess,
					() =>
					{
						Debug.Log("Failure");
					}
			 );
		}
	}

	/// <summary>
	/// Stores the enemy items and then reads EnemyTblUnitDtoList, which SetEnemyInfo must have set
	/// before this point.
	/// </summary>
	private void StartPvpSuccess(PvpEnemyItemJo jo)
	{
		if (jo == null) return;
		EnemyTblItemDtoList = jo.tblItemDtoList;

		// Collects distinct unit base ids and skips units whose master or base record cannot be
		// found; for example, enemy units of bases 10, 10 and 12 give {10, 12}.
		List<int> baseIdList = new List<int>();
		for (int i = 0, n = EnemyTblUnitDtoList.Count; i < n; i++)
		{
			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(EnemyTblUnitDtoList[i].unitId);
			if (mstUnitDto == null) continue;
			MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
			if (mstUnitBaseDto == null) continue;
			if (baseIdList.IndexOf(mstUnitBaseDto.id) < 0)
			{
				baseIdList.Add(mstUnitBaseDto.id);
			}
		}

		// The bundle list holds one monster bundle per base id, then quest, then skilleffect, so
		// {10, 12} gives four entries. When no base id was found, no loading starts and the scene
		// stays as it is.
		if (baseIdList.Count > 0)
		{
			// モンスターが居る場合
			AssetBundleLoadParameter[] paramList = new AssetBundleLoadParameter[baseIdList.Count + 2];
			for (int i = 0, n = baseIdList.Count; i < n; i++)
			{
				paramList[i] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "monster" + baseIdList[i], 1);
			}
			paramList[baseIdList.Count] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "quest", 1);
			paramList[baseIdList.Count + 1] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "skilleffect", 2);
			// Kept in ablp so the retry action in OnComplete can rebuild the manager with the same
			// list.
			ablp = paramList;

			Debug.Log("モンスター" + paramList.Length + "体とクエストの画像読み込むよー");
			AssetLoadCanvas.Create();
			assetBundleManager = new AssetBundleManager(this, ablp);
			assetBundleManager.Start();
		}
	}

    /// <summary>
    /// ライフ購入ダイアログの表示
    /// </summary>
    public void OpenPvpLifeBuyDialog()
    {
        // Only fills and shows the buy dialog; the purchase itself is handled by PvpLifeBuyDialog.
        if (_pvpLifeBuyDialog != null)
        {
            _pvpLifeBuyDialog.SetInfo();
        }
    }

	// IAssetBundleManagerEvent---------
	/// <summary>
	/// アセットバンドルマネージャーの読み込みの進行
	/// </summary>
	public void OnLoadProgress(int success, int failure, int current, int all, float progress, float time)
	{
		// Forwards the manager's overall progress to the asset loading canvas.
		AssetLoadCanvas.SetProgress(progress);
	}

	/// <summary>
	/// アセットバンドルマネージャーの読み込みの成功
	/// </summary>
    public void OnLoadSuccess(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {
        // Each finished bundle also updates the progress bar; failures are handled only through
        // the failure count passed to OnComplete.
        AssetLoadCanvas.SetProgress(progress);
    }

	/// <summary>
	/// アセットバンドルマネージャーの読み込みの失敗
	/// </summary>
    public void OnLoadFailure(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {

    }

	/// <summary>
	/// アセットバンドルマネージャーの読み込みの完了
	/// </summary>
	public void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time)
	{
		// If any bundle failed, the canvas shows a failure and offers a retry that rebuilds the
		// manager from ablp. Otherwise the asset canvas is swapped for the loading canvas and the
		// Pvp scene is loaded.
		if (failure > 0)
		{
			AssetLoadCanvas.Failure();
			AssetLoadCanvas.SetRetryAction(() =>
			{
				Debug.Log("モンスター" + ablp.Length + "体とクエストの画像読み込むよー");
				AssetLoadCanvas.Create();
				assetBundleManager = new AssetBundleManager(this, ablp);
				assetBundleManager.Start();
			});
			Debug.Log("ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｧｧｧｧｼｯﾊﾟｲｼﾀｧｧｧｧｱｱｱｱｱｱ");
		}
		else
		{
			AssetLoadCanvas.Destroy();
			LoadingServiceCanvas.Create ();
			MainManager.LoadScene(null, Scene.Pvp);
		}
	}

	/// <summary>
	/// アセットバンドルマネージャーの読み込みのアセットを読み込みたかった時
	/// </summary>
	public void OnLoadAsset(AssetLoader assetLoader) { }
	// -------IAssetBundleManagerEvent

	[SerializeField] private Text nextLifeTimeText;          //次のライフ回復時間

    /// <summary>
    /// Last life value drawn to the UI; UpdateLife calls UpdateLifeUI only when the computed life
    /// differs from it.
    /// </summary>
    int lifeOld = 0;                                        // 古いライフ
    /// <summary>
    /// Life value at the moment pvpDatetime was stamped, and the baseline that recovered life is
    /// added to.
    /// </summary>
    int lifeServer = 0;                                     // サーバー時間でのライフ

    /// <summary>
    /// Draws the UI first, then resets both lifeOld and lifeServer to the user's current pvpLife,
    /// making that value the new recovery baseline.
    /// </summary>
    private void SetLife()
    {
        if (CityDataManager.User != null)
        {
            // ライフ
            UpdateLifeUI();

            lifeOld = CityDataManager.User.pvpLife;
            lifeServer = CityDataManager.User.pvpLife;
        }
    }

    /// <summary>
    /// With no cached user, the countdown text is cleared and nothing else is done.
    /// </summary>
    private void UpdateLife()
    {
        if (CityDataManager.User == null)
        {
            if (nextLifeTimeText) nextLifeTimeText.text = string.Empty;
            return;
        }
        // At or above the maximum, the countdown text is cleared and life is no longer recomputed.
        if (CityDataManager.User.pvpLife >= Define.PVP_LIFE_MAX)
        {
            if (nextLifeTimeText)
            {
                nextLifeTimeText.text = string.Empty;
            }
            return;
        }
        DateTime pvpDatetime = CityDataManager.User.pvpDatetime;

        DateTime now = Service.ServerTime;

        TimeSpan timeSpan = now - pvpDatetime;
        // Recovered life is the number of whole recovery periods elapsed plus the baseline,
        // clamped to 0 through the maximum. With a recovery time of 600, a baseline of 2 and 1500
        // seconds elapsed, life is 1500/600 + 2 = 4.
        int deltaLife = ((int)timeSpan.TotalSeconds) / Define.PVP_LIFE_RECOVERY_TIME + lifeServer;
        if (deltaLife < 0)
        {
            deltaLife = 0;
        }
        else if (deltaLife > Define.PVP_LIFE_MAX)
        {
            deltaLife = Define.PVP_LIFE_MAX;
        }
        // Writes the computed value back into the cached user, so StartPvp and UpdateLifeUI see
        // the recovered life.
        CityDataManager.User.pvpLife = deltaLife;
        // ライフ
        if (deltaLife != lifeOld)
        {
            lifeOld = deltaLife;
            UpdateLifeUI();
        }

        // Elapsed seconds above one period are reduced modulo the period, and the countdown is the
        // period minus the remainder. With a period of 600 and 1500 seconds elapsed, the remainder
        // is 300, so 05:00 is shown.
        double totalSeconds = timeSpan.TotalSeconds;

        // 時間切捨て
        if (totalSeconds > Define.PVP_LIFE_RECOVERY_TIME) totalSeconds %= Define.PVP_LIFE_RECOVERY_TIME;

        //　回復までの時間受け取り処理
        TimeSpan timeSpanPick = (Define.PVP_LIFE_MAX > CityDataManager.User.pvpLife) ? TimeSpan.FromSeconds(Define.PVP_LIFE_RECOVERY_TIME).Subtract(TimeSpan.FromSeconds(totalSeconds)) : TimeSpan.FromSeconds(0);
        // 次のライフ回復時間表示
        if (nextLifeTimeText != null)
        {
            if (CityDataManager.Language == Language.English)
            {
                // Adding the span to DateTime(0) and formatting with "mm:ss" shows only minutes
                // and seconds; any whole hours are dropped from the text.
                nextLifeTimeText.text = "Next recovery time " + new DateTime(0).Add(timeSpanPick).ToString("mm:ss");
            }
            else
            {
                nextLifeTimeText.text = "回復まで " + new DateTime(0).Add(timeSpanPick).ToString("mm:ss");
            }
        }
    }

    /// <summary>
    /// Reads CityDataManager.User without a null check, so every caller checks it first.
    /// </summary>
    private void UpdateLifeUI()
    {
        if (_pvpLifeButton != null)
        {
            // The buy button is shown only while life is below the maximum and the buy count is
            // below its limit.
            _pvpLifeButton.gameObject.SetActive(CityDataManager.User.pvpLife < Define.PVP_LIFE_MAX && CityDataManager.User.pvpLifeBuyCount < Define.PVP_LIFE_BUY_MAX);
        }
        if (_pvpLifeMeter != null)
        {
            // The float cast keeps the division from truncating: with a maximum of 5, a life of 3
            // fills the meter to 0.6.
            _pvpLifeMeter.fillAmount = (float)CityDataManager.User.pvpLife / Define.PVP_LIFE_MAX;
        }
        if (_pvpLifeText != null)
        {
            _pvpLifeText.text = CityDataManager.User.pvpLife + "/" + Define.PVP_LIFE_MAX;
        }
    }

    /// <summary>
    /// Static battle state shared by all instances: SetEnemyInfo writes it, and StartPvp,
    /// StartPvpSuccess and the static RegisterHstPvp read it.
    /// </summary>
    private static TblDeckDto EnemyTblDeckDto;
    public static List<TblUnitDto> EnemyTblUnitDtoList;
    public static List<TblItemDto> EnemyTblItemDtoList;
    private static int EnemyNo;
    public static int EnemyLevel;
    public static int PlayerRank;
    private static int EnemyRank;

    /// <summary>
    /// ボタンで敵の情報
    /// </summary>
    public static void SetEnemyInfo(string enemyName, int enemyNo, int enemyLevel, int enemyRank, TblDeckDto tblDeckDto, List<TblUnitDto> tblUnitDtoList)
    {
        // Only stores values and sends no request; StartPvp later reads EnemyNo from here.
        EnemyTblDeckDto = tblDeckDto;
        EnemyTblUnitDtoList = tblUnitDtoList;
        EnemyName = enemyName;
        EnemyNo = enemyNo;
        EnemyLevel = enemyLevel;
        EnemyRank = enemyRank;
    }

	/// <summary>
	/// Builds one "baseId_level_rarity_lessonClass_damage" token per slot and joins them with
	/// commas, for example "10_30_4_2_1500,12_25_3_1_800". A null deck gives an empty string.
	/// </summary>
	public static string GetDeckInfoString(TblDeckDto tdd, List<TblUnitDto> tudList, List<int> damageList)
    {
        string deckString = string.Empty;
        if (tdd != null)
        {
            for(int i = 0, n = tdd.unitId.Length; i < n; i++)
            {
                // Slots with no entry in damageList are skipped, so a shorter damage list drops
                // the trailing units.
                if (damageList.Count <= i) continue;

                TblUnitDto tud = null;
                if (tudList != null)
                {
                    for (int j = 0, m = tudList.Count; j < m; j++)
                    {
                        if (tudList[j].id == tdd.unitId[i])
                        {
                            tud = tudList[j];
                        }
                    }
                }
                else
                {
                    tud = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
                }
                if (tud != null)
                {
                    // A unit whose master record is missing is left out of the string entirely.
                    MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(tud.unitId);
                    if (mstUnitDto == null) continue;
                    MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);

                    if (!string.IsNullOrEmpty(deckString))
                    {
                        deckString += ",";
                    }
                    deckString += mstUnitBaseDto.id + "_" + tud.level + "_" + tud.rarity + "_" + tud.lessonClass + "_" + damageList[i];
                }
            }
        }
        return deckString;
    }

    /// <summary>
    /// Serializes both decks into PlayerDeck and EnemyDeck, then sends EnemyNo, EnemyRank and win
    /// as integers along with the two strings; no loading canvas is shown.
    /// </summary>
    public static void RegisterHstPvp(int win, List<int> playerDamageList, List<int> enemyDamageList, Action<PvpResultJo> action)
    {
        PlayerDeck = GetDeckInfoString(CityDataManager.LoadTblDeckFromDeckId(Define.PVP_DECK), null, playerDamageList);
        EnemyDeck = GetDeckInfoString(EnemyTblDeckDto, EnemyTblUnitDtoList, enemyDamageList);

        Service.Execute(
           ServiceAuthor.PVP,
           Peltetix.RegisterHstPvp,
           new int?[] {
                EnemyNo,
                EnemyRank,
                win,
           },
           new string[] {
                PlayerDeck,
                EnemyDeck
           },
           null,
           (PvpResultJo r) =>
           {
               // The caller's action is optional and receives the PvpResultJo only on success.
               if (action != null)
               {
                   action(r);
               }
               Debug.Log("RegisterHstPvp Success");
           },
           () =>
           {
               Debug.Log("RegisterHstPvp Failure");
           }
        );
    }

    /// <summary>
    /// Opens the detail dialog for the clicked icon's unitId, passing 3 as the first argument.
    /// </summary>
    private void ClickMonsterIcon(CityMonsterIcon _cmi)
    {
        _itemDetailDialog.SetInfo(3, _cmi.unitId);
    }


    [SerializeField] private GameObject _tabDailyActive; //デイリー報酬タブが有効時
    [SerializeField] private GameObject _tabWeeklyActive;  //週間報酬タブが有効時
}
