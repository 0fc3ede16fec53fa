/*
 * Shows the enemy found for a battle type, with its reward and search price, and leads on to the
 * ready dialog. A static list caches one enemy deck per type, so reopening the dialog reuses the
 * stored enemy without asking the server. A new search, or a type with no cached deck, calls the
 * server, then stores and shows the deck it returns. The battle button makes sure the player's
 * decks are loaded before it hands the enemy deck to the ready dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class HorSearchDialog : DialogScale
{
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

	[SerializeField]
	private Text rewardVolume;

	[SerializeField]
	private Image rewardIcon;

	[SerializeField]
	private Text rewardDiamond;

	[SerializeField]
	private Text searchPrice;

	[SerializeField]
	private HorReadyDialog hrd;

	/// <summary>
	/// Holds at most one deck per type; UpdateHorDeck replaces an entry of the same type or appends
	/// one.
	/// </summary>
	public static List<HorDeckDto> horDeckDtoList;

	private HorDeckDto horDeckDto;

	private int type;

	[SerializeField]
	private ItemDetailDialog idd;

	public Action closeAction;

	public override void Initialize()
	{
		base.Initialize();
		for(int i = 0; i < 4; i++)
		{
			enemyStart[i].SetClickAction(ClickMonsterIcon);
			enemySupport[i].SetClickAction(ClickMonsterIcon);
		}
	}

	public override void Close()
	{
		if(closeAction != null)
			closeAction();
		base.Close();
	}

	public void SetInfo(int _type)
	{
		type = _type;
		HorDeckDto _hdd = GetHorDeckFromType(_type);
		// Without a cached deck, the server is asked with search flag 0; ClickUpdate asks with 1
		// to run a new search.
		if(_hdd == null)
			GetEnemy(_type,0);
		else
			SetInfo(_hdd);
	}

	private void SetInfo(HorDeckDto _hdd)
	{
		horDeckDto = _hdd;
		//報酬
		TblHorDto hd = CityDataManager.LoadTblHorFromType(type);
		// The price grows linearly with the search count and stops at the maximum; with a base of
		// 100, a step of 50 and 3 searches, it would be 250 unless the maximum is lower.
		int searchPrice = Define.HOR_SEARCH_PRICE_BASE + hd.searchCount * Define.HOR_SEARCH_PRICE_ADD;
		if(searchPrice > Define.HOR_SEARCH_PRICE_MAX)
			searchPrice = Define.HOR_SEARCH_PRICE_MAX;
		this.searchPrice.text = searchPrice.ToString();
		rewardIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/" + (type == 0 ? "coin" : "food"),string.Empty);
		rewardVolume.text = hd.rewardVolume.ToString();
		rewardDiamond.text = hd.rewardDiamond.ToString();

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

	public void ClickUpdate()
	{
		GetEnemy(type,1);
	}

	public void ClickBattle()
	{
		// The ready dialog reads the player's decks through CityDataManager, so the deck table is
		// loaded first when it is missing.
		if(CityDataManager.tblDeck == null)
		{
			Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.LoadTblDeck, null, null, null, true, (r) =>
				{
					CityDataManager.tblDeck = r;
					hrd.SetInfo(horDeckDto);
				}, () =>
				{
					Debug.LogError("失敗");
				});
		}
		else
			hrd.SetInfo(horDeckDto);
	}

	private void GetEnemy(int _type, int _search)
	{
		Service.Execute<ResultGetHorEnemy>(ServiceAuthor.Cytevel, Cytevel.GetHorEnemy, new int?[]{_type,_search}, null, null, true, (r)=>
			{
				if(r.tblHorDto != null)
					CityDataManager.UpdateTblHor(new TblHorDto[]{r.tblHorDto});
				// The dialog is opened only when the response carries a deck.
				if(r.horDeckDto != null)
				{
					UpdateHorDeck(r.horDeckDto);
					SetInfo(r.horDeckDto);
				}
			}, () => 
			{
				Debug.Log("Failure");
			});
	}

	public static HorDeckDto GetHorDeckFromType(int _type)
	{
		if(horDeckDtoList == null)
			return null;
		for(int i = 0,max = horDeckDtoList.Count; i < max; i++)
		{
			if(horDeckDtoList[i].type == _type)
				return horDeckDtoList[i];
		}
		return null;
	}

	public static void UpdateHorDeck(HorDeckDto _hdd)
	{
		if(horDeckDtoList == null)
		{
			horDeckDtoList = new List<HorDeckDto>();
			horDeckDtoList.Add(_hdd);
		}
		else
		{
			for(int i = 0,max = horDeckDtoList.Count; i < max; i++)
			{
				if(horDeckDtoList[i].type == _hdd.type)
				{
					horDeckDtoList[i] = _hdd;
					return;
				}
			}
			horDeckDtoList.Add(_hdd);
		}
	}

	private void ClickMonsterIcon(CityMonsterIcon _cmi)
	{
		if(idd != null)
		{
			idd.SetInfo(3,_cmi.unitId,0);
		}
	}
}

public class ResultGetHorEnemy : CommonJoExtentions
{
	public HorDeckDto horDeckDto;
	public TblHorDto tblHorDto;
}
