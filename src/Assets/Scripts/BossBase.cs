/*
 * Runs a boss enemy that repeats a fixed sequence of attacks held in AttackFlow. On each attack it
 * looks at the next entry: a normal attack uses the base attack, while Attack2 and Attack3 start a
 * boss skill against the monsters gathered in the matching target list. Collider trigger callbacks
 * fill and empty the three target lists, using the skill type's integer value as the index. The
 * special skill uses list 0 and starts once the skill gauge is full. SetInfoEnemy must run before
 * Update because it builds the lists, loads the skills and reads AttackFlow, which must already
 * hold at least one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossBase : MonsterBase {
    /// <summary>
    /// The integer values match the list and skill indices each attack uses: Attack2 uses index 1
    /// and Attack3 uses index 2.
    /// </summary>
    protected enum FlowType {
        normalAttack = 0,
        Attack2 = 1,
        Attack3 = 2,
    }
    /// <summary>
    /// nowAttackFlowProgress points at the entry last taken, and the next attack reads the one
    /// after it. Example: with {normal, normal, Attack2} the first attack reads index 1, the second
    /// reads index 2, then it wraps to 0.
    /// </summary>
    protected FlowType[] AttackFlow;
    protected int nowAttackFlowProgress = 0;
    protected FlowType nowFlow;

    /// <summary>
    /// There is one list per boss skill type index, built in SetInfoEnemy and kept up to date by
    /// the trigger callbacks.
    /// </summary>
    public List<MonsterBase>[] bossAttackTargetList = new List<MonsterBase>[3];

    /// <summary>
    /// Index 0 is the special skill, 1 is Attack2 and 2 is Attack3. Each status is loaded at level
    /// 1 using the quest enemy's class.
    /// </summary>
    protected int[]         haveSkillIds = new int[3];
    protected SkillStatus[] haveSkillList = new SkillStatus[3];

    protected GameObject[] bossColliders = new GameObject[3];

    /// <summary>
    /// These point at the same list objects as bossAttackTargetList, so they show its live
    /// contents.
    /// </summary>
    public List<MonsterBase> debug_0;
    public List<MonsterBase> debug_1;
    public List<MonsterBase> debug_2;

    protected MstQuestEnemyDto questEnemy;

    public override void SetInfoEnemy(MstEnemyDto _enemy, MstQuestEnemyDto _questEnemy, int _fomationId, int _fomationNo, BattleManagerBase _bm, SortSiblingIndexByPositionY _ssibp, GameObject _damageArea) {
        //mstEnemy
        questEnemy = _questEnemy;

        // Skill statuses are loaded before the base setup runs, so they need questEnemy, which is
        // assigned just above.
        for (int i = 0, max = haveSkillList.Length; i < max; i++) {
            haveSkillList[i] = CityDataManager.GetSkillStatus(haveSkillIds[i], 1, questEnemy.currentClass);
        }

        base.SetInfoEnemy(_enemy, _questEnemy, _fomationId, _fomationNo, _bm, _ssibp, _damageArea);

        // New lists replace any earlier ones, so any targets collected before setup are dropped.
        for (int i = 0, max = bossAttackTargetList.Length; i < max; i++) {
            bossAttackTargetList[i] = new List<MonsterBase>();

            if (i == 0) {
                debug_0 = bossAttackTargetList[i];
            } else if (i == 1) {
                debug_1 = bossAttackTargetList[i];
            } else {
                debug_2 = bossAttackTargetList[i];
            }
        }

        nowFlow = AttackFlow[nowAttackFlowProgress];

    }

    protected override void Update() {
        if (isDim)                      return;

        // The normal path runs only when the boss is not dead, busy or turning and
        // UpdateSkillEffect returns true. Otherwise a running skill or attack keeps advancing.
        if (!isDead && !bm.isEnd && !isSkill && !isDamage && !isTurn && UpdateSkillEffect()) {
            UpdateList();
            SearchTarget();
            // span counts down only between attacks, and CheckAttack fires once it reaches 0 or
            // less.
            if (!isAttack) span -= Time.deltaTime;
            if (!isStartZoom) {
                // When the gauge is full the special skill is tried first. If it starts, the
                // return also skips the position and boss UI updates for this frame.
                if (skillUse && !isAttack && skillCur >= skillMax) {
                    if (StartSkill()) {
                        return;
                    }
                }
                UpdateList();
                if (!isAttack)          MoveEnemy();
                UpdateList();
                CheckAttack();
            }
        } else if (isSkill) {
            skillTimeCount += Time.deltaTime;
            UpdateSkill();
        } else if (isAttack) {
            UpdateAttack();
        }

        if (!isStartZoom) CheckPosition();

        if (isBoss) {
            bm.UpdateBoss(this);
        }
        // The offset grows with the monster's scale: at scale 1 the life display sits 225 units
        // above the boss.
        if (el != null) el.transform.SetLocalPosition(this.transform.localPosition + Vector3.up * monsterObject.transform.localScale.x * 225f);
        if (addHP > 0 && addHPGauge != null) addHPGauge.transform.SetLocalPosition(this.transform.localPosition + Vector3.up * monsterObject.transform.localScale.x * 240f);
    }

    public override void AttackAction() {
        base.AttackAction();
        SkillCur = skillAddAttack;
        SkillCur = skillAddAttack;
    }

    protected override void CheckAttack() {
        if (targetPhase.phase == MonsterBase.Phase.Attack && span <= 0.0f) {
            StartAttack();
        }
    }

    /// <summary>
    /// It reads the next flow without advancing, so progress moves only when the attack really
    /// starts. A skill that fails to start leaves span at 0 or less, so the same step is tried
    /// again next frame while the boss walks toward its target.
    /// </summary>
    protected override void StartAttack() {
        FlowType next = GetNextFlow();
        if(next == FlowType.normalAttack) {
            base.StartAttack();
            nowFlow = NextFlow();
            span = status.Span;
        } else if(next == FlowType.Attack2) {
            skillTargetList = bossAttackTargetList[1];
            SetSkillTarget();
            if (StartSkill(BossSkillType.Attack_2)) {
                nowFlow = NextFlow();
                span = status.Span;
            } else {
                SkillWaitMove();
            }
        } else if(next == FlowType.Attack3) {
            skillTargetList = bossAttackTargetList[2];
            SetSkillTarget();
            if (StartSkill(BossSkillType.Attack_3)) {
                nowFlow = NextFlow();
                span = status.Span;
            } else {
                SkillWaitMove();
            }
        }
    }
    

    /// <summary>
    /// The boss steps toward the target by Spd × deltaTime. Example: with Spd 100 and deltaTime
    /// 0.02 the step is 2. If the target is only 1.5 away, the boss moves exactly 1.5 and switches
    /// to Idle instead of overshooting.
    /// </summary>
    protected void SkillWaitMove() {
        if (targetPhase.target == null) return;

        Vector3 targetPos       = targetPhase.target.transform.localPosition;
        Vector3 distance        = Vector3.Normalize(targetPos - this.transform.localPosition);
        float   tempDistance    = Vector3.Distance(targetPos, this.transform.localPosition);
        if (tempDistance < status.Spd * Time.deltaTime) {
            distance *= tempDistance;
            this.transform.AddLocalPosition(distance);
            ma.SetTrigger("Idle");
        } else {
            distance *= status.Spd * Time.deltaTime;
            SetDirection(distance.x > 0);
            this.transform.AddLocalPosition(distance);
            ma.SetTrigger("Run");
        }
    }


    /// <summary>
    /// The index wraps to 0 after the last entry. With length 3, progress 2 becomes 3 and then 0.
    /// </summary>
    private FlowType NextFlow() {
        nowAttackFlowProgress++;
        if(AttackFlow.Length <= nowAttackFlowProgress) {
            nowAttackFlowProgress = 0;
        }
        return AttackFlow[nowAttackFlowProgress];
    }

    /// <summary>
    /// This reads the following entry with the same wrap, without changing nowAttackFlowProgress.
    /// </summary>
    private FlowType GetNextFlow() {
        if(AttackFlow.Length <= nowAttackFlowProgress + 1) {
            return AttackFlow[0];
        }
        return AttackFlow[nowAttackFlowProgress + 1];
    }

    public override bool StartSkill() {

        skillTargetList = bossAttackTargetList[0];
        SetSkillTarget();

        if (StartSkill(BossSkillType.Skill) == false) return false;
        return true;
    }

    /// <summary>
    /// The list is scanned from the end, and dead monsters are removed even when the method returns
    /// false. The first living monster on the side the skill type needs is chosen: types 1 and 3
    /// want the other side, types 2, 4 and 5 want the same side. Any other type matches nothing.
    /// </summary>
    public bool StartSkill(BossSkillType bossSkillType) {
        bool result = false;

        MonsterBase target = null;
        // The special skill's status is read again from haveSkillIds[0] rather than from
        // haveSkillList[0].
        SkillStatus nextSkill = bossSkillType == BossSkillType.Attack_2 ? haveSkillList[1]
            : bossSkillType == BossSkillType.Attack_3 ? haveSkillList[2]
            : CityDataManager.GetSkillStatus(haveSkillIds[0], 1, questEnemy.currentClass);
        for (int i = skillTargetList.Count - 1; i >= 0; i--) {
            if (skillTargetList[i].isDead) {
                skillTargetList.RemoveAt(i);
                continue;
            }
            switch (nextSkill.SkillType) {
                case 1:
                    if (isPlayer != skillTargetList[i].isPlayer) {
                        result = true;
                        target = skillTargetList[i];
                    }
                    break;
                case 2:
                    if (isPlayer == skillTargetList[i].isPlayer) {
                        result = true;
                        target = skillTargetList[i];
                    }
                    break;
                case 3:
                    if (isPlayer != skillTargetList[i].isPlayer) {
                        result = true;
                        target = skillTargetList[i];
                    }
                    break;
                case 4:
                    if (isPlayer == skillTargetList[i].isPlayer) {
                        result = true;
                        target = skillTargetList[i];
                    }
                    break;
                case 5:
                    if (isPlayer == skillTargetList[i].isPlayer) {
                        result = true;
                        target = skillTargetList[i];
                    }
                    break;
            }
            if (result) break;
        }
        if (result == false) return false;
        // Even with a target found, no skill starts while one is already running, while taking
        // damage, or while silenced.
        if (isSkill || isDamage || GetSkillEffect(SkillEffect.Silent) != null) return false;

        // The gauge and action indexes restart, and any normal attack in progress is cancelled.
        skillCur = 0;
        skillActionIdx = 0;
        skillAttackIdx = 0;
        isAttack = false;
        isSkill = true;

        // Starting the dim makes Update return early until the dim ends.
        bm.SetSkillZoom(this);
        bm.StartDim();

        skillTimeCount = 0f;
        // The pooled effect is attached as a child without keeping its world position and scaled
        // to match the boss.
        GameObject bossSkillEffect = ObjectPool.instance.GetGameObject(Resources.Load<GameObject>("Prefabs/SkillEffect/SkillEffect"));
        bossSkillEffect.transform.SetParent(this.transform, false);
        bossSkillEffect.transform.SetLocalScale(monsterObject.transform.localScale.x);
        bossSkillEffect.SetActive(true);

        switch (bossSkillType) {
            case BossSkillType.Skill:
                skill = CityDataManager.GetSkillStatus(haveSkillIds[0], 1, questEnemy.currentClass);

                ma.Play("Skill");
                break;
            case BossSkillType.Attack_2:
                skill = haveSkillList[1];
                ma.Play("Attack2");
                break;
            case BossSkillType.Attack_3:
                skill = haveSkillList[2];
                ma.Play("Attack3");
                break;
        }
        // The boss turns toward the chosen target.
        if (skillTargetList != null && target != null) {
            Vector3 distance = Vector3.Normalize(target.transform.localPosition - this.transform.localPosition);
            SetDirection(distance.x > 0);
        }

        return true;
    }

    /// <summary>
    /// It removes monsters on the boss's own side in place. Because skillTargetList is one of the
    /// shared bossAttackTargetList lists, they stay out until they trigger again.
    /// </summary>
    public virtual void SetSkillTarget() {
        List<MonsterBase> c = new List<MonsterBase>();

        for (int i = 0, max = skillTargetList.Count; i < max; i++) {
            if (isPlayer == skillTargetList[i].isPlayer) {
                c.Add(skillTargetList[i]);
            }
        }
        foreach (MonsterBase mb in c) {
            skillTargetList.Remove(mb);
        }
    }

    protected override void StartDamage() {
        
    }

    /// <summary>
    /// Monsters are appended without a duplicate check. The skill type's integer value picks list
    /// 0, 1 or 2.
    /// </summary>
    public virtual void BossAttackTriggerEnter(MonsterBase _mb, SkillColliderBossBase scbb) {
        bossAttackTargetList[(int)scbb.bossSkillType].Add(_mb);
    }

    /// <summary>
    /// Only the first matching entry is removed, so a monster added twice stays in the list once.
    /// </summary>
    public virtual void BossAttackTriggerExit(MonsterBase _mb, SkillColliderBossBase scbb) {
        for (int i = 0, max = bossAttackTargetList[(int)scbb.bossSkillType].Count; i < max; i++) {
            if (bossAttackTargetList[(int)scbb.bossSkillType][i] == _mb) {
                bossAttackTargetList[(int)scbb.bossSkillType].RemoveAt(i);
                return;
            }
        }
    }
}
