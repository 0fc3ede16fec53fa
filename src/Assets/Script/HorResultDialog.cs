/*
 * Shows the outcome of a battle, reports it to the server, and lets the player go home or inspect
 * both decks. SetInfo builds deck strings from the battle monsters and fills the player's slots
 * and the reward display. It then sends the result, opening the dialog only if the server accepts.
 * After the open animation, a coroutine reveals the sections one after another. The back button
 * clears the cached enemy decks and battle record before it returns to the city scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

public class HorResultDialog : DialogScale
{
	private const string winPath = "AssetBundle/Common/Image/UI/win";
	private const string losePath = "AssetBundle/Common/Image/UI/lose";
	private const string coinPath = "AssetBundle/Common/Image/UI/Common/coin";
	private const string foodPath = "AssetBundle/Common/Image/UI/Common/food";

	[SerializeField]
	private Image resultImage;

	[SerializeField]
	private Text levelText;

	[SerializeField]
	private Text nameText;

	[SerializeField]
	private Text powerText;

	[SerializeField]
	private CityMonsterIcon[] startDeck;

	[SerializeField]
	private CityMonsterIcon[] supportDeck;

	[SerializeField]
	private Image rewardImage;

	[SerializeField]
	private Text rewardVolumeText;

	[SerializeField]
	private Text rewardDiamondText;

	/// <summary>
	/// Guards ClickBackButton against loading the scene twice and is reset on each SetInfo.
	/// </summary>
	private bool isLoad = false;

	/// <summary>
	/// Comma-separated deck descriptions, sent to the server and split again for the status dialog.
	/// </summary>
	private string userDeck = string.Empty,enemyDeck = string.Empty;

	private bool winFlag = false;

	[SerializeField]
	private GameObject win;

	[SerializeField]
	private GameObject monster;

	[SerializeField]
	private GameObject rewards;

	[SerializeField]
	private GameObject buttons;

	[SerializeField]
	private HorStatusDialog hsd;

	public void SetInfo(bool win,MonsterBase[] _player,MonsterBase[] _enemy)
	{
		isLoad = false;
		winFlag = win;
		// Sets the time scale back to 1, because WaitForSeconds in UpdateResult runs on scaled
		// time.
		Time.timeScale = 1f;
		userDeck = CityDataManager.GetDeckInfoString(_player);
		enemyDeck = CityDataManager.GetDeckInfoString(_enemy);
		SetUserInfo();
		resultImage.sprite = Resources.Load<Sprite>(!winFlag ? losePath : winPath,string.Empty);
		rewardImage.sprite = Resources.Load<Sprite>(HorManager.type == 0 ? coinPath : foodPath,string.Empty);
		TblHorDto hd = CityDataManager.LoadTblHorFromType(HorManager.type);
		rewardVolumeText.text = "x" + hd.rewardVolume.ToString();
		rewardDiamondText.text = "x" + hd.rewardDiamond.ToString();
		// Sends 1 for a win and 0 for a loss, along with the battle type and both deck strings.
		Service.Execute<TblHorDto>(ServiceAuthor.Cytevel, Cytevel.EndHorBattle, new int?[]{!winFlag ? 0 : 1, HorManager.type}, new string[]{userDeck, enemyDeck}, null, true, (r) =>
			{
				CityDataManager.UpdateTblHor(new TblHorDto[]{r});
				Open();
			}, () =>
			{
				Debug.LogError("Error");
			});
	}

	protected override void OpenComplete()
	{
		base.OpenComplete();
		StartCoroutine(UpdateResult());
	}

	private IEnumerator UpdateResult()
	{
		// Each section appears 0.5 seconds after the last; rewards appear only on a win, so the
		// buttons show after 1.5 seconds on a loss and 2.0 seconds on a win.
		yield return new WaitForSeconds(0.5f);
		if(win != null)
			win.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		if(monster != null)
			monster.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		if(winFlag)
		{
			if(rewards != null)
				rewards.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}
		if(buttons != null)
			buttons.SetActive(true);
	}

	private void SetUserInfo()
	{
		int powerValue = 0;
		TblUnitDto unitDto;
		//スタート
		TblDeckDto sDeck = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_START_DECK);
		TblDeckDto supDeck = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_SUPPORT_DECK);
		for(int i = 0; i < 4; i++)
		{
			if(sDeck != null)
			{
				if(sDeck.unitId[i] > 0)
				{
					startDeck[i].SetActive(true);
					unitDto = CityDataManager.LoadTblUnitFromId(sDeck.unitId[i]);
					startDeck[i].SetInfo(unitDto);
					powerValue += CityDataManager.GetMonsterPower(unitDto);
				}
				else
					startDeck[i].SetActive(false);
			}
			else
				startDeck[i].SetActive(false);
			if(supDeck != null)
			{
				if(supDeck.unitId[i] > 0)
				{
					supportDeck[i].SetActive(true);
					unitDto = CityDataManager.LoadTblUnitFromId(supDeck.unitId[i]);
					supportDeck[i].SetInfo(unitDto);
					powerValue += CityDataManager.GetMonsterPower(unitDto);
				}
				else
					supportDeck[i].SetActive(false);
			}
			else
				supportDeck[i].SetActive(false);
		}

		TblUserDto user = CityDataManager.User;
		levelText.text = "Lv." + user.level.ToString();
		nameText.text = user.name;
		powerText.text = "Total Power : " + powerValue.ToString();
	}

	//ホームボタン
	public void ClickBackButton()
	{
		if(isLoad)
			return;
		isLoad = true;
		// Clearing these caches makes the next search dialog fetch a fresh enemy and battle
		// record.
		HorSearchDialog.horDeckDtoList = null;
		CityDataManager.tblHor = null;
		CityDataManager.open = CityDataManager.Open.Hor;
		MainManager.LoadScene(null,Scene.City);
	}

	public void ClickStatusButton()
	{
		if(hsd != null)
		{
			string[] player = userDeck.Split(',');
			string[] enemy = enemyDeck.Split(',');
			int playerMaxDamage = HstPvpNode.GetMaxParam(HstPvpNode.UnitParam.Damage,player);
			int enemyMaxDamage = HstPvpNode.GetMaxParam(HstPvpNode.UnitParam.Damage,enemy);
			// Needs the cached search list to still hold an entry for this battle type, or hdd is
			// null.
			HorDeckDto hdd = HorSearchDialog.GetHorDeckFromType(HorManager.type);
			hsd.SetInfo(player,enemy,hdd.enemyName,playerMaxDamage > enemyMaxDamage ? playerMaxDamage : enemyMaxDamage);
		}
	}
}
