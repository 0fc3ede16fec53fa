/*
 * Runs a timed side-scrolling battle between the player's start and support decks and an enemy
 * deck chosen by HorManager.type. CreateMonster builds the field and spawns both sides: the first
 * four loaded player units and the enemy start deck fight, while the rest wait hidden. It then
 * starts the 120-second timer and restores the auto-mode toggle. When a unit dies, DeadEnemy or
 * DeadPlayer brings in the first waiting unit of that side at the fallen unit's spot, updates that
 * side's forefront range, and calls FinishBattle once nobody on the side is alive. FinishBattle
 * and TimeUp share the isEnd flag, so only the first ending takes effect; Clear and GameOver later
 * open the result dialog with the stored outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BattleManagerHor : BattleManagerBase
{
	/// <summary>
	/// Width given to the battle field and both far layers, also used as fieldX and as the single
	/// wall position; the near layer is set wider, to 4500.
	/// </summary>
	const float Size = 3000;
	/// <summary>
	/// Battle length in seconds; CreateMonster stores it plus one in timeLimit.
	/// </summary>
	const float TimeLimit = 120;

	[SerializeField]
	Image autoButton;
	[SerializeField]
	HorResultDialog hrd;
	[SerializeField]
	GameObject clear;
	[SerializeField]
	GameObject gameOver;
	[SerializeField]
	GameObject timeUp;

	/// <summary>
	/// Counts of units actually loaded for each side; empty deck slots are skipped and not counted.
	/// </summary>
	int userMonsterNum;
	int enemyMonsterNum;
    [SerializeField]
    SupportMonsterIcon[] smis;

    /// <summary>
    /// Outcome saved by FinishBattle for the result dialog; it stays false when the battle ends
    /// through TimeUp.
    /// </summary>
    bool _playerWin;

	public override void CreateMonster()
	{
		base.CreateMonster();
		LoadingServiceCanvas.Destroy();

		nearRect = nearField.GetComponent<RectTransform>();
		far1Rect = farField1.GetComponent<RectTransform>();
		far2Rect = farField2.GetComponent<RectTransform>();
		far2Rect.sizeDelta = new Vector2(Size, far2Rect.sizeDelta.y);
		far1Rect.sizeDelta = new Vector2(Size, far1Rect.sizeDelta.y);
		var boRect = battleField.GetComponent<RectTransform>();
		boRect.sizeDelta = new Vector2(Size, boRect.sizeDelta.y);
		nearRect.sizeDelta = new Vector2(4500, nearRect.sizeDelta.y);
		nearRectPosY = nearRect.anchoredPosition.y;
		far1RectPosY = far1Rect.anchoredPosition.y;
		far2RectPosY = far2Rect.anchoredPosition.y;
		isEnd = false;
		cameraSizeBase = 4.45f;
		fieldX = Size;
		// zoomChangeOld starts at half the base camera size, 2.225.
		zoomChangeOld = cameraSizeBase * 0.5f;

		// All quest icons start hidden; only those bound to the first four player units are shown
		// again below.
		for (int i = 0, max = qmis.Length; i < max; i++)
		{
			qmis[i].gameObject.SetActive(false);
		}

		// Start-deck units come first and support-deck units after, so list order decides who
		// fights at once: indices 0-3 are the front line and the rest are reserves. Only four
		// slots of each deck are read and empty slots are dropped, so a start deck with two units
		// lets the first two support units join the front line.
		var list = new List<TblUnitDto>();

		var tdd = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_START_DECK);
		TblDeckDto stdd;
		stdd = CityDataManager.LoadTblDeckFromDeckId(Define.HOR_SUPPORT_DECK);

		for (int i = 0, max = 4; i < max; i++)
		{
			var test = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
			if (test != null)
			{
				list.Add(test);
				userMonsterNum++;
			}
		}
		for (int i = 0, max = 4; i < max; i++)
		{
			var test = CityDataManager.LoadTblUnitFromId(stdd.unitId[i]);
			if (test != null)
			{
				list.Add(test);
				userMonsterNum++;
			}
		}

		playerMonster = new MonsterBase[list.Count];
		// Tracks the smallest range among front-line units; null means none has been seen yet.
		int? forefont = null;
		int idx = 0;
		for (int i = 0, max = list.Count; i < max; i++)
		{
			var obj = Instantiate(monsterPrefab);
			obj.transform.SetParent(fieldParent.transform, false);

			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(list[i].unitId);
			MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
			playerMonster[i] = AddComponentMonster(obj, mstUnitBaseDto.scriptId);
			// The last argument marks units 0-3 as fighting from the start; a unit past the end of
			// qmis gets no quest icon.
			playerMonster[i].SetInfoPlayerHor(list[i], i, i >= qmis.Length ? null : qmis[i], this, ssibp, damageArea, (i < 4));
			playerMonster[i].SetQuestMonsterIconIdx(i);
			if (i < 4)
			{
				// && binds tighter than ||, so this takes the range when nothing is stored yet or
				// when it is smaller.
				if (forefont == null || forefont != null && mstUnitBaseDto.range < forefont)
				{
					forefont = mstUnitBaseDto.range;
				}
				qmis[i].gameObject.SetActive(true);
				qmis[i].SetControll(false);
			}
			else
			{
				// Reserves show a support icon at smis[i - 4] instead of a quest icon.
				smis[i - 4].SetInfo(playerMonster[i].mstUnitBase.id);
				smis[i - 4].gameObject.SetActive(true);
			}
			playerMonster[i].SetVisible((idx < 4));
			idx++;
		}
		// Casting the nullable throws InvalidOperationException when no player unit was loaded, so
		// at least one deck unit must exist.
		ForefrontPlayer = (int)forefont;
		qmis[0].SetControll(true);

		SetFormation(true, playerMonster, 500, TimeLimit);

		selectMonster = playerMonster[0];
		selectMonster.isSelected = true;
		targetMonster = null;

		wall = new float[1];

		// A missing item list is replaced by an empty one before it is handed to each enemy.
		var _horDeckDto = HorSearchDialog.GetHorDeckFromType(HorManager.type);
		if (_horDeckDto.tblItemDtoList == null)
		{
			_horDeckDto.tblItemDtoList = new List<TblItemDto>();
		}

		List<MonsterBase> enemies = new List<MonsterBase>();
		forefont = null;

		// Enemy start units spawn at x 730, visible and fighting; support units below spawn at x
		// 1230, hidden, and wait to replace fallen ones.
		for (int i = 0, max = _horDeckDto.startDeck.unitId.Length; i < max; i++)
		{
			var a = _horDeckDto.LoadTblUnitFromId(_horDeckDto.startDeck.unitId[i]);
			if (a == null)
			{
				continue;
			}
			enemyMonsterNum++;
			var obj = Instantiate(monsterPrefab);
			obj.transform.SetParent(fieldParent.transform, false);
			obj.transform.SetLocalPosition(730, 50, 0);

			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(a.unitId);
			MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
			// On the enemy side the forefront takes the smallest range over both start and support
			// units.
			if (forefont == null || forefont != null && mstUnitBaseDto.range < forefont)
			{
				forefont = mstUnitBaseDto.range;
			}
			var tmp = AddComponentMonster(obj, mstUnitBaseDto.scriptId);
			tmp.SetInfoEnemyHor(a, i, this, ssibp, damageArea, _horDeckDto.tblItemDtoList, true);
			tmp.SetVisible(true);
			tmp.SetDirectionImmediate(false);
			enemies.Add(tmp);
		}
		for (int i = 0, max = _horDeckDto.supportDeck.unitId.Length; i < max; i++)
		{
			var a = _horDeckDto.LoadTblUnitFromId(_horDeckDto.supportDeck.unitId[i]);
			if (a == null)
			{
				continue;
			}
			enemyMonsterNum++;
			var obj = Instantiate(monsterPrefab);
			obj.transform.SetParent(fieldParent.transform, false);
			obj.transform.SetLocalPosition(1230, 50, 0);

			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(a.unitId);
			MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
			if (forefont == null || forefont != null && mstUnitBaseDto.range < forefont)
			{
				forefont = mstUnitBaseDto.range;
			}

			var tmp = AddComponentMonster(obj, mstUnitBaseDto.scriptId);
			tmp.SetInfoEnemyHor(a, i, this, ssibp, damageArea, _horDeckDto.tblItemDtoList, false);
			tmp.SetVisible(false);
			tmp.SetDirectionImmediate(false);
			enemies.Add(tmp);
		}
		// MonsterGroup is a value type filled field by field. All enemies form the single group
		// enemyList[0], which the death handlers reach through formationId.
		MonsterGroup mg;
		mg.monsters = enemies.ToArray();
		mg.isBattle = true;
		mg.mqdd = null;
		mg.isDestruction = false;
		mg.forefront = (int)forefont;
		enemyList.Add(mg);

		SetFormation(false, enemyList[0].monsters, 1330, TimeLimit);
		wall[0] = Size;

		// Worked example: timeLimit is 121, so (121 - 1) % 3600 / 60 = 2 minutes and 120 % 60 = 0
		// seconds, shown as 2:00.
		timeLimit = TimeLimit + 1;
		int min = ((int)timeLimit - 1) % 3600 / 60;
		int sec = ((int)timeLimit - 1) % 60;
		questTimer.text = min.ToString() + ":" + sec.ToString("D2");

		StartCoroutine(UpdateSort());
		isStartBattle = true;

		// The saved flag is inverted here because TouchAutoButton flips it again. A stored 1
		// becomes false, then true, and is written back as 1; a stored 0 or a missing key ends as
		// false and 0.
		var autom = PlayerPrefs.GetInt("AutoMode", 0);
		if (autom == 0)
		{
			isAuto = true;
		}
		else
		{
			isAuto = false;
		}
		TouchAutoButton();
	}

	protected override void FinishBattle(bool _playerWin)
	{
		// Runs once; later calls return here, and TimeUp sets the same flag, so whichever ending
		// comes first wins.
		if (isEnd)
		{
			return;
		}
		isEnd = true;
		this._playerWin = _playerWin;
		// Only active units get EndBattle; enemies receive the opposite result to the player.
		for (int i = 0, max = playerMonster.Length; i < max; i++)
		{
			if (playerMonster[i].gameObject.activeSelf)
			{
				playerMonster[i].EndBattle(_playerWin);
			}
		}
		for (int i = 0, max = enemyList.Count; i < max; i++)
		{
			for (int j = 0, max2 = enemyList[i].monsters.Length; j < max2; j++)
			{
				if (enemyList[i].monsters[j].gameObject.activeSelf)
				{
					enemyList[i].monsters[j].EndBattle(!_playerWin);
				}
			}
		}
		// Only the clear or game-over object is shown here; the result dialog opens when Clear or
		// GameOver is called afterwards.
		if (_playerWin)
		{
			clear.SetActive(true);
		}
		else
		{
			gameOver.SetActive(true);
		}
	}

	protected override void TimeUp()
	{
		if (isEnd)
		{
			return;
		}
		isEnd = true;
		timeUp.SetActive(true);
	}

	/// <summary>
	/// Both entry points open the same result dialog; the saved _playerWin decides what it shows.
	/// </summary>
	public void Clear()
	{
		GameOver();
	}

	public void GameOver()
	{
		hrd.SetInfo(_playerWin, playerMonster, enemyList[0].monsters);
	}

	public override void StartDeadEnemy(MonsterBase _monster)
	{
		// Sets the inherited isFinishBattle flag when no unit in the dying enemy's group is still
		// alive; front serves only as a found-alive marker.
		int? front = null;
		for (int i = 0, max = enemyList[_monster.formationId].monsters.Length; i < max; i++)
		{
			if (!enemyList[_monster.formationId].monsters[i].isDead)
			{
				front = 1;
				break;
			}
		}
		if (front == null)
		{
			isFinishBattle = true;
		}
	}

	public override void DeadEnemy(MonsterBase _monster)
	{
		if (_monster == targetMonster)
		{
			DeleteMarker();
		}
		int? forefont = null;
		// This local hides the inherited isFinishBattle member, so this path ends the battle by
		// calling FinishBattle directly.
		bool isFinishBattle = true;
		bool isMove = false;
		// One pass brings in the first waiting unit, finds the new forefront range and checks
		// whether anyone is still alive.
		for (int i = 0, max = enemyList[_monster.formationId].monsters.Length; i < max; i++)
		{
			if (!isMove)
			{
				// The first unit not yet fighting is placed two formation widths to the right of
				// the fallen enemy and made visible, and a half-scale pooled smoke effect marks
				// the spot. isMove keeps a second reserve from entering for the same death.
				if (!enemyList[_monster.formationId].monsters[i].isBattle)
				{
					enemyList[_monster.formationId].monsters[i].transform.SetLocalPosition(
						_monster.transform.localPosition);
					enemyList[_monster.formationId].monsters[i].transform.AddLocalPositionX(formationX * 2);
					enemyList[_monster.formationId].monsters[i].SetDirectionImmediate(false);
					enemyList[_monster.formationId].monsters[i].SetVisible(true);
					isMove = true;
					var temp = ObjectPool.instance.GetGameObject(smokePrefab);
					temp.transform.SetParent(smokeArea.transform, false);
					temp.transform.SetPosition(enemyList[_monster.formationId].monsters[i].transform.position);
					temp.transform.SetLocalScale(0.5f);
				}
			}
			if (!enemyList[_monster.formationId].monsters[i].isDead)
			{
				// Because && binds tighter than ||, the first living unit seen sets forefont even
				// if it is not fighting; after that, only fighting units with a smaller range
				// replace it.
				if (forefont == null || forefont != null && forefont > enemyList[_monster.formationId].monsters[i].status.Range
					&& enemyList[_monster.formationId].monsters[i].isBattle)
				{
					forefont = enemyList[_monster.formationId].monsters[i].status.Range;
				}
			}
			if (!enemyList[_monster.formationId].monsters[i].isDead)
			{
				isFinishBattle = false;
			}
		}
		// The group's forefront is only ever raised. MonsterGroup is a value type, so the list
		// element is copied, changed and stored back; assigning enemyList[i].forefront directly
		// would not compile.
		if (forefont != null)
		{
			if (forefont != null && forefont > enemyList[_monster.formationId].forefront)
			{
				var mg = enemyList[_monster.formationId];
				mg.forefront = (int)forefont;
				enemyList[_monster.formationId] = mg;
			}
		}
		if (isFinishBattle)
		{
			FinishBattle(true);
		}
	}

	public override void DeadPlayer(MonsterBase _monster)
	{
		// Counts lost units in the inherited deadCnt.
		this.deadCnt++;
		bool death = false;
		// If the controlled unit died, its icon is marked dead and control passes below to the
		// first living unit in array order.
		if (_monster == selectMonster)
		{
			selectMonster.isSelected = false;
			death = true;
			qmis[_monster.qmiIdx].SetDeath();
		}
		bool isFinishBattle = true;
		int? forefont = null;
		bool isMove = false;
		for (int i = 0, max = playerMonster.Length; i < max; i++)
		{
			if (!playerMonster[i].isDead)
			{
				isFinishBattle = false;
				if (death)
				{
					selectMonster = playerMonster[i];
					selectMonster.isSelected = true;
					qmis[selectMonster.qmiIdx].SetControll(true);
					// Here controllIdx holds the array index i, while TouchControllButton sets it
					// to the unit's qmiIdx.
					controllIdx = i;
					death = false;
				}
				// The first living reserve is placed two formation widths left of the fallen unit,
				// takes over its quest icon and slot, and hides the support icon at smis[i - 4]
				// that CreateMonster gave it.
				if(!isMove && !playerMonster[i].isBattle)
				{
					playerMonster[i].transform.SetLocalPosition(_monster.transform.localPosition);
					playerMonster[i].transform.AddLocalPositionX(-formationX * 2);
					playerMonster[i].SetDirectionImmediate(true);
					playerMonster[i].SetVisible(true);
					playerMonster[i].SetQuestMonsterIcon(qmis[_monster.qmiIdx], _monster.qmiIdx);
					smis[i - 4].gameObject.SetActive(false);
					var temp = ObjectPool.instance.GetGameObject(smokePrefab);
					temp.transform.SetParent(smokeArea.transform, false);
					temp.transform.SetPosition(playerMonster[i].transform.position);
					temp.transform.SetLocalScale(0.5f);
					isMove = true;
				}
				if (!playerMonster[i].isDead)
				{
					// Same precedence as in DeadEnemy: the first living unit sets the value, and
					// afterwards only fighting units with a smaller range replace it.
					if (forefont == null || forefont != null && forefont > playerMonster[i].status.Range
						&& playerMonster[i].isBattle)
					{
						forefont = playerMonster[i].status.Range;
					}
				}
			}
		}
		if (forefont != null)
		{
			// ForefrontPlayer likewise only grows.
			if (forefont != null && forefont > ForefrontPlayer)
			{
				ForefrontPlayer = (int)forefont;
			}
		}
		if (isFinishBattle)
		{
			FinishBattle(false);
			Debug.Log("GAME OVER");
		}
	}

	public void TouchControllButton()
	{
		if (isEnd)
		{
			return;
		}
		// Steps forward from the current index, wrapping with modulo; adding Length keeps the sum
		// non-negative. With 8 units, index 7 leads to (7 + 1 + 8) % 8 = 0. Dead, waiting or
		// inactive units are skipped, and the loop ends only when a living fighting unit is found.
		selectMonster.isSelected = false;
		qmis[controllIdx].SetControll(false);
		while (true)
		{
			controllIdx = (controllIdx + 1 + playerMonster.Length) % playerMonster.Length;

			if (playerMonster[controllIdx].isDead || !playerMonster[controllIdx].isBattle ||
				!playerMonster[controllIdx].gameObject.activeSelf)
			{
				continue;
			}
			selectMonster = playerMonster[controllIdx];
			selectMonster.isSelected = true;
			qmis[selectMonster.qmiIdx].SetControll(true);
			// The next press continues from the chosen unit's quest icon index.
			controllIdx = selectMonster.qmiIdx;
			break;
		}
	}

	public void TouchAutoButton()
	{
		// Toggles auto mode and saves it at once; the button is greyed while auto is on.
		isAuto = !isAuto;
		PlayerPrefs.SetInt("AutoMode", isAuto ? 1 : 0);
		autoButton.color = isAuto ? new Color(0.4f, 0.4f, 0.4f) : Color.white;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		// Runs after the base update so that any vertical camera offset it set is removed.
		fieldCamera.transform.SetLocalPositionY(0);
	}
}
