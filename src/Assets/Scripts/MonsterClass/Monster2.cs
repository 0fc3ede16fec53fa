/*
 * Gives a monster a ranged attack and a five-shot skill. Both are built from effect objects that
 * are created once as hidden children and reused. StartAttack resets the flight timer.
 * AttackAction then starts a coroutine that flies a projectile for 0.7 seconds and only then runs
 * base.AttackAction and base.FinishAttack. StartSkill narrows the targets to the opposing side,
 * and SkillAction launches five staggered shot coroutines that each call SkillAttackInvoke once;
 * the last shot ends the skill. While in flight, effects are detached to the monster's parent so
 * they stop following the monster, then reattached and hidden afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster2 : MonsterBase
{
    GameObject attackObject;
    /// <summary>
    /// Seconds elapsed in the current attack flight. It is reset by StartAttack and compared
    /// against attackTime.
    /// </summary>
    float attackCount;

    /// <summary>
    /// Last known target position plus 30 upward. It is kept when the target becomes null, so the
    /// projectile still completes its path.
    /// </summary>
    Vector3 targetPos;


    private float attackTime
    {
        get
        {
            return 0.7f;
        }
    }

    /// <summary>
    /// Index i of skillObject, skillObject2 and skillCounts all belong to the same shot, so the
    /// three arrays must keep the same length.
    /// </summary>
    GameObject[] skillObject = new GameObject[5];   //スキルプレハブ格納用
    GameObject[] skillObject2 = new GameObject[5];
    float[] skillCounts = new float[5];
    /// <summary>
    /// Flight time of each skill shot in seconds. After landing, each shot lingers another 0.5
    /// seconds before cleanup.
    /// </summary>
    float skillTime = 0.5f;
    /// <summary>
    /// Launch point relative to the monster. Its x is multiplied by the monster's scale.x, so it
    /// mirrors with facing.
    /// </summary>
    Vector3 skillPositionOffset = new Vector3(30, 30);

    /// <summary>
    /// Copy of targetPhase taken when the attack fires. The hit then goes to the original target
    /// even if targetPhase changes during the flight.
    /// </summary>
    MonsterBase.TargetPhase _targetPhase;

    protected override void SetIndividualInfo()
    {
        //モンスター生成
        monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id.ToString()));
        monsterObject.transform.SetParent(this.transform, false);
        monsterObject.transform.SetLocalPosition(Vector3.zero);
        ma = monsterObject.GetComponent<MonsterAnimation>();
        ma.mb = this;
        ma.SetTrigger("Walk");

        //攻撃用エフェクト生成
        attackObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Attack"));
        attackObject.transform.SetParent(this.transform, false);
        attackObject.transform.SetLocalPosition(Vector3.zero);
        attackObject.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
        attackObject.transform.SetLocalEulerAnglesY(0);
        attackObject.SetActive(false);

        //スキルターゲット用コライダー
        skillColl = Instantiate(bm.skillColliders[0]);
        skillColl.transform.SetParent(this.transform, false);
        skillColl.transform.SetLocalPosition(Vector3.zero);
        skillColl.transform.SetLocalScaleX(skill.Range);

        // Five shots are pooled up front; no skill objects are created during play.
        for (int i = 0, iMax = skillObject.Length; i < iMax; i++) {
            skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill"));
            skillObject[i].transform.SetParent(this.transform, false);
            skillObject[i].transform.SetLocalPosition(Vector3.zero);
            skillObject[i].transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
            skillObject[i].transform.SetLocalEulerAnglesY(0);
            skillObject[i].SetActive(false);
        }
        for (int i = 0, iMax = skillObject2.Length; i < iMax; i++) {
            skillObject2[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill2"));
            skillObject2[i].transform.SetParent(this.transform, false);
            skillObject2[i].transform.SetLocalPosition(Vector3.zero);
            skillObject2[i].transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
            skillObject2[i].transform.SetLocalEulerAnglesY(0);
            skillObject2[i].SetActive(false);
        }
    }

    //ソートを行うレイヤー
    protected override void AddSort()
    {
        ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
        for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
        {
            ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
        }
        for (int i = 0, iMax = skillObject2.Length; i < iMax; i++)
        {
            ssibp.sortTrasforms.Add(skillObject2[i].GetComponent<RectTransform>());
        }
    }

    //攻撃準備
    protected override void StartAttack()
    {
        base.StartAttack();
        // Must run before AttackAction; otherwise a leftover count of 0.7 or more would skip the
        // flight and hit at once.
        attackCount = 0;
    }

    //攻撃処理
    public override void AttackAction()
    {
        // Detached with its world position kept, so the projectile no longer moves with the
        // monster. It is then placed at the monster's spot in the shared parent space.
        attackObject.transform.SetParent(this.transform.parent, true);
        attackObject.transform.SetLocalPosition(this.transform.localPosition);
        attackObject.SetActive(true);
        _targetPhase = targetPhase;

        StartCoroutine(UpdateAttackObject());
    }

    //攻撃処理
    IEnumerator UpdateAttackObject()
    {
        // Flight loop, running one iteration per frame until attackTime has elapsed.
        while (attackCount < attackTime)
        {
            // Being hit or starting a skill cancels the attack: the projectile is recalled and
            // hidden, and base.AttackAction never runs.
            if (isDamage || isSkill)
            {
                attackObject.transform.SetParent(this.transform, true);
                attackObject.transform.SetLocalPosition(Vector3.zero);
                attackObject.SetActive(false);
                base.FinishAttack();
                yield break;
            }
            attackCount += Time.deltaTime;

            // The target is tracked every frame. The Lerp parameter runs from 0 to 1 over
            // attackTime, so after 0.35 s the projectile is halfway.
            if (_targetPhase.target != null) targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 30;
            attackObject.transform.SetLocalPosition(Vector3.Lerp(this.transform.localPosition, targetPos, attackCount / attackTime));
            
            yield return null;
        }

        // Restores the snapshot before the base hit, since targetPhase may have changed during the
        // flight.
        targetPhase = _targetPhase;
        base.AttackAction();

        base.FinishAttack();
        attackObject.transform.SetParent(this.transform, true);
        attackObject.transform.SetLocalPosition(Vector3.zero);
        attackObject.SetActive(false);

        yield break;
    }

    //攻撃終了
    public override void FinishAttack()
    {

    }

    //スキル開始
    public override bool StartSkill()
    {
        // Targets are filtered before base.StartSkill, so the base sees only the opposing side.
        SetSkillTarget();
        if (!base.StartSkill())
        {
            return false;
        }
        return true;
    }

    //スキル対象選出
    void SetSkillTarget()
    {
        // Keeps only monsters whose isPlayer differs from this one. The old list is cleared and
        // replaced, so an empty input yields an empty list.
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

    //スキル処理
    public override void SkillAction()
    {
        StartCoroutine(CreateSpider());
    }

    IEnumerator CreateSpider()
    {
        // Launches one shot every 0.1 seconds. If the monster is hit between launches, the
        // remaining shots are never started.
        for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
        {
            if (isDamage) yield break;
            skillCounts[i] = 0;
            StartCoroutine(UpdateSkillObject(i));
            yield return new WaitForSeconds(0.1f);
        }
        yield break;
    }

    IEnumerator UpdateSkillObject(int i)
    {
        skillObject[i].transform.SetParent(this.transform.parent, true);
        // Start point is offset (30, 30) with x mirrored by facing; for example, scale.x of -1
        // places it 30 to the left.
        skillObject[i].transform.SetLocalPosition(this.transform.localPosition + new Vector3(skillPositionOffset.x * this.transform.localScale.x, skillPositionOffset.y));
        // Turns the effect 180 degrees when facing left. This adds to the current angle, so
        // InvalidSkillObjects must reset it after each use.
        skillObject[i].transform.AddLocalEulerAnglesY(this.transform.localScale.x > 0 ? 0 : 180);
        // Shrinks to 0.6 of the current scale. This only stays constant across uses because
        // InvalidSkillObjects restores the base scale.
        skillObject[i].transform.SetLocalScale(skillObject[i].transform.localScale * 0.6f);
        skillObject[i].SetActive(true);
        // Ensures skillObject2 is placed and shown at most once per shot.
        bool barstFlag = true;
        while (skillCounts[i] < skillTime)
        {
            if (isDamage)
            {
                InvalidSkillObjects(i);
                yield break;
            }
            skillCounts[i] += Time.deltaTime;
            // posi is recomputed each frame so the start follows the monster. Each shot lands a
            // fraction i/5 of skill.Range * range ahead: with that product 200 and scale.x 1, shot
            // 2 lands 80 to the right and shot 0 lands at the start x.
            Vector3 posi = this.transform.localPosition + new Vector3(skillPositionOffset.x * this.transform.localScale.x, skillPositionOffset.y);
            Vector3 direction = posi + Vector3.right * skill.Range * range * this.transform.localScale.x * (i / (float)skillCounts.Length);
            // Lands 30 below the computed end point.
            skillObject[i].transform.SetLocalPosition(Vector3.Lerp(posi, direction + Vector3.up * -30, skillCounts[i] / skillTime));
            // The impact effect appears on the first frame whose count is below about 0.33 s,
            // normally the very first frame. If that frame's deltaTime is larger, the effect is
            // never shown.
            if(skillCounts[i] < skillTime / 1.5f)
            {
                if(barstFlag)
                {
                    barstFlag = false;
                    skillObject2[i].transform.SetParent(this.transform.parent, true);
                    skillObject2[i].transform.SetLocalPosition(direction + Vector3.up * -30);
                    skillObject2[i].transform.SetLocalScaleX(this.transform.localScale.x);
                    skillObject2[i].SetActive(true);
                }
            }
            yield return null;
        }

        // Flight is over: hide the shot, apply one skill hit, and advance skillAttackIdx for the
        // next shot.
        skillObject[i].transform.SetParent(this.transform, true);
        skillObject[i].transform.SetLocalPosition(Vector3.zero);
        skillObject[i].SetActive(false);
        SkillAttackInvoke();
        skillAttackIdx++;

        // The impact effect lingers 0.5 s before cleanup, unless the monster is hit first.
        float waitMax = 0.5f;
        float waitCount = 0;
        while (waitCount < waitMax)
        {
            if(isDamage)
            {
                InvalidSkillObjects(i);
                yield break;
            }
            waitCount += Time.deltaTime;
            yield return null;
        }
        InvalidSkillObjects(i);

        // Only the last shot ends the skill. A shot stopped early by damage returns before
        // reaching this call.
        if (i == skillObject2.Length - 1) base.FinishSkill();
        yield break;
    }

    /// <summary>
    /// Returns shot i to its pooled state, including the rotation and scale that UpdateSkillObject
    /// changed.
    /// </summary>
    void InvalidSkillObjects(int i)
    {
        skillObject[i].transform.SetParent(this.transform, true);
        skillObject[i].transform.SetLocalPosition(Vector3.zero);
        skillObject[i].transform.SetLocalEulerAnglesY(0);
        skillObject[i].transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
        skillObject[i].SetActive(false);

        skillObject2[i].transform.SetParent(this.transform, true);
        skillObject2[i].transform.SetLocalPosition(Vector3.zero);
        skillObject2[i].SetActive(false);
    }

    //スキル終了
    public override void FinishSkill()
    {

    }

    /// <summary>
    /// Mirrors AddSort by removing the same RectTransforms from the shared sort list.
    /// </summary>
    protected override void RemoveSort()
    {
        ssibp.sortTrasforms.Remove(attackObject.GetComponent<RectTransform>());
        for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
        {
            ssibp.sortTrasforms.Remove(skillObject[i].GetComponent<RectTransform>());
        }
        for (int i = 0, iMax = skillObject2.Length; i < iMax; i++)
        {
            ssibp.sortTrasforms.Remove(skillObject2[i].GetComponent<RectTransform>());
        }
    }
}
