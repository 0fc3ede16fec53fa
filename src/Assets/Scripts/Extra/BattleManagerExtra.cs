/*
 * Runs an extra battle stage in one of two modes, chosen from the quest's area id: in Coin the
 * damage dealt is totalled, and in Food enemy kills earn a score. CreateMonster sets up the
 * backgrounds, the player units from the quest deck and the enemy groups from quest data, then
 * starts sorting and restores the saved auto mode. During play, SetDamage and DeadEnemy update the
 * point display until isEnd is set by FinishBattle or TimeUp. OpenResult then passes the points,
 * survivor count and per-unit damage to the result dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BattleManagerExtra : BattleManagerBase
{
	[SerializeField]
	private Image autoButton;
	
	[SerializeField]
	private ExtraResultDialog erd;
	[SerializeField]
	private Text pointText;
	[SerializeField]
	private Text pointTitle;

	/// <summary>
	/// Coin points. Only SetDamage adds to this, and only in Coin mode before the battle ends.
	/// </summary>
	private int damageTotal = 0;
	/// <summary>
	/// Food kills so far. DeadEnemy uses this count to raise the points each kill is worth.
	/// </summary>
	private int destroyCount = 0;
	private int score = 0;
	/// <summary>
	/// Enemies still alive. Every created enemy adds one, hidden groups included, and each death
	/// subtracts one; reaching zero wins.
	/// </summary>
	private int enemyCount = 0;

	/// <summary>
	/// The values match the quest's areaId. ExtraResultDialog compares against the literals 21 and
	/// 22.
	/// </summary>
	public enum ExtraType : int {
		Coin	= 21,
		Food	= 22,
	}
	private ExtraType type = ExtraType.Coin;


	#region 初期生成
	/// <summary>
	/// 	初期生成
	/// </summary>
	public override void CreateMonster() 
	{
		base.CreateMonster();

		MstQuestDto questDto = null;
		// With no quest selected, the first entry of the quest master list is used and stored
		// back.
		if(ExtraManager.questDto == null) {
			ExtraManager.questDto = CityDataManager.mstQuest.list[0];
		}
		questDto = ExtraManager.questDto;

		// An areaId that matches neither mode leaves type at its Coin default and leaves
		// pointTitle unchanged.
		if(questDto.areaId == (int)ExtraType.Coin) {
			type = ExtraType.Coin;
			if(CityDataManager.Language == Language.English) {
				pointTitle.text = "Damage :";
			}
			else {
				pointTitle.text = "ダメージ :";
			}
			JALNEDOR.GoogleAnalytics.LogScreen("Extra_Coin");
		}
		else if(questDto.areaId == (int)ExtraType.Food) {
			type = ExtraType.Food;
			if(CityDataManager.Language == Language.English) {
				pointTitle.text = "Score :";
			}
			else {
				pointTitle.text = "スコア :";
			}
			JALNEDOR.GoogleAnalytics.LogScreen("Extra_Fruit");
		}
		pointText.text = "0";

		//背景読み出し
		nearField.sprite = Resources.Load<Sprite> (
			"AssetBundle/Common/Image/Bg/Quest/bg_q_" + questDto.bg1 + "_1");
		battleField.sprite = Resources.Load<Sprite> (
			"AssetBundle/Common/Image/Bg/Quest/bg_q_" + questDto.bg2 + "_2");
		farField1.sprite = Resources.Load<Sprite> (
			"AssetBundle/Common/Image/Bg/Quest/bg_q_" + questDto.bg3 + "_3");
		farField2.sprite = Resources.Load<Sprite> (
			"AssetBundle/Common/Image/Bg/Quest/bg_q_" + questDto.bg4 + "_4");
		//RectTransform取得
		nearRect = nearField.GetComponent<RectTransform> ();
		far1Rect = farField1.GetComponent<RectTransform> ();
		far2Rect = farField2.GetComponent<RectTransform> ();
		far2Rect.sizeDelta = new Vector2 (questDto.distance, far2Rect.sizeDelta.y);
		far1Rect.sizeDelta = new Vector2 (questDto.distance, far1Rect.sizeDelta.y);
		RectTransform battleRect = battleField.GetComponent<RectTransform> ();
		battleRect.sizeDelta = new Vector2 (questDto.distance, battleRect.sizeDelta.y);
		// The three far and battle layers get exactly the quest distance as width; the near layer
		// is made 1.5 times wider.
		nearRect.sizeDelta = new Vector2 (questDto.distance * 1.5f, nearRect.sizeDelta.y);
		//初期Y座標取得
		nearRectPosY = nearRect.anchoredPosition.y;
		far1RectPosY = far1Rect.anchoredPosition.y;
		far2RectPosY = far2Rect.anchoredPosition.y;
		//初期値適用
		isEnd = false;
		cameraSizeBase = 4.45f;
		fieldX = questDto.distance;
		// Half of the 4.45 base size, which is 2.225.
		zoomChangeOld = cameraSizeBase * 0.5f;

		//プレイヤー配置
		//操作ボタン初期化
		for (int i = 0, max = qmis.Length; i < max; i++) {
			// All control buttons are hidden first; the loop below shows only the ones that have a
			// unit.
			qmis [i].gameObject.SetActive (false);
		}
		List<TblUnitDto> playerUnitList = new List<TblUnitDto> ();
		TblDeckDto questTdd = CityDataManager.LoadTblDeckFromDeckId (Define.QUEST_DECK);
		// Empty deck slots are skipped, so playerMonster and the shown qmis entries are packed by
		// position, not by deck slot.
		for (int i = 0, max = questTdd.unitId.Length; i < max; i++) {
			TblUnitDto tud = CityDataManager.LoadTblUnitFromId (questTdd.unitId [i]);
			if (tud != null) {
				playerUnitList.Add (tud);
			}
		}

		playerMonster = new MonsterBase [playerUnitList.Count];
		int? forefrontCandidate = null;
		for (int i = 0, max = playerUnitList.Count; i < max; i++) {
			GameObject go = Instantiate (monsterPrefab);
			go.transform.SetParent (fieldParent.transform, false);

			MstUnitDto mud = CityDataManager.LoadMstUnitFromId (playerUnitList [i].unitId);
			MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId (mud.unitBaseId);
			// Keeps the smallest range among the units; for ranges 3, 1 and 2 the result is 1.
			if (forefrontCandidate == null || (forefrontCandidate.HasValue && mubd.range < forefrontCandidate.Value)) {
				forefrontCandidate = mubd.range;
			}
			playerMonster [i] = AddComponentMonster (go, mubd.scriptId);
			qmis [i].gameObject.SetActive (true);
			qmis [i].SetControll (false);
			playerMonster [i].SetInfoPlayer (playerUnitList [i], i, qmis [i], this, ssibp, damageArea);
			playerMonster [i].SetVisible (true);
		}

		//前衛を取得
		ForefrontPlayer = forefrontCandidate.Value;

		//操作対象のモンスターとボタンを選択
		qmis [0].SetControll (true);
		SetFormation (true, playerMonster, 0.0f, 120.0f);
		selectMonster = playerMonster [0];
		selectMonster.isSelected = true;
		targetMonster = null;

		//エネミー配置
		MstQuestDataDto[] mqdd = CityDataManager.LoadMstQuestDataFromGroupId(questDto.dataGroupId);
		List<MstQuestEnemyDto[]> mqed_2 = new List<MstQuestEnemyDto[]> (); 
		List<MstQuestEnemyDto> mqedList = CityDataManager.LoadMstQuestEnemyFromQuestId (questDto.id);
		//オーダーでソート
		mqedList.Sort (MstQuestEnemyDto.Compare);
		//２次元配列に分ける
		for (int i = 0, max = mqedList [mqedList.Count - 1].order; i <= max; i++) {
			bool isNotEmpty = false;
			List<MstQuestEnemyDto> list = new List<MstQuestEnemyDto> ();
			for (int j = 0, max2 = mqedList.Count; j < max2; j++) {
				if (mqedList [j].order == i) {
					list.Add (mqedList [j]);
					isNotEmpty = true;
				}
			}
			if (isNotEmpty) {
				mqed_2.Add (list.ToArray ());
			}
		}

		//EnemyListに追加
		wall = new float[mqed_2.Count + 1];
		for (int i = 0, max = mqed_2.Count; i < max; i++) {
			MonsterBase[] ms = new MonsterBase[mqed_2 [i].Length];
			int? forefrontCandidate2 = null;
			for (int j = 0, max2 = mqed_2 [i].Length; j < max2; j++) {
				GameObject go = Instantiate (monsterPrefab);
				go.transform.SetParent (fieldParent.transform, false);
				// Every enemy in a group starts at that group's x and y from its quest-data row.
				go.transform.SetLocalPosition (mqdd[i].x, mqdd[i].y, 0);
				MstEnemyDto med = CityDataManager.LoadMstEnemyFromId (mqed_2 [i] [j].enemyId);
				MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId (med.unitBaseId);
				if (forefrontCandidate2 == null || (forefrontCandidate2.HasValue && mubd.range < forefrontCandidate2.Value)) {
					forefrontCandidate2 = mubd.range;
				}
				ms [j] = AddComponentMonster(go, mubd.scriptId);

				enemyCount ++;

				// The mode decides which setup call is used: Coin enemies go through
				// SetInfoEnemyCoin, Food enemies through SetInfoEnemy.
				if(type == ExtraType.Coin) {
					ms [j].SetInfoEnemyCoin (CityDataManager.LoadMstEnemyFromId (mqed_2 [i] [j].enemyId), mqed_2 [i] [j], i, j, this, ssibp, damageArea);
				}
				else if(type == ExtraType.Food) {
					ms [j].SetInfoEnemy (CityDataManager.LoadMstEnemyFromId (mqed_2 [i] [j].enemyId), mqed_2 [i] [j], i, j, this, ssibp, damageArea);
				}

				// Only groups with visibleFlag 1 are shown, marked as in battle and placed in
				// formation at once; the others start hidden.
				ms [j].SetVisible ((mqdd [i].visibleFlag == 1));
			}
			// MonsterGroup is a struct filled field by field, so every field has to be assigned
			// before it is added.
			MonsterGroup mg;
			mg.monsters = ms;
			mg.isBattle = (mqdd [i].visibleFlag == 1);
			mg.mqdd = mqdd [i];
			mg.isDestruction = false;
			mg.forefront = forefrontCandidate2.Value;
			enemyList.Add(mg);
			wall [i] = mqdd [i].wall;

			if(mqdd[i].visibleFlag == 1) {
				SetFormation (false, enemyList[i].monsters, mqdd[i].x, mqdd[i].y);
			}
		}
		wall [mqed_2.Count] = questDto.distance;

		//時間設定
		timeLimit = questDto.timeLimit + 1;
		int min = ((int)timeLimit - 1) % (60 * 60) / 60;
		int sec = ((int)timeLimit - 1) % 60;
		questTimer.text = min + ":" + sec.ToString ("D2");

		//ソート開始
		StartCoroutine (UpdateSort ());

		//初期化終了
		isStartBattle = true;

		//オート設定
		int mode = PlayerPrefs.GetInt("AutoMode", 0);
		// isAuto is set to the opposite of the saved mode on purpose, because TouchAutoButton
		// flips it back. With a saved 1, isAuto becomes false, the toggle makes it true, and the
		// call writes 1 again and sets the button colour.
		isAuto = (mode == 0);
		TouchAutoButton ();
	}
	#endregion

	#region 攻撃目標が死んだ場合
	/// <summary>
	/// イベント：ターゲットが死んだ場合
	/// </summary>
	/// <param name="_monster">Monster.</param>
	public override void DeadEnemy(MonsterBase _monster)
	{
		// Each kill is worth EXTRA_FOOD_BASE plus EXTRA_FOOD_ADD for every full EXTRA_FOOD_COUNT
		// kills made before it, using integer division. The count goes up after scoring, so the
		// first kill uses 0. For example, if the count were 5, kills 1–5 would earn the base and
		// kills 6–10 would earn base plus ADD.
		if(type == ExtraType.Food) {
			if(!isEnd) {
				//スコア追加
				score += Define.EXTRA_FOOD_BASE + destroyCount / Define.EXTRA_FOOD_COUNT * Define.EXTRA_FOOD_ADD;
				pointText.text = score.ToString();
				destroyCount ++;
			}
		}

		base.DeadEnemy (_monster);

		// The count also drops after the battle has ended. FinishBattle returns at once if isEnd
		// is already set.
		enemyCount --;
		if(enemyCount <= 0) {
			FinishBattle(true);
		}
	}
	#endregion

	
	#region ボス戦演出
	/// <summary>
	/// ボス死亡時演出開始
	/// </summary>
	/// <param name="_mb">Mb.</param>
	public override void StartDeadBoss(MonsterBase _mb)
	{
	}

	/// <summary>
	/// ボス死亡時処理終了処理
	/// </summary>
	public override void FinishDeadBoss()
	{
	}
	#endregion


	#region 終了処理
	/// <summary>
	/// Finishs the battle.
	/// </summary>
	/// <param name="_playerWin">If set to <c>true</c> _player win.</param>
	protected override void FinishBattle(bool _playerWin)
	{
		// Whichever of FinishBattle or TimeUp runs first sets isEnd, and the other then does
		// nothing.
		if (isEnd) {
			return;
		}

		isEnd = true;
		for (int i = 0, max = playerMonster.Length; i < max; i++) {
			// Inactive monsters are skipped. Players receive _playerWin and enemies receive the
			// opposite.
			if(playerMonster[i].gameObject.activeSelf) {
				playerMonster [i].EndBattle (_playerWin);
			}
		}
		
		for (int i = 0, max = enemyList.Count; i < max; i++) {
			for(int j = 0, max2 = enemyList[i].monsters.Length; j < max2; j++) {
				if(enemyList[i].monsters[j].gameObject.activeSelf) {
					enemyList [i].monsters [j].EndBattle (!_playerWin);
				}
			}
		}
		
		if (_playerWin) {
			clear.SetActive(true);
		}
		else {
			gameOver.SetActive(true);
		}
	}
	
	[SerializeField]
	private GameObject clear;
	[SerializeField]
	private GameObject gameOver;
	[SerializeField]
	private GameObject timeUp;
	
	/// <summary>
	/// 時間制限
	/// </summary>
	protected override void TimeUp()
	{
		if(isEnd) {
			return;
		}
		isEnd = true;
		
		timeUp.SetActive(true);
	}

	public void OpenResult()
	{
		// Damage is read from every player monster, including dead ones. Only the living ones
		// count as survivors.
		int[] damage = new int[playerMonster.Length];
		int survive = 0;

		for (int i = 0, max = playerMonster.Length; i < max; i++) {
			damage [i] = playerMonster [i].DamageAggregate;
			if (!playerMonster [i].isDead) {
				survive ++;
			}
		}

		// Sets the time scale back to normal speed before the dialog starts its timed animations.
		Time.timeScale = 1.0f;

		int point = 0;
		if(type == ExtraType.Coin) {
			point = damageTotal;
		}
		else if(type == ExtraType.Food) {
			point = score;
		}
		// timeLimit still includes the extra second that CreateMonster added.
		erd.SetInfo (point, survive, damage, (int)timeLimit);
	}
	#endregion

	#region 操作ボタン
	/// <summary>
	/// Touchs the controll button.
	/// </summary>
	public void TouchControllButton()
	{
		if(isEnd) {
			return;
		}

		//選択されているモンスターを削除
		selectMonster.isSelected = false;
		qmis [controllIdx].SetControll (false);

		//次の対象を検索
		while (true) {
			// Moves to the next index and wraps around. The loop only exits when it finds a unit
			// that is alive and active, so it needs at least one such unit.
			controllIdx = (controllIdx + 1 + playerMonster.Length) % playerMonster.Length;
			//対象のモンスターが死んでいないならば処理終了
			if (!playerMonster [controllIdx].isDead && playerMonster[controllIdx].gameObject.activeSelf) {
				selectMonster = playerMonster [controllIdx];
				selectMonster.isSelected = true;
				qmis [controllIdx].SetControll (true);
				break;
			}
		}

	}

	/// <summary>
	/// Touchs the auto button.
	/// </summary>
	public void TouchAutoButton()
	{
		isAuto = !isAuto;
		PlayerPrefs.SetInt("AutoMode", isAuto ? 1 : 0);
		// The button turns grey while auto is on and white while it is off. The pref stores 1 for
		// auto.
		autoButton.color = isAuto ? new Color(0.4f, 0.4f, 0.4f) : Color.white;
	}
	#endregion

	//合計ダメージ
	public override void SetDamage(int _damage)
	{
		// Counts damage only in Coin mode and only before the battle ends.
		if(type == ExtraType.Coin) {
			if(!isEnd) {
				damageTotal += _damage;
				pointText.text = damageTotal.ToString();
			}
		}
	}
}
