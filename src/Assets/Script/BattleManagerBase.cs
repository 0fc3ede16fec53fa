/*
 * Runs a side-view quest battle between a player squad and enemy groups, and drives its camera,
 * timer, target marker, dimming and sound cues. Per-frame work is split in two: Update runs the
 * three-second opening and then the countdown, and LateUpdate moves the camera, applies any skill
 * zoom and then shifts the background layers to match the final camera position. Monster death
 * callbacks update per-group state in enemyList, move the forefront values, deploy enemy groups
 * once the groups they wait on are destroyed, and end the battle. The wall array, indexed by
 * group, caps how far right the camera may scroll. A group's cap is set to -1 once the group is
 * destroyed, so the camera code skips it.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;


public class BattleManagerBase : MonoBehaviour
{
    [SerializeField] protected GameObject fieldParent;
    [SerializeField] protected GameObject monsterPrefab;
    [SerializeField] protected Camera fieldCamera;
    protected float cameraSizeBase;

    /// <summary>
    /// Per-enemy-group state. It is a struct, so every change to an element of enemyList is made on
    /// a copy that is then written back. mqdd supplies the group's base x and y and its
    /// comma-separated release ids. isBattle means the group has been deployed, isDestruction means
    /// all its members are dead, and forefront only ever grows.
    /// </summary>
    public struct MonsterGroup
    {
        public MonsterBase[] monsters;
        public MstQuestDataDto mqdd;
        public bool isBattle;
        public bool isDestruction;
        public int forefront;
    }

    /// <summary>
    /// Multiplier on cameraSizeBase that the opening zoom eases toward.
    /// </summary>
    protected float zoomRate = 1f;
    /// <summary>
    /// Camera size at the start of the current zoom, and the starting point for both the opening
    /// zoom and the skill zoom.
    /// </summary>
    protected float zoomChangeOld = 1f;
    protected float startZoomCount = 0f;
    /// <summary>
    /// While non-null, this is invoked each LateUpdate. It holds UpdateSkillZoom during a skill
    /// zoom and clears itself when the zoom ends.
    /// </summary>
    protected Action skillZoom;
    protected MonsterBase zoomMonster;
    protected float skillZoomCount = 0f;
    /// <summary>
    /// Camera position when the skill zoom began; the zoom-in eases away from it.
    /// </summary>
    protected Vector3 startPosition; //baseCameraPosition
    /// <summary>
    /// Clamped follow position computed by UpdateCamera each frame; the skill zoom eases back to
    /// it.
    /// </summary>
    protected Vector3 basePosition;

    public float fieldX { get; protected set; }
    /// <summary>
    /// Vertical band that units and the target marker are clamped into, from 75 up to 250 in
    /// field-local units.
    /// </summary>
    public float fieldMaxY { get { return 250.0f; } }
    public float fieldMinY { get { return 75.0f; } }
    /// <summary>
    /// Full skill zoom length in seconds of scaled time. It is also the delay before a dim ends.
    /// </summary>
    protected float skillZoomTime { get { return 1.0f; } }

    protected MonsterBase selectMonster;
    /// <summary>
    /// Index into playerMonster of the unit the player controls, updated when the selected unit
    /// dies.
    /// </summary>
    protected int controllIdx;
    protected MonsterBase[] playerMonster;
    /// <summary>
    /// Per-unit offset from the formation base, indexed by formationNo and filled by SetFormation
    /// for the player side.
    /// </summary>
    protected Vector2[] formations;
    [SerializeField] protected QuestMonsterIcon[] qmis;
    /// <summary>
    /// Seconds elapsed in the opening phase; Update stops moving units forward once it passes 3.
    /// </summary>
    protected float startCount;

    protected List<MonsterGroup> enemyList = new List<MonsterGroup>();
    protected int deadCnt;
    /// <summary>
    /// Right-hand camera limit for each enemy group, indexed by formationId. A negative value means
    /// the group is destroyed and no longer limits anything.
    /// </summary>
    protected float[] wall;

    [SerializeField] protected SortSiblingIndexByPositionY ssibp;

    [SerializeField] protected PauseDialog pd;

    public GameObject targetMarker;

    [SerializeField] protected Text questTimer;
    [HideInInspector] public float timeLimit;

    [SerializeField] protected Image nearField;
    protected RectTransform nearRect;
    protected float nearRectPosY;
    [SerializeField] protected Image farField1;
    protected RectTransform far1Rect;
    protected float far1RectPosY;
    [SerializeField] protected Image farField2;
    protected RectTransform far2Rect;
    protected float far2RectPosY;
    [SerializeField] protected Image battleField;

    [SerializeField] protected DimManager dm;
    /// <summary>
    /// Number of overlapping dims in progress. The countdown only runs while this is zero or less.
    /// </summary>
    protected int dimCnt = 0;

    protected bool isStartBattle;
    public GameObject[] skillColliders;
    [SerializeField] protected GameObject smokePrefab;
    [SerializeField] protected GameObject smokeArea;
    [SerializeField] protected GameObject damageArea;

    [HideInInspector] public MonsterBase targetPlayer;
    [HideInInspector] public MonsterBase exdemptPlayer;
    [HideInInspector] public MonsterBase targetEnemy;
    [HideInInspector] public MonsterBase exdemptEnemy;

    [SerializeField] protected GameObject enemyArrowL;
    [SerializeField] protected GameObject enemyArrowR;

    [SerializeField] private AssetBundleAudioController assetBundleAudioControllerAttack;
    [SerializeField] private AssetBundleAudioController assetBundleAudioControllerAttackCr;
    [SerializeField] private AssetBundleAudioController assetBundleAudioControllerDamage;
    [SerializeField] private AssetBundleAudioController assetBundleAudioControllerDamageCr;
    [SerializeField] private AssetBundleAudioController assetBundleAudioControllerSkill;

    public MonsterBase SelectMonster { get { return selectMonster; } }
    public MonsterBase[] PlayerMonster { get { return playerMonster; } }
    public Vector2[] Formations { get { return formations; } }
    public int ForefrontPlayer { get; protected set; }
    public List<MonsterGroup> EnemyList { get { return enemyList; } }
    /// <summary>
    /// Returns the smallest positive entry of wall, which is the nearest live limit. For example,
    /// walls {-1, 1500, 900} give 900. At least one entry must be positive; otherwise reading Value
    /// on the empty nullable throws InvalidOperationException.
    /// </summary>
    public float Wall
    {
        get
        {
            float? wall = null;
            for (int i = 0, max = this.wall.Length; i< max; i++)
            {
                if (this.wall[i] > 0f)
                {
                    if (wall.HasValue && wall.HasValue && wall.Value <= this.wall[i])
                        continue;
                    wall = this.wall[i];
                }
            }
            return wall.Value;
        }
    }

    protected float formationX { get { return 120f; } }
    protected float formationY { get { return 10f; } }
    protected float formationEqualRangeX { get { return 40f; } }
    protected float formationEqualRangeY { get { return 40f; } }

    public bool isAuto { get; protected set; }
    public MonsterBase targetMonster { get; protected set; }
    public bool isEnd { get; protected set; }

    /// <summary>
    /// バトルが終了したか
    /// </summary>
    public bool isFinishBattle { get; protected set; }

    /// <summary>
    /// Base setup only switches auto mode on and clears the finished flag before monsters are
    /// created.
    /// </summary>
    public virtual void CreateMonster()
    {
        isAuto = true;
        isFinishBattle = false;
    }

    /// <summary>
    /// Re-sorts the sibling order forever, every 0.25 s of scaled time, so it stops while
    /// Time.timeScale is 0. It must be run with StartCoroutine and ends only when the coroutine is
    /// stopped.
    /// </summary>
    protected IEnumerator UpdateSort()
    {
        while (true)
        {
            ssibp.Sort();
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Places a side's monsters sorted by Range and then formationNo. The first monster sits at the
    /// base. A monster with the same Range as the one before it steps 40 back and 40 up from that
    /// one. Each new Range starts a new rank at base minus 120·j in x and minus 10·j in y. For
    /// example, ranges 1,1,2 from base (300,100) land at (300,100), (260,140) and (180,90).
    /// </summary>
    protected void SetFormation(bool _player, MonsterBase[] _monsters, float _baseX, float _baseY)
    {
        List<MonsterBase> list = new List<MonsterBase>(_monsters);
        if (_player)
        {
            // Only the player side records offsets. formationNo must be a distinct value in
            // 0..count-1, or the write below goes out of range or overwrites another entry.
            formations = new Vector2[list.Count];
            list.Sort(Compare);

            int j = 0;
            for (int i = 0, max = list.Count; i < max; i++)
            {
                
                if(i == 0)
                {
                    list[i].transform.SetLocalPosition(_baseX, _baseY);
                }
                else
                {
                    if(list[i].status.Range == list[i-1].status.Range)
                    {
                        list[i].transform.SetLocalPosition(list[i-1].transform.localPosition.x - formationEqualRangeX, list[i-1].transform.localPosition.y + formationEqualRangeY);
                    }
                    else
                    {
                        j++;
                        list[i].transform.SetLocalPosition(_baseX - formationX * j, _baseY - formationY * j);
                    }
                }

                formations[list[i].formationNo] = new Vector2(list[i].transform.localPosition.x - _baseX, list[i].transform.localPosition.y - _baseY);
                list[i].SetDirectionImmediate(true);
            }
        }
        else
        {
            // Enemies build their ranks away from the controlled unit. If the unit is right of the
            // enemy base, ranks extend left and face the same way as the players; otherwise they
            // extend right and face the other way.
            Vector3 myPos = selectMonster.transform.localPosition;
            Vector3 enemyBase = new Vector3(_baseX, _baseY);
            list.Sort(Compare);

            int j = 0;
            if (myPos.x > enemyBase.x)
            {
                for (int i = 0, max = list.Count; i < max; i++)
                {
                    if (i == 0)
                    {
                        list[i].transform.SetLocalPosition(_baseX, _baseY);
                    }
                    else
                    {
                        if (list[i].status.Range == list[i - 1].status.Range)
                        {
                            list[i].transform.SetLocalPosition(list[i - 1].transform.localPosition.x - formationEqualRangeX, list[i - 1].transform.localPosition.y + formationEqualRangeY);
                        }
                        else
                        {
                            j++;
                            list[i].transform.SetLocalPosition(_baseX - formationX * j, _baseY - formationY * j);
                        }
                    }

                    list[i].SetDirectionImmediate(true);
                    // Each enemy is clamped into the field after it is placed. The next same-range
                    // monster is offset from this clamped position, not from the unclamped one.
                    if (list[i].transform.localPosition.x < 0f)
                        list[i].transform.SetLocalPositionX(0f);
                    else if (list[i].transform.localPosition.x > fieldX)
                        list[i].transform.SetLocalPositionX(fieldX);
                    if (list[i].transform.localPosition.y < fieldMinY)
                        list[i].transform.SetLocalPositionY(fieldMinY);
                    else if (list[i].transform.localPosition.y > fieldMaxY)
                        list[i].transform.SetLocalPositionY(fieldMaxY);
                }
            }
            else
            {
                for (int i = 0, max = list.Count; i < max; i++)
                {
                    if (i == 0)
                    {
                        list[i].transform.SetLocalPosition(_baseX, _baseY);
                    }
                    else
                    {
                        if (list[i].status.Range == list[i - 1].status.Range)
                        {
                            list[i].transform.SetLocalPosition(list[i - 1].transform.localPosition.x + formationEqualRangeX, list[i - 1].transform.localPosition.y + formationEqualRangeY);
                        }
                        else
                        {
                            j++;
                            list[i].transform.SetLocalPosition(_baseX + formationX * j, _baseY - formationY * j);
                        }
                    }

                    list[i].SetDirectionImmediate(false);
                    if (list[i].transform.localPosition.x < 0f)
                        list[i].transform.SetLocalPositionX(0f);
                    else if (list[i].transform.localPosition.x > fieldX)
                        list[i].transform.SetLocalPositionX(fieldX);
                    if (list[i].transform.localPosition.y < fieldMinY)
                        list[i].transform.SetLocalPositionY(fieldMinY);
                    else if (list[i].transform.localPosition.y > fieldMaxY)
                        list[i].transform.SetLocalPositionY(fieldMaxY);
                }
            }
        }
    }

    /// <summary>
    /// Sort order for formations: lower Range first, and ties broken by lower formationNo. It
    /// returns 0 only when both are equal.
    /// </summary>
    protected static int Compare(MonsterBase a, MonsterBase b)
    {
        // 数が小さい方が先に来る
        if (a.status.Range < b.status.Range)
            return -1;
        else if (a.status.Range > b.status.Range)
            return 1;
        else if (a.formationNo < b.formationNo)
            return -1;
        else if (a.formationNo > b.formationNo)
            return 1;
        else
            return 0;
    }

    /// <summary>
    /// Nothing runs before the battle starts or after it ends. During the first three seconds units
    /// keep getting StartMove each frame; after that, only the countdown advances.
    /// </summary>
    protected virtual void Update()
    {
        if (isStartBattle == false || isEnd == true)
            return;

        if (startCount <= 3.0f)
        {
            startCount += Time.deltaTime;
            for (int i = 0, max = playerMonster.Length; i < max; i++)
            {
                playerMonster[i].StartMove();
                // FinishStartZoom fires on the frame startCount reaches 3. That frame still takes
                // this branch, because the check against 3.0 happens before the increment.
                if (startCount >= 3.0f)
                    FinishStartZoom();
            }
        }
        else
            UpdateTimer();
    }

    /// <summary>
    /// Tells every player and enemy monster, deployed or not, that the opening zoom is over.
    /// </summary>
    protected virtual void FinishStartZoom()
    {
        for (int i = 0, max = playerMonster.Length; i < max; i++)
            playerMonster[i].FinishStartZoom();

        for (int i = 0, max = enemyList.Count; i < max; i++)
        {
            for(int j = 0, jMax = enemyList[i].monsters.Length; j < jMax; j++)
                enemyList[i].monsters[j].FinishStartZoom();
        }
    }

    /// <summary>
    /// The order matters. The camera follow runs first, any skill zoom then overrides the camera,
    /// and the background parallax reads the final camera position last.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (isStartBattle == false)
            return;

        // The opening zoom runs until startZoomCount passes 2 seconds. Mathf.Lerp clamps t, so the
        // last frame lands exactly on the target size.
        if (startZoomCount <= 2f)
            UpdateStartZoom();

        UpdateCamera();

        if (skillZoom != null)
            skillZoom();

        UpdateField();
    }

    /// <summary>
    /// Called when [monster destroy]
    /// </summary>
    public virtual void DeadEnemy(MonsterBase _monster)
    {
        // The marker is hidden only if it was on the dead monster; a marker placed on the ground
        // stays.
        if (_monster == targetMonster)
            DeleteMarker();

        //死亡判定、部隊壊滅
        bool allDead = true;
        for (int i = 0, max = enemyList[_monster.formationId].monsters.Length; i < max; i++)
        {
            if (enemyList[_monster.formationId].monsters[i].isDead == false)
            {
                allDead = false;
                break;
            }
        }

        // Once a group is wiped out, it is flagged destroyed and its wall is set negative so the
        // camera may scroll past it. Every undeployed group is then checked for release.
        if (allDead)
        {
            MonsterGroup e = enemyList[_monster.formationId];
            e.isDestruction = true;
            // The modified copy must be written back, because the List indexer returns a copy of
            // the struct.
            enemyList[_monster.formationId] = e;
            wall[_monster.formationId] = -1f;
            for (int i = 0, max = enemyList.Count; i < max; i++)
            {
                // 出撃済みは抜けるよ！
                if (enemyList[i].isBattle)
                    continue;

                // Release ids are 1-based group indices. An id outside 0..Count-1 after
                // subtracting 1 is ignored, and the group opens only when every id in range points
                // to a destroyed group.
                int[] idxs = CityDataManager.StringToIntArray(enemyList[i].mqdd.releaseId, ',');
                bool open = true;
                for (int j = 0, jMax = idxs.Length; j < jMax; j++)
                {
                    if (idxs[j] - 1 < 0 || idxs[j] - 1 >= enemyList.Count)
                        continue;

                    if (enemyList[idxs[j] - 1].isDestruction == false)
                    {
                        open = false;
                        break;
                    }
                }

                if (open == true)
                {
                    e = enemyList[i];
                    e.isBattle = true;
                    enemyList[i] = e;
                    SetFormation(false, enemyList[i].monsters, enemyList[i].mqdd.x, enemyList[i].mqdd.y);
                    // The arrow on the side where the new group appears is turned off and on
                    // again, so its activation runs again even if it was already showing.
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

                    for (int j = 0, jMax = enemyList[i].monsters.Length; j < jMax; j++)
                    {
                        // Only hidden members are revealed, each with a pooled smoke effect at
                        // half scale at its world position.
                        if (enemyList[i].monsters[j].gameObject.activeSelf == false)
                        {
                            enemyList[i].monsters[j].SetVisible(true);

                            var smoke = ObjectPool.instance.GetGameObject(smokePrefab);
                            smoke.transform.SetParent(smokeArea.transform, false);
                            smoke.transform.SetPosition(enemyList[i].monsters[j].transform.position);
                            smoke.transform.SetLocalScale(0.5f);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Despite its name, max ends up holding the smallest Range among the group's living members.
    /// For example, living ranges 5 and 3 give 3. forefront is raised to it only if that is larger,
    /// so forefront never decreases.
    /// </summary>
    public virtual void StartDeadEnemy(MonsterBase _monster)
    {
        int? max = null;
        for (int i = 0, maxCnt = enemyList[_monster.formationId].monsters.Length; i < maxCnt; i++)
        {
            if (enemyList[_monster.formationId].monsters[i].isDead)
                continue;

            if (max.HasValue && max.HasValue && max.Value <= enemyList[_monster.formationId].monsters[i].status.Range)
                continue;

            max = enemyList[_monster.formationId].monsters[i].status.Range;
        }
        if(max.HasValue && max.HasValue && max.Value > enemyList[_monster.formationId].forefront)
        {
            MonsterGroup e = enemyList[_monster.formationId];
            e.forefront = max.Value;
            enemyList[_monster.formationId] = e;
        }
    }

    /// <summary>
    /// Same smallest-living-Range rule for the player side, kept in ForefrontPlayer. When no player
    /// unit is alive, the battle is flagged finished without calling FinishBattle.
    /// </summary>
    public virtual void StartDeadPlayer()
    {
        int? max = null;
        for (int i = 0, maxCnt = playerMonster.Length; i < maxCnt; i++)
        {
            if (playerMonster[i].isDead)
                continue;

            if (max.HasValue && max.HasValue && max.Value <= playerMonster[i].status.Range)
                continue;

            max = playerMonster[i].status.Range;
        }
        if(max.HasValue && max.HasValue && max.Value > ForefrontPlayer)
        {
            ForefrontPlayer = max.Value;
        }
        else if (max.HasValue == false)
        {
            isFinishBattle = true;
        }
    }

    /// <summary>
    /// ボスの死亡演出開始
    /// </summary>
    public virtual void StartDeadBoss(MonsterBase _mb)
    {
        // The finale runs at quarter speed. The skill zoom, which counts in scaled time, therefore
        // lasts four real seconds. FinishBattle sets the time scale back to 1.
        Time.timeScale = 0.25f;
        SetSkillZoom(_mb);
        for (int i = 0, max = enemyList.Count; i < max; i++)
            for (int j = 0, jMax = enemyList[i].monsters.Length; j < jMax; j++)
            {
                // Only active enemies are told to die, so undeployed hidden members are left as
                // they are.
                if(enemyList[i].monsters[j].gameObject.activeSelf)
                {
                    // groupは関係なく敵全滅
                    enemyList[i].monsters[j].StartDead(true);
                }
            }

        isFinishBattle = true;
    }

    /// <summary>
    /// ボスの死亡演出終了
    /// </summary>
    public virtual void FinishDeadBoss()
    {
        FinishBattle(true);
    }

    /// <summary>
    /// Counts the death and, if the controlled unit died, hands control to the first living unit in
    /// array order. It then recomputes the player forefront by the same smallest-living-Range rule
    /// and ends the battle as a loss when nobody is left.
    /// </summary>
    public virtual void DeadPlayer(MonsterBase _monster)
    {
        deadCnt++;
        bool retarget = false;
        if (_monster == selectMonster)
        {
            selectMonster.isSelected = false;
            retarget = true;
            // The death icon is looked up by formationNo, but the new controlled icon below is
            // looked up by array index i.
            qmis[_monster.formationNo].SetDeath();
        }

        bool allDead = true;
        int? max = null;
        for(int i = 0, max_ = playerMonster.Length; i < max_; i++)
        {
            if (playerMonster[i].isDead == false)
            {
                allDead = false;

                if (retarget == true)
                {
                    selectMonster = playerMonster[i];
                    selectMonster.isSelected = true;
                    qmis[i].SetControll(true);
                    controllIdx = i;
                    retarget = false;
                }

                if (max.HasValue && max.HasValue && max.Value <= playerMonster[i].status.Range)
                    continue;

                max = playerMonster[i].status.Range;
            }
        }
        if (max.HasValue && max.HasValue && max.Value > ForefrontPlayer)
        {
            ForefrontPlayer = max.Value;
        }

        if (allDead == true)
        {
            FinishBattle(false);
            Debug.Log("GAME OVER");
        }
    }

    /// <summary>
    /// Restores normal speed and sends the result to every active monster: players get the win flag
    /// and enemies get its inverse. On a loss it also reports the failure to the server.
    /// </summary>
    protected virtual  void FinishBattle(bool _playerWin)
    {
        Time.timeScale = 1f;
        for (int i = 0, max = playerMonster.Length; i < max; i++)
        {
            if (playerMonster[i].gameObject.activeSelf == false)
                continue;
            playerMonster[i].EndBattle(_playerWin);
        }
        for (int i = 0, max = enemyList.Count; i < max; i++)
            for (int j = 0, jMax = enemyList[i].monsters.Length; j < jMax; j++)
            {
                if (enemyList[i].monsters[j].gameObject.activeSelf == false)
                    continue;
                enemyList[i].monsters[j].EndBattle(!_playerWin);
            }
        if (_playerWin == false)
        {
            int power = 0;
            // unitIds has four slots, so the quest deck is expected to hold at most four unit ids.
            // A slot whose unit can't be loaded stays 0 and adds no power.
            int[] unitIds = new int[4];
            var deck = CityDataManager.LoadTblDeckFromDeckId(Define.QUEST_DECK);
            for(int i = 0,max = deck.unitId.Length;i < max; i++)
            {
                var unit = CityDataManager.LoadTblUnitFromId(deck.unitId[i]);
                if(unit != null)
                {
                    unitIds[i] = unit.unitId;
                    power += CityDataManager.GetMonsterPowerFromUnitId(unit.unitId);
                }
            }

            // The failure report sends the summed power, the remaining time truncated to whole
            // seconds, and the four unit ids. On success it returns to the city in quest-retry
            // mode; on failure it only logs.
            Service.Execute<TblUserDtoMirror>(ServiceAuthor.Cytevel, Cytevel.QuestFailure, new int?[] { power, (int)timeLimit, unitIds[0], unitIds[1], unitIds[2], unitIds[3] }, null, null, true, r =>
            {
                CityDataManager.open = CityDataManager.Open.QuestRetry;
                MainManager.LoadScene(null, Scene.City);
                Time.timeScale = 1;
            }, () =>
            {
                Debug.LogError("エラー");
            });
        }
    }

    /// <summary>
    /// Sends the same failure report as a lost battle, but does not call EndBattle on the monsters.
    /// </summary>
    protected virtual void TimeUp()
    {
        int power = 0;
        int[] unitIds = new int[4];
        var deck = CityDataManager.LoadTblDeckFromDeckId(Define.QUEST_DECK);
        for(int i = 0,max = deck.unitId.Length;i < max; i++)
        {
            var unit = CityDataManager.LoadTblUnitFromId(deck.unitId[i]);
            if(unit != null)
            {
                unitIds[i] = unit.unitId;
                power += CityDataManager.GetMonsterPowerFromUnitId(unit.unitId);
            }
        }

        Service.Execute<TblUserDtoMirror>(ServiceAuthor.Cytevel, Cytevel.QuestFailure, new int?[] { power, (int)timeLimit, unitIds[0], unitIds[1], unitIds[2], unitIds[3] }, null, null, true, r =>
        {
            CityDataManager.open = CityDataManager.Open.QuestRetry;
            MainManager.LoadScene(null, Scene.City);
            Time.timeScale = 1;
        }, () =>
        {
            Debug.LogError("エラー");
        });
    }

    /// <summary>
    /// Starts or restarts a skill zoom on the given monster. It snapshots the current size and
    /// camera position as the starting point and installs UpdateSkillZoom to run each LateUpdate.
    /// </summary>
    public void SetSkillZoom(MonsterBase _monster)
    {
        zoomMonster = _monster;
        skillZoom = UpdateSkillZoom;
        skillZoomCount = 0f;
        zoomChangeOld = fieldCamera.orthographicSize;
        startPosition = fieldCamera.transform.localPosition;
    }

    /// <summary>
    /// Over skillZoomTime (1 s) the zoom has three phases. It zooms in to cameraSizeBase/1.5 during
    /// the first fifth, holds until four fifths, then zooms back out during the last fifth. t is
    /// count divided by 0.2 and is clamped by Lerp, so at 0.1 s it is 0.5 and from 0.2 s to 0.8 s
    /// it stays at 1.
    /// </summary>
    private void UpdateSkillZoom()
    {
        skillZoomCount += Time.deltaTime;
        if (skillZoomCount < skillZoomTime / 5f * 4f)
        {
            fieldCamera.orthographicSize = Mathf.Lerp(zoomChangeOld, cameraSizeBase / 1.5f, skillZoomCount / (skillZoomTime / 5f));
        }
        else if (skillZoomCount >= skillZoomTime / 5f * 4f && skillZoomCount <= skillZoomTime)
        {
            fieldCamera.orthographicSize = Mathf.Lerp(cameraSizeBase / 1.5f, cameraSizeBase, (skillZoomCount - skillZoomTime / 5f * 4f) / (skillZoomTime / 5f));
        }

        // This is 0 at the base size and 1/3 at the fully zoomed size of base/1.5.
        float cameraZoom = 1f - fieldCamera.orthographicSize / cameraSizeBase;

        float cameraPosCenter = 0;
        Vector3 zoomTargetPosition = Vector3.zero;
        zoomTargetPosition.x = zoomMonster.transform.localPosition.x - 400f + cameraPosCenter - cameraPosCenter * cameraZoom;
        zoomTargetPosition.y = 0f;

        // At the full zoom, 400 × 1/3 ≈ 133.3, which loosens both the wall cap and the left bound
        // so the narrower view can reach the edges.
        cameraPosCenter = 400f * cameraZoom;

        for (int i = 0, max = wall.Length; i < max; i++)
        {
            // Destroyed groups (negative wall) don't cap the zoom target.
            if (wall[i] < 0f)
                continue;

            if (zoomTargetPosition.x > wall[i] - 800 + cameraPosCenter)
                zoomTargetPosition.x = wall[i] - 800 + cameraPosCenter;
        }
        if (zoomTargetPosition.x < 0f - cameraPosCenter)
            zoomTargetPosition.x = 0f - cameraPosCenter;

        if (skillZoomCount < skillZoomTime / 5f * 4f)
        {
            fieldCamera.transform.SetLocalPosition(Vector3.Lerp(startPosition, zoomTargetPosition, skillZoomCount / (skillZoomTime / 5f)));
        }
        else if (skillZoomCount >= skillZoomTime / 5f * 4f && skillZoomCount <= skillZoomTime)
        {
            // The zoom-out eases toward basePosition, which UpdateCamera refreshes every frame, so
            // the camera returns to wherever the follow position currently is.
            fieldCamera.transform.SetLocalPosition(Vector3.Lerp(zoomTargetPosition, basePosition, (skillZoomCount - skillZoomTime / 5f * 4f) / (skillZoomTime / 5f)));
        }

        // On completion the size snaps to the base and the delegate clears itself, which lets
        // UpdateCamera move the camera again.
        if (skillZoomCount >= skillZoomTime)
        {
            fieldCamera.orthographicSize = cameraSizeBase;
            zoomMonster = null;
            skillZoom = null;
        }
    }

    /// <summary>
    /// The countdown freezes while a dim is in progress. Below 1 second the battle times out, and
    /// below 11 seconds the timer text turns red.
    /// </summary>
    protected void UpdateTimer()
    {
        if(dimCnt <= 0)
            timeLimit -= Time.deltaTime;

        if (timeLimit < 1f)
        {
            timeLimit = 0f;
            Debug.Log("GAME OVER");
            TimeUp();
        }
        else if(timeLimit < 11f)
        {
            questTimer.color = Color.red;
        }

        // Shows whole minutes and zero-padded seconds. For example, 125.7 s truncates to 125 and
        // shows "2:05".
        int min = (int)timeLimit % 3600 / 60;
        int sec = (int)timeLimit % 60;
        questTimer.text = min.ToString() + ":" + sec.ToString("D2");
    }


    /// <summary>
    /// The camera follows the controlled unit from 400 units to its left. It is capped at wall −
    /// 800 + cameraPosCenter for every live wall, with walls of 0 excluded here, and floored at
    /// −cameraPosCenter. For example, with no zoom, a wall at 2000 and the unit at x 2600, the
    /// camera stops at 1200.
    /// </summary>
    protected void UpdateCamera()
    {
        float cameraZoom = 1.0f - fieldCamera.orthographicSize / cameraSizeBase;

        // センター以外にカメラを置く場合
        basePosition.x = selectMonster.transform.localPosition.x - 400f;
        basePosition.y = 0f;

        float cameraPosCenter = 400f * cameraZoom;

        float? x = null;
        float? y = null;
        for (int i = 0, max = wall.Length; i < max; i++)
        {
            if (wall[i] <= 0f)
                continue;

            if (basePosition.x > wall[i] - 800 + cameraPosCenter)
            {
                y = wall[i] - 800 + cameraPosCenter;
                basePosition.x = wall[i] - 800 + cameraPosCenter;
            }
        }
        if (basePosition.x < 0f - cameraPosCenter)
        {
            x = 0f - cameraPosCenter;
            basePosition.x = 0f - cameraPosCenter;
        }

        // During a skill zoom the zoom owns the camera. basePosition is still computed so the
        // zoom-out has a current target.
        if(skillZoom == null)
        {
            fieldCamera.transform.localPosition = basePosition;
            if(x.HasValue && x.HasValue && x.Value > fieldCamera.transform.localPosition.x)
                fieldCamera.transform.SetLocalPositionX(x.Value);
            else if(y.HasValue && y.HasValue && y.Value < fieldCamera.transform.localPosition.x)
                fieldCamera.transform.SetLocalPositionX(y.Value);
        }
    }

    /// <summary>
    /// Eases the size from zoomChangeOld to cameraSizeBase × zoomRate over two seconds of scaled
    /// time.
    /// </summary>
    protected void UpdateStartZoom()
    {
        startZoomCount += Time.deltaTime;
        fieldCamera.orthographicSize = Mathf.Lerp(zoomChangeOld, cameraSizeBase * zoomRate, startZoomCount / 2.0f);
    }

    /// <summary>
    /// Parallax: the near layer moves against the camera at 0.3× with extra offsets that grow with
    /// zoom, far1 moves with the camera at 0.3×, and far2 moves with the camera at 0.7× in x only.
    /// For example, camera x 1000 with no zoom gives −300, 300 and 700. The three rects and their
    /// base Y values are never assigned in this class, so they must be set before the battle
    /// starts.
    /// </summary>
    protected void UpdateField()
    {
        float cameraZoom = 1.0f - fieldCamera.orthographicSize / cameraSizeBase;

        nearRect.anchoredPosition = new Vector2(-fieldCamera.transform.localPosition.x * 0.3f - 120f * cameraZoom, -fieldCamera.transform.localPosition.y * 0.3f + nearRectPosY - 68f * cameraZoom);
        far1Rect.anchoredPosition = new Vector2(fieldCamera.transform.localPosition.x * 0.3f, fieldCamera.transform.localPosition.y * 0.3f + far1RectPosY);
        far2Rect.anchoredPosition = new Vector2(fieldCamera.transform.localPosition.x * 0.7f, far2Rect.anchoredPosition.y);
    }

    /// <summary>
    /// TouchPauseButton
    /// </summary>
    public void TouchPauseButton()
    {
        // A time scale of 0 stops every deltaTime-based timer, the coroutine sort and the pending
        // EndDim until ResetTime restores it to 1.
        Time.timeScale = 0f;
        pd.Open();
    }

    public void ResetTime()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Targets a point on the ground. _pos is treated as field-local because the marker is
    /// reparented without keeping its world position, and its height is clamped into the field
    /// band.
    /// </summary>
    public virtual void SetField(Vector2 _pos)
    {
        if (isEnd == true)
            return;

        targetMonster = null;
        targetMarker.SetActive(true);
        targetMarker.transform.SetParent(fieldParent.transform, false);
        targetMarker.transform.SetLocalPosition(_pos);
        if (targetMarker.transform.localPosition.y > fieldMaxY)
            targetMarker.transform.SetLocalPositionY(fieldMaxY);
        else if (targetMarker.transform.localPosition.y < fieldMinY)
            targetMarker.transform.SetLocalPositionY(fieldMinY);
    }

    public virtual void SetMonster(MonsterBase _monster)
    {
        // Ignored once the battle has ended, for the exempt enemy, or while a forced target enemy
        // is set.
        if (isEnd == true || _monster == exdemptEnemy || targetEnemy != null)
            return;

        targetMonster = _monster;
        targetMarker.SetActive(true);
        // Parenting the marker to the monster at its origin makes the marker follow it.
        targetMarker.transform.SetParent(_monster.transform, false);
        targetMarker.transform.SetLocalPosition(Vector3.zero);
    }

    public void DeleteMarker()
    {
        targetMonster = null;
        targetMarker.SetActive(false);
    }

    /// <summary>
    /// SetMonster must run before targetEnemy is assigned, because it returns early whenever
    /// targetEnemy is already non-null. Once one is set, later calls change targetEnemy but leave
    /// the marker where it is.
    /// </summary>
    public void SetTargetEnemy(MonsterBase _monster)
    {
        SetMonster(_monster);
        targetEnemy = _monster;
    }

    /// <summary>
    /// Drops the marker if it sits on the monster being exempted. SetMonster then refuses to target
    /// that monster.
    /// </summary>
    public void SetExdemptEnemy(MonsterBase _monster)
    {
        if (targetMonster == _monster)
            DeleteMarker();

        exdemptEnemy = _monster;
    }

    /// <summary>
    /// Darkens the scene and schedules EndDim after skillZoomTime, which Invoke counts in scaled
    /// time. dimCnt lets overlapping dims end only when the last one finishes. Only living monsters
    /// in deployed, undestroyed groups and living players are dimmed.
    /// </summary>
    public void StartDim()
    {
        dm.SetColor(dm.transform, new Color(0.3f, 0.3f, 0.3f));
        Invoke("EndDim", skillZoomTime);
        ++dimCnt;

        for (int i = 0, max = enemyList.Count; i < max; i++)
        {
            // 出撃していない部隊は抜けるよ！
            if (enemyList[i].isBattle == false)
                continue;

            // 壊滅済みの部隊は無視しましょう
            if (enemyList[i].isDestruction == true)
                continue;

            for (int j = 0, jMax = enemyList[i].monsters.Length; j < jMax; j++)
            {
                if (enemyList[i].monsters[j].isDead == false)
                    enemyList[i].monsters[j].SetDim();
            }
        }
        for (int i = 0, max = playerMonster.Length; i < max; i++)
        {
            if (playerMonster[i].isDead == false)
                playerMonster[i].SetDim();
        }
    }

    private void EndDim()
    {
        --dimCnt;
        // The scene is lit again only when the last overlapping dim ends. FinishDim is sent to all
        // players and to every member of deployed, undestroyed groups, including dead ones.
        if (dimCnt == 0)
        {
            dm.SetWhite(dm.transform);
            for (int i = 0, max = enemyList.Count; i < max; i++)
            {
                // 出撃していない部隊は抜けるよ！
                if (enemyList[i].isBattle == false)
                    continue;

                // 壊滅済みの部隊は無視しましょう
                if (enemyList[i].isDestruction == true)
                    continue;

                for (int j = 0, jMax = enemyList[i].monsters.Length; j < jMax; j++)
                {
                    enemyList[i].monsters[j].FinishDim();
                }
            }
            for (int i = 0, max = playerMonster.Length; i < max; i++)
            {
                playerMonster[i].FinishDim();
            }
        }
    }

    /// <summary>
    /// Sets the damage.
    /// </summary>
    public virtual void SetDamage(int _damage)
    {
    }

    /// <summary>
    /// Updates the boss.
    /// </summary>
    public virtual void UpdateBoss(MonsterBase _mb)
    {

    }

    /// <summary>
    /// Skills the charge.
    /// </summary>
    public virtual void SkillCharge()
    {
    }

    /// <summary>
    /// Calls the pool's Refresh whenever this component is disabled, including when its scene
    /// unloads.
    /// </summary>
    private void OnDisable()
    {
        ObjectPool.instance.Refresh();
    }

    /// <summary>
    /// Players the is damaged.
    /// </summary>
    /// <param name="cr">If set to <c>true</c> cr.</param>
    public void PlayerIsDamaged(bool cr)
    {
        // The critical flag picks the critical sound. Unity's bool check on the controller skips
        // unassigned or destroyed controllers.
        if (cr == true)
        {
            if (assetBundleAudioControllerDamageCr)
                assetBundleAudioControllerDamageCr.Play();
        }
        else
        {
            if (assetBundleAudioControllerDamage)
                assetBundleAudioControllerDamage.Play();
        }
    }

    /// <summary>
    /// Players the is attack hit.
    /// </summary>
    /// <param name="cr">If set to <c>true</c> cr.</param>
    public void PlayerAttackIsHit(bool cr)
    {
        if (cr == true)
        {
            if (assetBundleAudioControllerAttackCr)
                assetBundleAudioControllerAttackCr.Play();
        }
        else
        {
            if (assetBundleAudioControllerAttack)
                assetBundleAudioControllerAttack.Play();
        }
    }

    /// <summary>
    /// Monsters the skill start.
    /// </summary>
    public void MonsterSkillStart()
    {
        if (assetBundleAudioControllerSkill)
            assetBundleAudioControllerSkill.Play();
    }

    /// <summary>
    /// Adds the monster behaviour for script ids 1 to 46 to the object and returns it. A null
    /// object or any other id returns null without adding anything, so callers must check the
    /// result.
    /// </summary>
    protected MonsterBase AddComponentMonster(GameObject _gameObject, int _scriptId)
    {
        if (_gameObject == null)
            return null;

        switch (_scriptId)
        {
            case 1:
                return _gameObject.AddComponent<Monster1>();
            case 2:
                return _gameObject.AddComponent<Monster2>();
            case 3:
                return _gameObject.AddComponent<Monster3>();
            case 4:
                return _gameObject.AddComponent<Monster4>();
            case 5:
                return _gameObject.AddComponent<Monster5>();
            case 6:
                return _gameObject.AddComponent<Monster6>();
            case 7:
                return _gameObject.AddComponent<Monster7>();
            case 8:
                return _gameObject.AddComponent<Monster8>();
            case 9:
                return _gameObject.AddComponent<Monster9>();
            case 10:
                return _gameObject.AddComponent<Monster10>();
            case 11:
                return _gameObject.AddComponent<Monster11>();
            case 12:
                return _gameObject.AddComponent<Monster12>();
            case 13:
                return _gameObject.AddComponent<Monster13>();
            case 14:
                return _gameObject.AddComponent<Monster14>();
            case 15:
                return _gameObject.AddComponent<Monster15>();
            case 16:
                return _gameObject.AddComponent<Monster16>();
            case 17:
                return _gameObject.AddComponent<Monster17>();
            case 18:
                return _gameObject.AddComponent<Monster18>();
            case 19:
                return _gameObject.AddComponent<Monster19>();
            case 20:
                return _gameObject.AddComponent<Monster20>();
            case 21:
                return _gameObject.AddComponent<Monster21>();
            case 22:
                return _gameObject.AddComponent<Monster22>();
            case 23:
                return _gameObject.AddComponent<Monster23>();
            case 24:
                return _gameObject.AddComponent<Monster24>();
            case 25:
                return _gameObject.AddComponent<Monster25>();
            case 26:
                return _gameObject.AddComponent<Monster26>();
            case 27:
                return _gameObject.AddComponent<Monster27>();
            case 28:
                return _gameObject.AddComponent<Monster28>();
            case 29:
                return _gameObject.AddComponent<Monster29>();
            case 30:
                return _gameObject.AddComponent<Monster30>();
            case 31:
                return _gameObject.AddComponent<Monster31>();
            case 32:
                return _gameObject.AddComponent<Monster32>();
            case 33:
                return _gameObject.AddComponent<Monster33>();
            case 34:
                return _gameObject.AddComponent<Monster34>();
            case 35:
                return _gameObject.AddComponent<Monster35>();
            case 36:
                return _gameObject.AddComponent<Monster36>();
            case 37:
                return _gameObject.AddComponent<Monster37>();
            case 38:
                return _gameObject.AddComponent<Monster38>();
            case 39:
                return _gameObject.AddComponent<Monster39>();
            case 40:
                return _gameObject.AddComponent<Monster40>();
            case 41:
                return _gameObject.AddComponent<Monster41>();
            case 42:
                return _gameObject.AddComponent<Monster42>();
            case 43:
                return _gameObject.AddComponent<Monster43>();
            case 44:
                return _gameObject.AddComponent<Monster44>();
            case 45:
                return _gameObject.AddComponent<Monster45>();
            case 46:
                return _gameObject.AddComponent<Monster46>();
            default:
                return null;
        }
    }
}
