/*
 * Lets the player build a deck of up to four units by tapping a scrolling list of owned units,
 * saves the deck to the server, and then runs a close or play callback. CreatePrefab builds the
 * list icons and slot icons once. SetInfo or SetInfoSurvival then fills them from the user's units
 * and the stored deck. Taps on list and slot icons add or remove units, keep the slots ordered by
 * range and slide the slot icons into place with a coroutine. The range tabs and the element
 * dialog filter which list icons are visible, and UpdateDeck sends the slots only when they differ
 * from the stored deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class DeckDialog : DialogScale
{
	protected int deckId;
	[SerializeField] GameObject monsterIconPrefab;
	[SerializeField] protected GameObject listContent;
	[SerializeField] protected GameObject[] iconPositions;
	/// <summary>
	/// Seconds elapsed in the current slot slide. Callers reset it to zero before starting
	/// UpdateIconPosition, which advances it up to moveTime.
	/// </summary>
	protected float moveCount;

	[SerializeField] Image[] buttonImages;
	[SerializeField] protected Button playButton;
	/// <summary>
	/// Order matters: each value's index is both the rangeSort value and the index into
	/// buttonImages, and Reset finds each tab as Buttons/&lt;name&gt;Button. Sort compares every
	/// value other than All directly with a master unit base's range.
	/// </summary>
	protected enum Buttons
	{
		All,
		Near,
		Midle,
		Far,
	}
	/// <summary>
	/// Selected range tab. 0 shows every range, and any other value shows only units whose range
	/// equals it.
	/// </summary>
	int rangeSort;
	[SerializeField] protected DeckElementDialog ded;

	Action playAction;
	[SerializeField] GameObject warningText;
	[SerializeField] protected Text totalPower;

	[SerializeField] ItemDetailDialog idd;

	/// <summary>
	/// Set by SetEnemyElement so that icons refilled while slots shift get the same element data
	/// again. SetInfo and SetInfoSurvival clear it.
	/// </summary>
	bool isElement = false;
	int[] element;

	public Action closeAction;
	[SerializeField] protected Button closeButton;
	[SerializeField] protected Text infoText;
	[SerializeField] protected CityMonsterSort cityMonsterSort;

	protected override float backAlpha { get { return 1f; } }
	/// <summary>
	/// Number of deck slots. UpdateDeck sends exactly four unit ids, so this has to stay four.
	/// </summary>
	protected int unitCount { get { return 4; } }
	float moveTime { get { return 0.5f; } }

	bool isSurvival = false;
	[SerializeField] Button _survivalRiviveButton;

	/// <summary>
	/// Local position of the list content, captured while initialize is set and restored on later
	/// enables.
	/// </summary>
	protected Vector3 initializePosition = Vector3.zero;

	/// <summary>
	/// Used only to decide whether the deck is full before a unit is added from the list.
	/// </summary>
	protected int deckMonsterMax = 4;

	public override void Initialize()
	{
		base.Initialize();

		if (cityMonsterSort != null) {
			cityMonsterSort.SetOnValueChengeAction(SortFromSortDialog);
		}
	}

	/// <summary>
	/// While initialize is set, this records the list content's current position. Otherwise it
	/// moves the content back to that position, so the list reopens at the same scroll position
	/// each time.
	/// </summary>
	protected override void OnEnable()
	{
		if (initialize) {
			initializePosition = listContent.gameObject.transform.localPosition;
		} else {
			listContent.gameObject.transform.localPosition = initializePosition;
		}

		base.OnEnable();
	}

	/// <summary>
	/// listCmis holds the reusable list icons, which are shown or hidden as needed. deckCmis holds
	/// one icon per deck slot, and an empty slot is a hidden icon set with SetInfo(0).
	/// </summary>
	protected List<CityMonsterIcon> listCmis = new List<CityMonsterIcon>();
	protected List<CityMonsterIcon> deckCmis = new List<CityMonsterIcon>();
	/// <summary>
	/// Builds one list icon for each master unit entry and one icon per slot. Each slot icon sits
	/// at the origin of its IconPosition, so moving the parent moves the icon.
	/// </summary>
	public override void CreatePrefab()
	{
		base.CreatePrefab();

		var ut = CityDataManager.mstUnit.list;
		for (int i = 0, max = ut.Count; i < max; i++) {
			var go = UnityEngine.Object.Instantiate(monsterIconPrefab);
			go.transform.SetParent(listContent.transform, false);
			listCmis.Add(go.GetComponentsInChildren<CityMonsterIcon>(true)[0]);
			listCmis[i].SetClickAction(ClickListIcon);
			listCmis[i].SetPressAction(PressMonsterIcon);
		}
		for (int i = 0, max = this.unitCount; i < max; i++) {
			var go = UnityEngine.Object.Instantiate(monsterIconPrefab);
			go.transform.SetParent(iconPositions[i].transform, false);
			go.transform.SetLocalPosition(Vector3.zero);
			deckCmis.Add(go.GetComponentsInChildren<CityMonsterIcon>(true)[0]);
			deckCmis[i].SetActive(false);
			deckCmis[i].SetClickAction(ClickDeckIcon);
			deckCmis[i].SetPressAction(PressMonsterIcon);
		}
	}

	/// <summary>
	/// Does nothing during the tutorial or while the close button is disabled. Otherwise the deck
	/// is saved first, and closeAction and the real close run only after the save succeeds or when
	/// nothing changed.
	/// </summary>
	public override void Close()
	{
		if (TutorialManagerBase.isTutorial || !closeButton.interactable) {
			return;
		}

		UpdateDeck(() =>
		{
			if (closeAction != null) {
				closeAction();
			}
			CloseDialog();
		});
	}

	protected void CloseDialog()
	{
		base.Close();

		if (cityMonsterSort != null) {
			cityMonsterSort.Close();
		}
	}

	/// <summary>
	/// Editor setup: finds children by hierarchy path, so renaming List/Mask/Content,
	/// Deck/IconPositionN, the tab buttons, PlayButton or Element breaks it.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		this.listContent = this.transform.FindDeep("List/Mask/Content").gameObject;
		this.iconPositions = new GameObject[this.unitCount];
		for (int i = 0, max = this.unitCount; i < max; i++) {
			this.iconPositions[i] = this.transform.FindDeep("Deck/IconPosition" + (i + 1)).gameObject;
		}

		var buttons = Enum.GetValues(typeof(Buttons));
		buttonImages = new Image[buttons.Length];
		for (int i = 0, max = buttons.Length; i < max; i++) {
			buttonImages[i] = this.transform.FindDeep("Buttons/" + Enum.GetNames(typeof(Buttons))[i] + "Button").GetComponent<Image>();
		}
		this.playButton = this.transform.FindDeep("Buttons/PlayButton").GetComponent<Button>();
		this.ded = this.transform.FindDeep("Element").GetComponent<DeckElementDialog>();
	}

	/// <summary>
	/// Opens the dialog for a normal deck. It resets both filters, shows every owned unit uncovered
	/// and unticked, fills the slots from the stored deck in saved order and ticks the matching
	/// list icons. A missing deck is treated as an empty deck with this deckId.
	/// </summary>
	public void SetInfo(int _deckId)
	{
		if (initialize) {
			OnEnable();
		}

		this.isSurvival = false;

		this.deckId = _deckId;
		this.isElement = false;

		var tut = CityDataManager.userUnit.list;
		// Sorts the shared unit list in place, so list icon i shows the i-th unit and later
		// readers of the list see this order.
		tut.Sort(TblUnitDto.CompareList);
		for (int i = 0, max = tut.Count; i < max; i++) {
			listCmis[i].SetActive(true);
			listCmis[i].SetInfo(tut[i]);
			listCmis[i].SetCheck(false);
			listCmis[i].SetCover(false);
		}
		for (int i = tut.Count, max = listCmis.Count; i < max; i++) {
			listCmis[i].SetActive(false);
		}

		ded.SetAll(true);
		ClickSortButton((int)Buttons.All);

		var tdd = CityDataManager.LoadTblDeckFromDeckId(this.deckId);
		if (tdd == null) {
			tdd = new TblDeckDto();
			tdd.deckId = this.deckId;
		}
		// The stored deck holds user unit ids. A slot whose id loads no unit becomes a hidden
		// icon.
		for (int i = 0, max = this.unitCount; i < max; i++) {
			var unit = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
			if (unit != null) {
				deckCmis[i].SetInfo(unit);
				deckCmis[i].SetActive(true);
				for (int k = 0, Kmax = listCmis.Count; k < Kmax; k++) {
					if (listCmis[k].unitId == deckCmis[i].unitId) {
						listCmis[k].SetCheck(true);
						break;
					}
				}
			} else {
				deckCmis[i].SetInfo(0);
				deckCmis[i].SetActive(false);
			}
		}

		SetPlayButtonInteractable();

		SetPower();

		UpdateSurvivalRiviveButton();

		Open();
	}
	/// <summary>
	/// Survival variant of SetInfo. Units not yet used today are restored. Units below level 20 or
	/// with no HP are covered and are left out of the slots.
	/// </summary>
	public void SetInfoSurvival(int _deckId)
	{
		if (initialize) {
			OnEnable();
		}

		this.isSurvival = true;

		this.deckId = _deckId;
		this.isElement = false;

		var tut = CityDataManager.userUnit.list;
		tut.Sort(TblUnitDto.CompareList);
		var now = Service.ServerTime;
		for (int i = 0, max = tut.Count; i < max; i++) {
			var time = tut[i].survivalDatetime;
			// Compares calendar dates by server time. A unit last used on another day gets HP 100
			// and an empty skill gauge, and these values are written into the cached unit objects.
			if (time.Day != now.Day || time.Month != now.Month || time.Year != now.Year) {
				tut[i].currentHp = 100;
				tut[i].currentSkillGauge = 0;
			}
			listCmis[i].SetActive(true);
			listCmis[i].SetInfoSurvival(tut[i]);
			listCmis[i].SetCheck(false);
			// Covered means level below 20, or HP at zero or less.
			listCmis[i].SetCover(tut[i].level < 20 || tut[i].currentHp <= 0);
		}
		for (int i = tut.Count, max = listCmis.Count; i < max; i++) {
			listCmis[i].SetActive(false);
		}

		ded.SetAll(true);
		ClickSortButton((int)Buttons.All);

		var tdd = CityDataManager.LoadTblDeckFromDeckId(this.deckId);
		if (tdd == null) {
			tdd = new TblDeckDto();
			tdd.deckId = this.deckId;
		}
		// putIndex packs the eligible units to the front. For example, stored [A, B at level 15,
		// C, empty] gives slots [A, C, empty, empty].
		int putIndex = 0;
		for (int i = 0, max = this.unitCount; i < max; i++) {
			var unit = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
			if (unit != null && unit.level >= 20 && 0 < unit.currentHp) {
				deckCmis[putIndex].SetInfo(unit);
				deckCmis[putIndex].SetActive(true);
				for (int k = 0, Kmax = listCmis.Count; k < Kmax; k++) {
					if (listCmis[k].unitId == deckCmis[putIndex].unitId) {
						listCmis[k].SetCheck(true);
						break;
					}
				}
				putIndex++;
			}
		}
		for (int i = putIndex; i < this.unitCount; i++) {
			deckCmis[i].SetInfo(0);
			deckCmis[i].SetActive(false);
		}

		SetPlayButtonInteractable();

		SetPower();

		UpdateSurvivalRiviveButton();

		Open();
	}

	/// <summary>
	/// Toggles a list unit. A ticked unit is removed through ClickDeckIcon. An unticked unit is
	/// inserted unless every slot up to deckMonsterMax is filled. Power is recomputed in both
	/// cases.
	/// </summary>
	protected virtual void ClickListIcon(CityMonsterIcon _cmi)
	{
		if (_cmi.ActiveCheck()) {
			_cmi.SetCheck(false);
			for (int i = 0; i < this.unitCount; i++) {
				if (this.deckCmis[i].unitId == _cmi.unitId) {
					ClickDeckIcon(this.deckCmis[i]);
					break;
				}
			}
		} else {
			bool _isOver = true;
			for (int i = 0; i < this.deckMonsterMax; i++) {
				if (!this.deckCmis[i].ActiveSelf()) {
					_isOver = false;
					break;
				}
			}
			if (_isOver) {
				return;
			}
			_cmi.SetCheck(true);

			var tud = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
			var mud = CityDataManager.LoadMstUnitFromId(_cmi.unitId);
			var mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);

			// Inserts by ascending range. The unit goes into the first empty slot, or before the
			// first slot whose unit has a larger range, and that slot and later ones shift right.
			// For example, ranges [1, 3, empty, empty] plus a range-2 unit stops at slot 1 and
			// moves 3 to slot 2, giving [1, 2, 3, empty]. Equal ranges place the newcomer after
			// the existing units.
			for (int i = 0; i < this.unitCount; i++) {
				var mud2 = CityDataManager.LoadMstUnitFromId(this.deckCmis[i].unitId);
				if (mud2 == null) {
					this.deckCmis[i].SetInfo(tud);
					// The slot parent starts at the tapped list icon's world position, so the
					// coroutine slides it from there into the slot.
					this.deckCmis[i].transform.parent.SetPosition(_cmi.transform.parent.position);
					this.deckCmis[i].SetActive(true);
					if (this.isElement) {
						this.deckCmis[i].SetElem(this.element);
					}
					break;
				}

				var mubd2 = CityDataManager.LoadMstUnitBaseFromId(mud2.unitBaseId);
				if (mubd.range < mubd2.range) {
					for (int k = this.unitCount - 1; k > i; k--) {
						var tud2 = CityDataManager.LoadTblUnitFromUnitId(this.deckCmis[k - 1].unitId);
						if (tud2 != null) {
							this.deckCmis[k].SetInfo(tud2);
							this.deckCmis[k].transform.parent.SetPosition(this.deckCmis[k - 1].transform.parent.position);
							this.deckCmis[k].SetActive(true);
						} else {
							this.deckCmis[k].SetInfo(0);
							this.deckCmis[k].SetActive(false);
						}
						if (this.isElement) {
							this.deckCmis[k].SetElem(this.element);
						}
					}
					this.deckCmis[i].SetInfo(tud);
					this.deckCmis[i].transform.parent.SetPosition(_cmi.transform.parent.position);
					if (this.isElement) {
						this.deckCmis[i].SetElem(this.element);
					}
					break;
				}
			}
			// Starts sliding every slot parent back to its own origin.
			this.moveCount = 0;
			StartCoroutine(UpdateIconPosition());

			SetPlayButtonInteractable();
		}
		SetPower();
	}
	/// <summary>
	/// Removes a slot's unit. It unticks the unit in the list, moves each later unit one slot left
	/// starting from its old slot's position, and clears the last slot.
	/// </summary>
	protected virtual void ClickDeckIcon(CityMonsterIcon _cmi)
	{
		for (int i = 0, max = listCmis.Count; i < max; i++) {
			if (listCmis[i].unitId == _cmi.unitId) {
				listCmis[i].SetCheck(false);
				break;
			}
		}
		int pos = deckCmis.IndexOf(_cmi);
		for (int i = pos, max = this.unitCount - 1; i < max; i++) {
			var tud = CityDataManager.LoadTblUnitFromUnitId(deckCmis[i + 1].unitId);
			if (tud != null) {
				deckCmis[i].SetInfo(tud);
				deckCmis[i].transform.parent.SetPosition(
					deckCmis[i + 1].transform.parent.position);
			} else {
				deckCmis[i].SetInfo(0);
				deckCmis[i].SetActive(false);
			}
			if (isElement) {
				deckCmis[i].SetElem(element);
			}
		}
		deckCmis[this.unitCount - 1].SetInfo(0);
		deckCmis[this.unitCount - 1].SetActive(false);

		this.moveCount = 0;
		StartCoroutine(UpdateIconPosition());

		SetPlayButtonInteractable();

		SetPower();
	}
	/// <summary>
	/// Each frame for moveTime seconds, lerps every slot parent toward its local origin. The factor
	/// grows with elapsed time and reaches 1, so the icons end exactly in place. moveCount is a
	/// shared field, so starting a new slide restarts the timing.
	/// </summary>
	protected IEnumerator UpdateIconPosition()
	{
		while (this.moveTime > this.moveCount) {
			this.moveCount += Time.deltaTime;
			for (int i = 0, iMax = this.unitCount; i < iMax; i++) {
				this.deckCmis[i].transform.parent.localPosition = Vector3.Lerp(this.deckCmis[i].transform.parent.localPosition, Vector3.zero, this.moveCount / this.moveTime);
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// _idx is a Buttons value. The chosen tab gets the active sprite and the others the inactive
	/// one, and then the list is filtered again.
	/// </summary>
	public void ClickSortButton(int _idx)
	{
		rangeSort = _idx;
		for (int i = 0, max = Enum.GetValues(typeof(Buttons)).Length; i < max; i++) {
			buttonImages[i].sprite = this.rangeSort != i ? Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3_2") : Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3");
		}

		Sort();
	}

	/// <summary>
	/// Applies the order and filters chosen in the sort dialog. Icons are rebound by position after
	/// sorting, so ticks and support ticks are first saved by unit id and then restored onto
	/// whichever icon now shows that unit.
	/// </summary>
	public virtual void SortFromSortDialog()
	{
		if (cityMonsterSort == null) {
			Sort();
			return;
		}

		var tut = CityDataManager.userUnit.list;
		var prevIds = new List<int>();
		var prevSupIds = new List<int>();
		for (int i = 0, iMax = listCmis.Count; i < iMax; i++) {
			if (listCmis[i].ActiveCheck()) {
				prevIds.Add(listCmis[i].unitId);
			} else if (listCmis[i].ActiveCheckSupport()) {
				prevSupIds.Add(listCmis[i].unitId);
			}
		}

		cityMonsterSort.Sort(tut);
		int startIndex = 0;
		for (; startIndex < listCmis.Count && startIndex < tut.Count; startIndex++) {
			if (!isSurvival) {
				listCmis[startIndex].SetInfo(tut[startIndex]);
			} else {
				listCmis[startIndex].SetInfoSurvival(tut[startIndex]);
				bool _isShortLevel = tut[startIndex].level < 20;
				bool _died = tut[startIndex].currentHp <= 0;
				listCmis[startIndex].SetCover(
					_isShortLevel ? true : _died);
			}

			listCmis[startIndex].SetCheck(prevIds.Contains(listCmis[startIndex].unitId));
			listCmis[startIndex].SetCheckSupport(prevSupIds.Contains(listCmis[startIndex].unitId));
		}

		for (int max = tut.Count; startIndex < max; startIndex++) {
			listCmis[startIndex].SetActive(false);
		}

		// Refine hides icons that fail the sort dialog's filters. The warning appears when none
		// stay visible.
		cityMonsterSort.Refine(listCmis.ToArray());

		bool flag_sortOut = true;
		for (int i = 0, iMax = listCmis.Count; i < iMax; i++) {
			if (listCmis[i].ActiveSelf()) {
				flag_sortOut = false;
				break;
			}
		}
		warningText.SetActive(flag_sortOut);
	}

	/// <summary>
	/// Filters without reordering. Icons with no master unit are hidden. Other icons show when
	/// their element is in the element dialog's selection and, unless the All tab is chosen, their
	/// range equals rangeSort.
	/// </summary>
	public void Sort()
	{
		bool flag_sortOut = true;
		for (int i = 0, iMax = listCmis.Count; i < iMax; i++) {
			var mud = CityDataManager.LoadMstUnitFromId(listCmis[i].unitId);
			if (mud == null) {
				listCmis[i].SetActive(false);
				continue;
			}

			var mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
			if (rangeSort == 0) {
				listCmis[i].SetActive(0 <= this.ded.sortElementId.IndexOf(mubd.element));
				if (listCmis[i].ActiveSelf()) {
					flag_sortOut = false;
				}
			} else {
				listCmis[i].SetActive(mubd.range == rangeSort && 0 <= this.ded.sortElementId.IndexOf(mubd.element));
				if (listCmis[i].ActiveSelf()) {
					flag_sortOut = false;
				}
			}
		}
		warningText.SetActive(flag_sortOut);
	}

	/// <summary>
	/// Removing before adding keeps the same delegate from being registered twice.
	/// </summary>
	public void SetPlayAction(Action _action)
	{
		playAction -= _action;
		playAction += _action;
	}
	public void DeletePlayAction()
	{
		playAction = null;
	}
	/// <summary>
	/// Saves the deck if it changed, then runs playAction.
	/// </summary>
	public virtual void ClickPlay()
	{
		UpdateDeck(DoPlayAction);
	}

	void ResultUpdateTblDeck(TblDeckDto _tdd)
	{
		CityDataManager.UpdateTblDeck(_tdd);
		DoPlayAction();
	}
	void DoPlayAction()
	{
		if (playAction != null) {
			playAction();
		}
	}

	/// <summary>
	/// Adds up the power looked up for each slot's unit id, across all slots, and shows the total.
	/// </summary>
	protected virtual void SetPower()
	{
		int power = 0;
		for (int i = 0; i < this.unitCount; i++) {
			power += CityDataManager.GetMonsterPowerFromUnitId(deckCmis[i].unitId);
		}
		totalPower.text = power.ToString();
	}

	void PressMonsterIcon(CityMonsterIcon _cmi)
	{
		if (idd != null) {
			idd.SetInfo(3, _cmi.unitId, 0);
		}
	}

	/// <summary>
	/// Stores the element set for later slot refills and applies it to every list icon and slot
	/// icon.
	/// </summary>
	public void SetEnemyElement(params int[] _element)
	{
		this.isElement = true;
		this.element = _element;
		for (int i = 0, max = listCmis.Count; i < max; i++) {
			listCmis[i].SetElem(_element);
		}
		for (int i = 0, max = deckCmis.Count; i < max; i++) {
			deckCmis[i].SetElem(_element);
		}
	}

	/// <summary>
	/// The button is shown only for the survival deck and is usable when at least one list icon
	/// fails AliveCheck.
	/// </summary>
	void UpdateSurvivalRiviveButton()
	{
		if (_survivalRiviveButton == null) {
			return;
		}
		_survivalRiviveButton.gameObject.SetActive(deckId == Define.SURVIVAL_DECK);
		bool flag_interactable = false;
		if (listCmis != null) {
			for (int i = 0, max = listCmis.Count; i < max; i++) {
				if (listCmis[i] == null) {
					continue;
				}
				if (!listCmis[i].AliveCheck()) {
					flag_interactable = true;
					break;
				}
			}
		}
		_survivalRiviveButton.interactable = flag_interactable;
	}

	/// <summary>
	/// Collects each slot's user unit id, using 0 for an empty slot, and compares them with the
	/// stored deck. If all match, _action runs at once with no request. Otherwise the server update
	/// is sent, and _action runs only on success, after the cached deck is replaced.
	/// </summary>
	protected virtual void UpdateDeck(Action _action)
	{
		var IDs = new int[this.unitCount];
		// Stays true only when every slot matches the stored deck.
		bool _isChanged = true;
		var tdd = CityDataManager.LoadTblDeckFromDeckId(this.deckId);
		if (tdd == null) {
			tdd = new TblDeckDto();
			tdd.deckId = this.deckId;
		}
		for (int i = 0, max = this.unitCount; i < max; i++) {
			var tud = CityDataManager.LoadTblUnitFromUnitId(deckCmis[i].unitId);

			if (tud == null) {
				IDs[i] = 0;
			} else {
				IDs[i] = tud.id;
			}
			if (IDs[i] != tdd.unitId[i]) {
				_isChanged = false;
			}
		}
		if (_isChanged) {
			if (_action != null) {
				_action();
			}
			return;
		}

		Service.Execute<TblDeckDto>(
			ServiceAuthor.Cytevel, Cytevel.UpdateTblDeck,
			new int?[] { this.deckId, IDs[0], IDs[1], IDs[2], IDs[3] },
			null, null,
			true,
			(TblDeckDto r) =>
		{
			CityDataManager.UpdateTblDeck(r);
			if (_action != null) {
				_action();
			}
		},
			() =>
		{
			Debug.Log("Failure");
		}
		);
	}

	/// <summary>
	/// Replaces any earlier close action rather than adding to it.
	/// </summary>
	public void SetCloseAction(Action _action)
	{
		closeAction = null;
		closeAction = _action;
	}
	/// <summary>
	/// Outside the tutorial, Play needs slot 0 filled, and a hint is shown when it is not. During
	/// the tutorial it needs slot 2 filled. The close button follows the play button, except in
	/// survival mode, where it stays enabled.
	/// </summary>
	protected virtual void SetPlayButtonInteractable()
	{
		if (!TutorialManagerBase.isTutorial) {
			playButton.interactable = deckCmis[0].ActiveSelf();
			if (!playButton.interactable) {
				if (CityDataManager.Language == Language.English) {
					SetInfoText("Set the more\nthan 1 monsters", 13);
				} else {
					SetInfoText("1体以上のモンスターを\n設定してください", 13);
				}
			} else {
				SetInfoText(null, 13);
			}
		} else {
			playButton.interactable = deckCmis[2].ActiveSelf();
			SetInfoText(null, 13);
		}

		closeButton.interactable = playButton.interactable || isSurvival;
	}

	/// <summary>
	/// A null or empty string hides the text's parent panel. The panel is shown only when there is
	/// text.
	/// </summary>
	protected void SetInfoText(string _str, int _fontSize = 13)
	{
		if (string.IsNullOrEmpty(_str)) {
			infoText.transform.parent.gameObject.SetActive(false);
		} else {
			infoText.text = _str;
			infoText.fontSize = _fontSize;
			infoText.transform.parent.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the sort dialog along with this one, and CloseDialog closes both.
	/// </summary>
	public override void Open()
	{
		base.Open();
		if (cityMonsterSort != null) {
			cityMonsterSort.Open();
		}
	}
}
