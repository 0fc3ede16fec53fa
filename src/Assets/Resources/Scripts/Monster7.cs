/*
 * Drives a monster with no normal-attack override whose skill slides one effect outward along its
 * local x axis and invokes hits on the opposing side. SetIndividualInfo builds the body, a skill
 * collider sized by skill.Range and the effect, hidden under the monster. StartSkill narrows the
 * targets and resets skillCount, SkillAction acts on the stage in skillActionIdx,
 * UpdateSkillObject moves the effect, and FinishSkill parks it again.
 */
using UnityEngine;
using System.Collections;

public class Monster7 : MonsterBase
{
    GameObject[] skillObject
    ;

    private int skillObjectNum
    {
        get { return 1; }
    }

    /// <summary>
    /// Seconds the effect takes to cover its full distance, 1/6 s.
    /// </summary>
    private float skillTime
    {
        get { return 1 / 6f; }
    }

    /// <summary>
    /// Travel time used so far in the current cast.
    /// </summary>
    float skillCount
    ;

    #region Skill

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
        skillColl = Object.Instantiate(bm.skillColliders[0])
        ;
        skillColl.transform.SetParent(transform, false)
        ;
        skillColl.transform.SetLocalPosition(Vector3.zero)
        ;
        skillColl.transform.SetLocalScaleX(skill.Range)
        ;
        skillObject = new GameObject[skillObjectNum]
        ;
        for (int i = 0, m = skillObjectNum
        ; i < m
        ; i++)
        {
            skillObject[i] = Object.Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"))
            ;
            skillObject[i].transform.SetParent(transform, false)
            ;
            skillObject[i].transform.SetLocalPosition(Vector3.zero)
            ;
            // Fixed local scale of 1, whether or not the monster is a boss.
            skillObject[i].transform.SetLocalScale(1.0f)
            ;
            skillObject[i].transform.SetLocalEulerAnglesY(0)
            ;
            skillObject[i].SetActive(false)
            ;
        }
    }

    protected override void AddSort()
    {
        for (int i = 0, m = skillObjectNum
        ; i < m
        ; i++)
        {
            ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>())
            ;
        }
    }

    #region 敵全体に氷魔法をかける。

    public override bool StartSkill()
    {
        SetSkillTarget()
        ;
        if (!base.StartSkill())
        {
            return false
            ;
        }
        // Reset only after the base accepts the skill, so a rejected start leaves the count
        // unchanged.
        skillCount = 0
        ;
        return true
        ;
    }

    void SetSkillTarget()
    {
        // PlayerからPlayer，EnemyからEnemyを排除
        var list = new System.Collections.Generic.List<MonsterBase>()
        ;
        for (int i = 0, m = skillTargetList.Count
        ; i < m
        ; i++)
        {
            // Keeps only the opposing side; the monster itself is not added.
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

    public override void SkillAction()
    {
        // The switch reads skillActionIdx before base.SkillAction is called: stage 0 resets and
        // shows the effect, 1 starts its travel, 2 and 3 each invoke a hit.
        switch (skillActionIdx)
        {
            case 0:
                for (int i = 0, m = skillObjectNum
                ; i < m
                ; i++)
                {
                    skillObject[i].transform.SetLocalPositionX(0)
                    ;
                    skillObject[i].SetActive(true)
                    ;
                }
                break
                ;
            case 1:
                StartCoroutine(UpdateSkillObject())
                ;
                break
                ;
            case 2:
            case 3:
                SkillAttackInvoke()
                ;
                break
                ;

        }
        base.SkillAction()
        ;
    }

    /// <summary>
    /// Moves the effect by Time.deltaTime * range * skill.Range / skillTime per frame, so over
    /// skillTime it covers about range * skill.Range: range 100 and skill.Range 2 give 200 units in
    /// 1/6 s, 1200 per second. Damage or death ends the skill at once.
    /// </summary>
    IEnumerator UpdateSkillObject()
    {
        while (skillCount < skillTime)
        {
            if (isDamage || isDead)
            {
                base.FinishSkill()
                ;
                yield break
                ;
            }
            skillCount += Time.deltaTime
            ;
            // The effect stays a child of the monster, so this x offset is measured in the
            // monster's own space.
            skillObject[0].transform.AddLocalPositionX(Time.deltaTime * range * skill.Range / skillTime)
            ;
            yield return null
            ;
        }
        yield break
        ;
    }

    /// <summary>
    /// Finishes the base skill, then puts the effect back at the monster's origin and hides it.
    /// </summary>
    public override void FinishSkill()
    {
        base.FinishSkill()
        ;

        for (int i = 0, m = skillObjectNum
        ; i < m
        ; i++)
        {
            skillObject[i].transform.SetLocalPosition(Vector3.zero)
            ;
            skillObject[i].SetActive(false)
            ;
        }
    }

    #endregion
    #endregion

    protected override void RemoveSort()
    {
        for (int i = 0, m = skillObjectNum
        ; i < m
        ; i++)
        {
            // Must follow AddSort: IndexOf gives -1 for a missing entry and RemoveAt(-1) throws.
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()))
            ;
        }
    }
}
