using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// バトルに出るモンスターの基底 (Monster1..46, BossBase)
/// 索敵、移動、通常攻撃、スキル、ダメージ計算、HP、死亡はここで行い、結果を BattleManagerBase に伝える
/// 攻撃とスキルの進行は MonsterAnimation のイベント (AttackAction, FinishAttack, SkillAction, FinishSkill) で進む
/// </summary>
public class MonsterBase : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// 標的に対する状態
    /// </summary>
    public enum Phase
    {
        Wait,       // 標的なし
        Move,       // 標的へ移動中
        Attack,     // 標的が射程内
    }

    /// <summary>
    /// 標的と状態 (索敵のたびに作り直すので、攻撃開始時のものを保持しておける)
    /// </summary>
    public class TargetPhase
    {
        public MonsterBase target;
        public Phase phase;

        public TargetPhase(MonsterBase _target, Phase _phase)
        {
            target = _target;
            phase = _phase;
        }
    }

    /// <summary>
    /// かかっているスキル効果と残り時間
    /// </summary>
    public class SkillEffectTime
    {
        public SkillEffect effect;
        public float time;
    }

    // スキルの種類 (MstSkillDto.skillType)
    private const int SkillTypeHeal = 2;        // 味方の回復
    private const int SkillTypeSupport = 4;     // 味方に効果だけ付与
    private const int SkillTypeBarrier = 5;     // 味方に防壁 (SetAddHP)
    // 攻撃タイプ (MstUnitBaseDto.attackType, MstSkillDto.attackType)
    private const int AttackTypeMagic = 2;

    public MstUnitBaseDto mstUnitBase;
    public TblUnitDto tblUnit;
    public TblSurvivalDto tblSurvival;
    public MonsterStatus status;

    public bool isPlayer;
    public bool isBoss;
    public bool isBattle;
    public bool isDead;
    public bool isSkill;
    public bool isDamage;
    public bool isSelected;

    public int formationId;
    public int formationNo;
    public int qmiIdx;

    /// <summary>
    /// 与えたダメージの合計
    /// </summary>
    public int DamageAggregate { get; protected set; }

    protected GameObject monsterObject;
    protected GameObject skillColl;
    protected MonsterAnimation ma;
    protected BattleManagerBase bm;
    protected SortSiblingIndexByPositionY ssibp;
    protected EnemyLife el;
    protected int addHP;
    protected EnemyLife addHPGauge;

    protected SkillStatus skill;
    protected List<MonsterBase> skillTargetList = new List<MonsterBase>();
    protected List<MonsterBase> skillSearchList = new List<MonsterBase>();
    protected bool isSkillUseSearch;
    protected TargetPhase targetPhase = new TargetPhase(null, Phase.Wait);
    protected int skillActionIdx;
    protected int skillAttackIdx;

    protected bool isAttack;
    protected bool isDim;
    protected bool isTurn;
    protected bool isStartZoom = true;
    protected bool skillUse;
    protected float span;
    protected float skillTimeCount;
    protected float skillCur;
    protected float skillMax = 100f;
    protected float skillAddAttack = 10f;

    protected float monsterScale { get { return 0.6f; } }
    protected float bossScale { get { return 1.2f; } }
    /// <summary>
    /// 射程 1 あたりの距離
    /// </summary>
    protected float range { get { return 80f; } }

    private float turnTime { get { return 0.1f; } }
    private float damageTime { get { return 0.5f; } }
    private float deadTime { get { return 1.0f; } }
    private float attackTimeMax { get { return 3.0f; } }
    private float skillTimeMax { get { return 8.0f; } }
    private float knockBack { get { return 20f; } }

    private QuestMonsterIcon qmi;
    private GameObject damageArea;
    private bool isCoin;
    private int addHPMax;
    private float addHPTime;
    private Coroutine addHPCoroutine;
    private Coroutine turnCoroutine;
    private bool turnRight;
    private float attackTimeCount;
    private float damageTimeCount;
    private float poisonCount;
    private GameObject skillEffectObject;
    private List<SkillEffectTime> skillEffects = new List<SkillEffectTime>();

    /// <summary>
    /// スキルゲージ。代入した値を加算する (攻撃ごとに skillAddAttack を足す)
    /// </summary>
    protected float SkillCur
    {
        get { return skillCur; }
        set
        {
            bool charged = skillCur >= skillMax;
            skillCur = Mathf.Clamp(skillCur + value, 0f, skillMax);
            if (qmi != null)
                qmi.SetSkill(skillCur, skillMax);
            if (!charged && skillCur >= skillMax && isPlayer)
                bm.SkillCharge();
        }
    }

    #region 初期化

    public void SetInfoPlayer(TblUnitDto _tblUnit, int _formationNo, QuestMonsterIcon _qmi, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea)
    {
        SetInfoUnit(_tblUnit, null);
        qmi = _qmi;
        qmiIdx = _formationNo;
        SetInfo(true, 0, _formationNo, _bm, _ssibp, _damageArea);
    }

    public void SetInfoPlayerPvp(TblUnitDto _tblUnit, int _formationNo, QuestMonsterIcon _qmi, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea)
    {
        SetInfoPlayer(_tblUnit, _formationNo, _qmi, _bm, _ssibp, _damageArea);
        SkillCur = Define.PVP_SKILL_START;
    }

    public void SetInfoPlayerHor(TblUnitDto _tblUnit, int _formationNo, QuestMonsterIcon _qmi, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea, bool _starter)
    {
        SetInfoPlayer(_tblUnit, _formationNo, _qmi, _bm, _ssibp, _damageArea);
        SkillCur = _starter ? Define.HOR_SKILL_STARTER : Define.HOR_SKILL_SUPPORTER;
    }

    public virtual void SetInfoEnemy(MstEnemyDto _enemy, MstQuestEnemyDto _questEnemy, int _formationId, int _formationNo, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea)
    {
        mstUnitBase = CityDataManager.LoadMstUnitBaseFromId(_enemy.unitBaseId);
        status = CityDataManager.GetEnemyStatus(_enemy.id, _questEnemy.enemyLevel, _questEnemy.rare, _questEnemy.currentClass);
        isBoss = _questEnemy.bossFlag == 1;
        skill = LoadSkill(status.SkillId, 1, _questEnemy.currentClass);
        skillUse = skill.Id > 0;
        SetInfo(false, _formationId, _formationNo, _bm, _ssibp, _damageArea);
    }

    /// <summary>
    /// コインチャレンジの敵: HPが減らず、与えたダメージだけが数えられる
    /// </summary>
    public void SetInfoEnemyCoin(MstEnemyDto _enemy, MstQuestEnemyDto _questEnemy, int _formationId, int _formationNo, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea)
    {
        isCoin = true;
        SetInfoEnemy(_enemy, _questEnemy, _formationId, _formationNo, _bm, _ssibp, _damageArea);
    }

    public void SetInfoEnemyPvp(TblUnitDto _tblUnit, int _formationNo, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea, List<TblItemDto> _itemList)
    {
        SetInfoUnit(_tblUnit, _itemList);
        SetInfo(false, 0, _formationNo, _bm, _ssibp, _damageArea);
        SkillCur = Define.PVP_SKILL_START;
    }

    public void SetInfoEnemyHor(TblUnitDto _tblUnit, int _formationNo, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea, List<TblItemDto> _itemList, bool _starter)
    {
        SetInfoUnit(_tblUnit, _itemList);
        SetInfo(false, 0, _formationNo, _bm, _ssibp, _damageArea);
        SkillCur = _starter ? Define.HOR_SKILL_STARTER : Define.HOR_SKILL_SUPPORTER;
    }

    /// <summary>
    /// サバイバルの対戦相手: TblSurvivalDto から作る
    /// </summary>
    public void SetInfoEnemySurvival(TblSurvivalDto _tblSurvival, int _formationNo, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea)
    {
        tblSurvival = _tblSurvival;
        MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId(_tblSurvival.unitId);
        mstUnitBase = CityDataManager.LoadMstUnitBaseFromId(mstUnit.unitBaseId);
        status = CityDataManager.GetMonsterAllStatus(_tblSurvival);
        skill = LoadSkill(status.SkillId, _tblSurvival.skillLevel, _tblSurvival.lessonClass);
        skillUse = skill.Id > 0 && _tblSurvival.skillLevel > 0;
        SetInfo(false, 0, _formationNo, _bm, _ssibp, _damageArea);
    }

    public void SetQuestMonsterIconIdx(int _idx)
    {
        qmiIdx = _idx;
    }

    /// <summary>
    /// 倒れた味方のアイコンを引き継ぐ
    /// </summary>
    public void SetQuestMonsterIcon(QuestMonsterIcon _qmi, int _idx)
    {
        qmi = _qmi;
        qmiIdx = _idx;
        if (qmi != null)
        {
            qmi.SetInfo(this);
            qmi.SetSkill(skillCur, skillMax);
        }
    }

    private void SetInfoUnit(TblUnitDto _tblUnit, List<TblItemDto> _itemList)
    {
        tblUnit = _tblUnit;
        MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId(_tblUnit.unitId);
        mstUnitBase = CityDataManager.LoadMstUnitBaseFromId(mstUnit.unitBaseId);
        status = CityDataManager.GetMonsterAllStatus(_tblUnit, 0, null, _itemList);
        skill = LoadSkill(status.SkillId, _tblUnit.skillLevel, _tblUnit.lessonClass);
        skillUse = skill.Id > 0 && _tblUnit.skillLevel > 0;
    }

    private static SkillStatus LoadSkill(int _skillId, int _skillLevel, int _class)
    {
        if (_skillId <= 0 || CityDataManager.LoadSkillFromId(_skillId) == null)
            return new SkillStatus();
        return CityDataManager.GetSkillStatus(_skillId, Mathf.Max(_skillLevel, 1), _class);
    }

    private void SetInfo(bool _isPlayer, int _formationId, int _formationNo, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea)
    {
        isPlayer = _isPlayer;
        formationId = _formationId;
        formationNo = _formationNo;
        bm = _bm;
        ssibp = _ssibp;
        damageArea = _damageArea;
        status.Hp = status.HpMax;
        isStartZoom = true;

        SetIndividualInfo();
        if (monsterObject != null)
            monsterObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);

        if (ssibp != null)
        {
            ssibp.sortTrasforms.Add(GetComponent<RectTransform>());
            AddSort();
        }

        // ボスは BossInfo、味方はアイコンにHPを出す
        if (!isPlayer && !isBoss)
            el = CreateGauge();
        if (qmi != null)
        {
            qmi.SetInfo(this);
            qmi.SetSkill(skillCur, skillMax);
        }
    }

    /// <summary>
    /// モンスター固有のオブジェクト (本体、攻撃・スキル演出、スキルコライダー) を作る
    /// </summary>
    protected virtual void SetIndividualInfo()
    {
        monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id));
        monsterObject.transform.SetParent(transform, false);
        monsterObject.transform.SetLocalPosition(Vector3.zero);
        ma = monsterObject.GetComponent<MonsterAnimation>();
        ma.mb = this;
        ma.SetTrigger("Walk");
    }

    /// <summary>
    /// 演出オブジェクトを表示順ソートに加える
    /// </summary>
    protected virtual void AddSort()
    {
    }

    /// <summary>
    /// 演出オブジェクトを表示順ソートから外す
    /// </summary>
    protected virtual void RemoveSort()
    {
    }

    private EnemyLife CreateGauge()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Battle/EnemyLife");
        if (prefab == null)
            return null;

        GameObject go = Instantiate(prefab);
        go.transform.SetParent(transform.parent, false);
        go.SetActive(gameObject.activeSelf);
        return go.GetComponent<EnemyLife>();
    }

    #endregion

    #region 表示

    public void SetVisible(bool _visible)
    {
        gameObject.SetActive(_visible);
        isBattle = _visible;
        isTurn = false;
        if (el != null)
            el.gameObject.SetActive(_visible);
    }

    /// <summary>
    /// 右向きなら true
    /// </summary>
    public bool GetDirection()
    {
        return transform.localScale.x > 0f;
    }

    public void SetDirectionImmediate(bool _right)
    {
        if (turnCoroutine != null)
        {
            StopCoroutine(turnCoroutine);
            turnCoroutine = null;
        }
        isTurn = false;
        transform.SetLocalScaleX(_right ? 1f : -1f);
    }

    /// <summary>
    /// 向きを変える (振り向き中は行動しない)
    /// </summary>
    protected void SetDirection(bool _right)
    {
        if (isTurn ? turnRight == _right : GetDirection() == _right)
            return;

        if (!gameObject.activeInHierarchy)
        {
            SetDirectionImmediate(_right);
            return;
        }
        if (turnCoroutine != null)
            StopCoroutine(turnCoroutine);
        turnCoroutine = StartCoroutine(Turn(_right));
    }

    private IEnumerator Turn(bool _right)
    {
        isTurn = true;
        turnRight = _right;
        float from = transform.localScale.x;
        float to = _right ? 1f : -1f;
        float count = 0f;
        while (count < turnTime)
        {
            count += Time.deltaTime;
            transform.SetLocalScaleX(Mathf.Lerp(from, to, count / turnTime));
            yield return null;
        }
        transform.SetLocalScaleX(to);
        isTurn = false;
        turnCoroutine = null;
    }

    /// <summary>
    /// スキル演出の間は止まる (スキル中のモンスターは止めない)
    /// </summary>
    public void SetDim()
    {
        if (isSkill)
            return;

        isDim = true;
        if (ma != null)
            ma.enabled = false;
    }

    public void FinishDim()
    {
        isDim = false;
        if (ma != null)
            ma.enabled = true;
    }

    /// <summary>
    /// 開始演出中の入場歩き
    /// </summary>
    public void StartMove()
    {
        if (isDead || !isBattle || !isStartZoom)
            return;

        ma.SetTrigger("Walk");
        transform.AddLocalPositionX((GetDirection() ? 1f : -1f) * status.Spd * Time.deltaTime);
    }

    public void FinishStartZoom()
    {
        isStartZoom = false;
        if (!isDead && isBattle && ma != null)
            ma.SetTrigger("Idle");
    }

    private void ShowNumber(string _text, Color _color)
    {
        if (damageArea == null)
            return;

        GameObject prefab = Resources.Load<GameObject>("Prefabs/Battle/MonsterDamage");
        if (prefab == null)
            return;

        GameObject go = ObjectPool.instance.GetGameObject(prefab);
        go.transform.SetParent(damageArea.transform, false);
        go.transform.position = transform.position;
        go.transform.AddLocalPositionY(monsterObject.transform.localScale.x * 150f);
        MonsterDamage md = go.GetComponent<MonsterDamage>();
        if (md != null)
            md.SetDamage(_text, _color);
    }

    private void UpdateLife()
    {
        if (el != null)
            el.SetLife(status.Hp, status.HpMax);
        if (qmi != null)
            qmi.SetLife(status.Hp, status.HpMax);
    }

    /// <summary>
    /// 敵をタップすると操作中のモンスターの標的にする
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isPlayer && !isDead && isBattle)
            bm.SetMonster(this);
    }

    #endregion

    #region 更新

    protected virtual void Update()
    {
        if (isDim)
            return;

        if (!isDead && !bm.isEnd && !isSkill && !isDamage && !isTurn && UpdateSkillEffect())
        {
            UpdateList();
            SearchTarget();
            if (!isAttack)
                span -= Time.deltaTime;
            if (!isStartZoom)
            {
                if (skillUse && !isAttack && skillCur >= skillMax && (!isPlayer || bm.isAuto))
                {
                    if (StartSkill())
                        return;
                }
                UpdateList();
                if (!isAttack)
                    MoveEnemy();
                else
                    UpdateAttack();
                UpdateList();
                CheckAttack();
            }
        }
        else if (isSkill)
        {
            skillTimeCount += Time.deltaTime;
            UpdateSkill();
        }
        else if (isAttack)
        {
            UpdateAttack();
        }
        else if (isDamage)
        {
            UpdateDamage();
        }

        if (!isStartZoom)
            CheckPosition();

        if (isBoss)
            bm.UpdateBoss(this);
        if (el != null)
            el.transform.SetLocalPosition(transform.localPosition + Vector3.up * monsterObject.transform.localScale.x * 225f);
        if (addHP > 0 && addHPGauge != null)
            addHPGauge.transform.SetLocalPosition(transform.localPosition + Vector3.up * monsterObject.transform.localScale.x * 240f);
    }

    /// <summary>
    /// 死んだ、戦っていないモンスターと重複をリストから外す
    /// </summary>
    protected void UpdateList()
    {
        skillTargetList.RemoveAll(m => m == null || m.isDead || !m.isBattle);
        // 一体は一度だけ (スキルごとに自分を加えるモンスターがいる)
        for (int i = skillTargetList.Count - 1; i > 0; i--)
        {
            if (skillTargetList.IndexOf(skillTargetList[i]) < i)
                skillTargetList.RemoveAt(i);
        }
        skillSearchList.RemoveAll(m => m == null || m.isDead || !m.isBattle);
        if (targetPhase.target != null && !IsTarget(targetPhase.target))
            targetPhase = new TargetPhase(null, Phase.Wait);
    }

    private static bool IsTarget(MonsterBase _mb)
    {
        return _mb != null && !_mb.isDead && _mb.isBattle && _mb.gameObject.activeSelf;
    }

    private bool InRange(MonsterBase _mb)
    {
        return Vector3.Distance(transform.localPosition, _mb.transform.localPosition) <= status.Range * range;
    }

    /// <summary>
    /// 小さいほど狙いやすい: 射程内、前衛、近い順
    /// </summary>
    private float TargetScore(MonsterBase _mb, int _forefront)
    {
        float score = Vector3.Distance(transform.localPosition, _mb.transform.localPosition);
        if (!InRange(_mb))
            score += 20000f;
        if (_mb.status.Range > _forefront)
            score += 10000f;
        return score;
    }

    /// <summary>
    /// 標的を決める
    /// 味方: 挑発中の敵 > タップした敵 (操作中のモンスター) > 壁の手前の敵
    /// 敵: 挑発中の味方 > 味方
    /// </summary>
    protected void SearchTarget()
    {
        MonsterBase target = null;
        float best = 0f;

        if (isPlayer)
        {
            if (IsTarget(bm.targetEnemy))
            {
                target = bm.targetEnemy;
            }
            else if (isSelected && IsTarget(bm.targetMonster))
            {
                target = bm.targetMonster;
            }
            else
            {
                List<BattleManagerBase.MonsterGroup> groups = bm.EnemyList;
                float wall = bm.Wall;
                for (int i = 0, max = groups.Count; i < max; i++)
                {
                    if (!groups[i].isBattle || groups[i].isDestruction)
                        continue;

                    for (int j = 0, jMax = groups[i].monsters.Length; j < jMax; j++)
                    {
                        MonsterBase mb = groups[i].monsters[j];
                        if (!IsTarget(mb) || mb == bm.exdemptEnemy || mb.transform.localPosition.x > wall)
                            continue;

                        float score = TargetScore(mb, groups[i].forefront);
                        if (target == null || score < best)
                        {
                            target = mb;
                            best = score;
                        }
                    }
                }
            }
        }
        else
        {
            if (IsTarget(bm.targetPlayer))
            {
                target = bm.targetPlayer;
            }
            else
            {
                MonsterBase[] players = bm.PlayerMonster;
                for (int i = 0, max = players.Length; i < max; i++)
                {
                    if (!IsTarget(players[i]))
                        continue;

                    float score = TargetScore(players[i], bm.ForefrontPlayer);
                    if (target == null || score < best)
                    {
                        target = players[i];
                        best = score;
                    }
                }
            }
        }

        Phase phase = Phase.Wait;
        if (target != null)
            phase = InRange(target) ? Phase.Attack : Phase.Move;

        // 手動操作: 操作中のモンスターは移動指示を優先し、他は隊列を守って射程内の敵だけと戦う
        if (isPlayer && !bm.isAuto)
        {
            if (IsMarkerMove())
                phase = Phase.Wait;
            else if (phase == Phase.Move && target != bm.targetEnemy && !(isSelected && target == bm.targetMonster))
                phase = Phase.Wait;
        }

        targetPhase = new TargetPhase(target, phase);
    }

    private bool IsMarkerMove()
    {
        return isSelected && bm.targetMarker != null && bm.targetMarker.activeSelf && bm.targetMonster == null;
    }

    /// <summary>
    /// 標的に近づく。手動操作中は目標地点か隊列の位置に向かう
    /// </summary>
    protected void MoveEnemy()
    {
        MonsterBase target = targetPhase.target;
        Vector3 goal;
        bool isMarker = false;

        if (targetPhase.phase == Phase.Move)
        {
            float side = transform.localPosition.x < target.transform.localPosition.x ? -1f : 1f;
            goal = target.transform.localPosition + Vector3.right * side * status.Range * range * 0.8f;
        }
        else if (targetPhase.phase == Phase.Attack)
        {
            float dx = target.transform.localPosition.x - transform.localPosition.x;
            if (Mathf.Abs(dx) > 1f)
                SetDirection(dx > 0f);
            ma.SetTrigger("Idle");
            return;
        }
        else if (isPlayer && !bm.isAuto && IsMarkerMove())
        {
            goal = bm.targetMarker.transform.localPosition;
            isMarker = true;
        }
        else if (isPlayer && !bm.isAuto && !isSelected && bm.SelectMonster != null && !bm.SelectMonster.isDead && bm.Formations != null
            && formationNo < bm.Formations.Length && bm.SelectMonster.formationNo < bm.Formations.Length)
        {
            Vector2 offset = bm.Formations[formationNo] - bm.Formations[bm.SelectMonster.formationNo];
            goal = bm.SelectMonster.transform.localPosition + (Vector3)offset;
        }
        else
        {
            ma.SetTrigger("Idle");
            return;
        }

        Vector3 distance = goal - transform.localPosition;
        distance.z = 0f;
        float step = status.Spd * Time.deltaTime;
        if (GetSkillEffect(SkillEffect.Slow) != null)
            step *= 0.5f;

        if (distance.magnitude <= step)
        {
            transform.AddLocalPosition(distance);
            ma.SetTrigger("Idle");
            if (isMarker)
                bm.DeleteMarker();
            return;
        }

        if (Mathf.Abs(distance.x) > 1f)
            SetDirection(distance.x > 0f);
        transform.AddLocalPosition(distance.normalized * step);
        ma.SetTrigger("Run");
    }

    /// <summary>
    /// フィールドの外、味方は壁の先に出ない
    /// </summary>
    protected void CheckPosition()
    {
        Vector3 pos = transform.localPosition;
        float maxX = isPlayer ? Mathf.Min(bm.fieldX, bm.Wall) : bm.fieldX;
        pos.x = Mathf.Clamp(pos.x, 0f, maxX);
        pos.y = Mathf.Clamp(pos.y, bm.fieldMinY, bm.fieldMaxY);
        transform.localPosition = pos;
    }

    #endregion

    #region 通常攻撃

    protected virtual void CheckAttack()
    {
        if (!isAttack && targetPhase.phase == Phase.Attack && span <= 0f)
            StartAttack();
    }

    protected virtual void StartAttack()
    {
        isAttack = true;
        attackTimeCount = 0f;
        span = status.Span;

        MonsterBase target = targetPhase.target;
        if (target != null)
        {
            float dx = target.transform.localPosition.x - transform.localPosition.x;
            if (Mathf.Abs(dx) > 1f)
                SetDirection(dx > 0f);
        }
        ma.Play("Attack");
    }

    /// <summary>
    /// 攻撃が当たる瞬間 (アニメーションイベント)
    /// </summary>
    public virtual void AttackAction()
    {
        if (isDead)
            return;

        if (skillUse)
            SkillCur = skillAddAttack;

        MonsterBase target = targetPhase.target;
        if (target == null || target.isDead || !target.isBattle)
            return;

        int damage = target.AttackDamage(this);
        if (isPlayer)
            bm.SetDamage(damage);
    }

    /// <summary>
    /// 攻撃モーションの終わり (アニメーションイベント)
    /// </summary>
    public virtual void FinishAttack()
    {
        isAttack = false;
        attackTimeCount = 0f;
    }

    /// <summary>
    /// 攻撃の終わりが来ない時 (演出の中断など) の保険
    /// </summary>
    protected void UpdateAttack()
    {
        attackTimeCount += Time.deltaTime;
        if (attackTimeCount >= attackTimeMax)
        {
            isAttack = false;
            attackTimeCount = 0f;
        }
    }

    #endregion

    #region スキル

    public virtual void SkillTriggerEnter(MonsterBase _mb)
    {
        if (!skillTargetList.Contains(_mb))
            skillTargetList.Add(_mb);
        if (isSkillUseSearch && !skillSearchList.Contains(_mb))
            skillSearchList.Add(_mb);
    }

    public virtual void SkillTriggerExit(MonsterBase _mb)
    {
        skillTargetList.Remove(_mb);
        skillSearchList.Remove(_mb);
    }

    /// <summary>
    /// 敵に向けたスキルか (回復・補助・防壁以外)
    /// </summary>
    private bool IsHostileSkill()
    {
        return skill.SkillType != SkillTypeHeal && skill.SkillType != SkillTypeSupport && skill.SkillType != SkillTypeBarrier;
    }

    private bool IsSkillTarget(MonsterBase _mb, bool _hostile)
    {
        return _mb != null && !_mb.isDead && _mb.isBattle && (_mb.isPlayer != isPlayer) == _hostile;
    }

    /// <summary>
    /// スキル開始。ゲージが満タンで、スキル範囲に対象がいれば始める
    /// </summary>
    public virtual bool StartSkill()
    {
        if (!skillUse || isDead || isSkill || isDamage || isStartZoom || !isBattle || bm.isEnd || skillCur < skillMax)
            return false;
        if (GetSkillEffect(SkillEffect.Silent) != null)
            return false;

        bool hostile = IsHostileSkill();
        MonsterBase target = null;
        for (int i = 0, max = skillTargetList.Count; i < max; i++)
        {
            if (IsSkillTarget(skillTargetList[i], hostile))
            {
                target = skillTargetList[i];
                break;
            }
        }
        if (target == null)
            return false;

        SkillCur = -skillMax;
        skillActionIdx = 0;
        skillAttackIdx = 0;
        skillTimeCount = 0f;
        isAttack = false;
        isSkill = true;

        bm.MonsterSkillStart();
        bm.SetSkillZoom(this);
        bm.StartDim();

        GameObject prefab = Resources.Load<GameObject>("Prefabs/SkillEffect/SkillEffect");
        if (prefab != null)
        {
            skillEffectObject = ObjectPool.instance.GetGameObject(prefab);
            skillEffectObject.transform.SetParent(transform, false);
            skillEffectObject.transform.SetLocalScale(monsterObject.transform.localScale.x);
            skillEffectObject.SetActive(true);
        }

        ma.Play("Skill");
        if (target != this)
        {
            float dx = target.transform.localPosition.x - transform.localPosition.x;
            if (Mathf.Abs(dx) > 1f)
                SetDirection(dx > 0f);
        }
        return true;
    }

    /// <summary>
    /// スキルの区切り (アニメーションイベント)
    /// </summary>
    public virtual void SkillAction()
    {
        skillActionIdx++;
    }

    /// <summary>
    /// スキルの終わり (アニメーションイベント)
    /// </summary>
    public virtual void FinishSkill()
    {
        EndSkill();
    }

    private void EndSkill()
    {
        if (!isSkill)
            return;

        isSkill = false;
        skillTimeCount = 0f;
        if (skillEffectObject != null)
        {
            skillEffectObject.SetActive(false);
            skillEffectObject = null;
        }
        if (!isDead && ma != null)
            ma.SetTrigger("Idle");
    }

    /// <summary>
    /// スキル中の更新。終わりが来ない時 (演出の中断など) は打ち切る
    /// </summary>
    protected virtual void UpdateSkill()
    {
        if (skillTimeCount >= skillTimeMax)
            EndSkill();
    }

    /// <summary>
    /// スキル範囲の対象に1回分の効果を出す (威力は Weight[skillAttackIdx] の割合)
    /// 敵には SkillDamage、味方には回復か防壁。最初の1回で追加効果も付ける
    /// </summary>
    public void SkillAttackInvoke()
    {
        bool hostile = IsHostileSkill();
        List<MonsterBase> targets = new List<MonsterBase>(skillTargetList);
        for (int i = 0, max = targets.Count; i < max; i++)
        {
            MonsterBase target = targets[i];
            if (!IsSkillTarget(target, hostile))
                continue;

            if (hostile)
            {
                int damage = target.SkillDamage(this);
                if (isPlayer)
                    bm.SetDamage(damage);
            }
            else if (skill.SkillType == SkillTypeHeal)
            {
                target.AddLife(SkillValue());
            }
            else if (skill.SkillType == SkillTypeBarrier)
            {
                target.SetAddHP(SkillValue(), skill.Time);
            }
        }

        if (skillAttackIdx == 0)
            InvokeSkillEffect();
    }

    /// <summary>
    /// スキルの追加効果を対象に付ける (敵へは免疫で防がれることがある)
    /// </summary>
    protected void InvokeSkillEffect()
    {
        if (skill.Effect == null)
            return;

        bool hostile = IsHostileSkill();
        List<MonsterBase> targets = new List<MonsterBase>(skillTargetList);
        for (int i = 0, max = targets.Count; i < max; i++)
        {
            if (!IsSkillTarget(targets[i], hostile))
                continue;

            for (int j = 0, jMax = skill.Effect.Length; j < jMax; j++)
            {
                if (skill.Effect[j] != null)
                    targets[i].AddSkillEffect((SkillEffect)skill.Effect[j].id, skill.Time, hostile);
            }
        }
    }

    private void AddSkillEffect(SkillEffect _effect, float _time, bool _resist)
    {
        if (isDead)
            return;
        if (_resist && Random.Range(0, 100) < status.Vit)
            return;

        SkillEffectTime current = GetSkillEffect(_effect);
        if (current == null)
        {
            current = new SkillEffectTime();
            current.effect = _effect;
            skillEffects.Add(current);
        }
        current.time = Mathf.Max(current.time, _time);
    }

    protected SkillEffectTime GetSkillEffect(SkillEffect _effect)
    {
        for (int i = 0, max = skillEffects.Count; i < max; i++)
        {
            if (skillEffects[i].effect == _effect)
                return skillEffects[i];
        }
        return null;
    }

    /// <summary>
    /// スキル効果の時間を進め、毒のダメージを与える。行動できるなら true
    /// </summary>
    protected bool UpdateSkillEffect()
    {
        for (int i = skillEffects.Count - 1; i >= 0; i--)
        {
            skillEffects[i].time -= Time.deltaTime;
            if (skillEffects[i].time <= 0f)
                skillEffects.RemoveAt(i);
        }

        if (GetSkillEffect(SkillEffect.Poison) != null)
        {
            poisonCount += Time.deltaTime;
            if (poisonCount >= 1f)
            {
                poisonCount -= 1f;
                AddDamage(Mathf.Max(1, status.HpMax * 2 / 100), false, null);
            }
        }
        else
        {
            poisonCount = 0f;
        }

        return !isDead && GetSkillEffect(SkillEffect.Stun) == null;
    }

    /// <summary>
    /// スキル威力の元になるステータス
    /// </summary>
    private int SkillSourceValue()
    {
        switch ((SkillSource)skill.Source)
        {
            case SkillSource.HP: return status.HpMax;
            case SkillSource.ATK: return status.Atk;
            case SkillSource.MATK: return status.Matk;
            case SkillSource.DEF: return status.Def;
            case SkillSource.MDEF: return status.Mdef;
            case SkillSource.CRI: return status.Cri;
            case SkillSource.SPEED: return status.Spd;
            case SkillSource.HIT: return status.Hit;
            case SkillSource.AVD: return status.Avd;
            case SkillSource.VIT: return status.Vit;
            case SkillSource.INTERVAL: return status.Span;
            case SkillSource.RANGE: return status.Range;
            case SkillSource.BREAKTHROUGH: return status.BreakThrough;
            case SkillSource.BACKATTACK: return status.BackAttack;
            case SkillSource.AP: return status.Atk + status.Matk;
            case SkillSource.DP: return status.Def + status.Mdef;
            default: return status.AttackType == AttackTypeMagic ? status.Matk : status.Atk;
        }
    }

    /// <summary>
    /// 今の1回 (skillAttackIdx) が全体に占める割合
    /// </summary>
    private float SkillWeightRate()
    {
        if (skill.Weight == null || skill.Weight.Length == 0)
            return 1f;

        int total = 0;
        for (int i = 0, max = skill.Weight.Length; i < max; i++)
            total += skill.Weight[i];
        if (total <= 0)
            return 1f;

        return (float)skill.Weight[Mathf.Clamp(skillAttackIdx, 0, skill.Weight.Length - 1)] / total;
    }

    /// <summary>
    /// 1回分の威力 (元ステータス x Value %)
    /// </summary>
    private int SkillValue()
    {
        return Mathf.RoundToInt(SkillSourceValue() * skill.Value / 100f * SkillWeightRate());
    }

    #endregion

    #region ダメージ

    /// <summary>
    /// 通常攻撃を受ける: 命中と回避、クリティカル、防御、背後からの攻撃、属性、ライフ吸収
    /// </summary>
    private int AttackDamage(MonsterBase _attacker)
    {
        if (isDead)
            return 0;

        int hitRate = Mathf.Clamp(100 + _attacker.status.Hit - status.Avd, 5, 100);
        if (Random.Range(0, 100) >= hitRate)
        {
            ShowNumber("Miss", Color.white);
            return 0;
        }

        bool critical = Random.Range(0, 100) < _attacker.status.Cri;
        bool magic = _attacker.status.AttackType == AttackTypeMagic;
        float damage = CalcDamage(_attacker, magic ? _attacker.status.Matk : _attacker.status.Atk, magic ? status.Mdef : status.Def);
        if (critical)
            damage *= 1.5f;
        if (IsBackAttack(_attacker))
            damage *= (100f + _attacker.status.BackAttack) / 100f;

        int result = AddDamage(Mathf.Max(1, Mathf.RoundToInt(damage)), critical, _attacker);
        if (_attacker.status.LifeRecovery > 0)
            _attacker.AddLife(Mathf.RoundToInt(result * _attacker.status.LifeRecovery / 100f));
        return result;
    }

    /// <summary>
    /// スキルの1回分を受ける。ダメージを与えた値を返す
    /// </summary>
    public int SkillDamage(MonsterBase _attacker)
    {
        if (isDead)
            return 0;

        float rate = _attacker.SkillWeightRate();
        bool magic = _attacker.skill.AttackType == AttackTypeMagic;
        float attack = _attacker.SkillSourceValue() * _attacker.skill.Value / 100f * rate;
        float damage = CalcDamage(_attacker, attack, (magic ? status.Mdef : status.Def) * rate);

        int result = AddDamage(Mathf.Max(1, Mathf.RoundToInt(damage)), false, _attacker);
        StartDamage();
        return result;
    }

    /// <summary>
    /// 防御 (防御貫通で減る) を引き、属性と強化・弱体の倍率をかける
    /// </summary>
    private float CalcDamage(MonsterBase _attacker, float _attack, float _defense)
    {
        float defense = _defense * Mathf.Clamp(100 - _attacker.status.BreakThrough, 0, 100) / 100f;
        float damage = Mathf.Max(_attack - defense, _attack * 0.1f);
        damage *= ElementRate(_attacker);
        if (_attacker.GetSkillEffect(SkillEffect.AtkUp) != null)
            damage *= 1.3f;
        if (GetSkillEffect(SkillEffect.DefUp) != null)
            damage *= 0.7f;
        return damage;
    }

    /// <summary>
    /// 属性の相性と、属性ダメージ軽減アビリティ (id 10..18 が属性 1..9 を value % 減らす)
    /// </summary>
    private float ElementRate(MonsterBase _attacker)
    {
        if (status.Element == null || _attacker.status.Element == null || _attacker.status.Element.Length == 0)
            return 1f;

        float rate = CityDataManager.CheckElementRate(status.Element, _attacker.status.Element);
        if (status.Abillity != null)
        {
            for (int i = 0, max = status.Abillity.Length; i < max; i++)
            {
                MstAbilityDto ability = status.Abillity[i];
                if (ability.id >= 10 && ability.id <= 18 && ability.id - 9 == _attacker.status.Element[0])
                    rate *= (100 - ability.value) / 100f;
            }
        }
        return rate;
    }

    /// <summary>
    /// 背を向けている相手への攻撃か
    /// </summary>
    private bool IsBackAttack(MonsterBase _attacker)
    {
        float attackerX = _attacker.transform.localPosition.x;
        return GetDirection() ? attackerX < transform.localPosition.x : attackerX > transform.localPosition.x;
    }

    /// <summary>
    /// ダメージを受ける。防壁が先に受け、HPが0になれば倒れる
    /// </summary>
    private int AddDamage(int _damage, bool _critical, MonsterBase _attacker)
    {
        if (isDead)
            return 0;

        int damage = _damage;
        if (addHP > 0)
        {
            int absorb = Mathf.Min(addHP, damage);
            addHP -= absorb;
            damage -= absorb;
            if (addHPGauge != null)
                addHPGauge.SetLife(addHP, addHPMax);
            if (addHP <= 0)
                ResetAddHP();
        }
        if (!isCoin)
            status.Hp -= damage;

        if (_attacker != null)
            _attacker.DamageAggregate += _damage;

        ShowNumber(_damage.ToString(), _critical ? new Color(1f, 0.92f, 0.016f) : Color.red);
        if (isPlayer)
            bm.PlayerIsDamaged(_critical);
        else if (_attacker != null && _attacker.isPlayer)
            bm.PlayerAttackIsHit(_critical);

        if (status.Hp <= 0)
        {
            status.Hp = 0;
            UpdateLife();
            StartDead(false);
        }
        else
        {
            UpdateLife();
        }
        return _damage;
    }

    /// <summary>
    /// HPを回復する
    /// </summary>
    private void AddLife(int _life)
    {
        if (isDead || _life <= 0)
            return;

        status.Hp = Mathf.Min(status.Hp + _life, status.HpMax);
        ShowNumber(_life.ToString(), new Color(0.4f, 0.9f, 1f));
        UpdateLife();
    }

    /// <summary>
    /// 最大HPの _rate % 回復する
    /// </summary>
    public void SetLifeRecoveryFromRate(int _rate)
    {
        AddLife(Mathf.RoundToInt(status.HpMax * _rate / 100f));
    }

    /// <summary>
    /// 防壁を張る: _time 秒の間、_addHP までのダメージを先に受ける
    /// </summary>
    public void SetAddHP(int _addHP, float _time)
    {
        if (isDead || _addHP <= 0)
            return;

        addHP = _addHP;
        addHPMax = _addHP;
        addHPTime = _time;
        if (addHPGauge == null)
            addHPGauge = CreateGauge();
        if (addHPGauge != null)
        {
            addHPGauge.gameObject.SetActive(true);
            addHPGauge.SetLife(addHP, addHPMax);
        }
        if (addHPCoroutine != null)
            StopCoroutine(addHPCoroutine);
        addHPCoroutine = StartCoroutine(UpdateAddHP());
    }

    private IEnumerator UpdateAddHP()
    {
        while (addHP > 0 && addHPTime > 0f)
        {
            addHPTime -= Time.deltaTime;
            yield return null;
        }
        addHPCoroutine = null;
        ResetAddHP();
    }

    private void ResetAddHP()
    {
        addHP = 0;
        if (addHPGauge != null)
            addHPGauge.gameObject.SetActive(false);
    }

    /// <summary>
    /// スキルを受けてひるむ: 攻撃とスキルが止まり、少し後ろに下がる
    /// </summary>
    protected virtual void StartDamage()
    {
        if (isDead)
            return;

        EndSkill();
        isAttack = false;
        isDamage = true;
        damageTimeCount = 0f;
        transform.AddLocalPositionX(GetDirection() ? -knockBack : knockBack);
        ma.Play("Damage");
    }

    private void UpdateDamage()
    {
        damageTimeCount += Time.deltaTime;
        if (damageTimeCount >= damageTime)
            isDamage = false;
    }

    #endregion

    #region 死亡・終了

    /// <summary>
    /// 倒れる。_isBossDead はボスが倒れて敵全体が倒れる時
    /// </summary>
    public void StartDead(bool _isBossDead)
    {
        if (isDead)
            return;

        isDead = true;
        status.Hp = 0;
        EndSkill();
        isAttack = false;
        isDamage = false;
        skillEffects.Clear();
        ResetAddHP();
        UpdateLife();
        if (ma != null)
        {
            ma.enabled = true;
            ma.Play("Dead");
        }

        if (isPlayer)
        {
            bm.StartDeadPlayer();
        }
        else
        {
            bm.SetExdemptEnemy(this);
            bm.StartDeadEnemy(this);
            if (isBoss && !_isBossDead)
                bm.StartDeadBoss(this);
        }

        StartCoroutine(Dead(_isBossDead));
    }

    private IEnumerator Dead(bool _isBossDead)
    {
        yield return new WaitForSeconds(deadTime);

        if (ssibp != null)
        {
            ssibp.sortTrasforms.Remove(GetComponent<RectTransform>());
            RemoveSort();
        }
        if (el != null)
            el.gameObject.SetActive(false);
        if (qmi != null)
            qmi.SetDeath();

        if (isPlayer)
        {
            bm.DeadPlayer(this);
        }
        else
        {
            bm.DeadEnemy(this);
            if (isBoss && !_isBossDead)
                bm.FinishDeadBoss();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// バトル終了: 勝った側は喜ぶ
    /// </summary>
    public void EndBattle(bool _win)
    {
        EndSkill();
        isAttack = false;
        isDamage = false;
        isDim = false;
        if (ma != null)
        {
            ma.enabled = true;
            if (!isDead)
                ma.SetTrigger(_win ? "Win" : "Idle");
        }
    }

    #endregion
}
