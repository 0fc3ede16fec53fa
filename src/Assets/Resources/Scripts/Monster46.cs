/*
 * Drives one monster type's effects: a normal attack whose effect flies from the monster to its
 * target, and a skill that heals every living ally and the monster itself. SetIndividualInfo
 * builds the body, one attack effect, ten heal effects and a scaled skill collider, all parked
 * hidden under the monster. AddSort and RemoveSort register and unregister those effects with
 * ssibp. StartAttack snapshots the target, AttackAction launches the effect, and
 * UpdateAttackObject moves it and lands the hit. StartSkill filters targets before the base check,
 * SkillAction shows the heal effects and grants HP, and UpdateSkillAttackObject ends the skill
 * after skillTime.
 */
using UnityEngine;
using System.Collections;

public class Monster46 : MonsterBase
{
    /// <summary>
    /// Single effect that travels to the target during a normal attack; it sits hidden under the
    /// monster when idle.
    /// </summary>
    GameObject attackObject
    ;

    /// <summary>
    /// Pool of heal effects: SkillAction uses slot i for skillTargetList[i] and slot
    /// skillTargetList.Count for the monster itself.
    /// </summary>
    GameObject[] skillObject = new GameObject[10]
    ;

    /// <summary>
    /// Seconds the attack effect takes to reach the target; the hit lands once this has elapsed.
    /// </summary>
    private float attackTime
    {
        get { return 0.66f; }
    }
    private readonly float skillTime = 1.0f;

    /// <summary>
    /// Launch point relative to the monster; the x part is multiplied by transform.localScale.x, so
    /// with a scale x of -1 the effect starts 50 units to the other side.
    /// </summary>
    private Vector3 attackPositionOffset = new Vector3(50, 55, 0)
    ;

    float attackCount
    ;

    /// <summary>
    /// Last known aim point; kept when the target becomes null, so the effect still flies to where
    /// the target was.
    /// </summary>
    Vector3 targetPos
    ;

    /// <summary>
    /// Copy of targetPhase taken in StartAttack and written back before base.AttackAction, so the
    /// hit uses the target chosen when the attack began.
    /// </summary>
    TargetPhase _targetPhase
    ;

