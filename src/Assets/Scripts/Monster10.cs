/*
 * Defines a monster that throws a projectile at its target for normal attacks and, for its skill,
 * shows an effect on each living ally among its targets. Both the attack and the skill are ended
 * by coroutines rather than by the usual finish calls. FinishAttack and FinishSkill are overridden
 * as empty, and UpdateAttackObject and UpdateSkillAttackObject call the base versions once their
 * timers run out. StartAttack must come before AttackAction, since it resets the flight timer and
 * snapshots the target phase. Either coroutine stops early and hides its objects when isDamage is
 * set; the projectile also stops when a skill begins.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Monster10 : MonsterBase {

    int skillObjectNum {
        get { return 1; }
    }
    /// <summary>
    /// One effect per target slot. SkillAction picks the effect by the target's index in
    /// skillTargetList.
    /// </summary>
    GameObject[] skillObject = new GameObject[10];
    float skillTime {
        get { return 0.8f; }
    }
    float skillCount;

    GameObject attackObject;
    /// <summary>
    /// Projectile launch point relative to this monster. X is multiplied by localScale.x, so a
    /// mirrored monster (scale -1) launches at x -45 instead of 45.
    /// </summary>
    Vector3 attackPositionOffset = new Vector3(45f, 30f, 0f);
    float attackTime {
        get { return 0.5f; }
    }
    float attackCount;
    Vector3 targetPos;
    TargetPhase _targetPhase;

    protected override void SetIndividualInfo() {
        monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id));
        monsterObject.transform.SetParent(this.transform, false);
        monsterObject.transform.SetLocalPosition(Vector3.zero);
        ma = monsterObject.GetComponent<MonsterAnimation>();
        ma.mb = this;
        ma.SetTrigger("Walk");

        attackObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"));
        attackObject.transform.SetParent(this.transform, false);
        attackObject.transform.SetLocalPosition(Vector3.zero);
        attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
        attackObject.transform.SetLocalEulerAnglesY(0f);
        attackObject.SetActive(false);

        for (int i = 0, max = skillObject.Length; i < max; i++) {
            skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
            skillObject[i].transform.SetParent(this.transform, false);
            skillObject[i].transform.SetLocalPosition(Vector3.zero);
            skillObject[i].transform.SetLocalScale(isBoss ? bossScale : monsterScale);
            skillObject[i].transform.SetLocalEulerAnglesY(0f);
            skillObject[i].SetActive(false);
        }

        skillColl = Instantiate(bm.skillColliders[2]);
        skillColl.transform.SetParent(this.transform, false);
        skillColl.transform.SetLocalPosition(Vector3.zero);
        // Widens the skill collider to 11 times its prefab X scale and 5.5 times its Y scale.
        skillColl.transform.SetLocalScale(new Vector3(skillColl.transform.localScale.x * 11f, skillColl.transform.localScale.y * 5.5f, skillColl.transform.localScale.z));
    }

    

    protected override void AddSort() {
        ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
        for (int i = 0, max = skillObject.Length; i < max; i++) {
            ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
        }
    }

    public override bool StartSkill() {
        SetSkillTarget();
        if (base.StartSkill() == false) return false;
        return true;
    }

    private void SetSkillTarget() {
        List<MonsterBase> c = new List<MonsterBase>();

        for (int i = 0, max = skillTargetList.Count; i < max; i++) {
            // Keeps only units on this monster's own side.
            if (isPlayer == skillTargetList[i].isPlayer) {
                c.Add(skillTargetList[i]);
            }
        }
        skillTargetList.Clear();
        skillTargetList = c;
    }

    public override void SkillAction() {
        base.SkillAction();
        switch (skillActionIdx) {
            case 1:
                for (int i = 0, max = skillTargetList.Count; i < max; i++) {
                    // Dead targets get no effect, and their slot stays hidden.
                    if (skillTargetList[i].isDead || isPlayer != skillTargetList[i].isPlayer) continue;
                    skillObject[i].transform.SetParent(this.transform.parent, true);
                    skillObject[i].transform.SetLocalPosition(skillTargetList[i].transform.localPosition);
                    skillObject[i].SetActive(true);
                }
                // One skill attack covers all targets at action step 1; the coroutine then times
                // out the skill.
                SkillAttackInvoke();
                skillAttackIdx++;
                StartCoroutine(UpdateSkillAttackObject());
                break;
        }
    }

    private IEnumerator UpdateSkillAttackObject() {
        float waitMax = skillTime;
        float waitCount = 0;
        // Waits skillTime (0.8 s) of frame time. If isDamage becomes true first, the effects are
        // hidden and base.FinishSkill is not called here.
        while (waitCount < waitMax) {
            if (isDamage) {
                InvalidSkillObjects();
                yield break;
            }
            waitCount += Time.deltaTime;
            yield return null;
        }
        base.FinishSkill();
        InvalidSkillObjects();
        yield break;
    }

    private void InvalidSkillObjects() {
        for (int i = 0, max = skillObject.Length; i < max; i++) {
            skillObject[i].transform.SetParent(this.transform, true);
            skillObject[i].transform.SetLocalPosition(Vector3.zero);
            skillObject[i].SetActive(false);
        }
    }

    /// <summary>
    /// Left empty so that outside finish calls don't end the skill; UpdateSkillAttackObject calls
    /// base.FinishSkill itself.
    /// </summary>
    public override void FinishSkill() {
    }

    protected override void StartAttack() {
        base.StartAttack();
        // Resetting the counter restarts the 0.5 s flight, and _targetPhase freezes the target
        // chosen when the attack starts.
        attackCount = 0;
        _targetPhase = targetPhase;
    }

    public override void AttackAction() {
        attackObject.transform.SetParent(this.transform.parent, true);
        // The projectile starts at the launch point in the parent's space and is moved every frame
        // by UpdateAttackObject.
        attackObject.transform.SetLocalPosition(this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y, 0));
        attackObject.SetActive(true);
        StartCoroutine(UpdateAttackObject());
    }

    private IEnumerator UpdateAttackObject() {
        while (attackCount < attackTime) {
            // An interrupt hides the projectile and ends the attack without calling
            // base.AttackAction, so no hit lands.
            if (isDamage || isSkill) {
                attackObject.transform.SetParent(this.transform, true);
                attackObject.transform.SetLocalPosition(Vector3.zero);
                attackObject.SetActive(false);
                base.FinishAttack();
                yield break;
            }
            attackCount += Time.deltaTime;
            // If the target is gone, targetPos keeps its last value and the projectile flies to
            // that point.
            if (_targetPhase.target != null) {
                targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35;
            }
            // The Lerp factor is attackCount / attackTime. After 0.25 s of 0.5 s, the projectile
            // is halfway from the launch point to 35 units above the target.
            attackObject.transform.SetLocalPosition(Vector3.Lerp(this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y, 0), targetPos, attackCount / attackTime));
            yield return null;
        }
        // Restoring the snapshot makes base.AttackAction see the target phase captured at
        // StartAttack, even if targetPhase changed during flight.
        targetPhase = _targetPhase;
        base.AttackAction();
        base.FinishAttack();
        attackObject.transform.SetParent(this.transform, true);
        attackObject.transform.SetLocalPosition(Vector3.zero);
        attackObject.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Left empty so that outside finish calls don't cut the attack short; UpdateAttackObject calls
    /// base.FinishAttack itself.
    /// </summary>
    public override void FinishAttack() {
    }

    private void InvalidAttackObjects() {
    }

    protected override void RemoveSort() {
        ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
        for (int i = 0, max = skillObject.Length; i < max; i++) {
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
        }
    }
}
