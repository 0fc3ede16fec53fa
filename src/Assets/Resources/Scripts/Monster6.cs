/*
 * Drives a monster whose normal attack is a three-stage stab toward one target and whose skill
 * shows an effect on every living ally and itself and invokes one skill hit. SetIndividualInfo
 * creates the body, three attack effects, ten skill effects and a scaled skill collider, all
 * hidden under the monster. StartAttack resets the stage index and snapshots the target; each
 * AttackAction call shows the next stage, and the third applies the hit and starts
 * UpdateAttackObject, which clears the effects after attackTime. StartSkill keeps the own side
 * plus self, SkillAction shows the effects, and UpdateSkillAttackObject ends the skill after
 * skillTime.
 */
using UnityEngine;
using System.Collections;

public class Monster6 : MonsterBase
{
    /// <summary>
    /// One effect per stab stage, indexed by attackIdx.
    /// </summary>
    GameObject[] attackObject = new GameObject[3]
    ;

    /// <summary>
    /// Skill effects; slot i is shown on skillTargetList[i].
    /// </summary>
    GameObject[] skillObject = new GameObject[10]
    ;

    /// <summary>
    /// Number of attack effects created, sorted and parked; equals attackObject's length.
    /// </summary>
    private readonly int createAttackObjeMax = 3;

    /// <summary>
    /// Added to both the monster's and the target's positions, so start and end share the same
    /// offset; it is not multiplied by transform.localScale.x.
    /// </summary>
    private Vector3 attackObjeOffset = new Vector3(17, 7, 0)
    ;
    /// <summary>
    /// Seconds the stab effects remain after the final stage before being cleared.
    /// </summary>
    private readonly float attackTime = 1.0f;
    private readonly float skillTime = 1.0f;

    Vector3 targetPos
    ;

    /// <summary>
    /// Stage of the current attack, 0 to 2; reset in StartAttack and advanced after each
    /// AttackAction.
    /// </summary>
    int attackIdx
    ;

    TargetPhase _targetPhase
    ;

    #region 攻撃オブジェクトの初期設定、スキルのコライダー設定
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

        // 攻撃オブジェクトの設定
        for (int i = 0, m = createAttackObjeMax
        ; i < m
        ; i++)
        {
            attackObject[i] = Object.Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"))
            ;
            attackObject[i].transform.SetParent(transform, false)
            ;
            attackObject[i].transform.SetLocalPosition(Vector3.zero)
            ;
            attackObject[i].transform.SetLocalScale(isBoss ? bossScale : monsterScale)
            ;
            attackObject[i].transform.SetLocalEulerAnglesY(0)
            ;
            attackObject[i].SetActive(false)
            ;
        }

        // スキルオブジェクトの設定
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

