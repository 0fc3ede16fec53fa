/*
 * Shows the preparation screen for one quest and starts that quest or skips it. SetInfo must run
 * first: it loads the master quest, the boss, the player's record for the quest and the reward
 * group from CityDataManager, then fills the screen and opens it. The other handlers all read mqd.
 * Starting a quest goes through the deck dialog's play action, a QuestStart request, asset bundle
 * loading and a change to the Quest scene. Skipping sends a QuestSkip request, loads the quest
 * bundle, saves the returned records and shows the skip result. Both paths share isLoading,
 * isSkip, ablp and assetBundleManager, and OnComplete uses isSkip to choose which completion step
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
/// <summary>
/// クエスト準備ダイアログ.
/// </summary>
public class QuestReadyDialog : DialogScale , JALNEDOR.IAssetBundleManagerEvent{
	/// <summary>
	/// デッキ画面.
	/// </summary>
	[SerializeField]
	private DeckDialog dd;
	/// <summary>
	/// アイテム詳細ダイアログ.
	/// </summary>
	[SerializeField]
	private ItemDetailDialog idd;
	/// <summary>
	/// 編成デッキのアイコン.
	/// </summary>
	[SerializeField]
	private CityMonsterIcon[] deckIcons;
	/// <summary>
	/// ボスアイコン.
	/// </summary>
	[SerializeField]
	private CityMonsterIcon bossIcon;
	/// <summary>
	/// アイテムアイコンPrefab.
	/// </summary>
	[SerializeField]
	private GameObject itemIconPrefab;
	/// <summary>
	/// 報酬アイコンコンテンツ.
	/// </summary>
	[SerializeField]
	private GameObject itemContent;
	/// <summary>
	/// 名前テキスト.
	/// </summary>
	[SerializeField]
	private Text nameText;
	/// <summary>
	/// ライフテキスト.
	/// </summary>
	[SerializeField]
	private Text lifeText;
	/// <summary>
	/// ランクアイコン.
	/// </summary>
	[SerializeField]
	private Image[] rankIcon;
	/// <summary>
	/// 残り回数テキスト.
	/// </summary>
	[SerializeField]
	private Text dailyLimitText;
	/// <summary>
	/// マスタクエスト情報.
	/// </summary>
	private MstQuestDto mqd;
	/// <summary>
	/// 本日挑戦した回数.
	/// </summary>
	private int dailyCount;
	/// <summary>
	/// 該当クエスト情報.
	/// </summary>
	private TblQuestDto tqd;
	/// <summary>
	/// リセットクエストダイアログ.
	/// </summary>
	[SerializeField]
	private QuestResetDialog qrd;
	/// <summary>
	/// ライフ購入ダイアログ.
	/// </summary>
	[SerializeField]
	private LifeBuyDialog lbd;
	/// <summary>
	/// スキップクエストボタン.
	/// </summary>
	[SerializeField]
	private GameObject skipButton;
	/// <summary>
	/// チュートリアルダイアログ.
	/// </summary>
	[SerializeField]
	private TutorialDialog td;
	/// <summary>
	/// クエストスキップ結果ダイアログ.
	/// </summary>
	[SerializeField]
	private SkipResultDialog srd;

	/// <summary>
	/// 所持モンスターのボスクラスタイプ上下アイコン.
	/// </summary>
	[SerializeField]
	private GameObject[] elemUps;
	/// <summary>
	/// 所持モンスターのボスクラスタイプ上下アイコン.
	/// </summary>
	[SerializeField]
	private GameObject[] elemDowns;
	/// <summary>
	/// 難易度アイコン.
	/// </summary>
	[SerializeField]
	private Image difficultyIcon;
	/// <summary>
	/// 報酬アイコン.
	/// </summary>
	private List<ObtainItemIcon> iconList = new List<ObtainItemIcon> ();
		/// <summary>
	/// 開始前のライフ.
	/// </summary>
	private int oldLife;
	/// <summary>
	/// 開始前のレベル.
	/// </summary>
	private int oldLevel;
	/// <summary>
	/// ボスエネミーのクラスタイプ.
	/// </summary>
	private int bossElem;
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Initialize () {
		base.Initialize ();

		// Every deck icon uses the same ClickMonsterIcon handler, and the icon passes itself in so
		// the handler can read its unitId; the boss icon opens the enemy detail instead.
		for (int i = 0, max = deckIcons.Length; i < max; i++) {
			deckIcons[i].SetClickAction(ClickMonsterIcon);
		}
		bossIcon.SetClickAction (ClickEnemyIcon);
	}

	protected override void OnEnable () {
		base.OnEnable ();
	}
	
	/// <summary>
	/// コンポーネント生成
	/// </summary>
	public override void CreatePrefab () {
		base.CreatePrefab ();
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	protected override void Reset () {
		base.Reset ();
	}
	/// <summary>
	/// 必要情報設定
	/// </summary>
	/// <param name="_areaId">エリアID</param>
	/// <param name="_stageId">ステージID</param>
	/// <param name="_isNormal">ノーマルかハードか</param>
	public void SetInfo (int _areaId, int _stageId, bool _isNormal) {
		// Clears the busy flag so that, once the dialog is set up again, a new start or skip
		// request can be sent.
		isLoading = false;
		// Removes the deck dialog's current play action before adding ClickDeckDialogPlay; closing
		// the deck dialog calls SetDeck so the icons here show the edited deck.
		dd.DeletePlayAction ();
		dd.SetPlayAction (ClickDeckDialogPlay);
		dd.SetCloseAction (SetDeck);
		// The difficulty passed is 1 for normal and 2 for hard; for example SetInfo(3, 5, false)
		// loads area 3, number 5, difficulty 2.
		mqd = CityDataManager.LoadMstQuestFromAreaIdAndNoAndDifficult (_areaId,_stageId,(_isNormal) ? 1 : 2);
		MstQuestEnemyDto mqed = CityDataManager.LoadMstQuestEnemyBossFromQuestId (mqd.id);
		// Reset to 0 before the boss lookup so a quest without a boss record does not keep the
		// previous quest's element; SetDeck and the deck dialog compare against this value.
		bossElem = 0;
		if (mqed != null) {
			bossIcon.SetEnemyInfo (mqed.enemyId, mqed.enemyLevel);
			MstEnemyDto med = CityDataManager.LoadMstEnemyFromId (mqed.enemyId);
			MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId (med.unitBaseId);
			bossElem = mubd.element;
		}
		nameText.text = mqd.name;
		lifeText.text = mqd.needLife.ToString ();
		difficultyIcon.sprite = (_isNormal) ? Resources.Load<Sprite> ("AssetBundle/Common/Image/UI/hard_normal_1") : Resources.Load<Sprite> ("AssetBundle/Common/Image/UI/hard_normal_2");
		// Null when the player has no record for this quest yet; the else branch handles that
		// case.
		tqd = CityDataManager.LoadTblQuestFromQuestId (mqd.id);
		if (tqd != null) {
			// Icon i gets star_q_1 when i is below the rank and star_q_2 otherwise; for example,
			// rank 2 with three icons gives star_q_1, star_q_1, star_q_2.
			for (int i = 0, max = rankIcon.Length; i < max; i++) {
				rankIcon[i].sprite = (tqd.rank <= i) ? Resources.Load<Sprite> ("AssetBundle/Common/Image/UI/star_q_2") : Resources.Load<Sprite> ("AssetBundle/Common/Image/UI/star_q_1");
			}
			//ゲーム内の年月日を厳密に持ってきた場合
			DateTime dt = tqd.updateDatetime;
			DateTime dt2 = Service.ServerTime;
			// When the record was last updated on a different calendar day than the current server
			// time, the cached record's daily and reset counts are set to zero here. For example,
			// a record from 23:59 the day before starts at dailyCount 0.
			if (dt.Day != dt2.Day || dt.Month != dt2.Month || dt.Year != dt2.Year) {
				tqd.dailyCount = 0;
				tqd.resetCount = 0;
			}

			dailyCount = tqd.dailyCount;
			// The skip button appears only at rank 3 or above, and only then is the Skip tutorial
			// set up.
			skipButton.SetActive ((tqd.rank >= 3));
			if (skipButton.activeSelf) {
				td.SetInfo (TutorialType.Skip);
			}
		} else {
			// With no record, nothing has been played: the count is zero, all stars are star_q_2
			// and the skip button is hidden.
			dailyCount = 0;
			for (int i = 0, max = rankIcon.Length; i < max; i++) {
				rankIcon[i].sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/UI/star_q_2");
			}
			skipButton.SetActive (false);
		}
		// The limit text is blank when totalLimit is 1 or dayLimit is 0. Otherwise it shows
		// dayLimit minus dailyCount, in red rich text when that is zero or less; dayLimit 3 with
		// dailyCount 3 gives "<color=red>0</color>/3".
		if (mqd.totalLimit == 1) {
			dailyLimitText.text = string.Empty;
		} else if (mqd.dayLimit == 0) {
			dailyLimitText.text = string.Empty;
		} else {
			string overStr = string.Empty;
			if (mqd.dayLimit - dailyCount > 0) {
				overStr = (mqd.dayLimit - dailyCount).ToString ();
			} else {
				overStr = "<color=red>" + (mqd.dayLimit - dailyCount).ToString () + "</color>";
			}
			if (CityDataManager.Language == Language.English) {
				dailyLimitText.text = "Today's limit" + overStr + "/" + mqd.dayLimit.ToString ();
			} else {
				dailyLimitText.text = "本日の残り回数" + overStr + "/" + mqd.dayLimit.ToString ();
			}
		}
		// Runs after bossElem is set, because the element markers on the deck icons are computed
		// against it.
		SetDeck ();
		//報酬設定
		MstRewardPercentDto[] arrMrpd = CityDataManager.LoadMstRewardPercentFromGroup (mqd.rewardPercentGroup);
		if (arrMrpd != null) {
			// iconLen counts the reward icons shown; entries with type 2 and typeId 1 or 2 are
			// left out and take no icon.
			int iconLen = 0;
			for (int i = 0, max = arrMrpd.Length; i < max; i++) {
				if (arrMrpd[i].type == 2 && (arrMrpd[i].typeId == 1 || arrMrpd[i].typeId == 2)) {
					continue;
				}
				// Icons are pooled: a new one is created only when the pool is too short, and its
				// click action is set once at creation. Needing 4 icons with 2 pooled creates 2.
				if (iconList.Count <= iconLen) {
					GameObject go = Instantiate (itemIconPrefab);
					go.transform.SetParent (itemContent.transform, false);
					iconList.Add (go.GetComponent<ObtainItemIcon> ());
					iconList [iconLen].SetClickAction (ClickItemIcon);
				}
				iconList [iconLen].gameObject.SetActive (true);
				iconList [iconLen].SetInfo (arrMrpd[i].type, arrMrpd[i].typeId, 0);
				iconLen++;
			}
			// Hides any pooled icons left over from a quest that had more rewards.
			for (int i = iconLen, max = iconList.Count; i < max; i++) {
				iconList[i].gameObject.SetActive (false);
			}
		} else {
			for (int i = 0, max = iconList.Count; i < max; i++) {
				iconList[i].gameObject.SetActive (false);
			}
		}
		// During the tutorial, opening this dialog moves the tutorial on one step.
		if (TutorialManagerBase.isTutorial) {
			TutorialManagerCity1.SetIndex (TutorialManagerBase.tutorialIdx + 1);
		}
		Open ();
	}
	/// <summary>
	/// 現在のデッキ状態をセット
	/// </summary>
	private void SetDeck () {
		// The local td here is the deck record, not the tutorial dialog field. deckIcons, elemUps,
		// elemDowns and the deck's unitId array share the same index, so each needs at least
		// deckIcons.Length entries.
		TblDeckDto td = CityDataManager.LoadTblDeckFromDeckId (Define.QUEST_DECK);
		if (td != null) {
			for (int i = 0, max = deckIcons.Length; i < max; i++) {
				TblUnitDto tud = CityDataManager.LoadTblUnitFromId (td.unitId [i]);
				if (tud != null) {
					deckIcons[i].SetActive (true);
					deckIcons[i].SetInfo (tud);
					// A rate below 1 against the boss element shows the down marker and a rate
					// above 1 shows the up marker; exactly 1 shows neither.
					float checkElem = CityDataManager.CheckElementRate (new int[]{bossElem}, tud);
					elemDowns[i].SetActive(checkElem < 1.0f);
					elemUps[i].SetActive(checkElem > 1.0f);
				} else {
					deckIcons[i].SetActive (false);
					elemDowns[i].SetActive (false);
					elemUps[i].SetActive (false);
				}
			}
		} else {
			// With no deck record, every slot and marker is hidden.
			for (int i = 0, max = deckIcons.Length; i < max; i++) {
				elemDowns [i].SetActive (false);
				elemUps [i].SetActive (false);
				deckIcons [i].SetActive (false);
			}
		}
	}
	/// <summary>
	/// Close this instance.
	/// </summary>
	public override void Close () {
		// During the tutorial the dialog cannot be closed.
		if (TutorialManagerBase.isTutorial) {
			return;
		}
		base.Close ();
	}
	/// <summary>
	/// アイテムのアイコンをタッチした場合
	/// </summary>
	/// <param name="_mstType">Mst type.</param>
	/// <param name="_mstId">Mst identifier.</param>
	/// <param name="_volume">Volume.</param>
	private void ClickItemIcon (int _mstType,int _mstId,int _volume) {
		idd.SetInfo (_mstType,_mstId,_volume);
	}
	/// <summary>
	/// モンスターのアイコンをタッチした場合
	/// </summary>
	/// <param name="_cmi">Cmi.</param>
	private void ClickMonsterIcon (CityMonsterIcon _cmi) {
		idd.SetInfo (3,_cmi.unitId,0);
	}
	/// <summary>
	/// エネミーのアイコンをタッチした場合
	/// </summary>
	/// <param name="_cmi">Cmi.</param>
	private void ClickEnemyIcon (CityMonsterIcon _cmi) {
		idd.SetInfoEnemy (_cmi.unitId);
	}
	/// <summary>
	/// 編成ボタンをタッチした場合
	/// </summary>
	public void ClickFormationButton () {
		// The checks run in order: too little life opens the life purchase dialog, then the daily
		// limit opens the reset dialog, and only then does the deck dialog open with the boss
		// element. The limit applies only when totalLimit is 0 and dayLimit is positive; dayLimit
		// 5 with dailyCount 5 is blocked. Reaching the reset dialog needs a nonzero dailyCount,
		// which comes only from a quest record, so tqd is set there.
		if (mqd.needLife > CityDataManager.User.life) {
			lbd.SetInfo ();
		} else {
			//回数制限を超えている場合
			if (mqd.totalLimit == 0 && mqd.dayLimit > 0 && dailyCount >= mqd.dayLimit) {
				qrd.SetInfo(tqd, mqd.dayResetLimit);
			} else {
				dd.SetInfo (Define.QUEST_DECK);
				dd.SetEnemyElement (new int[]{ bossElem });
				if (TutorialManagerBase.isTutorial) {
					TutorialManagerCity1.SetIndex (TutorialManagerBase.tutorialIdx + 1);
				}
			}

		}
	}
	/// <summary>
	/// Resets the quest.
	/// </summary>
	public void ResetQuest () {
		// Called by the reset dialog after a reset succeeds. It reloads the record and rebuilds
		// the limit text from the new count, without the red colouring used in SetInfo.
		tqd = CityDataManager.LoadTblQuestFromQuestId (mqd.id);
		dailyCount = tqd.dailyCount;
		if (mqd.totalLimit == 1) {
			dailyLimitText.text = string.Empty;
		} else if (mqd.dayLimit == 0) {
			dailyLimitText.text = string.Empty;
		} else {
			if (CityDataManager.Language == Language.English) {
				dailyLimitText.text = "Today's limit" + (mqd.dayLimit - dailyCount).ToString () + "/" + mqd.dayLimit.ToString ();
			} else {
				dailyLimitText.text = "残り回数" + (mqd.dayLimit - dailyCount).ToString () + "/" + mqd.dayLimit.ToString ();
			}
		}
	}
	#region クエスト開始
	/// <summary>
	/// デッキ画面で出陣ボタンをタッチした場合.
	/// </summary>
	private void ClickDeckDialogPlay () {
		// Stops a second tap from sending another request while one is running; SetInfo clears the
		// flag, and so does CompleteSkip.
		if (isLoading) {
			return;
		}
		isLoading = true;
		isSkip = false;
		int power = 0;
		// The request takes exactly four unit parameters, so slots with no unit stay 0. power adds
		// up only the units that exist; units with 100, 200, none and 50 give 350.
		int[] unitIds = new int[4];
		TblDeckDto td = CityDataManager.LoadTblDeckFromDeckId (Define.QUEST_DECK);
		for (int i = 0, max = td.unitId.Length; i < max; i++) {
			TblUnitDto tud = CityDataManager.LoadTblUnitFromId (td.unitId[i]);
			if (tud != null) {
				unitIds[i] = tud.unitId;
				power += CityDataManager.GetMonsterPowerFromUnitId(tud.unitId);
			}
		}
		//クエスト開始処理
		Service.Execute<MstQuestDto> (ServiceAuthor.Abe, Abe.QuestStart, 
		                              new int?[]{
			mqd.id,
			power,
			unitIds[0],
			unitIds[1],
			unitIds[2],
			unitIds[3]
		}, null, null, true, r => {
			// モンスターのアイコン画像
			QuestManager.questDto = mqd;
			// Collects the distinct unit base ids of the quest's enemies, skipping enemies or
			// bases that cannot be found, so each monster bundle is requested only once.
			List<MstQuestEnemyDto> list = CityDataManager.LoadMstQuestEnemyFromQuestId (mqd.id);
			List<int> checkList = new List<int>();
			for (int i = 0, max = list.Count; i < max; i++) {
				MstEnemyDto med = CityDataManager.LoadMstEnemyFromId (list [i].enemyId);
				if (med == null) {
					continue;
				}
				MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId (med.unitBaseId);
				if (mubd == null) {
					continue;
				}
				if (checkList.IndexOf (mubd.id) < 0) {
					checkList.Add (mubd.id);
				}
			}
			// The bundle list holds one entry per monster base, then the quest bundle, then
			// skilleffect; 3 distinct bases give 5 entries. If no enemy base is found, nothing is
			// loaded and the scene does not change.
			if (checkList.Count > 0) {
				JALNEDOR.AssetBundleLoadParameter[] loadParam = new JALNEDOR.AssetBundleLoadParameter[checkList.Count + 2];
				for (int i = 0, max = checkList.Count; i < max; i++) {
					loadParam [i] = new JALNEDOR.AssetBundleLoadParameter (Define.AssetBundleMainUrl + "monster" +  checkList[i].ToString (), 1);
				}
				loadParam[checkList.Count] = new JALNEDOR.AssetBundleLoadParameter (Define.AssetBundleMainUrl + "quest", 1);
				// スキルの画像を読み込む
				loadParam[checkList.Count + 1] = new JALNEDOR.AssetBundleLoadParameter (Define.AssetBundleMainUrl + "skilleffect", 2); 
				// Kept in a field so the retry in OnComplete can rebuild the manager with the same
				// list.
				ablp = loadParam;
				Debug.Log ("モンスター" + loadParam.Length + "体とクエストの画像読み込むよー");
				// The progress canvas is created before loading starts, because the manager
				// reports progress back through this dialog's interface methods.
				AssetLoadCanvas.Create ();
				assetBundleManager = new JALNEDOR.AssetBundleManager (this, ablp);
				assetBundleManager.Start (false);
			}
		}, () => {
			Debug.Log ("Failure");
		});
	}
	#region アセット読み込み時
	/// <summary>
	/// アセットをロード中
	/// </summary>
	/// <param name="success">Success.</param>
	/// <param name="failure">Failure.</param>
	/// <param name="current">Current.</param>
	/// <param name="all">All.</param>
	/// <param name="progress">Progress.</param>
	/// <param name="time">Time.</param>
	public void OnLoadProgress (int success, int failure, int current, int all, float progress, float time) {
		// Forwards the overall progress to the loading canvas; OnLoadSuccess does the same.
		AssetLoadCanvas.SetProgress (progress);
	}
	
	/// <summary>
	/// アセットのロード成功時
	/// </summary>
	/// <param name="assetBundleLoader">Asset bundle loader.</param>
	/// <param name="success">Success.</param>
	/// <param name="failure">Failure.</param>
	/// <param name="current">Current.</param>
	/// <param name="all">All.</param>
	/// <param name="progress">Progress.</param>
	/// <param name="time">Time.</param>
	public void OnLoadSuccess (JALNEDOR.AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time) {
		AssetLoadCanvas.SetProgress (progress);
	}
	
	/// <summary>
	/// アセットのロード失敗時
	/// </summary>
	/// <param name="assetBundleLoader">Asset bundle loader.</param>
	/// <param name="success">Success.</param>
	/// <param name="failure">Failure.</param>
	/// <param name="current">Current.</param>
	/// <param name="all">All.</param>
	/// <param name="progress">Progress.</param>
	/// <param name="time">Time.</param>
	public void OnLoadFailure (JALNEDOR.AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time) {
	
	}
	
	/// <summary>
	/// アセットファイルのロード完了時
	/// </summary>
	/// <param name="assetBundleLoaderList">Asset bundle loader list.</param>
	/// <param name="success">Success.</param>
	/// <param name="failure">Failure.</param>
	/// <param name="current">Current.</param>
	/// <param name="all">All.</param>
	/// <param name="progress">Progress.</param>
	/// <param name="time">Time.</param>
	public void OnComplete (List<JALNEDOR.AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time) {
		// If any bundle failed, the canvas shows the failure state and offers a retry that reloads
		// the whole ablp list with a new manager. Otherwise the canvas is removed and isSkip picks
		// the completion step.
		if (failure > 0) {
			AssetLoadCanvas.Failure ();
			AssetLoadCanvas.SetRetryAction (() => {
				Debug.Log ("モンスター" + ablp.Length + "体とクエストの画像読み込むよー");
				AssetLoadCanvas.Create ();
				assetBundleManager = new JALNEDOR.AssetBundleManager (this, ablp);
				// アセットファイルの読み込み開始
				assetBundleManager.Start (false);
			});
			Debug.Log ("ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｧｧｧｧｼｯﾊﾟｲｼﾀｧｧｧｧｱｱｱｱｱｱ");
		} else {
			Debug.Log ("モンスターとクエストの画像読み込んだよー");
			AssetLoadCanvas.Destroy ();
			// isSkip is set by whichever button started the request: false for a start, true for a
			// skip.
			if (!isSkip) {
				CompleteQuest ();
			} else {
				CompleteSkip ();
			}
		}
	}
	/// <summary>
	/// クエスト開始後ロード完了時.
	/// </summary>
	private void CompleteQuest () {
		// QuestManager.questDto was already set in the QuestStart success callback, before the
		// Quest scene is loaded here.
		LoadingServiceCanvas.Create ();
		MainManager.LoadScene (null, new Scene[]{Scene.Quest});
	}
	
	/// <summary>
	/// アセットのロード完了時
	/// </summary>
	/// <param name="assetLoader">Asset loader.</param>
	public void OnLoadAsset (JALNEDOR.AssetLoader assetLoader) {
	}
	/// <summary>
	/// アセットロードがロード中
	/// </summary>
	private bool isLoading;
	/// <summary>
	/// スキップかどうか.
	/// </summary>
	private bool isSkip;
	/// <summary>
	/// スキップ結果.
	/// </summary>
	private ResultQuestEnd rqe;
	/// <summary>
	/// 読み込み用アセットバンドルのパラメータ.
	/// </summary>
	private JALNEDOR.AssetBundleLoadParameter[] ablp;
	/// <summary>
	/// ロード用アセットマネージャー
	/// </summary>
	private JALNEDOR.AssetBundleManager assetBundleManager;
	#endregion
	#endregion
	#region クエストスキップ
	/// <summary>
	/// スキップボタンをタッチした場合.
	/// </summary>
	public void ClickSkip () {
		// The same busy guard, life check and limit check as the formation button, in the same
		// order.
		if (isLoading) {
			return;
		}
		if (mqd.needLife > CityDataManager.User.life) {
			lbd.SetInfo ();
		} else {
			//回数制限を超えている場合
			if (mqd.totalLimit == 0 && mqd.dayLimit > 0 && dailyCount >= mqd.dayLimit) {
				qrd.SetInfo(tqd, mqd.dayResetLimit);
			} else {
				isLoading = true;
				isSkip = true;
				// Life and level are saved before the request so the skip result dialog can
				// compare them with the values after the skip.
				oldLife = CityDataManager.User.life;
				oldLevel = CityDataManager.User.level;
				// Builds the power and the four unit ids from the quest deck in the same way as
				// ClickDeckDialogPlay.
				int power = 0;
				int[] unitIds = new int[4];
				TblDeckDto td = CityDataManager.LoadTblDeckFromDeckId (Define.QUEST_DECK);
				for (int i = 0, max = td.unitId.Length; i < max; i++) {
					TblUnitDto tud = CityDataManager.LoadTblUnitFromId (td.unitId[i]);
					if (tud != null) {
						unitIds[i] = tud.unitId;
						power += CityDataManager.GetMonsterPowerFromUnitId(tud.unitId);
					}
				}
				Service.Execute<ResultQuestEnd> (ServiceAuthor.Cytevel, Cytevel.QuestSkip, 
				                                 new int?[]{
					mqd.id,
					power,
					unitIds[0],
					unitIds[1],
					unitIds[2],
					unitIds[3]
				}, null, null, true, ResultSkip, () => {
					Debug.Log ("Failure");
				});
			}
		}
	}
	/// <summary>
	/// クエストのスキップ画面開始処理.
	/// </summary>
	/// <param name="_rqe">Rqe.</param>
	private void ResultSkip (ResultQuestEnd _rqe) {
		// Keeps the server result until the quest bundle has loaded; CompleteSkip then reads it.
		rqe = _rqe;
		JALNEDOR.AssetBundleLoadParameter[] loadParam = new JALNEDOR.AssetBundleLoadParameter[1];
		loadParam[0] = new JALNEDOR.AssetBundleLoadParameter (Define.AssetBundleMainUrl + "quest", 1);
		ablp = loadParam;
		AssetLoadCanvas.Create ();
		assetBundleManager = new JALNEDOR.AssetBundleManager (this, ablp);
		assetBundleManager.Start (false);
	}
	/// <summary>
	/// 通信終了時.
	/// </summary>
	private void CompleteSkip () {
		// Clears the busy flag so another skip can be sent. Each returned list is optional and
		// saved to CityDataManager only when present.
		isLoading = false;
		//通信が終了した場合
		if (rqe.tblQuestDto != null) {
			CityDataManager.UpdateTblQuest (rqe.tblQuestDto);
			tqd = rqe.tblQuestDto;
		}
		if (rqe.unitList != null) {
			for (int i = 0, max = rqe.unitList.Count; i < max; i++) {
				CityDataManager.UpdateTblUnit (rqe.unitList [i]);
			}
		}
		if (rqe.tblItemList != null) {
			for (int i = 0, max = rqe.tblItemList.Count; i < max; i++) {
				CityDataManager.UpdateTblItem (rqe.tblItemList [i]);
			}
		}
		

		// If the result carries no quest record, tqd stays the one loaded in SetInfo; that record
		// exists here, because the skip button is shown only when it does.
		dailyCount = tqd.dailyCount;
		// Rebuilds the limit text from the updated count, using the same rules as SetInfo, red
		// colouring included.
		if (mqd.totalLimit == 1) {
			dailyLimitText.text = string.Empty;
		} else if (mqd.dayLimit == 0) {
			dailyLimitText.text = string.Empty;
		} else {
			string overStr = string.Empty;
			if (mqd.dayLimit - dailyCount > 0) {
				overStr = (mqd.dayLimit - dailyCount).ToString ();
			} else {
				overStr = "<color=red>" + (mqd.dayLimit - dailyCount).ToString () + "</color>";
			}
			if (CityDataManager.Language == Language.English) {
				dailyLimitText.text = "Today's limit" + overStr + "/" + mqd.dayLimit.ToString ();
			} else {
				dailyLimitText.text = "残り回数" + overStr + "/" + mqd.dayLimit.ToString ();
			}
		}
		// Passes the life and level saved before the skip so the result dialog can show what
		// changed.
		srd.SetInfo (mqd, rqe, oldLife, oldLevel);
	}
	#endregion
}
