/*
 * Runs the summon dialog: it shows prices and holdings for the silver, gold and pickup-event
 * summons, sends summon requests to the server and shows their results. Open makes sure pickup
 * data exists and then calls OpenSetting, which fills the labels through SetInfo. StartSummon or
 * RetrySummon picks a gachaId and calls the server, and ResultDoSummon gets the reply. If the
 * reply has units, their asset bundles are loaded first, and OnComplete then calls SetResult.
 * isLoading blocks new requests from the moment one is sent until SetResult finishes. gachaId,
 * isFree and tutorialFrag carry state between these calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JALNEDOR;

public class SummonDialog : DialogScale, IAssetBundleManagerEvent
{
	enum Type
	{
		Silver = 0,
		Gold,
		PickUp,
	}

	[SerializeField] GameObject eventGacha;
	public AssetBundleAudioController assetBundleAudioControllerSummon;

	/// <summary>
	/// Id of the last requested summon; RetrySummon repeats it, and SetResult passes it to the
	/// animation and uses it to check for the free or tutorial summon.
	/// </summary>
	int gachaId;

	[SerializeField] Text[] gachaNames;
	[SerializeField] Text[] gachaDess;

	[SerializeField] Text needSilver1;
	[SerializeField] Button silver1Button;
	int silver1;
	[SerializeField] Text needSilver10;
	[SerializeField] Button silver10Button;
	int silver10;
	[SerializeField] Text possesionSilver;

	[SerializeField] Text needGold1;
	[SerializeField] Button gold1Button;
	int gold1;
	[SerializeField] Text needGold10;
	[SerializeField] Button gold10Button;
	int gold10;
	[SerializeField] Text possesionGold;

	[SerializeField] Text needPickUp5;
	int pickUp5;
	[SerializeField] Text possesionPickup;

	[SerializeField] ObtainItemIcon[] pickUpIcons;

	/// <summary>
	/// Prefix of the PlayerPrefs keys that record, per pickup entry id, that its icon was clicked;
	/// 0 or missing means its notice still shows.
	/// </summary>
	const string pickUpFlagKey = "PickUpID_";

	/// <summary>イベント召喚の終了時刻</summary>
	DateTime endDatetime = DateTime.Now;

	/// <summary>
	/// Ids of the pickup entries shown in SetInfo; index i matches pickUpIcons[i] and
	/// pickupNotices[i], and SetInfo fills at most two.
	/// </summary>
	int[] pickupIds = new int[2];

	[SerializeField] Text eventPeriod;

	/// <summary>
	/// Server summon ids sent to the summon request; RetrySummon and SetResult compare gachaId
	/// against them.
	/// </summary>
	int silver1GachaId { get { return 1; } }
	int silver10GachaId { get { return 2; } }
	int gold1GachaId { get { return 3; } }
	int gold10GachaId { get { return 4; } }
	int freeGachaId { get { return 6; } }
	int pickUpGachaId { get { return 22; } }
	int tutorialGachaId { get { return 5; } }

	/// <summary>
	/// Set by SetBonus; when true the single gold button runs the free summon instead of the paid
	/// one.
	/// </summary>
	bool isFree;

	[SerializeField] Text freeTime;

	[SerializeField] SummonTypeIcon[] typeIcons;

	[SerializeField] SummonAnimation sa;

	[SerializeField] GameObject[] tutorialObject;
	/// <summary>
	/// Set by SetInfo: 0 for normal summons, 1 for the tutorial before unit 9 is owned (uses the
	/// tutorial summon request), 2 for the tutorial after that (uses tutorialGachaId).
	/// </summary>
	int tutorialFrag;

	[SerializeField] ItemDetailDialog idd;

	[SerializeField] CheckSummonBonus csb;
	[SerializeField] GameObject[] bonusNotices;

	ResultSummon rs;

	List<int> loadUnitBaseId = new List<int>();
	/// <summary>
	/// True while a summon request or its asset load is running; StartSummon, RetrySummon and
	/// Update's timed close all wait until it is false again.
	/// </summary>
	bool isLoading;

	AssetBundleManager assetBundleManager;

	[SerializeField] ShopDialog sd;
	[SerializeField] AddMonsterDialog amd;
	[SerializeField] GameObject[] pickupNotices;

	public override void Initialize()
	{
		base.Initialize ();

		for(int i = 0; i < pickUpIcons.Length; ++i)
		{
			// Each pickup icon sends its clicks to ClickIcon, which opens a monster or item
			// detail.
			pickUpIcons [i].SetClickAction (ClickIcon);
		}
	}

	public override void Open()
	{
		// A non-empty event period text means the pickup data is already cached, so the dialog
		// opens straight away; otherwise the pickup list is fetched first, and on failure only a
		// log line is written and the dialog is not opened.
		if (!string.IsNullOrEmpty(CityDataManager.GetEventPeriodText()))
		{
			OpenSetting ();
		}
		else
		{
			Service.Execute<MstRewardWeightPickUp>
				(ServiceAuthor.Cytevel, Cytevel.LoadMstRewardWeightPickUp, null, null, null,true, (r) => {
					// An empty or missing list leaves the cache as it was, and the dialog still
					// opens.
					if(r != null && r.list != null && r.list.Count > 0)
					{
						CityDataManager.mstRewardWeightPickUp = r;
					}
					OpenSetting();
					},
				() => {
					// error
					Debug.Log ("Failure");
				});
		}
	}

	void OpenSetting()
	{
		base.Open ();
		SetInfo ();
		for (int i = 0, max = typeIcons.Length; i < max; ++i) {
			typeIcons [i].Initialize ();
		}
		// Clears any loading flag left from an earlier session so that summons can be started
		// again.
		isLoading = false;

		for (int i = 0, max = tutorialObject.Length; i < max; ++i) {
			tutorialObject [i].SetActive (TutorialManagerBase.isTutorial);
		}
	}

	public override void Close()
	{
		base.Close ();
		// When the dialog closes during a tutorial, the matching city tutorial moves on by one
		// step.
		if (TutorialManagerBase.isTutorial)
		{
			if(TutorialManagerBase.tutorialId == 1)
			{
				TutorialManagerCity1.SetIndex (TutorialManagerBase.tutorialIdx + 1);
			}
			else if(TutorialManagerBase.tutorialId == 3)
			{
				TutorialManagerCity2.SetIndex (TutorialManagerBase.tutorialIdx + 1);
			}
		}
	}

	void SetInfo()
	{
		MstRewardWeightDto mrw = null;

		// Silver summon prices come from the reward-weight master. Only the silver 1 entry
		// supplies the name and description in slot 0.
		mrw = CityDataManager.LoadMstRewardWeightFromId (silver1GachaId);
		gachaNames [0].text = mrw.name;
		gachaDess [0].text = mrw.Description;
		needSilver1.text = mrw.buyPrice.ToString();
		silver1 = mrw.buyPrice;
		mrw = CityDataManager.LoadMstRewardWeightFromId (silver10GachaId);
		needSilver10.text = mrw.buyPrice.ToString();
		silver10 = mrw.buyPrice;

		// These values are reset at the start of every call, so an earlier tutorial state or a
		// disabled gold button does not carry over into this refresh.
		tutorialFrag = 0;
		gold1Button.interactable = true;
		gold10Button.interactable = true;
		if (!isFree)
		{
			mrw = CityDataManager.LoadMstRewardWeightFromId (gold1GachaId);
			needGold1.text = mrw.buyPrice.ToString();
			gold1 = mrw.buyPrice;

			var strGold = string.Empty;
			// The jewel count is shown plainly only when it is greater than the price. For
			// example, 300 jewels against a price of 300 is shown in pink.
			if (CityDataManager.User.jewel > mrw.buyPrice)
			{
				strGold = CityDataManager.User.jewel.ToString ();
			}
			else
			{
				strGold = "<color=#ff88aaff>" + CityDataManager.User.jewel.ToString() + "</color>";
			}
			if (CityDataManager.Language == Language.English)
			{
				possesionGold.text = "Possession number\n" + strGold;
			}
			else
			{
				possesionGold.text = "現在の所持数:" + strGold;
			}
		}
		else
		{
			if (TutorialManagerBase.isTutorial)
			{
				// During the tutorial, whether unit 9 is owned decides which tutorial summon path
				// is used, and the 10-summon button stays disabled.
				if(CityDataManager.IsPossesionTblUnitFromUnitId(9))
				{
					tutorialFrag = 2;
					mrw = CityDataManager.LoadMstRewardWeightFromId (freeGachaId);
					needGold1.text = "BONUS!!";
					gold1 = mrw.buyPrice;
				}
				else
				{
					tutorialFrag = 1;
					mrw = CityDataManager.LoadMstRewardWeightFromId (gold1GachaId);
					needGold1.text = mrw.buyPrice.ToString();
					gold1 = mrw.buyPrice;
				}
				gold10Button.interactable = false;
				var strGold = string.Empty;
				strGold = CityDataManager.User.jewel.ToString();
				if (CityDataManager.Language == Language.English)
				{
					possesionGold.text = "Possession number\n" + strGold;
				}
				else
				{
					possesionGold.text = "現在の所持数:" + strGold;
				}
			}
			else
			{
				mrw = CityDataManager.LoadMstRewardWeightFromId (freeGachaId);
				needGold1.text = "BONUS!!";
				gold1 = mrw.buyPrice;

				var strGold = string.Empty;
				strGold = CityDataManager.User.jewel.ToString();
				if (CityDataManager.Language == Language.English)
				{
					possesionGold.text = "Possession number\n" + strGold;
				}
				else
				{
					possesionGold.text = "現在の所持数:" + strGold;
				}
			}
		}
		mrw = CityDataManager.LoadMstRewardWeightFromId (gold10GachaId);
		gachaNames [1].text = mrw.name;
		gachaDess [1].text = mrw.Description;

		needGold10.text = mrw.buyPrice.ToString();
		gold10 = mrw.buyPrice;

		TblItemDto tblItemDto = null;
		// The silver holding is read from the item record with type 2 and id 3. If there is no
		// such record, both silver buttons are disabled and 0 is shown.
		tblItemDto = CityDataManager.LoadTblItemFromMstTypeAndMstId (2, 3);
		if (tblItemDto != null)
		{
			silver1Button.interactable = tblItemDto.volumeCurrent >= silver1;
			silver10Button.interactable = tblItemDto.volumeCurrent >= silver10;
			var strSilver = string.Empty;
			if (tblItemDto.volumeCurrent > 0)
			{
				strSilver = tblItemDto.volumeCurrent.ToString();
			}
			else
			{
				strSilver = Define.TEXT_RED (tblItemDto.volumeCurrent.ToString());
			}
			if (CityDataManager.Language == Language.English)
			{
				possesionSilver.text = "Possession number\n" + strSilver;
			}
			else
			{				
				possesionSilver.text = "現在の所持数:" + strSilver;
			}
		}
		else
		{
			silver1Button.interactable = false;
			silver10Button.interactable = false;
			if (CityDataManager.Language == Language.English)
			{
				possesionSilver.text = "Possession number\n<color=#ff88aaff>0</color>";
			}
			else
			{
				possesionSilver.text = "現在の所持数:<color=#ff88aaff>0</color>";
			}
		}

		// The pickup section is filled only while an event period text exists; a tutorial always
		// hides it.
		eventPeriod.text = CityDataManager.GetEventPeriodText();

		if (!string.IsNullOrEmpty (eventPeriod.text))
		{
			endDatetime = CityDataManager.GetEventPeriodDatetime();

			mrw = CityDataManager.LoadMstRewardWeightFromId(pickUpGachaId);
			gachaNames [2].text = mrw.name;
			gachaDess [2].text = mrw.Description;

			needPickUp5.text = mrw.buyPrice.ToString ();
			pickUp5 = mrw.buyPrice;

			var strPickup = string.Empty;
			if (CityDataManager.User.jewel > mrw.buyPrice)
			{
				strPickup = CityDataManager.User.jewel.ToString ();
			}
			else
			{
				strPickup = Define.TEXT_RED (CityDataManager.User.jewel.ToString ());
			}
			if (CityDataManager.Language == Language.English)
			{
				possesionPickup.text = "Possession number\n" + strPickup;
			}
			else
			{				
				possesionPickup.text = "現在の所持数:" + strPickup;
			}

			// At most two current pickup entries are shown, because pickupIds has two slots. Icons
			// without an entry are hidden. A notice stays visible until that entry's PlayerPrefs
			// flag is set.
			var mstList = CityDataManager.LoadMstRewardWeightPickUpFromCurrentDateTime ();
			int x = 0;
			for (int i = 0, max = mstList.Count; i < max; ++i)
			{
				pickUpIcons [x].SetInfo (mstList [i].mstType, mstList [i].mstId, 0);
				pickUpIcons [x].gameObject.SetActive (true);
				pickupNotices [x].SetActive (PlayerPrefs.GetInt (pickUpFlagKey + mstList [i].id.ToString (), 0) == 0);
				pickupIds [x] = mstList [i].id;
				++x;
				if(x >= 2)
				{
					break;
				}
			}
			for (int j = x; j < pickUpIcons.Length; ++j)
			{
				pickUpIcons [j].gameObject.SetActive (false);
			}

			eventGacha.SetActive (true);
		}
		else
		{
			eventGacha.SetActive (false);
		}
		if (TutorialManagerBase.isTutorial) {
			eventGacha.SetActive (false);
		}
	}

	void Update()
	{
		// A tutorial hides the bonus countdown and notices every frame.
		if(TutorialManagerBase.isTutorial)
		{
			freeTime.text = string.Empty;
			for (int i = 0, max = bonusNotices.Length; i < max; ++i) {
				bonusNotices [i].SetActive (false);
			}
		}
		else if (!string.IsNullOrEmpty (eventPeriod.text) && !isLoading)
		{
			DateTime now = Service.ServerTime;
			if (endDatetime < now)
			{
				Close ();
				CityDataManager.mstRewardWeightPickUp = null;
			}
		}
	}

	public void SetBonusTime(float _span)
	{
		// Splits the remaining seconds into hh:mm:ss with hours taken modulo three days. For
		// example, 7384.5 becomes 7384, giving hour 2, minute 3 and second 4, shown as "02:03:04".
		// Negative spans show 00:00:00.
		if (_span < 0) _span = 0;
		int hour = (int)_span % (3600 * 24 * 3) / 3600;
		int minute = (int)_span % (3600) / 60;
		int second = (int)_span % 60;

		if (CityDataManager.Language == Language.English)
		{
			freeTime.text = "Until the bonus summons\n" + hour.ToString ("D2") + ":" + minute.ToString("D2") + ":" + second.ToString ("D2");
		}
		else
		{
			freeTime.text = "ボーナス召喚まで " + hour.ToString ("D2") + ":" + minute.ToString("D2") + ":" + second.ToString ("D2");
		}
	}

	public void SetBonus(bool _isBonus)
	{
		// Only stores the flag; the gold 1 label changes when SetInfo next runs.
		isFree = _isBonus;
		for (int i = 0, max = bonusNotices.Length; i < max; ++i) {
			bonusNotices [i].SetActive (isFree);
		}
		if (isFree)
		{
			if (CityDataManager.Language == Language.English)
			{
				freeTime.text = "You can bonus summon";
			}
			else
			{
				freeTime.text = "ボーナス召喚を行えます";
			}
		}
	}

	public void StartSummon(int _idx)
	{
		if (isLoading) return;
		// _idx values 1 to 5 select silver 1, silver 10, gold 1 (or free when the bonus is
		// active), gold 10 and pickup. Paid gold and pickup summons open the shop instead when
		// there are too few jewels.
		if (tutorialFrag == 0) {
			if (_idx == 1) {
				gachaId = silver1GachaId;
			} else if (_idx == 2) {
				gachaId = silver10GachaId;
			} else if (_idx == 3) {
				if (isFree) {
					gachaId = freeGachaId;
				} else {
					gachaId = gold1GachaId;
					if(CityDataManager.User.jewel < gold1)
					{
						OpenShop ();
						return;
					}
				}
			} else if (_idx == 4) {
				gachaId = gold10GachaId;
				if(CityDataManager.User.jewel < gold10)
				{
					OpenShop ();
					return;
				}
			} else if (_idx == 5)
			{
				gachaId = pickUpGachaId;
				if(CityDataManager.User.jewel < pickUp5)
				{
					OpenShop ();
					return;
				}
			}
		} else if (tutorialFrag == 2) {
			gachaId = tutorialGachaId;
		} else if (tutorialFrag == 1) {
			// Tutorial stage 1 uses the dedicated tutorial request and ignores _idx.
			isLoading = true;
			Service.Execute<ResultSummon>
				(ServiceAuthor.Cytevel, Cytevel.DoTutorialSummon, null, null, null,true, (r) => {
					ResultDoSummon(r);
					},
				() => {
					// error
					Debug.Log ("Failure");
				});
			return;
		}
		// An unknown _idx with no earlier gachaId sends nothing.
		if (gachaId == 0) return;
		isLoading = true;
		Service.Execute<ResultSummon>
			(ServiceAuthor.Cytevel, Cytevel.DoSummon, new int?[]{ gachaId }, null, null,true, (r) => {
				ResultDoSummon(r);
			},
			() => {
				// error
				Debug.Log ("Failure");
			});
	}

	public void RetrySummon()
	{
		if (isLoading) return;
		// A retry of the free summon is charged as a normal gold 1 summon. Silver retries are sent
		// without a price check here.
		if (gachaId == gold1GachaId || gachaId == freeGachaId)
		{
			gachaId = gold1GachaId;
			if(CityDataManager.User.jewel < gold1)
			{
				OpenShop ();
				return;
			}
		} else if (gachaId == gold10GachaId) {
			if(CityDataManager.User.jewel < gold10)
			{
				OpenShop ();
				return;
			}
		} else if (gachaId == pickUpGachaId)
		{
			if(CityDataManager.User.jewel < pickUp5)
			{
				OpenShop ();
				return;
			}
		}
		isLoading = true;
		Service.Execute<ResultSummon>
			(ServiceAuthor.Cytevel, Cytevel.DoSummon, new int?[]{ gachaId }, null, null,true, (r) => {
				ResultDoSummon(r);
				},
				() => {
					// error
					Debug.Log ("Failure");
				});
	}

	void ResultDoSummon(ResultSummon _rs)
	{
		rs = _rs;
		if (assetBundleAudioControllerSummon)
		{
			assetBundleAudioControllerSummon.Play ();
		}
		// Collects the base ids of the summoned units that both master tables can resolve. Units
		// that cannot be resolved are skipped. If none remain, the result is shown without loading
		// assets.
		if (rs.tblUnit != null && rs.tblUnit.Count > 0)
		{
			loadUnitBaseId = new List<int> ();
			for (int i = 0, max = rs.tblUnit.Count; i < max; ++i)
			{
				MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId (rs.tblUnit [i].unitId);
				if (mstUnit == null)
				{
					continue;
				}
				MstUnitBaseDto mstUnitBase = CityDataManager.LoadMstUnitBaseFromId (mstUnit.unitBaseId);
				if (mstUnitBase == null)
				{
					continue;
				}
				loadUnitBaseId.Add (mstUnitBase.id);
			}
			if (loadUnitBaseId.Count > 0)
			{
				LoadAsset ();
				return;
			}
		}
		SetResult ();
	}

	void LoadAsset()
	{
		if (loadUnitBaseId.Count > 0)
		{
			AssetLoadCanvas.Create();
			AssetBundleLoadParameter[] parameters = new AssetBundleLoadParameter[loadUnitBaseId.Count];
			for(int i = 0, max = loadUnitBaseId.Count; i < max; ++i)
			{
				// Each unit base gets one bundle named "monster" plus its base id; LoadAsset is
				// also the retry action after a failed load.
				parameters[i] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "monster" + loadUnitBaseId[i].ToString (), 1, new string[0]);
			}
			assetBundleManager = new AssetBundleManager (this, parameters);
			assetBundleManager.Start (false);
			Debug.Log ("モンスター" + parameters.Length.ToString () + "体読み込むよー");
		}
	}

	void SetResult()
	{
		// Item and unit changes are stored locally before the animation starts and SetInfo
		// refreshes prices and holdings.
		if (rs.tblItem != null)
		{
			for(int i = 0, max = rs.tblItem.Count; i < max; ++i)
			{
				CityDataManager.UpdateTblItem (rs.tblItem [i]);
			}
		}
		if (rs.tblUnit != null)
		{
			CityDataManager.AddTblUnit (rs.tblUnit.ToArray ());
			for(int i = 0, max = rs.tblUnit.Count; i < max; ++i)
			{
				BuildingHouse.AddUnit (new int[]{rs.tblUnit [i].id});
			}
		}

		if (rs.itemAdd != null)
		{
			sa.StartAnimation (gachaId, rs.itemAdd.ToArray());
		}
		for(int i = 0, max = tutorialObject.Length; i < max; ++i)
		{
			tutorialObject [i].SetActive (false);
		}

		// After a free or tutorial summon, the summon notice is set from the last summon time plus
		// three days, compared with the server clock. This local endDatetime leaves the event end
		// field unchanged.
		if (gachaId == freeGachaId || gachaId == tutorialGachaId)
		{
			DateTime endDatetime = CityDataManager.User.gachaDatetime.AddDays(3);
			UINotice.SetNotice(UINoticeType.Summon, endDatetime <= Service.ServerTime);
			csb.Check ();
		}

		SetInfo ();
		if (TutorialManagerBase.isTutorial)
		{
			gold1Button.interactable = false;
			gold10Button.interactable = false;
			if(TutorialManagerBase.tutorialId == 3)
			{
				TutorialManagerCity2.SetIndex (TutorialManagerBase.tutorialIdx + 1);
			}
		}
		// Cleared last, so that no new summon can start while the result is still being applied.
		isLoading = false;
	}

	public void SeSkip()
	{
		if (assetBundleAudioControllerSummon)
		{
			assetBundleAudioControllerSummon.Stop ();
		}
	}

	void ClickIcon(int _mstType, int _mstId, int _volume)
	{
		// Type 3 icons are pickup monsters. Clicking one sets its seen flag, hides its notice and
		// opens the monster dialog. Other types open the item detail.
		if (_mstType == 3)
		{
			MstRewardWeightPickUpDto mrwpDto = CityDataManager.LoadMstRewardWeightPickUpFromMstIdAndCurrentDateTime(_mstId);
			for (int i = 0, max = pickupIds.Length; i < max; ++i)
			{
				if (pickupIds [i] == mrwpDto.id)
				{
					PlayerPrefs.SetInt (pickUpFlagKey + mrwpDto.id.ToString (), 1);
					pickupNotices[i].SetActive (false);
					break;
				}
			}
			PlayerPrefs.Save ();
			amd.SetInfo (_mstId);
		}
		else
		{
			idd.SetInfo(_mstType, _mstId, _volume);
		}
	}

	public void OnLoadProgress(int success, int failure, int current, int all, float progress, float time){
		AssetLoadCanvas.SetProgress(progress);
	}

	public void OnLoadSuccess(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time){
		AssetLoadCanvas.SetProgress(progress);
	}

	public void OnLoadFailure(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time){
	}

	public void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time){
		// Any failed bundle keeps the load canvas up with a retry that reloads the same list. The
		// result is applied only after every bundle has loaded.
		if (failure > 0) {
			AssetLoadCanvas.Failure();
			AssetLoadCanvas.SetRetryAction(delegate { LoadAsset(); });
			Debug.Log("ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｧｧｧｧｼｯﾊﾟｲｼﾀｧｧｧｧｱｱｱｱｱｱ");
		} else {
			Debug.Log("モンスター読み込んだよー");
			AssetLoadCanvas.Destroy();
			SetResult ();
		}
	}

	public void OnLoadAsset(AssetLoader assetLoader)
	{
	}

	void OpenShop()
	{
		// The close action refreshes prices and holdings after a possible purchase, then removes
		// itself so that it runs only once.
		sd.SetCloseAction (delegate {
			SetInfo();
			sd.RemoveCloseAction();
		});
		sd.Open (0);
	}
}
