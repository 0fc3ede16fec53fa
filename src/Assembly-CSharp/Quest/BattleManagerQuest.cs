/*
 * Sets up and runs a quest battle on top of BattleManagerBase. CreateMonster reads the current
 * quest, sizes the scrolling background, spawns the player's deck and the enemy groups (or, at
 * difficulty 3, the opponent's surviving monsters), then starts the timer and the sort coroutine.
 * During play, DeadEnemy heals the party and brings in hidden enemy groups once the groups they
 * depend on are wiped out, while the touch handlers switch the controlled monster and auto mode.
 * FinishBattle and TimeUp end the fight only once, guarded by isEnd. The wall array and enemyList
 * are kept index-aligned by enemy group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleManagerQuest : BattleManagerBase
{
    [SerializeField]
    private Image autoButton;
    [SerializeField]
    private QuestResultDialog qrd;
    [SerializeField]
    private GameObject clear;
    [SerializeField]
    private GameObject gameOver;
    [SerializeField]
    private GameObject timeUp;
    [SerializeField]
    private BossInfo bi;
    // チュートリアル用
    [SerializeField]
    private GameObject tutorialUIPrefab;
    [SerializeField]
    private GameObject tutorialResultPrefab;
    [SerializeField]
    private TutorialManagerQuest tmq;
    /// <summary>
    /// Set by SkillCharge so the tutorial only advances once per battle.
    /// </summary>
    private bool isTutorial = false;
    [SerializeField]
    private QuestHintDialog qhd;

    private static Action onVerificationBack;
    // サバイバル (対戦相手のモンスターと戦う)
    private bool isSurvival;

    /// <summary>
    /// 生成処理
    /// </summary>
    public override void CreateMonster()
    {
        // The base setup runs first; everything below writes fields it uses.
        base.CreateMonster();
        // 出撃クエスト
        MstQuestDto mQuest = null;
        // With no quest chosen, the first entry of the quest list is used.
        if (QuestManager.questDto == null)
        {
            QuestManager.questDto = CityDataManager.mstQuest.list[0];
        }
        mQuest = QuestManager.questDto;

        // Only difficulty 1 counts as normal; every other value, survival (3) included, is logged
        // as hard.
        if (mQuest.difficulty == 1)
        {
            // GoogleAnalyticsに通達
            JALNEDOR.GoogleAnalytics.LogScreen("Quest_Normal");
        }
        else
        {
            // GoogleAnalyticsに通達
            JALNEDOR.GoogleAnalytics.LogScreen("Quest_Hard");
        }

        // 背景部分の生成
        nearField.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Bg/Quest/bg_q_" + mQuest.bg1.ToString() + "_1");
        // Each layer's sprite name is built from its own bg number plus the layer suffix 1 to 4.
        battleField.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Bg/Quest/bg_q_" + mQuest.bg2.ToString() + "_2");
        farField1.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Bg/Quest/bg_q_" + mQuest.bg3.ToString() + "_3");
        farField2.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Bg/Quest/bg_q_" + mQuest.bg4.ToString() + "_4");
        nearRect = nearField.GetComponent<RectTransform>();
        far1Rect = farField1.GetComponent<RectTransform>();
        far2Rect = farField2.GetComponent<RectTransform>();
        // The far, far-alt and battle layers are as wide as the quest distance; the near layer is
        // 1.5 times wider, so at distance 2000 it is 3000 wide.
        far2Rect.sizeDelta = new Vector2(mQuest.distance, far2Rect.sizeDelta.y);
        far1Rect.sizeDelta = new Vector2(mQuest.distance, far1Rect.sizeDelta.y);
        RectTransform rtb = battleField.GetComponent<RectTransform>();
        rtb.sizeDelta = new Vector2(mQuest.distance, rtb.sizeDelta.y);
        nearRect.sizeDelta = new Vector2(mQuest.distance * 1.5f, nearRect.sizeDelta.y);
        // The starting y positions are kept so the layers can be moved relative to them later.
        nearRectPosY = nearRect.anchoredPosition.y;
        far1RectPosY = far1Rect.anchoredPosition.y;
        far2RectPosY = far2Rect.anchoredPosition.y;
        isEnd = false;

        cameraSizeBase = 4.45f;
        fieldX = mQuest.distance;
        // Half of the 4.45 base camera size, so 2.225.
        zoomChangeOld = cameraSizeBase * 0.5f;

        // クエスト進行中QMIを消しておく
        for (int i = 0, max = qmis.Length; i < max; ++i)
        {
            // All info panels start hidden; only those matching a spawned unit are shown again
            // below.
            qmis[i].gameObject.SetActive(false);
        }

        // ユーザー編成情報の生成 (サバイバルはサバイバルデッキの倒れていないモンスター)
        isSurvival = mQuest.difficulty == 3;
        List<TblUnitDto> lUnitDto = new List<TblUnitDto>();
        TblDeckDto tmpTblDeckDto = CityDataManager.LoadTblDeckFromDeckId(isSurvival ? Define.SURVIVAL_DECK : Define.QUEST_DECK);
        for (int i = 0, max = tmpTblDeckDto.unitId.Length; i < max; ++i)
        {
            TblUnitDto tmpTblUnitDto = CityDataManager.LoadTblUnitFromId(tmpTblDeckDto.unitId[i]);
            if (tmpTblUnitDto != null && (!isSurvival || tmpTblUnitDto.currentHp > 0))
            {
                lUnitDto.Add(tmpTblUnitDto);
            }
        }

        // The array is sized to the units that passed the filter, so index i is a compacted
        // position and also picks qmis[i].
        playerMonster = new MonsterBase[lUnitDto.Count];

        int? tmpMaxRange = null;
        for (int i = 0, max = lUnitDto.Count; i < max; ++i)
        {
            GameObject go = UnityEngine.Object.Instantiate(monsterPrefab);
            go.transform.SetParent(fieldParent.transform, false);
            MstUnitDto tmpUdb = CityDataManager.LoadMstUnitFromId(lUnitDto[i].unitId);
            MstUnitBaseDto tmpUbd = CityDataManager.LoadMstUnitBaseFromId(tmpUdb.unitBaseId);
            // Keeps the smallest range in the party; ranges 3, 1 and 5 give 1.
            if(tmpMaxRange == null || (tmpMaxRange != null && tmpUbd.range < tmpMaxRange.Value))
            {
                tmpMaxRange = tmpUbd.range;
            }
            playerMonster[i] = AddComponentMonster(go, tmpUbd.scriptId);
            qmis[i].gameObject.SetActive(true);
            qmis[i].SetControll(false);
            // 各モンスターの情報設定
            playerMonster[i].SetInfoPlayer(lUnitDto[i], i, qmis[i], this, ssibp, damageArea);
            playerMonster[i].SetVisible(true);
        }
        // Value is read without a check, so at least one unit must have loaded.
        ForefrontPlayer = tmpMaxRange.Value;
        SetFormation(true, playerMonster, 0, 150);
        // The first unit starts as the controlled monster, and its panel is the only one marked
        // for control.
        selectMonster = playerMonster[0];
        qmis[0].SetControll(true);
        selectMonster.isSelected = true;
        targetMonster = null;

        // クエストに設定された編成情報
        MstQuestDataDto[] lQuestDatas = CityDataManager.LoadMstQuestDataFromGroupId(mQuest.dataGroupId);

        // 敵生成 (サバイバルはクエストの敵ではなく対戦相手)
        List<MstQuestEnemyDto[]> lMstQuestEnemyDtos = new List<MstQuestEnemyDto[]>();
        // Enemies are grouped by their order value. The loop runs up to the order of the last
        // entry after sorting, and orders with no enemies are skipped, so group indexes stay
        // contiguous and line up with the quest data rows by position. In survival the upper bound
        // is -1, so no groups are built.
        List<MstQuestEnemyDto> mqeds = CityDataManager.LoadMstQuestEnemyFromQuestId(mQuest.id);
        mqeds.Sort(MstQuestEnemyDto.Compare);
        for (int j = 0, max = isSurvival ? -1 : mqeds[mqeds.Count - 1].order; j <= max; ++j)
        {
            bool add = false;
            List<MstQuestEnemyDto> tmp = new List<MstQuestEnemyDto>();
            for (int i = 0, count = mqeds.Count; i < count; ++i)
            {
                if (mqeds[i].order == j)
                {
                    tmp.Add(mqeds[i]);
                    add = true;
                }
            }
            if (add)
            {
                lMstQuestEnemyDtos.Add(tmp.ToArray());
            }
        }

        // チュートリアル用
        GameObject tutorial = null;
        // While the tutorial overlay is shown, time is frozen; clicking the overlay destroys it
        // and restores normal speed.
        if (TutorialManagerBase.isTutorial)
        {
            tutorial = UnityEngine.Object.Instantiate(tutorialUIPrefab);
            tutorial.transform.SetParent(bi.transform.parent, false);
            Time.timeScale = 0.0f;
            tutorial.GetComponent<Button>().onClick.AddListener(() =>
            {
                UnityEngine.Object.DestroyObject(tutorial);
                Time.timeScale = 1.0f;
            }
            );
            // A second tutorial object is created hidden and handed to the result dialog for it to
            // show later.
            var tutorialUI = UnityEngine.Object.Instantiate(tutorialResultPrefab);
            tutorialUI.transform.SetParent(bi.transform.parent, false);
            tutorialUI.SetActive(false);
            tutorialUI.GetComponent<Button>().onClick.AddListener(() =>
            {
                UnityEngine.Object.DestroyObject(tutorialUI);
            }
            );
            // ResultDialogにResultチュートリアルをセット
            qrd.SetTutorialObject(tutorialUI);
        }

        // 各敵の出現
        wall = new float[lMstQuestEnemyDtos.Count + 1];
        // Every group holds at least one enemy, so the forefront below always gets a value.
        for (int formationId = 0, countFormation = lMstQuestEnemyDtos.Count; formationId < countFormation; ++formationId)
        {
            MonsterBase[] i_enemies = new MonsterBase[lMstQuestEnemyDtos[formationId].Length];

            int? forefront = null;
            for (int i = 0, count2 = lMstQuestEnemyDtos[formationId].Length; i < count2; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(monsterPrefab);
                go.transform.SetParent(fieldParent.transform, false);
                // All enemies of a group spawn at that group's x and y from the quest data.
                go.transform.SetLocalPosition(lQuestDatas[formationId].x, lQuestDatas[formationId].y, 0);

                // 敵情報の設定
                MstEnemyDto eed = CityDataManager.LoadMstEnemyFromId(lMstQuestEnemyDtos[formationId][i].enemyId);
                MstUnitBaseDto umbDt = CityDataManager.LoadMstUnitBaseFromId(eed.unitBaseId);
                if (forefront == null || (forefront != null && umbDt.range < forefront.Value))
                {
                    forefront = umbDt.range;
                }
                i_enemies[i] = AddComponentMonster(go, umbDt.scriptId);
                i_enemies[i].SetInfoEnemy(eed, lMstQuestEnemyDtos[formationId][i], formationId, i, this, ssibp, damageArea);
                // Groups whose visibleFlag is not 1 start hidden and out of battle until DeadEnemy
                // releases them.
                i_enemies[i].SetVisible(lQuestDatas[formationId].visibleFlag == 1);

                // ボスの場合の設定
                if (lMstQuestEnemyDtos[formationId][i].bossFlag == 1)
                {
                    bi.SetInfo(umbDt, lMstQuestEnemyDtos[formationId][i]);
                    // The tutorial overlay has its own boss panel, filled with the boss's computed
                    // HP so the numbers show while time is frozen.
                    if(tutorial != null)
                    {
                        MonsterStatus ms = CityDataManager.GetEnemyStatus(lMstQuestEnemyDtos[formationId][i].enemyId, lMstQuestEnemyDtos[formationId][i].enemyLevel, lMstQuestEnemyDtos[formationId][i].rare, lMstQuestEnemyDtos[formationId][i].currentClass);
                        BossInfo tbi = tutorial.GetComponentsInChildren<BossInfo>(true)[0];
                        tbi.SetInfo(umbDt, lMstQuestEnemyDtos[formationId][i]);
                        tbi.UpdateInfo(ms.Hp, ms.HpMax);
                    }
                }
            }

            // 敵編成組への格納
            MonsterGroup monsterGroup;
            // MonsterGroup is a struct that is filled field by field and then copied into
            // enemyList.
            monsterGroup.monsters = i_enemies;
            monsterGroup.isBattle = lQuestDatas[formationId].visibleFlag == 1;
            monsterGroup.mqdd = lQuestDatas[formationId];
            monsterGroup.isDestruction = false;
            monsterGroup.forefront = forefront.Value;

            enemyList.Add(monsterGroup);

            // wall has one entry per group plus a final entry at the quest distance.
            wall[formationId] = lQuestDatas[formationId].wall;

            if (lQuestDatas[formationId].visibleFlag == 1)
            {
                SetFormation(false, enemyList[formationId].monsters, lQuestDatas[formationId].x, lQuestDatas[formationId].y);
            }
        }

        wall[lMstQuestEnemyDtos.Count] = mQuest.distance;

        if (isSurvival)
        {
            // In survival no quest groups were made, so the opponent is built from the first quest
            // data row and replaces wall.
            CreateSurvivalEnemy(lQuestDatas[0], mQuest.distance);
        }

        // 制限時間処理
        timeLimit = mQuest.timeLimit + 1;
        int questTimerFloat = (int)timeLimit - 1;
        int questMinute = (questTimerFloat % 3600) / 60;
        int questSecond = questTimerFloat % 60;
        questTimer.text = questMinute.ToString() + ":" + questSecond.ToString("D2");

        StartCoroutine(UpdateSort());
        isStartBattle = true;

        if (TutorialManagerBase.isTutorial)
        {
            // The tutorial forces auto mode on and stores it.
            PlayerPrefs.SetInt("AutoMode", 1);
            isAuto = true;
            autoButton.color = !isAuto ? Color.white : new Color(0.4f, 0.4f, 0.4f);
        }
        else
        {
            // オート状態読み込み
            int auto = PlayerPrefs.GetInt("AutoMode", 0);
            // The stored value is inverted here and inverted back by TouchAutoButton, which also
            // saves it and sets the button colour; a stored 1 ends as auto on.
            isAuto = auto == 0 ? true : false;
            TouchAutoButton();
        }
    }

    /// <summary>
    /// サバイバルの対戦相手: 倒れていないモンスターを1部隊で出す
    /// </summary>
    private void CreateSurvivalEnemy(MstQuestDataDto _mqdd, float _distance)
    {
        // Builds one group from every opponent with HP left. Enemy indexes come from
        // enemies.Count, so they stay contiguous when downed opponents are skipped.
        List<MonsterBase> enemies = new List<MonsterBase>();
        int? forefront = null;
        // The opponent list is read from a static on SurvivalReadyDialog, so that list must be
        // filled before the battle is created.
        List<TblSurvivalDto> tsdList = SurvivalReadyDialog.tsdList;
        for (int i = 0, max = tsdList.Count; i < max; ++i)
        {
            if (tsdList[i].currentHp <= 0)
            {
                continue;
            }
            GameObject go = UnityEngine.Object.Instantiate(monsterPrefab);
            go.transform.SetParent(fieldParent.transform, false);
            go.transform.SetLocalPosition(_mqdd.x, _mqdd.y, 0);
            MstUnitDto mud = CityDataManager.LoadMstUnitFromId(tsdList[i].unitId);
            MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
            if (forefront == null || mubd.range < forefront.Value)
            {
                forefront = mubd.range;
            }
            MonsterBase mb = AddComponentMonster(go, mubd.scriptId);
            mb.SetInfoEnemySurvival(tsdList[i], enemies.Count, this, ssibp, damageArea);
            mb.SetVisible(true);
            enemies.Add(mb);
        }

        MonsterGroup monsterGroup;
        monsterGroup.monsters = enemies.ToArray();
        monsterGroup.isBattle = true;
        monsterGroup.mqdd = _mqdd;
        monsterGroup.isDestruction = false;
        // Value is read without a check, so at least one opponent must still have HP.
        monsterGroup.forefront = forefront.Value;
        enemyList.Add(monsterGroup);

        // One wall for the only group and one at the far end.
        wall = new float[] { _mqdd.wall, _distance };
        SetFormation(false, monsterGroup.monsters, _mqdd.x, _mqdd.y);
    }

    /// <summary>
    /// バトルの終了
    /// </summary>
    /// <param name="_playerWin"></param>
    protected override void FinishBattle(bool _playerWin)
    {
        // すでに終了していた時は抜ける
        if (isEnd)
        {
            return;
        }

        // Restores normal speed in case the tutorial had frozen time.
        Time.timeScale = 1.0f;

        isEnd = true;

        // Only monsters still active get EndBattle. Players receive the result as given, and
        // enemies receive the opposite.
        for (int i = 0, max2 = playerMonster.Length; i < max2; ++i)
        {
            if (playerMonster[i].gameObject.activeSelf == true)
            {
                playerMonster[i].EndBattle(_playerWin);
            }
        }
        for (int j = 0, max1 = enemyList.Count; j < max1; ++j)
        {
            for (int i = 0, max2 = enemyList[j].monsters.Length; i < max2; ++i)
            {
                if (enemyList[j].monsters[i].gameObject.activeSelf == true)
                {
                    enemyList[j].monsters[i].EndBattle(!_playerWin);
                }
            }
        }

        if (true == _playerWin)
        {
            clear.SetActive(true);
        }
        else
        {
            gameOver.SetActive(true);
        }
    }
    /// <summary>
    /// Ends the battle on timeout and shows only the time-up banner; no monster gets EndBattle
    /// here.
    /// </summary>
    protected override void TimeUp()
    {
        // すでに終了していた時は抜ける
        if (isEnd)
        {
            return;
        }

        Time.timeScale = 1.0f;

        isEnd = true;

        timeUp.SetActive(true);
    }

    public void Clear()
    {
        Time.timeScale = 1.0f;

        // Collects each player unit's damage total in deck order for the result dialog, together
        // with 3 minus deadCnt and the remaining time.
        int[] tmpDamageAggregate = new int[playerMonster.Length];
        for (int i = 0, count = playerMonster.Length; i < count; ++i)
        {
            tmpDamageAggregate[i] = playerMonster[i].DamageAggregate;
        }
        qrd.SetFinish(3 - deadCnt, tmpDamageAggregate, (int)timeLimit);
    }
    public void GameOver()
    {
        int powerSum = 0;
        // Slots stay 0 when a deck unit can't be loaded. The failure is reported with the total
        // power, the remaining time and up to four unit ids, and the hint dialog opens on success.
        int[] monsterIds = new int[4];
        TblDeckDto tmpTblDeckDto = CityDataManager.LoadTblDeckFromDeckId(Define.QUEST_DECK);
        for (int i = 0, max = tmpTblDeckDto.unitId.Length; i < max; ++i)
        {
            TblUnitDto tmpTblUnitDto = CityDataManager.LoadTblUnitFromId(tmpTblDeckDto.unitId[i]);
            if (tmpTblUnitDto != null)
            {
                monsterIds[i] = tmpTblUnitDto.unitId;
                powerSum += CityDataManager.GetMonsterPowerFromUnitId(tmpTblUnitDto.unitId);
            }

        }
        Time.timeScale = 1.0f;

        Service.Execute<TblUserDtoMirror>(ServiceAuthor.Cytevel, Cytevel.QuestFailure, new int?[] { powerSum, (int)timeLimit, monsterIds[0], monsterIds[1], monsterIds[2], monsterIds[3] }, null, null, true,
                (TblUserDtoMirror r) =>
                {
                    qhd.Open();
                },
                () =>
                {
                    Debug.LogError("エラー");
                }
        );
    }

    /// <summary>
    /// Moves control to the next living, active party member, wrapping around the end: with three
    /// members, index 2 goes to (3 + 3) % 3 = 0.
    /// </summary>
    public void TouchControllButton()
    {
        if (isEnd)
        {
            return;
        }

        // The current unit is deselected before the search, so its panel loses the control mark
        // even if the same unit is picked again.
        selectMonster.isSelected = false;
        qmis[controllIdx].SetControll(false);

        while (true)
        {
            controllIdx = ((controllIdx + 1) + playerMonster.Length) % playerMonster.Length;
            if ((playerMonster[controllIdx].isDead == false) && (playerMonster[controllIdx].gameObject.activeSelf == true))
            {
                selectMonster = playerMonster[controllIdx];
                selectMonster.isSelected = true;
                qmis[controllIdx].SetControll(true);
                break;
            }
        }
    }

    /// <summary>
    /// モンスターの死亡
    /// </summary>
    /// <param name="_monster"></param>
    public override void DeadEnemy(MonsterBase _monster)
    {
        if (_monster == targetMonster)
        {
            DeleteMarker();
        }

        // While the battle runs, each enemy death calls SetLifeRecoveryFromRate(2) on every living
        // party member.
        if (!isEnd)
        {
            for (int i = 0, max2 = playerMonster.Length; i < max2; ++i)
            {
                if (playerMonster[i].isDead == false)
                {
                    playerMonster[i].SetLifeRecoveryFromRate(2);
                }
            }
        }

        bool allDead = true;
        for (int i = 0, max = enemyList[_monster.formationId].monsters.Length; i < max; ++i)
        {
            if (enemyList[_monster.formationId].monsters[i].isDead == false)
            {
                allDead = false;
                break;
            }
        }
        // In survival, wiping out the single opponent group wins the battle.
        if (allDead && isSurvival)
        {
            // サバイバルは対戦相手が全滅したら勝ち
            FinishBattle(true);
        }
        else if (allDead)
        {
            // The group is copied out, changed and written back, because a struct read from the
            // list is a copy. Its wall is set to -1.
            MonsterGroup tmpMonsterGroup = enemyList[_monster.formationId];
            tmpMonsterGroup.isDestruction = true;
            enemyList[_monster.formationId] = tmpMonsterGroup;
            wall[_monster.formationId] = -1;

            for (int i = 0, max = enemyList.Count; i < max; ++i)
            {
                // Each group still out of battle lists, in releaseId, the 1-based numbers of
                // groups it waits for. It joins the battle once every listed group is destroyed;
                // with "1,2", groups 0 and 1 must both be wiped out. Numbers outside the list are
                // ignored.
                if (enemyList[i].isBattle == false)
                {
                    int[] releaseIds = CityDataManager.StringToIntArray(enemyList[i].mqdd.releaseId, ',');
                    bool isRelease = true;
                    for (int j = 0, jMax = releaseIds.Length; j < jMax; ++j)
                    {
                        if (releaseIds[j] - 1 < 0 || releaseIds[j] - 1 >= enemyList.Count)
                        {
                            continue;
                        }
                        if (enemyList[releaseIds[j] - 1].isDestruction == false)
                        {
                            isRelease = false;
                            break;
                        }
                    }
                    if (isRelease == true)
                    {
                        MonsterGroup tmpMonsterGroup2 = enemyList[i];
                        tmpMonsterGroup2.isBattle = true;
                        enemyList[i] = tmpMonsterGroup2;
                        SetFormation(false, enemyList[i].monsters, enemyList[i].mqdd.x, enemyList[i].mqdd.y);
                        // The arrow points toward the side where the released group stands,
                        // relative to the controlled monster. It is turned off and on so its
                        // appearance restarts even when it is already shown.
                        if (selectMonster.transform.localPosition.x < enemyList[i].mqdd.x)
                        {
                            enemyArrowR.SetActive(false);
                            enemyArrowR.SetActive(true);
                        }
                        else
                        {
                            enemyArrowL.SetActive(false);
                            enemyArrowL.SetActive(true);
                        }
                        for (int k = 0, kMax = enemyList[i].monsters.Length; k < kMax; ++k)
                        {
                            // Hidden members appear with a pooled smoke effect, and the boss panel
                            // opens if one of them is the boss.
                            if (enemyList[i].monsters[k].gameObject.activeSelf == false)
                            {
                                enemyList[i].monsters[k].SetVisible(true);
                                var go = ObjectPool.instance.GetGameObject(smokePrefab);
                                go.transform.SetParent(smokeArea.transform, false);
                                go.transform.SetPosition(enemyList[i].monsters[k].transform.position);
                                go.transform.SetLocalScale(0.5f);
                                if (enemyList[i].monsters[k].isBoss == true)
                                {
                                    bi.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches auto mode and saves it. The button turns grey while auto is on and white while it
    /// is off, and the tutorial keeps it locked.
    /// </summary>
    public void TouchAutoButton()
    {
        // チュートリアル中はオートにしない
        if (TutorialManagerBase.isTutorial)
        {
            return;
        }
        isAuto = !isAuto;
        PlayerPrefs.SetInt("AutoMode", isAuto ? 1 : 0);
        autoButton.color = !isAuto ? Color.white : new Color(0.4f, 0.4f, 0.4f);
    }

    public override void UpdateBoss(MonsterBase _mb)
    {
        // Passes the boss's current and maximum HP to the boss panel.
        bi.UpdateInfo(_mb.status.Hp, _mb.status.HpMax);
    }
    public override void SkillCharge()
    {
        // チュートリアルチャージしたら消す
        if (TutorialManagerBase.isTutorial && isTutorial == false)
        {
            isTutorial = true;
            tmq.SetIdx(1);
        }
    }
}