        // スキルのコライダー
        skillColl = Object.Instantiate(bm.skillColliders[2])
        ;
        skillColl.transform.SetParent(transform, false)
        ;
        skillColl.transform.SetLocalPosition(Vector3.zero)
        ;
        // Stretched to 11 times the template's x scale and 5.5 times its y scale.
        skillColl.transform.SetLocalScale(new Vector3(11 * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z))
        ;
    }
    #endregion

    #region 味方にソートを渡す。
    protected override void AddSort()
    {
        for (int i = 0, m = createAttackObjeMax
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.Add(attackObject[i].GetComponent<RectTransform>())
            ;
        }
        for (int i = 0, m = skillObject.Length
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>())
            ;
        }
    }
    #endregion

    #region 単体、ノックバックの3回刺し攻撃
    protected override void StartAttack()
    {
        base.StartAttack()
        ;
        attackIdx = 0
        ;
        _targetPhase = targetPhase
        ;
    }

    public override void AttackAction()
    {
        // The aim is refreshed on every stage while the target exists; otherwise the previous
        // targetPos is reused.
        if (_targetPhase.target != null)
        {
            targetPos = _targetPhase.target.transform.localPosition + attackObjeOffset
            ;
        }
        // Detached with world position kept so the stage is placed in the same space as the
        // monster's localPosition.
        attackObject[attackIdx].transform.SetParent(transform.parent, true)
        ;
        var startPos = transform.localPosition + attackObjeOffset
        ;
        // スケール変更
        if (attackIdx == 0)
        {
            // Stages sit 33%, 66% and 100% of the way with scales 0.4, 0.6 and 1: from (0,0) to
            // (90,0) the first lands near (29.7,0) and the second near (59.4,0).
            attackObject[attackIdx].transform.SetLocalPosition(Vector3.Lerp(startPos, targetPos, 0.33f))
            ;
            attackObject[attackIdx].transform.SetLocalScale(Vector3.one * 0.4f)
            ;
        }
        else if (attackIdx == 1)
        {
            attackObject[attackIdx].transform.SetLocalPosition(Vector3.Lerp(startPos, targetPos, 0.66f))
            ;
            attackObject[attackIdx].transform.SetLocalScale(Vector3.one * 0.6f)
            ;
        }
        else if (attackIdx == 2)
        {
            attackObject[attackIdx].transform.SetLocalPosition(targetPos)
            ;
            attackObject[attackIdx].transform.SetLocalScale(Vector3.one)
            ;
            // 最後の攻撃判定発射
            targetPhase = _targetPhase
            ;
            // Only the third stage restores the snapshot target and applies the hit; the first two
            // are visual.
            base.AttackAction()
            ;
            // Starts the timer that clears all three stage effects.
            StartCoroutine(UpdateAttackObject())
            ;
        }
        attackObject[attackIdx].SetActive(true)
        ;
        attackIdx++
        ;
    }

    /// <summary>
    /// Keeps the stab effects for attackTime seconds; damage or a skill start clears them early,
    /// and either way the attack is finished through base.FinishAttack.
    /// </summary>
    IEnumerator UpdateAttackObject()
    {
        float waitMax = attackTime
        ;
        float waitCount = 0.0f
        ;
        while (waitCount < waitMax)
        {
            if (isDamage || isSkill)
            {
                InvalidAttackObjects()
                ;
                base.FinishAttack()
                ;
                yield break
                ;
            }
            waitCount += Time.deltaTime
            ;
            yield return null
            ;
        }
        InvalidAttackObjects()
        ;
        base.FinishAttack()
        ;
    }

    /// <summary>
    /// Returns all three stage effects to the monster at its origin and hides them.
    /// </summary>
    void InvalidAttackObjects()
    {
        for (int i = 0, m = createAttackObjeMax
        ; i < m
        ; i++)
        {
            attackObject[i].transform.SetParent(transform, true)
            ;
            attackObject[i].transform.SetLocalPosition(Vector3.zero)
            ;
            attackObject[i].SetActive(false)
            ;
        }
    }

    /// <summary>
    /// Empty, so the attack ends only through UpdateAttackObject.
    /// </summary>
    public override void FinishAttack()
    {
    }
    #endregion


    #region 味方全体に回復魔法をかける。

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
    /// Keeps own-side entries and appends the monster itself.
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

    public override void SkillAction()
    {
        base.SkillAction()
        ;
        switch (skillActionIdx)
        {
            case 1:
                for (int i = 0, m = skillTargetList.Count
                ; i < m
                ; i++)
                {
                    // The monster itself is in the list and passes this check, so it also shows an
                    // effect; no HP is granted here, only one SkillAttackInvoke for the whole
                    // cast.
                    if (!skillTargetList[i].isDead && isPlayer == skillTargetList[i].isPlayer)
                    {
                        skillObject[i].transform.SetParent(transform.parent, true)
                        ;
                        skillObject[i].transform.SetLocalPosition(skillTargetList[i].transform.localPosition)
                        ;
                        // Attached to the target with world position kept so the effect follows
                        // that target.
                        skillObject[i].transform.SetParent(skillTargetList[i].transform, true)
                        ;
                        skillObject[i].SetActive(true)
                        ;
                    }
                }

                SkillAttackInvoke()
                ;
                skillAttackIdx++
                ;

                StartCoroutine(UpdateSkillAttackObject())
                ;
                break
                ;
        }
    }

    /// <summary>
    /// Waits skillTime seconds, then ends the skill and hides the effects; on damage it only hides
    /// them and stops without base.FinishSkill.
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

    /// <summary>
    /// Empty, so the skill ends only through UpdateSkillAttackObject.
    /// </summary>
    public override void FinishSkill()
    {
    }

    #endregion


    protected override void RemoveSort()
    {
        for (int i = 0, m = createAttackObjeMax
        ; i < m
        ; i++)
        {
            // Both loops need AddSort to have added these entries first, as IndexOf returns -1 for
            // a missing item and RemoveAt(-1) throws.
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject[i].GetComponent<RectTransform>()))
            ;
        }
        for (int i = 0, m = skillObject.Length
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()))
            ;
        }
    }
}
