/*
 * Drives a monster whose normal attack sends one effect flying to a single target and whose skill
 * raises an effect above and ahead of it and hits the opposing side three times. SetIndividualInfo
 * creates the body, one attack effect, one skill effect and a collider sized by skill.Range, all
 * hidden under the monster. StartSkill narrows the targets to the other side, SkillAction launches
 * the effect, and UpdateSkillObject invokes three hits 0.4 s apart. StartAttack resets the flight
 * timer; AttackAction snapshots the target and starts UpdateAttackObject, which moves the effect
 * and lands the hit.
 */
using UnityEngine;
using System.Collections;

public class Monster5 : MonsterBase
{
    GameObject skillObject
    ;

    GameObject attackObject
    ;

    /// <summary>
    /// Only one skill effect exists, so the loops in AddSort and RemoveSort run once over the same
    /// object.
    /// </summary>
    private int skillObjectNum { get { return 1; } }

    private float attackTime
    {
        get { return (0.5f); }
    }
    /// <summary>
    /// Launch point; x is mirrored by transform.localScale.x when used.
    /// </summary>
    private Vector3 attackPositionOffset = new Vector3(30, 30, 0);

    float attackCount
    ;

    Vector3 targetPos
    ;

    /// <summary>
    /// Target captured in AttackAction and restored before base.AttackAction, so the hit goes to
    /// the target chosen at launch.
    /// </summary>
    TargetPhase _targetPhase
    ;

    protected override void SetIndividualInfo()
    {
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
        // Copied from bm.skillColliders[1] with its x scale set to skill.Range, e.g. Range 3 gives
        // x scale 3.
        skillColl = Object.Instantiate(bm.skillColliders[1])
        ;
        skillColl.transform.SetParent(transform, false)
        ;
        skillColl.transform.SetLocalPosition(Vector3.zero)
        ;
        skillColl.transform.SetLocalScaleX(skill.Range)
        ;
        skillObject = Object.Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"))
        ;
        skillObject.transform.SetParent(transform, false)
        ;
        skillObject.transform.SetLocalPosition(Vector3.zero)
        ;
        // The skill effect is 1.5 times the normal or boss scale.
        skillObject.transform.SetLocalScale((isBoss ? bossScale : monsterScale) * 1.5f)
        ;
        skillObject.transform.SetLocalEulerAnglesY(0)
        ;
        skillObject.SetActive(false)
        ;
    }

    protected override void AddSort()
    {
        ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>())
        ;
        for (int i = 0, m = skillObjectNum
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>())
            ;
        }
    }

    #region Skill

    public override bool StartSkill()
    {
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
    /// Keeps only the opposing side: a player-side monster keeps enemies and an enemy keeps
    /// players; the monster itself is not added.
    /// </summary>
    void SetSkillTarget()
    {
        // PlayerからPlayer，EnemyからEnemyを排除
        var list = new System.Collections.Generic.List<MonsterBase>()
        ;
        for (int i = 0, m = skillTargetList.Count
        ; i < m
        ; i++)
        {
            if (isPlayer != skillTargetList[i].isPlayer)
            {
                list.Add(skillTargetList[i])
                ;
            }
        }
        skillTargetList.Clear()
        ;
        skillTargetList = list
        ;
    }

    #region 上空から光魔法を打つ。

    public override void SkillAction()
    {
        // パーティクル発射
        skillObject.transform.SetParent(transform.parent, true)
        ;
        // After detaching, the effect is moved in world units: 6 up and 3 times
        // transform.localScale.x sideways, so it stays put while the monster moves.
        skillObject.transform.position = skillObject.transform.position + Vector3.up * 6 + Vector3.right * 3 * transform.localScale.x
        ;
        skillObject.SetActive(true)
        ;
        // base.SkillAction is not called; this coroutine alone invokes the hits and finishes the
        // skill.
        StartCoroutine(UpdateSkillObject())
        ;
    }

    // 攻撃オブジェクトの判定更新
    IEnumerator UpdateSkillObject()
    {
        // 落下待ち

        float waitMax = 0.4f
        ;
        // Three identical phases follow, each waiting waitMax seconds, invoking a hit and
        // advancing skillAttackIdx, so hits land about 0.4, 0.8 and 1.2 s after SkillAction.
        float waitCount = 0.0f
        ;
        while (waitCount < waitMax)
        {
            // Damage during any wait parks the effect and ends the skill, skipping the remaining
            // hits.
            if (isDamage)
            {
                InvalidSkillObjects()
                ;
                base.FinishSkill()
                ;
                yield break
                ;
            }
            waitCount += Time.deltaTime
            ;
            yield return null
            ;
        }

        SkillAttackInvoke()
        ;
        skillAttackIdx++
        ;

        waitCount = 0.0f
        ;

        while (waitCount < waitMax)
        {
            if (isDamage)
            {
                InvalidSkillObjects()
                ;
                base.FinishSkill()
                ;
                yield break
                ;
            }
            waitCount += Time.deltaTime
            ;
            yield return null
            ;
        }

        SkillAttackInvoke()
        ;
        skillAttackIdx++
        ;

        waitCount = 0.0f
        ;

        while (waitCount < waitMax)
        {
            if (isDamage)
            {
                InvalidSkillObjects()
                ;
                base.FinishSkill()
                ;
                yield break
                ;
            }
            waitCount += Time.deltaTime
            ;
            yield return null
            ;
        }

        SkillAttackInvoke()
        ;
        skillAttackIdx++
        ;
        InvalidSkillObjects()
        ;
        base.FinishSkill()
        ;
    }

    /// <summary>
    /// Reattaches the effect to the monster at its origin and hides it for the next cast.
    /// </summary>
    void InvalidSkillObjects()
    {
        skillObject.transform.SetParent(transform, true)
        ;
        skillObject.transform.SetLocalPosition(Vector3.zero)
        ;
        skillObject.SetActive(false)
        ;
    }

    #endregion

    /// <summary>
    /// Empty, so the skill ends only from UpdateSkillObject.
    /// </summary>
    public override void FinishSkill()
    {
    }

    #endregion

    #region 単体、ノックバック

    protected override void StartAttack()
    {
        base.StartAttack()
        ;
        attackCount = 0
        ;
    }

    public override void AttackAction()
    {
        attackObject.transform.SetParent(transform.parent, true)
        ;
        attackObject.transform.SetLocalPosition(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0))
        ;
        attackObject.SetActive(true)
        ;
        // The target is captured at launch rather than in StartAttack.
        _targetPhase = targetPhase
        ;
        StartCoroutine(UpdateAttackObject())
        ;
    }

    IEnumerator UpdateAttackObject()
    {
        while (attackCount < attackTime)
        {
            // Damage or a skill start cancels the flight with no hit.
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
                // Aims 35 units above the target; when the target is null the last aim point is
                // kept.
                targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35
                ;
            }
            // Lerp factor attackCount / attackTime: at 0.25 s of 0.5 s the effect is halfway, and
            // factors above 1 are clamped to the target.
            attackObject.transform.SetLocalPosition(Vector3.Lerp(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0), targetPos, attackCount / attackTime))
            ;
            yield return null
            ;
        }
        // Restores the captured target, applies and finishes the base attack, then parks the
        // effect.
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

    public override void FinishAttack()
    {
    }

    #endregion

    protected override void RemoveSort()
    {
        // Must follow AddSort: IndexOf returns -1 for a missing entry and RemoveAt(-1) throws.
        ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()))
        ;
        for (int i = 0, m = skillObjectNum
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()))
            ;
        }
    }
}