    protected override void SetIndividualInfo()
    {
        // Passing false to SetParent keeps the prefab's local values, which are then zeroed so the
        // body sits on the monster's origin.
        monsterObject = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id))
        ;
        monsterObject.transform.SetParent(transform, false)
        ;
        monsterObject.transform.SetLocalPosition(Vector3.zero)
        ;
        ma = monsterObject.GetComponent<MonsterAnimation>()
        ;
        ma.mb = this;
        ma.SetTrigger("Walk")
        ;
        attackObject = Object.Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"))
        ;
        attackObject.transform.SetParent(transform, false)
        ;
        attackObject.transform.SetLocalPosition(Vector3.zero)
        ;
        attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale)
        ;
        attackObject.transform.SetLocalEulerAnglesY(0)
        ;
        attackObject.SetActive(false)
        ;
        // Copied from bm.skillColliders[2] and stretched to 11 times its own x scale and 5.5 times
        // its y scale, so a 1×1 template becomes 11×5.5.
        skillColl = Object.Instantiate(bm.skillColliders[2])
        ;
        skillColl.transform.SetParent(transform, false)
        ;
        skillColl.transform.SetLocalPosition(Vector3.zero)
        ;
        skillColl.transform.SetLocalScale(new Vector3(11 * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z))
        ;
        for (int i = 0, m = skillObject.Length
        ; i < m
        ; i++)
        {
            skillObject[i] = Object.Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"))
            ;
            skillObject[i].transform.SetParent(transform, false)
            ;
            skillObject[i].transform.SetLocalPosition(Vector3.zero)
            ;
            skillObject[i].transform.SetLocalScale(isBoss ? bossScale : monsterScale)
            ;
            skillObject[i].transform.SetLocalEulerAnglesY(0)
            ;
            skillObject[i].SetActive(false)
            ;
        }
    }

    protected override void AddSort()
    {
        // Each effect's RectTransform goes into ssibp.sortTrasforms; RemoveSort takes exactly
        // these entries out again.
        ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>())
        ;
        for (int i = 0, m = skillObject.Length
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>())
            ;
        }
    }

    #region Skill

    public override bool StartSkill()
    {
        // Targets are filtered before base.StartSkill runs, so the base sees the allies-plus-self
        // list.
        SetSkillTarget()
        ;
        if (!base.StartSkill())
        {
            return false
            ;
        }
        return true
        ;
    }

    /// <summary>
    /// Keeps only entries on the monster's own side and appends the monster; from two allies and
    /// three foes the result is the two allies plus self, three entries.
    /// </summary>
    void SetSkillTarget()
    {
        // PlayerからEnemy，EnemyからPlayerを排除
        var list = new System.Collections.Generic.List<MonsterBase>()
        ;
        for (int i = 0, m = skillTargetList.Count
        ; i < m
        ; i++)
        {
            if (isPlayer == skillTargetList[i].isPlayer)
            {
                list.Add(skillTargetList[i])
                ;
            }
        }
        list.Add(this)
        ;
        skillTargetList.Clear()
        ;
        skillTargetList = list
        ;
    }

    #region 味方全体に回復魔法をかける。

    public override void SkillAction()
    {
        base.SkillAction()
        ;
        switch (skillActionIdx)
        {
            case 1:
                // Heal effects appear 60 units above each target.
                var posOffset = Vector3.up * 60
                ;
                for (int i = 0, m = skillTargetList.Count
                ; i < m
                ; i++)
                {
                    // The monster itself, last in the list, is skipped here and given its own slot
                    // below.
                    if (!skillTargetList[i].isDead && isPlayer == skillTargetList[i].isPlayer && skillTargetList[i] != this)
                    {
                        // Detaching with world position kept lets the effect be placed in the same
                        // parent space as the targets' localPosition; it is then attached to the
                        // target so it follows them.
                        skillObject[i].transform.SetParent(transform.parent, true)
                        ;
                        skillObject[i].transform.SetLocalPosition(skillTargetList[i].transform.localPosition + posOffset)
                        ;
                        skillObject[i].transform.SetLocalScale(Vector3.one * 0.4f)
                        ;
                        skillObject[i].SetActive(true)
                        ;
                        skillObject[i].transform.SetParent(skillTargetList[i].transform)
                        ;
                        // The amount comes from the caster's HpMax, not the target's: HpMax 1000
                        // and skill.Value 20 give each ally 200, spread over skill.Time.
                        skillTargetList[i].SetAddHP((int)(status.HpMax * skill.Value / 100f), skill.Time)
                        ;
                    }
                }

                // 自身に回復魔法をかける。
                skillObject[skillTargetList.Count].transform.SetParent(transform.parent, true)
                ;
                // Index skillTargetList.Count is one past the list's last entry, so the self
                // effect never shares a slot with a target's effect.
                skillObject[skillTargetList.Count].transform.SetLocalPosition(transform.localPosition + posOffset)
                ;
                skillObject[skillTargetList.Count].transform.SetLocalScale(Vector3.one * 0.4f)
                ;
                skillObject[skillTargetList.Count].SetActive(true)
                ;
                skillObject[skillTargetList.Count].transform.SetParent(transform)
                ;
                SetAddHP((int)(status.HpMax * skill.Value / 100f), skill.Time)
                ;

                StartCoroutine(UpdateSkillAttackObject())
                ;
                break
                ;
        }
    }

    /// <summary>
    /// Waits skillTime seconds, then ends the skill with base.FinishSkill and hides every heal
    /// effect; if the monster is damaged first it only hides the effects and stops without calling
    /// base.FinishSkill.
    /// </summary>
    IEnumerator UpdateSkillAttackObject()
    {
        float waitMax = skillTime
        ;
        float waitCount = 0.0f
        ;
        while (waitCount < waitMax)
        {
            if (isDamage)
            {
                InvalidSkillObjects()
                ;
                yield break
                ;
            }
            waitCount += Time.deltaTime
            ;
            yield return null
            ;
        }
        base.FinishSkill()
        ;
        InvalidSkillObjects()
        ;
    }

    /// <summary>
    /// Returns every heal effect, including those attached to allies, to the monster at its origin
    /// and hides it.
    /// </summary>
    void InvalidSkillObjects()
    {
        for (int i = 0, m = skillObject.Length
        ; i < m
        ; i++)
        {
            skillObject[i].transform.SetParent(transform, true)
            ;
            skillObject[i].transform.SetLocalPosition(Vector3.zero)
            ;
            skillObject[i].SetActive(false)
            ;
        }
    }

    #endregion

    /// <summary>
    /// Empty, so calls through the virtual method do nothing; UpdateSkillAttackObject ends the
    /// skill via base.FinishSkill.
    /// </summary>
    public override void FinishSkill()
    {
    }

    #endregion

    #region 全体攻撃

    protected override void StartAttack()
    {
        base.StartAttack()
        ;
        attackCount = 0
        ;
        _targetPhase = targetPhase
        ;
    }

    public override void AttackAction()
    {
        // Detached with world position kept so the flight is not carried along by the monster's
        // own movement.
        attackObject.transform.SetParent(transform.parent, true)
        ;
        attackObject.transform.SetLocalPosition(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0))
        ;
        attackObject.SetActive(true)
        ;
        StartCoroutine(UpdateAttackObject())
        ;
    }

    IEnumerator UpdateAttackObject()
    {
        // Each frame lerps from the launch point to targetPos by attackCount / attackTime: at 0.33
        // s of 0.66 s the effect is halfway, and Vector3.Lerp clamps the final frame's overshoot
        // to the target.
        while (attackCount < attackTime)
        {
            // Damage or a skill start cancels the flight: the effect is parked and the attack
            // finished with no hit.
            if (isDamage || isSkill)
            {
                attackObject.transform.SetParent(transform, true)
                ;
                attackObject.transform.SetLocalPosition(Vector3.zero)
                ;
                attackObject.SetActive(false)
                ;
                base.FinishAttack()
                ;
                yield break
                ;
            }
            attackCount += Time.deltaTime
            ;
            if (_targetPhase.target != null)
            {
                targetPos = _targetPhase.target.transform.localPosition
                ;
            }
            attackObject.transform.SetLocalPosition(Vector3.Lerp(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0), targetPos, attackCount / attackTime))
            ;
            yield return null
            ;
        }
        // Restores the snapshot in case targetPhase changed during the flight, then applies and
        // finishes the base attack before parking the effect.
        targetPhase = _targetPhase
        ;
        base.AttackAction()
        ;
        base.FinishAttack()
        ;
        attackObject.transform.SetParent(transform, true)
        ;
        attackObject.transform.SetLocalPosition(Vector3.zero)
        ;
        attackObject.SetActive(false)
        ;
    }

    /// <summary>
    /// Empty, so the attack is finished only by UpdateAttackObject through base.FinishAttack.
    /// </summary>
    public override void FinishAttack()
    {
    }

    #endregion

    protected override void RemoveSort()
    {
        // Must follow AddSort: IndexOf returns -1 for a missing entry and RemoveAt(-1) throws.
        ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()))
        ;
        for (int i = 0, m = skillObject.Length
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()))
            ;
        }
    }
}
