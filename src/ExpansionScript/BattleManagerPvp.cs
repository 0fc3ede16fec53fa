/*
 * Sets up and runs the arena PvP battle on top of the shared battle manager: CreateMonster builds
 * both sides from the stored PvP deck and the enemy unit list, sizes the arena backgrounds, starts
 * a 120-second timer and enables auto play. The base class's flow calls the overrides here as
 * monsters die, when one side is wiped out or when time runs out. The shared isEnd flag makes
 * FinishBattle and TimeUp run only once. GameOver later sends _playerWin and both monster arrays
 * to the result dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleManagerPvp : BattleManagerBase
{
    #region Define
    /// <summary>
    /// Width in UI units given to the battle field, both far layers and the single wall; the near
    /// layer is set wider, to 3000.
    /// </summary>
    const float Size = 2000;
    const float TimeLimit = 120f;
    #endregion //Define

    #region SerializeField field
    [SerializeField]
    private Image autoButton;
    [SerializeField]
    private PvpResultDialog srd;

    [SerializeField]
    private GameObject clear;
    [SerializeField]
    private GameObject gameOver;
    [SerializeField]
    private GameObject timeUp;
    #endregion

    #region field
    /// <summary>
    /// Stays false unless FinishBattle(true) ran, so a battle that ends by TimeUp is reported to
    /// the result dialog as a loss.
    /// </summary>
    private bool _playerWin = false;
    
    #endregion

    public override void CreateMonster()
    {
        base.CreateMonster();

        // The loading overlay is removed only after base.CreateMonster has run, so it stays up
        // during the shared setup.
        LoadingServiceCanvas.Destroy();

        nearField.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Bg/Arena/bg_arena_1", string.Empty);
        battleField.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Bg/Arena/bg_arena_2", string.Empty);
        nearRect = nearField.GetComponent<RectTransform>();
        far1Rect = farField1.GetComponent<RectTransform>();
        far2Rect = farField2.GetComponent<RectTransform>();
        far2Rect.sizeDelta = new Vector2(Size, far2Rect.sizeDelta.y);
        far1Rect.sizeDelta = new Vector2(Size, far1Rect.sizeDelta.y);

        RectTransform fieldRect = battleField.GetComponent<RectTransform>();
        fieldRect.sizeDelta = new Vector2(Size, fieldRect.sizeDelta.y);
        nearRect.sizeDelta = new Vector2(3000, nearRect.sizeDelta.y);

        // The starting Y positions of the layers are stored after the resize, presumably as the
        // baselines the base class scrolls from.
        nearRectPosY = nearRect.anchoredPosition.y;
        far1RectPosY = far1Rect.anchoredPosition.y;
        far2RectPosY = far2Rect.anchoredPosition.y;
        isEnd = false;
        cameraSizeBase = 4.45f;
        fieldX = Size;
        zoomChangeOld = cameraSizeBase * 0.5f;

        // Every info panel is hidden first; the player loop below re-enables one per unit, so
        // panels beyond the deck size stay hidden.
        for (int i = 0, iMax = qmis.Length; i < iMax; i++)
        {
            qmis[i].gameObject.SetActive(false);
        }

        // Deck slots whose unit cannot be loaded are dropped, so playerMonster can be shorter than
        // pvpDeck.unitId and its indexes follow the compacted list.
        var tblUnitDtoList = new System.Collections.Generic.List<TblUnitDto>();
        var pvpDeck = CityDataManager.LoadTblDeckFromDeckId(Define.PVP_DECK);
        for (int i = 0, iMax = pvpDeck.unitId.Length; i < iMax; i++)
        {
            var tblUnit = CityDataManager.LoadTblUnitFromId(pvpDeck.unitId[i]);
            if (tblUnit != null)
            {
                tblUnitDtoList.Add(tblUnit);
            }
        }
        playerMonster = new MonsterBase[tblUnitDtoList.Count];
        // Despite its name, this ends up holding the smallest range, because it is replaced only
        // when a unit's range is lower. For example, ranges 4, 2 and 6 leave 2.
        int? maxRange = null;
        for (int playerMonsterLength = tblUnitDtoList.Count, i = 0; i < playerMonsterLength; i++)
        {
            var monster = Instantiate(monsterPrefab);
            monster.transform.SetParent(fieldParent.transform, false);
            var mstUnitDto = CityDataManager.LoadMstUnitFromId(tblUnitDtoList[i].unitId);
            var mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
            if (!maxRange.HasValue || (maxRange.HasValue && mstUnitBaseDto.range < maxRange.Value))
            {
                maxRange = mstUnitBaseDto.range;
            }
            playerMonster[i] = AddComponentMonster(monster, mstUnitBaseDto.scriptId);
            // qmis is indexed by the player index, so it needs at least as many entries as there
            // are loaded units.
            qmis[i].gameObject.SetActive(true);
            qmis[i].SetControll(false);
            playerMonster[i].SetInfoPlayerPvp(tblUnitDtoList[i], i, qmis[i], this, ssibp, damageArea);
            playerMonster[i].SetVisible(true);
        }

        // Needs at least one loaded unit, because maxRange.Value is read without a check.
        ForefrontPlayer = maxRange.Value;

        // The first unit starts as the controlled one. This matches controllIdx only if that index
        // starts at 0.
        qmis[0].SetControll(true);
        SetFormation(true, playerMonster, 0, TimeLimit);
        selectMonster = playerMonster[0];
        selectMonster.isSelected = true;
        targetMonster = null;

        wall = new float[1];

        var enemyMonsterList = new System.Collections.Generic.List<MonsterBase>();
        var enemyTblUnitDtoList = PvpDialog.EnemyTblUnitDtoList;
        maxRange = null;
        // Null enemy slots are skipped but i still advances, so SetInfoEnemyPvp gets the original
        // slot index while enemyMonsterList stays compacted.
        for (int enemyTblUnitDtoListLength = enemyTblUnitDtoList.Count, i = 0; i < enemyTblUnitDtoListLength; i++)
        {
            if (enemyTblUnitDtoList[i] == null) { continue; }
            var monster = Instantiate(monsterPrefab);
            monster.transform.SetParent(fieldParent.transform, false);
            monster.transform.SetLocalPosition(730, 50, 0);
            var mstUnitDto = CityDataManager.LoadMstUnitFromId(enemyTblUnitDtoList[i].unitId);
            var mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
            if (!maxRange.HasValue || (maxRange.HasValue && mstUnitBaseDto.range < maxRange.Value))
            {
                maxRange = mstUnitBaseDto.range;
            }
            var monsterBase = AddComponentMonster(monster, mstUnitBaseDto.scriptId);
            monsterBase.SetInfoEnemyPvp(enemyTblUnitDtoList[i], i, this, ssibp, damageArea, PvpDialog.EnemyTblItemDtoList);
            monsterBase.SetVisible(true);
            enemyMonsterList.Add(monsterBase);
        }

        var monsterGroup = new MonsterGroup();
        monsterGroup.monsters = enemyMonsterList.ToArray();
        monsterGroup.isBattle = true;
        monsterGroup.mqdd = null;
        monsterGroup.isDestruction = false;
        // Needs at least one non-null enemy, because maxRange.Value is read without a check.
        monsterGroup.forefront = maxRange.Value;
        enemyList.Add(monsterGroup);

        SetFormation(false, enemyList[0].monsters, 830f, TimeLimit);

        wall[0] = Size;

        // One extra second is stored, and the label shows timeLimit − 1. With 120, minute = 120 %
        // 3600 / 60 = 2 and second = 0, which displays "2:00".
        timeLimit = TimeLimit + 1;
        int minute = (int)(timeLimit - 1) % 3600 / 60;
        int second = (int)(timeLimit - 1) % 60;
        questTimer.text = minute + ":" + second.ToString("D2");

        StartCoroutine(UpdateSort());

        isStartBattle = true;
        // Auto mode is switched on at the start of every battle, whatever was last saved under
        // "AutoMode".
        isAuto = true;
    }

    /// <summary>
    /// The parameter shadows the field, so this.* is needed to store the result. The isEnd guard
    /// makes a second call, or a call after TimeUp, do nothing.
    /// </summary>
    protected override void FinishBattle(bool _playerWin)
    {
        if (isEnd)
        {
            return;
        }
        isEnd = true;
        this._playerWin = _playerWin;

        for (int i = 0, iMax = playerMonster.Length; i < iMax; i++)
        {
            if (playerMonster[i].gameObject.activeSelf)
            {
                playerMonster[i].EndBattle(_playerWin);
            }
        }
        // Enemies get the opposite result, so each side plays its own win or lose ending. Inactive
        // monsters are skipped.
        for (int enemyListLength = enemyList.Count, i = 0; i < enemyListLength; i++)
        {
            for (int j = 0, jMax = enemyList[i].monsters.Length; j < jMax; j++)
            {
                if (enemyList[i].monsters[j].gameObject.activeSelf)
                {
                    enemyList[i].monsters[j].EndBattle(!_playerWin);
                }
            }
        }

        if (_playerWin)
        {
            clear.SetActive(true);
        }
        else
        {
            gameOver.SetActive(true);
        }
    }

    /// <summary>
    /// Only shows the time-up banner. EndBattle is not called on any monster, and _playerWin keeps
    /// its value.
    /// </summary>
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
    /// Delegates to GameOver, so the win and loss paths send the result the same way.
    /// </summary>
    public void Clear()
    {
        GameOver();
    }

    public void GameOver()
    {
        srd.SetInfo(_playerWin, playerMonster, enemyList[0].monsters);
    }

    /// <summary>
    /// Takes the smallest Range among the living members of the dead monster's group. If it is
    /// larger than the group's current forefront, the forefront is raised to it. For example,
    /// living ranges 5 and 3 with forefront 2 give forefront 3. If no member is alive,
    /// isFinishBattle is set instead.
    /// </summary>
    public override void StartDeadEnemy(MonsterBase _monster)
    {
        int? frontPos = null;
        for (int i = 0, iMax = enemyList[_monster.formationId].monsters.Length; i < iMax; i++)
        {
            if (enemyList[_monster.formationId].monsters[i].isDead)
            {
                continue;
            }
            if (frontPos.HasValue)
            {
                if (frontPos.HasValue && enemyList[_monster.formationId].monsters[i].status.Range >= frontPos.Value)
                {
                    continue;
                }
            }
            frontPos = enemyList[_monster.formationId].monsters[i].status.Range;
        }
        if (frontPos.HasValue)
        {
            if (frontPos.HasValue && frontPos.Value > enemyList[_monster.formationId].forefront)
            {
                // The group is copied out, changed and stored back, so the new forefront reaches
                // the list even if MonsterGroup is a struct.
                var monsterGroup = enemyList[_monster.formationId];
                monsterGroup.forefront = frontPos.Value;
                enemyList[_monster.formationId] = monsterGroup;
            }
        }
        else
        {
            isFinishBattle = true;
        }
    }

    /// <summary>
    /// Only the dead monster's own group is checked. When every member of it is dead, the player
    /// wins.
    /// </summary>
    public override void DeadEnemy(MonsterBase _monster)
    {
        if (_monster == targetMonster)
        {
            DeleteMarker();
        }
        bool type = true;
        for (int i = 0, iMax = enemyList[_monster.formationId].monsters.Length; i < iMax; i++)
        {
            if (!enemyList[_monster.formationId].monsters[i].isDead)
            {
                type = false;
                break;
            }
        }
        if (type)
        {
            FinishBattle(true);
        }
    }

    /// <summary>
    /// Moves control to the next living, active player monster, wrapping around. For example, with
    /// 3 units and controllIdx 2 the next index is (2+1+3)%3 = 0. The loop never ends if no unit
    /// qualifies, so at least one must be alive and active. The current unit can be picked again
    /// after a full wrap.
    /// </summary>
    public void TouchControllButton()
    {
        if (isEnd)
        {
            return;
        }
        selectMonster.isSelected = false;
        qmis[controllIdx].SetControll(false);
        while (true)
        {
            controllIdx = (controllIdx + 1 + playerMonster.Length) % playerMonster.Length;
            if (!playerMonster[controllIdx].isDead && playerMonster[controllIdx].gameObject.activeSelf)
            {
                selectMonster = playerMonster[controllIdx];
                selectMonster.isSelected = true;
                qmis[controllIdx].SetControll(true);
                break;
            }
        }
    }

    public void TouchAutoButton()
    {
        isAuto = !isAuto;
        // The choice is saved, but CreateMonster sets isAuto to true anyway at the next battle
        // start.
        PlayerPrefs.SetInt("AutoMode", isAuto ? 1 : 0);

        // The button is dimmed to grey while auto is on and white while it is off.
        autoButton.color = !isAuto ? Color.white : new Color(0.4f, 0.4f, 0.4f);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // Runs after the base update, so whatever camera movement that applied, the camera's
        // vertical position stays at 0.
        fieldCamera.transform.SetLocalPositionY(0);
    }

}
