/*
 * Edits the start and support decks read by BattleManagerHor in one dialog that switches between
 * them. OpenHorDeck sets how many support slots the user's level allows and shows the start deck.
 * SetInfoHor fills the owned-unit list and the deck slots from saved data and marks which units
 * belong to each deck. Clicking list or deck icons adds or removes units in the deck being edited,
 * then refreshes the play-button check and the combined power. Each switch or close first sends
 * both decks to the server through UpdateDeck and acts only after a successful reply.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HorDeckDialog : DeckDialog
{
	/// <summary>
	/// startCover shows while the support deck is edited, and supportCover while the start deck is
	/// edited.
	/// </summary>
	[SerializeField]
	GameObject startCover;
	[SerializeField]
	GameObject supportCover;
	/// <summary>
	/// Cover i is shown when fewer than 3 + i slots are allowed: with 2 slots, covers 0 and 1 show;
	/// with 4, neither does.
	/// </summary>
	[SerializeField]
	GameObject[] positionCovers;
	/// <summary>
	/// Support slots allowed by user level: 4 at level 50 or above, 3 at levels 40 to 49, otherwise
	/// 2.
	/// </summary>
	int useSupportNum;

	/// <summary>
	/// True while the start deck is edited; it selects the deck id, the validation rules and which
	/// slot limit applies.
	/// </summary>
	bool isStart;

	public void ClickDeckButton(bool _isStart)
	{
		// Ignored when the chosen deck is already shown. The edited deck is saved first and the
		// switch runs only in the success callback, so a failed save leaves the dialog on the
		// current deck.
		if (isStart == _isStart)
		{
			return;
		}
		Action action = delegate ()
		{
			isStart = _isStart;
			startCover.SetActive(!_isStart);
			supportCover.SetActive(_isStart);
			// The start deck may use every slot; the support deck only useSupportNum.
			if (_isStart)
			{
				deckMonsterMax = unitCount;
			}
			else
			{
				deckMonsterMax = useSupportNum;
			}
			for (int i = 0, max = positionCovers.Length; i < max; i++)
			{
				positionCovers[i].SetActive(deckMonsterMax < 3 + i);
			}
			SetInfoHor(isStart);
		};
		UpdateDeck(action);
	}

	public void OpenHorDeck()
	{
		int level = CityDataManager.User.level;
		useSupportNum = 0;
		if (level >= 50)
		{
			useSupportNum = 4;
		}
		else if (level >= 40)
		{
			useSupportNum = 3;
		}
		else
		{
			useSupportNum = 2;
		}

		for (int i = 0, max = positionCovers.Length; i < max; i++)
		{
			positionCovers[i].SetActive(false);
		}
		isStart = true;
		startCover.SetActive(false);
		supportCover.SetActive(true);
		deckMonsterMax = unitCount;
		SetInfoHor(isStart);
	}

	protected override void SetPower()
	{
		// Adds the saved other deck's units, loaded by table id, to the units now in the slots,
		// loaded by unit id, so the total covers both decks, including unsaved edits to the
		// current one.
		int power = 0;
		var tdd = CityDataManager.LoadTblDeckFromDeckId(isStart ? Define.HOR_SUPPORT_DECK : Define.HOR_START_DECK);
		for (int i = 0; i < unitCount; i++)
		{
			power += CityDataManager.GetMonsterPowerFromTblId (tdd.unitId [i]);
			power += CityDataManager.GetMonsterPowerFromUnitId(deckCmis[i].unitId);
		}

		totalPower.text = power.ToString();
	}

	protected override void SetPlayButtonInteractable()
	{
		int setError = 0;
		// In start mode, play needs slot 0 filled; if the saved support deck has a first unit,
		// slot 3 must be filled too, so supporters require a full starter line. Error 2 covers
		// that case and error 1 an empty starter.
		if (isStart)
		{
			var tdd = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_SUPPORT_DECK);
			var a = CityDataManager.LoadTblUnitFromId(tdd.unitId1);
			playButton.interactable = (deckCmis[3].ActiveSelf() || a == null) && deckCmis[0].ActiveSelf();
			if (!deckCmis[3].ActiveSelf() && a != null)
			{
				setError = 2;
			}
			else if (!deckCmis[0].ActiveSelf())
			{
				setError = 1;
			}
		}
		else
		{
			// In support mode, the saved start deck must have its first unit, and if any supporter
			// is placed it must also have its fourth unit.
			var tdd = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_START_DECK);
			var a = CityDataManager.LoadTblUnitFromId(tdd.unitId1);
			var b = CityDataManager.LoadTblUnitFromId(tdd.unitId4);
			playButton.interactable = (!deckCmis[0].ActiveSelf() || b != null) && a != null;
			if (deckCmis[0].ActiveSelf() && b == null)
			{
				setError = 2;
			}
			else if (!deckCmis[0].ActiveSelf() && a == null)
			{
				setError = 1;
			}
		}
		// Close refuses to act while this is false.
		closeButton.interactable = playButton.interactable;
		if (!closeButton.interactable)
		{
			switch(setError)
			{
				case(1):
                    if (CityDataManager.Language == Language.English)
                    {
                        SetInfoText("Set the more\nthan 1 monsters", 13);
                    }
                    else {
                        SetInfoText("1体以上のモンスターを\n設定してください", 13);
                    }
					break;
				case(2):
				    if (CityDataManager.Language == Language.English)
                    {
                        SetInfoText("Supporters can not be set in a state in\nwhich there is a free space in the starter", 11);
                    }
                    else {
                        SetInfoText("スタメンに空きがある状態で\nサポーターは設定できません", 13);
                    }
                    break;
			}
		}
		else
		{
			// A valid state clears the error text.
			SetInfoText(null, 13);
		}
	}

	protected override void ClickListIcon(CityMonsterIcon _cmi)
	{
		if (isStart)
		{
			// A unit already in the start deck is removed through ClickDeckIcon on its slot.
			if (_cmi.ActiveCheck())
			{
				//_cmiを外す
				_cmi.SetCheck(false);
				for (int i = 0; i < unitCount; i++)
				{
					if (deckCmis[i].unitId == _cmi.unitId)
					{
						ClickDeckIcon(deckCmis[i]);
						break;
					}
				}
			}
			else if (!_cmi.ActiveCheckSupport())
			{
				// Units already in the support deck cannot join the start deck; a full set of
				// deckMonsterMax slots returns before the power refresh.
				bool isMax = true;
				for (int i = 0; i < deckMonsterMax; i++)
				{
					if (!deckCmis[i].ActiveSelf())
					{
						isMax = false;
						break;
					}
				}
				if (isMax)
				{
					return;
				}
				_cmi.SetCheck(true);

				var tmp = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
				var mud = CityDataManager.LoadMstUnitFromId(_cmi.unitId);
				var mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
				// Insertion keeps start slots in ascending range order. The unit takes the first
				// empty slot, or the place before the first slot with a larger range, with later
				// slots shifted back from the end. Example: ranges [100, 300, empty, empty] plus
				// 200 move 300 to slot 2 and put 200 in slot 1.
				for (int i = 0; i < unitCount; i++)
				{
					var mud2 = CityDataManager.LoadMstUnitFromId(deckCmis[i].unitId);
					if (mud2 == null)
					{
						deckCmis[i].SetInfo(tmp);
						deckCmis[i].transform.parent.SetPosition(_cmi.transform.parent.position);
						deckCmis[i].SetActive(true);
						break;
					}
					var mubd2 = CityDataManager.LoadMstUnitBaseFromId(mud2.unitBaseId);
					if (mubd.range < mubd2.range)
					{//もし大きかったら座標交換
						for (int j = unitCount - 1; j > i; j--)
						{
							//後ろから入れ替え
							var tmp2 = CityDataManager.LoadTblUnitFromUnitId(deckCmis[j - 1].unitId);
							if (tmp2 != null)
							{
								deckCmis[j].SetInfo(tmp2);
								deckCmis[j].transform.parent.SetPosition(deckCmis[j - 1].transform.parent.position);
								deckCmis[j].SetActive(true);
							}
							else
							{
								deckCmis[j].SetInfo(0);
								deckCmis[j].SetActive(false);
							}
						}
						//大きいのが結局前に行くので自機を配置
						deckCmis[i].SetInfo(tmp);
						deckCmis[i].transform.parent.SetPosition(_cmi.transform.parent.position);
						break;
					}
				}

				// Each moved icon starts at its source position; with moveCount reset,
				// UpdateIconPosition moves it to its slot.
				moveCount = 0;
				StartCoroutine(UpdateIconPosition());
				SetPlayButtonInteractable();
			}
		}
		else {
			if(_cmi.ActiveCheckSupport())
			{
				//サポートから外す
				_cmi.SetCheck(false);
				for (int i = 0; i < unitCount; i++)
				{
					if (deckCmis[i].unitId == _cmi.unitId)
					{
						ClickDeckIcon(deckCmis[i]);
						break;
					}
				}
			}
			else if (!_cmi.ActiveCheck())
			{
				// Support mode skips units already in the start deck, stops when the allowed slots
				// are full and appends to the first empty slot without sorting.
				bool isMax = true;
				for (int i = 0; i < deckMonsterMax; i++)
				{
					if (!deckCmis[i].ActiveSelf())
					{
						isMax = false;
						break;
					}
				}
				if (isMax)
				{
					//全ユニット設定されている場合
					return;
				}
				_cmi.SetCheckSupport(true);

				var tmp = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
				for (int i = 0; i < unitCount; i++)
				{
					var mud2 = CityDataManager.LoadMstUnitFromId(deckCmis[i].unitId);
					if (mud2 == null)
					{
						deckCmis[i].SetInfo(tmp);
						deckCmis[i].transform.parent.SetPosition(_cmi.transform.parent.position);
						deckCmis[i].SetActive(true);
						break;
					}
				}

				moveCount = 0;
				StartCoroutine(UpdateIconPosition());
				SetPlayButtonInteractable();
			}
		}
		SetPower();
	}

	protected override void ClickDeckIcon(CityMonsterIcon _cmi)
	{
		// Start-deck removal is left to the base dialog. Support removal clears the list icon's
		// support mark, shifts later slots forward and empties the last, so removing slot 1 of [A,
		// B, C, empty] gives [A, C, empty, empty].
		if (isStart)
		{
			base.ClickDeckIcon(_cmi);
		}
		else
		{
			for (int i = 0, max = listCmis.Count; i < max; i++)
			{
				if (listCmis[i].unitId == _cmi.unitId)
				{
					listCmis[i].SetCheckSupport(false);
					break;
				}
			}
			var num = deckCmis.IndexOf(_cmi);
			for (int i = num, max = unitCount - 1; i < max; i++)
			{
				var tmp2 = CityDataManager.LoadTblUnitFromUnitId(deckCmis[i + 1].unitId);
				if (tmp2 != null)
				{
					deckCmis[i].SetInfo(tmp2);
					deckCmis[i].transform.parent.SetPosition(deckCmis[i + 1].transform.parent.position);
				}
				else
				{
					deckCmis[i].SetInfo(0);
					deckCmis[i].SetActive(false);
				}
			}

			deckCmis[unitCount - 1].SetInfo(0);
			deckCmis[unitCount - 1].SetActive(false);
			moveCount = 0;
			StartCoroutine(UpdateIconPosition());
			SetPlayButtonInteractable();
			SetPower();
		}
	}

	void SetInfoHor(bool _isStart)
	{
		if (initialize)
		{
			OnEnable();
		}
		deckId = !_isStart ? Define.HOR_SUPPORT_DECK : Define.HOR_START_DECK;
		var tudList = CityDataManager.userUnit.list;
		// Sorts the cached owned-unit list in place, then shows one list icon per unit with all
		// marks cleared and hides the spare icons.
		tudList.Sort(TblUnitDto.CompareList);
		for (int i = 0, max = tudList.Count; i < max; i++)
		{
			listCmis[i].SetActive(true);
			listCmis[i].SetInfo(tudList[i]);
			listCmis[i].SetCheck(false);
			listCmis[i].SetCheckSupport(false);
			listCmis[i].SetCover(false);
		}
		for (int i = tudList.Count, max = listCmis.Count; i < max; i++)
		{
			listCmis[i].SetActive(false);
		}

		ded.SetAll(true);

		// ソートをリセット
		ClickSortButton(0);

		var tdd = CityDataManager.LoadTblDeckFromDeckId(deckId);
		// tddSupport is whichever deck is not being edited; missing decks are replaced by empty
		// ones so the loops below can read their slots.
		var tddSupport = CityDataManager.LoadTblDeckFromDeckId(_isStart ? Define.HOR_SUPPORT_DECK : Define.HOR_START_DECK);
		if (tdd == null)
		{
			tdd = new TblDeckDto();
			tdd.deckId = deckId;
		}
		if (tddSupport == null)
		{
			tddSupport = new TblDeckDto();
			tddSupport.deckId = Define.HOR_SUPPORT_DECK;
		}

		for (int i = 0, max = unitCount; i < max; i++)
		{
			var check = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
			if (check != null)
			{
				deckCmis[i].SetInfo(check);
				deckCmis[i].SetActive(true);
				for (int j = 0, max2 = listCmis.Count; j < max2; j++)
				{
					if (listCmis[j].unitId == deckCmis[i].unitId)
					{
						// Marks follow the deck, not the mode: SetCheck always means start deck
						// and SetCheckSupport means support deck.
						if (_isStart)
						{
							listCmis[j].SetCheck(true);
						}
						else
						{
							listCmis[j].SetCheckSupport(true);
						}
						break;
					}
				}
			}
			else
			{
				deckCmis[i].SetInfo(0);
				deckCmis[i].SetActive(false);
			}
		}

		// Units of the other deck that also sit in the edited deck are removed by shifting later
		// entries forward and zeroing the last; i-- re-tests the same index. Example: [5, 7, 9, 0]
		// with 7 in the edited deck becomes [5, 9, 0, 0].
		for (int i = 0, max = unitCount; i < max; i++)
		{
			if (tdd.IsExist(tddSupport.unitId[i]))
			{
				for (int j = i, max2 = unitCount - 1; j < max2; j++)
				{
					//スタメンと被っていたら下手を上に持っていく
					tddSupport.SetUnitId(tddSupport.unitId[j + 1], j);
				}
				tddSupport.SetUnitId(0, unitCount - 1);
				i--;//もう一度判定させるため
			}
			else
			{
				var check = CityDataManager.LoadTblUnitFromId(tddSupport.unitId[i]);
				if (check != null)
				{
					for (int j = 0, max2 = listCmis.Count; j < max2; j++)
					{
						if (listCmis[j].unitId == check.unitId)
						{
							if (_isStart)
							{
								listCmis[j].SetCheckSupport(true);
							}
							else
							{
								listCmis[j].SetCheck(true);
							}
							break;
						}
					}
				}
			}
		}

		// With both decks marked, the play check, the power and the sort display are refreshed and
		// the dialog is opened.
		SetPlayButtonInteractable();
		SetPower();
		Open();
		if (cityMonsterSort != null)
		{
			cityMonsterSort.ValueChenge();
		}
	}

	bool IsExist(int _tblUnitId, TblDeckDto _tdd)
	{
		// Zero counts as present; any other id must match a positive entry of the deck.
		if (_tblUnitId == 0)
		{
			return true;
		}
		for (int i = 0, max = _tdd.unitId.Length; i < max; i++)
		{
			if (_tdd.unitId[i] > 0 && _tdd.unitId[i] == _tblUnitId)
			{
				return true;
			}
		}
		return false;
	}

	public override void Close()
	{
		// Ignored while the decks are invalid; otherwise closeAction runs and the dialog closes
		// only after the server accepts the save.
		if (!closeButton.interactable)
		{
			return;
		}
		Action action = delegate ()
		{
			if (closeAction != null)
			{
				closeAction();
			}
			CloseDialog();
		};
		UpdateDeck(action);
	}

	protected override void UpdateDeck(Action _action)
	{
		// Copies the slot icons into the saved deck being edited, using 0 for empty slots, and
		// sends all eight ids, four start then four support, in a single request. The reply's
		// decks replace the local copies before _action runs; on failure only a log line is
		// written and _action never runs.
		var tddS = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_START_DECK);
		var tddB = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_SUPPORT_DECK);
		if (isStart)
		{
			for (int i = 0, max = unitCount; i < max; i++)
			{
				var tud = CityDataManager.LoadTblUnitFromUnitId(deckCmis[i].unitId);
				if (tud != null)
				{
					tddS.SetUnitId(tud.id, i);
				}
				else
				{
					tddS.SetUnitId(0, i);
				}
			}
		}
		else
		{
			for (int i = 0, max = unitCount; i < max; i++)
			{
				var tud = CityDataManager.LoadTblUnitFromUnitId(deckCmis[i].unitId);
				if (tud != null)
				{
					tddB.SetUnitId(tud.id, i);
				}
				else
				{
					tddB.SetUnitId(0, i);
				}
			}
		}

		Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.UpdateTblHorDeck,
			new int?[] {
					tddS.unitId[0], tddS.unitId[1], tddS.unitId[2], tddS.unitId[3],
					tddB.unitId[0], tddB.unitId[1], tddB.unitId[2], tddB.unitId[3],
			}, null, null, true, delegate (TblDeck r)
			{
				for (int i = 0, max = r.list.Count; i < max; i++)
				{
					CityDataManager.UpdateTblDeck(r.list[i]);
				}

				if (_action != null)
				{
					_action();
				}
			}, delegate ()
			{
				Debug.Log("Failure");
			});
	}
}
