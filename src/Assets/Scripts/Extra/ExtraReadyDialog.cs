/*
 * Prepares one extra-area quest: it shows the remaining daily tries, the life needed and the quest
 * deck's power, and then starts the quest. Pressing play in the deck dialog sends the quest start
 * request. On success it loads the needed monster, quest and skill effect asset bundles, with a
 * retry if any fail, and then loads the Extra scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using JALNEDOR;

public class ExtraReadyDialog : DialogScale, IAssetBundleManagerEvent {

	[SerializeField]
	private Text name;
	[SerializeField]
	private Text needLife;
	[SerializeField]
	private Text power;

	[SerializeField]
	private CityMonsterIcon[] cmi;

	private MstQuestDto mqd;

	[SerializeField]
	private Text dailyCount;

	[SerializeField]
	private DeckDialog dd;
	[SerializeField]
	private LifeBuyDialog lbd;

	[SerializeField]
	private Button formationButton;
	[SerializeField]
	private Button helpButton;

	private AssetBundleManager assetBundleManager;
	private AssetBundleLoadParameter[] ablp;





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

	protected override void Reset()
	{
		base.Reset();
	}

	public void SetInfo(MstAreaDto _mad)
	{
		// The old play action is removed before adding this one, so play runs only this dialog's
		// handler. Closing the deck dialog refreshes the deck display.
		dd.DeletePlayAction();
		dd.SetPlayAction(this.ClickDeckDialogPlay);
		dd.SetCloseAction(this.SetDeckInfo);

		// This always uses the area's quest number 1 at difficulty 1.
		mqd = CityDataManager.LoadMstQuestFromAreaIdAndNoAndDifficult(_mad.id, 1, 1);

		TblQuestDto _tqd = CityDataManager.LoadTblQuestFromQuestId(mqd.id);
		int l_limit = mqd.dayLimit;
		int l_clear = 0;
		if(_tqd != null)
		{
			DateTime _now = Service.ServerTime;
			DateTime _dt = _tqd.updateDatetime;
			//デイリーカウントはリセット
			if (_dt.Day != _now.Day || _dt.Month != _now.Month || _dt.Year != _now.Year)
			{
				_tqd.dailyCount = 0;
			}
			l_clear = _tqd.dailyCount;
		}
		// For example, limit 3 with 1 clear shows "2/3" and leaves formation enabled. With 3
		// clears it shows "0/3" and disables formation.
		dailyCount.text = (l_limit - l_clear).ToString () + "/" + l_limit.ToString ();
		formationButton.interactable = (0 < l_limit - l_clear) ? true : false;




		this.name.text = mqd.name;
		this.needLife.text = mqd.needLife.ToString();
		this.SetDeckInfo();

		if(helpButton)
		{
			// Old listeners are cleared first; only areas 21 and 22 get a help action.
			helpButton.onClick.RemoveAllListeners();
			if(mqd.areaId == 21)
			{
				helpButton.onClick.AddListener(
					() => { CityDataManager.helpMessage.OpenFromIndex(1002); }
				);
			}
			else if(mqd.areaId == 22)
			{
				helpButton.onClick.AddListener(
					() => { CityDataManager.helpMessage.OpenFromIndex(1003); }
				);
			}
		}

		this.Open();
	}

	private void SetDeckInfo()
	{
		// Power is the sum for units that are present. Empty slots are hidden, and with no deck
		// every icon is hidden and the power is 0.
		int pow = 0;
		TblDeckDto tdd = CityDataManager.LoadTblDeckFromDeckId(Define.QUEST_DECK);
		if(tdd != null)
		{
			for(int i = 0, cnt = cmi.Length; i < cnt; i++)
			{
				TblUnitDto tud = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
				if(tud != null)
				{
					cmi[i].SetActive(true);
					cmi[i].SetInfo(tud);
					pow += CityDataManager.GetMonsterPower(tud);
				}
				else
				{
					cmi[i].SetActive(false);
				}
			}
		}
		else
		{
			for(int i = 0, cnt = cmi.Length; i < cnt; i++)
			{
				cmi[i].SetActive(false);
			}
		}

		power.text = pow.ToString();
	}

	public void ClickFormationButton()
	{
		// Without enough life, the life purchase dialog opens in place of the deck dialog.
		if (mqd.needLife > CityDataManager.User.life)
		{
			lbd.SetInfo();
		}
		else
		{
			dd.SetInfo(Define.QUEST_DECK);
		}
	}

	private void ClickDeckDialogPlay()
	{
		int pow = 0;

		// Empty deck slots keep unit id 0 in the request.
		int[] unitId = new int[4];
		TblDeckDto tdd = CityDataManager.LoadTblDeckFromDeckId(Define.QUEST_DECK);
		for (int i = 0, cnt = tdd.unitId.Length; i < cnt; i++)
		{
			TblUnitDto tud = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
			if(tud != null)
			{
				unitId[i] = tud.unitId;
				pow += CityDataManager.GetMonsterPowerFromUnitId(tud.unitId);
			}
		}

		//ここでクエスト通信
		Service.Execute<MstQuestDto>(ServiceAuthor.Belravel, Belravel.QuestStart,
		                             new int?[]{mqd.id, pow, unitId[0], unitId[1], unitId[2], unitId[3]}, null, null, true,
		                             (MstQuestDto r) =>
		{
			ExtraManager.questDto = mqd;

			List<MstQuestEnemyDto> mqed = CityDataManager.LoadMstQuestEnemyFromQuestId(mqd.id);
			List<int> eq = new List<int>();
			for (int i = 0, cnt = mqed.Count; i < cnt; i++)
			{
				MstEnemyDto med = CityDataManager.LoadMstEnemyFromId(mqed[i].enemyId);
				if (med == null) {continue;}
				MstUnitBaseDto temp = CityDataManager.LoadMstUnitBaseFromId(med.unitBaseId);
				if (temp == null) {continue;}

				// Each unit base is kept once, so one bundle is loaded per distinct enemy model.
				if (eq.IndexOf(temp.id) < 0)
				{
					eq.Add(temp.id);
				}
			}

			if (eq.Count > 0)
			{
				// Monster bundles come first, then quest and skill effect. For example, 2 distinct
				// enemies give 4 parameters. They are kept in ablp for a retry.
				AssetBundleLoadParameter[] abl = new AssetBundleLoadParameter[eq.Count + 2];
				for (int i = 0, cnt = eq.Count; i < cnt; i++)
				{
					abl[i] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "monster" + eq[i], 1, new string[]{});
				}

				abl[eq.Count] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "quest", 1, new string[]{});
				abl[eq.Count + 1] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "skilleffect", 2, new string[]{});
				ablp = abl;

				//モンスターと、クエスト、スキルエフェクトの画像を持っておく
				Debug.Log("モンスター" + abl.Length + "体とクエストの画像読み込むよー");
				AssetLoadCanvas.Create();
				assetBundleManager = new AssetBundleManager(this, abl);
				assetBundleManager.Start();
			}
		},
		() => { Debug.Log("Failure"); } );
	}

	#region IAssetBundleManagerEvent implementation

	public void OnLoadProgress (int success, int failure, int current, int all, float progress, float time)
	{
		AssetLoadCanvas.SetProgress(progress);
	}

	public void OnLoadSuccess (JALNEDOR.AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
	{
		AssetLoadCanvas.SetProgress(progress);
	}

	public void OnLoadFailure (JALNEDOR.AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
	{
	}

	public void OnComplete (System.Collections.Generic.List<JALNEDOR.AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time)
	{
		// On any failure, the retry action starts a new manager with the same parameter list. On
		// full success, the load canvas is removed and the Extra scene is loaded.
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
			Debug.Log("モンスターとクエストの画像読み込んだよー");
			AssetLoadCanvas.Destroy();
			LoadingServiceCanvas.Create();
			MainManager.LoadScene(null, Scene.Extra);
		}
	}

	public void OnLoadAsset(AssetLoader assetLoader)
	{
	}
	#endregion
}
