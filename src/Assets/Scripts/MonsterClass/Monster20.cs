/*
 * Gives a monster a three-stage skill shown by eight pooled effect objects placed at fixed offsets
 * in front of it. StartSkill narrows the targets to the opposing side and, if the base accepts the
 * skill, starts a two-second timer coroutine. Meanwhile SkillAction, called as skillActionIdx
 * advances, shows effects and calls SkillAttackInvoke: two effects and one call at stages 1 and 2,
 * four effects and two calls at stage 3. When the timer ends, or the monster is hit, every effect
 * is reattached and hidden; only the undamaged path calls base.FinishSkill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster20 : MonsterBase
{
    /// <summary>
    /// Pool size. SkillAction uses indices 0 through 7, so this must be at least 8.
    /// </summary>
    int skillObjectNum
    {
        get
        {
            return 8;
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
        skillColl = Instantiate(bm.skillColliders[6]);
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
        // Each stage reaches further out, at x offsets 50, 100, then 150 and 200. Every offset
        // uses one effect at y 30 and one at y -10.
        switch (skillActionIdx)
        {
            case 1:
                {
                    ActiveSkillObject(0, 50, 30, 0.5f);
                    ActiveSkillObject(1, 50, -10, 0.5f);
                    SkillAttackInvoke();
                    skillAttackIdx++;
                }
                break;
            case 2:
                {
                    ActiveSkillObject(2, 100, 30, 0.5f);
                    ActiveSkillObject(3, 100, -10, 0.5f);
                    SkillAttackInvoke();
                    skillAttackIdx++;
                }
                break;
            case 3:
                {
                    // Stage 3 uses full scale and applies two hits, advancing skillAttackIdx once
                    // per hit.
                    ActiveSkillObject(4, 150, 30, 1);
                    ActiveSkillObject(5, 150, -10, 1);
                    ActiveSkillObject(6, 200, 30, 1);
                    ActiveSkillObject(7, 200, -10, 1);
                    SkillAttackInvoke();
                    skillAttackIdx++;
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
            // On damage, the effects are hidden at once and this coroutine skips base.FinishSkill.
            if (isDamage)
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

        base.FinishSkill();
    }

    //技の終了
    public override void FinishSkill()
    {

    }

    /// <summary>
    /// Position and scale are set while the effect is still a child of the monster, so they are
    /// relative to it. Detaching with the world position kept then leaves the effect fixed in place
    /// as the monster moves. localScale is reset first, so repeated use does not compound the
    /// scale.
    /// </summary>
    void ActiveSkillObject(int index, float xOffset, float yOffset, float scale)
    {
        skillObject[index].transform.SetLocalPositionX(xOffset);
        skillObject[index].transform.SetLocalPositionY(yOffset);
        skillObject[index].transform.localScale = Vector3.one * scale;
        skillObject[index].transform.SetLocalScaleX(this.transform.localScale.x * scale);
        skillObject[index].transform.SetParent(this.transform.parent, true);
        skillObject[index].SetActive(true);
    }

    //ソートを行うレイヤー
    protected override void RemoveSort()
    {
        for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
        {
            // Each transform must already be in the list. IndexOf returns -1 otherwise, and
            // RemoveAt(-1) throws ArgumentOutOfRangeException.
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
        }
    }
}
