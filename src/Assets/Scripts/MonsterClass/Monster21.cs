/*
 * Gives a monster a single-effect skill: one pooled effect appears in front of and above the
 * monster at skill stage 2, together with one hit. StartSkill narrows the targets to the opposing
 * side and, once the base accepts the skill, starts a two-second coroutine. That coroutine
 * reattaches and hides the effect, then calls base.FinishSkill; if the monster is hit first, the
 * effect is hidden and the finish call is skipped. AddSort and RemoveSort register and unregister
 * the effect's RectTransform with the shared sort list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster21 : MonsterBase
{
    int skillObjectNum
    {
        get
        {
            // One effect suffices, since it is shown only once, at stage 2.
            return 1;
        }
    }

    GameObject[] skillObject;
    /// <summary>
    /// Total skill duration in seconds before cleanup and base.FinishSkill.
    /// </summary>
    float skillTime = 2;

    protected override void SetIndividualInfo()
    {
        //モンスター生成
        monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id.ToString()));
        monsterObject.transform.SetParent(this.transform, false);
        monsterObject.transform.localPosition = Vector3.zero;
        ma = monsterObject.GetComponent<MonsterAnimation>();
        ma.mb = this;
        ma.SetTrigger("Walk");

        //スキルターゲット用コライダー
        skillColl = Instantiate(bm.skillColliders[1]);
        skillColl.transform.SetParent(this.transform, false);
        skillColl.transform.SetLocalPosition(Vector3.zero);
        skillColl.transform.SetLocalScaleX(skill.Range);

        skillObject = new GameObject[skillObjectNum];
        for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
        {
            skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill"));
            skillObject[i].transform.SetParent(this.transform, false);
            skillObject[i].transform.localPosition = Vector3.zero;
            skillObject[i].transform.SetLocalScale(1);
            skillObject[i].transform.SetLocalEulerAnglesY(0);
            skillObject[i].SetActive(false);
        }
    }

    //ソートを行うレイヤー
    protected override void AddSort()
    {
        for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
        {
            ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
        }
    }

    //技の発動
    public override bool StartSkill()
    {
        SetSkillTarget();
        if(!base.StartSkill())
        {
            return false;
        }
        // The timer starts only after base.StartSkill succeeds, so a refused skill leaves no
        // cleanup coroutine running.
        StartCoroutine(UpdateSkillObject());
        return true;
    }

    //スキル対象選出
    void SetSkillTarget()
    {
        List<MonsterBase> monsters = new List<MonsterBase>();
        for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
        {
            if (isPlayer != skillTargetList[i].isPlayer)
            {
                monsters.Add(skillTargetList[i]);
            }
        }
        skillTargetList.Clear();
        skillTargetList = monsters;
    }

    //技中の振る舞い
    public override void SkillAction()
    {
        base.SkillAction();

        // Only stage 2 acts; every other skillActionIdx leaves the effect hidden and applies no
        // hit.
        switch (skillActionIdx)
        {
            case 2:
                {
                    for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
                    {
                        // The effect is detached first, so the coordinates below are in the
                        // parent's space: 80 units ahead along the monster's facing (x minus 80
                        // when scale.x is -1), at height 100.
                        skillObject[i].transform.SetParent(this.transform.parent, true);
                        skillObject[i].transform.SetLocalPositionX(this.transform.localPosition.x + this.transform.localScale.x * 80);
                        skillObject[i].transform.SetLocalPositionY(100);
                        skillObject[i].SetActive(true);
                    }
                    SkillAttackInvoke();
                    skillAttackIdx++;
                }
                break;
        }
    }

    IEnumerator UpdateSkillObject()
    {
        float skillCount = 0;
        while (skillCount < skillTime)
        {
            // On damage, the effect is hidden at once and this coroutine skips base.FinishSkill.
            if(isDamage)
            {
                for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
                {
                    skillObject[i].transform.SetParent(this.transform, true);
                    skillObject[i].transform.localPosition = Vector3.zero;
                    skillObject[i].SetActive(false);
                }
                yield break;
            }
            skillCount += Time.deltaTime;
            yield return null;
        }

        for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
        {
            skillObject[i].transform.SetParent(this.transform, true);
            skillObject[i].transform.localPosition = Vector3.zero;
            skillObject[i].SetActive(false);
        }

        // Reached only when the full two seconds pass without damage.
        base.FinishSkill();
    }

    //技の終了
    public override void FinishSkill()
    {

    }

    //ソートを行うレイヤー
    protected override void RemoveSort()
    {
        for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
        {
            // The transform must already be in the list, since RemoveAt(-1) throws when IndexOf
            // finds nothing.
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
        }
    }
}
