/*
 * Compares the player's deck with the chosen enemy deck before a battle and starts that battle.
 * SetInfo fills both sides' four start slots and four support slots and sums each side's monster
 * power. The deck dialog reopens the player's side on close, and its play action asks the server
 * to start the battle. Once the server accepts, the bundles the enemy monsters need are
 * downloaded, and the loader callbacks drive a progress canvas. Only after every bundle loads does
 * the scene switch to the battle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using JALNEDOR;

public class HorReadyDialog : DialogScale, IAssetBundleManagerEvent
{
	[SerializeField]
	private Text userInfo;

	[SerializeField]
	private Text userName;

	[SerializeField]
	private Text userPower;

	[SerializeField]
	private CityMonsterIcon[] userStart;

	[SerializeField]
	private CityMonsterIcon[] userSupport;

	[SerializeField]
	private Text enemyInfo;

	[SerializeField]
	private Text enemyName;

	[SerializeField]
	private Text enemyPower;

	[SerializeField]
	private CityMonsterIcon[] enemyStart;

	[SerializeField]
	private CityMonsterIcon[] enemySupport;

	private int type;

	[SerializeField]
	private HorDeckDialog hdd;

	[SerializeField]
	private ItemDetailDialog idd;

	private HorDeckDto horDeckDto;

	private AssetBundleManager assetBundleManager;
	private AssetBundleLoadParameter[] ablp;

	/// <summary>
	/// Every icon array must hold at least four slots, since each of the four indices is wired to
	/// open the item detail dialog.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		for(int i = 0; i < 4; i++)
		{
			userStart[i].SetClickAction(ClickMonsterIcon);
			userSupport[i].SetClickAction(ClickMonsterIcon);
			enemyStart[i].SetClickAction(ClickMonsterIcon);
			enemySupport[i].SetClickAction(ClickMonsterIcon);
		}
		// Closing the deck dialog redraws the player's side so that edits made to the formation
		// show up.
		hdd.SetCloseAction(SetUserInfo);
		hdd.SetPlayAction(ClickDeckDialogPlay);
	}

	public void SetInfo(HorDeckDto _hdd)
	{
		type = _hdd.type;
		// Kept so ClickDeckDialogPlay can later list the enemy monsters to download.
		horDeckDto = _hdd;
		//プレイヤー
		SetUserInfo();

		//敵
		int totalPowerValue = 0;
		TblUnitDto unitDto;
		for(int i = 0; i < 4; i++)
		{
			if(_hdd.startDeck.unitId[i] > 0)
			{
				enemyStart[i].SetActive(true);
				unitDto = _hdd.LoadTblUnitFromId(_hdd.startDeck.unitId[i]);
				enemyStart[i].SetInfo(unitDto);
				totalPowerValue += CityDataManager.GetMonsterPower(unitDto);
			}
			else
				enemyStart[i].SetActive(false);
			//サポート
			if(_hdd.supportDeck.unitId[i] > 0)
			{
				enemySupport[i].SetActive(true);
				unitDto = _hdd.LoadTblUnitFromId(_hdd.supportDeck.unitId[i]);
				enemySupport[i].SetInfo(unitDto);
				totalPowerValue += CityDataManager.GetMonsterPower(unitDto);
			}
			else
				enemySupport[i].SetActive(false);
		}
		enemyInfo.text = "Lv." + _hdd.enemyLevel.ToString();
		enemyName.text = _hdd.enemyName;
		enemyPower.text = "Total Power : " + totalPowerValue.ToString();
		
		Open();
	}
	
	private void SetUserInfo()
	{
		int totalPowerValue = 0;
		TblUnitDto unitDto;
		TblDeckDto startDeck = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_START_DECK);
		for(int i = 0; i < 4; i++)
		{
			if(startDeck != null)
			{
				if(startDeck.unitId[i] > 0)
				{
					userStart[i].SetActive(true);
					unitDto = CityDataManager.LoadTblUnitFromId(startDeck.unitId[i]);
					userStart[i].SetInfo(unitDto);
					totalPowerValue += CityDataManager.GetMonsterPower(unitDto);
				}
				else
					userStart[i].SetActive(false);
			}
			else
				userStart[i].SetActive(false);
		}
		
		TblDeckDto supportDeck = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_SUPPORT_DECK);
		for(int i = 0; i < 4; i++)
		{
			// A support unit that is also in the start deck is removed: later slots shift left,
			// the last slot becomes 0, and i is stepped back to recheck the same slot. For
			// example, support [5,7,9,0] with 7 also in the start deck becomes [5,9,0,0], and slot
			// 1 is checked again with 9. This changes the loaded deck object itself.
			if(startDeck != null && supportDeck != null && startDeck.IsExist(supportDeck.unitId[i]))
			{
				for(int j = i,max = 3; j < max; j++)
					supportDeck.SetUnitId(supportDeck.unitId[j+1],j);
				supportDeck.SetUnitId(0,3);
				i--;
			}
			else if(supportDeck != null)
			{
				if(supportDeck.unitId[i] > 0)
				{
					userSupport[i].SetActive(true);
					unitDto = CityDataManager.LoadTblUnitFromId(supportDeck.unitId[i]);
					userSupport[i].SetInfo(unitDto);
					totalPowerValue += CityDataManager.GetMonsterPower(unitDto);
				}
				else
					userSupport[i].SetActive(false);
			}
			else
				userSupport[i].SetActive(false);
		}
		userInfo.text = "Lv." + CityDataManager.User.level.ToString();
		userName.text = CityDataManager.User.name;
		userPower.text = "Total Power : " + totalPowerValue.ToString();
	}

	public void ClickFormationButton()
	{
		hdd.OpenHorDeck();
	}

	private void ClickMonsterIcon(CityMonsterIcon _cmi)
	{
		if(idd != null)
		{
			idd.SetInfo(3,_cmi.unitId,0);
		}
	}

	private void ClickDeckDialogPlay()
	{
		// The server must accept the start before anything downloads; its returned record replaces
		// the cached one, and the type is stored statically for the battle and result scenes.
		Service.Execute<TblHorDto>(ServiceAuthor.Cytevel, Cytevel.StartHorBattle, new int?[]{type}, null, null, true, (r) =>
			{
				CityDataManager.UpdateTblHor(new TblHorDto[]{r});
				HorManager.type = type;
				//再生に使う画像をダウンロード
				TblUnitDto unitDto;
				List<int> monsterIdList = new List<int>();
				for(int i = 0; i < 4; i++)
				{
					if(horDeckDto.startDeck.unitId[i] > 0)
					{
						unitDto = horDeckDto.LoadTblUnitFromId(horDeckDto.startDeck.unitId[i]);
						MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(unitDto.unitId);
						if(mstUnitDto == null)
							continue;
						MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
						if(mstUnitBaseDto == null)
							continue;
						int monsterId = mstUnitBaseDto.id;
						// Several units can share one base monster, so each base id is added only
						// once and its bundle is downloaded only once.
						if(monsterIdList.IndexOf(monsterId) < 0)
							monsterIdList.Add(monsterId);
					}
				}
				for(int i = 0; i < 4; i++)
				{
					if(horDeckDto.supportDeck.unitId[i] > 0)
					{
						unitDto = horDeckDto.LoadTblUnitFromId(horDeckDto.supportDeck.unitId[i]);
						MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(unitDto.unitId);
						if(mstUnitDto == null)
							continue;
						MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
						if(mstUnitBaseDto == null)
							continue;
						int monsterId = mstUnitBaseDto.id;
						if(monsterIdList.IndexOf(monsterId) < 0)
							monsterIdList.Add(monsterId);
					}
				}
				// When no base id is collected, no download starts and the scene does not change.
				if(monsterIdList.Count > 0)
				{
					// The array holds one entry per monster plus two more, for the quest and skill
					// effect bundles in the last two slots.
					AssetBundleLoadParameter[] newAblp = new AssetBundleLoadParameter[monsterIdList.Count + 2];
					for(int i = 0,max = monsterIdList.Count; i < max; i++)
						newAblp[i] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "monster" + monsterIdList[i].ToString(), 1);
					newAblp[monsterIdList.Count] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "quest", 1);
					newAblp[monsterIdList.Count + 1] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "skilleffect", 2);
					// Kept in a field so that a retry in OnComplete can reuse the same list.
					ablp = newAblp;
					Debug.Log("モンスター" + newAblp.Length.ToString() + "体とクエストの画像読み込むよー");
					AssetLoadCanvas.Create();
					assetBundleManager = new AssetBundleManager(this,ablp);
					assetBundleManager.Start(false);
				}
			}, () =>
			{
				Debug.Log("Failure");
			});
	}

	public void OnLoadProgress(int success,int failure,int current,int all,float progress,float time)
	{
		AssetLoadCanvas.SetProgress(progress);
	}
	
	public void OnLoadSuccess(AssetBundleLoader assetBundleLoader,int success,int failure,int current,int all,float progress,float time)
	{
		AssetLoadCanvas.SetProgress(progress);
	}

	public void OnLoadFailure(AssetBundleLoader assetBundleLoader,int success,int failure,int current,int all,float progress,float time)
	{}

	public void OnComplete(List<AssetBundleLoader> assetBundleLoaderList,int success,int failure,int current,int all,float progress,float time)
	{
		// On any failure, the retry builds a fresh manager for the same bundle list instead of
		// going on.
		if(failure > 0)
		{
			AssetLoadCanvas.Failure();
			AssetLoadCanvas.SetRetryAction(() =>
				{
					Debug.Log("モンスター" + ablp.Length.ToString() + "体とクエストの画像読み込むよー");
					AssetLoadCanvas.Create();
					assetBundleManager = new AssetBundleManager(this,ablp);
					assetBundleManager.Start(false);
				});
			Debug.Log("ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｧｧｧｧｼｯﾊﾟｲｼﾀｧｧｧｧｱｱｱｱｱｱ");
		}
		else
		{
			Debug.Log("モンスターとクエストの画像読み込んだよー");
			AssetLoadCanvas.Destroy();
			// This loading canvas is destroyed in HorManager.Start once the battle scene is up.
			LoadingServiceCanvas.Create();
			UINotice.SetNotice(UINoticeType.Hor,false);
			MainManager.LoadScene(null,Scene.Hor);
		}
	}

	public void OnLoadAsset(AssetLoader assetLoader)
	{}
}
