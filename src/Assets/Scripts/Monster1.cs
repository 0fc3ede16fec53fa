/*
 * Defines a monster whose skill hits enemies in three strikes while showing four stacked effect
 * objects. SetIndividualInfo builds the model, a range-scaled skill collider and the hidden
 * effects. AddSort and RemoveSort add and remove those effects in ssibp's sort list, so RemoveSort
 * relies on AddSort having run first. StartSkill narrows the targets before the base skill starts,
 * SkillAction drives the effects and hits by skillActionIdx, and FinishSkill puts the effects
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster1 : MonsterBase {

    /// <summary>
    /// Fixed count of effect objects; it sizes skillObject and bounds every loop over it.
    /// </summary>
    int skillObjectNum {
        get { return 4; }
    }
    GameObject[] skillObject;

    protected override void SetIndividualInfo() {
        monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id));
        monsterObject.transform.SetParent(this.transform, false);
        monsterObject.transform.SetLocalPosition(Vector3.zero);
        ma = monsterObject.GetComponent<MonsterAnimation>();
        ma.mb = this;
        ma.SetTrigger("Walk");

        skillColl = Instantiate(bm.skillColliders[1]);
        skillColl.transform.SetParent(this.transform, false);
        skillColl.transform.SetLocalPosition(Vector3.zero);
        // The collider's X scale is set to skill.Range, so its reach stretches horizontally only.
        skillColl.transform.SetLocalScaleX(skill.Range);

        skillObject = new GameObject[skillObjectNum];
        for (int i = 0, max = skillObjectNum; i < max; i++) {
            skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
            skillObject[i].transform.SetParent(this.transform, false);
            skillObject[i].transform.SetLocalPosition(Vector3.zero);
            skillObject[i].transform.SetLocalScale(1f);
            skillObject[i].transform.SetLocalEulerAnglesY(0f);
            // Effects start hidden under this monster and are shown only during the skill.
            skillObject[i].SetActive(false);
        }
    }

    protected override void AddSort() {
        for (int i = 0, max = skillObjectNum; i < max; i++) {
            ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
        }
    }

    public override bool StartSkill() {
        SetSkillTarget();
        // Filtering runs first so the base start sees only enemy targets. The return value is the
        // base's result.
        if (base.StartSkill() == false) return false;
        return true;
    }

    private void SetSkillTarget() {
        List<MonsterBase> c = new List<MonsterBase>();

        for (int i = 0, max = skillTargetList.Count; i < max; i++) {
            // Keeps only units on the side opposite this monster, dropping allies.
            if (isPlayer != skillTargetList[i].isPlayer) {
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
                for(int i = 0, max = skillObjectNum; i < max; i++) {
                    // Reparenting with worldPositionStays keeps each effect where it is on screen,
                    // so it stops following this monster. The effects are then stacked at local Y
                    // 10, 90, 170 and 250.
                    skillObject[i].transform.SetParent(this.transform.parent, true);
                    skillObject[i].transform.SetLocalPositionY(10 + i * 80);
                    skillObject[i].SetActive(true);
                }
                break;
            case 2:
            // Action steps 2 to 4 each fire one skill attack and advance skillAttackIdx, which
            // gives three hits per skill.
            case 3:
            case 4:
                SkillAttackInvoke();
                skillAttackIdx++;
                break;
        }
    }

    public override void FinishSkill() {
        base.FinishSkill();
        for (int i = 0, max = skillObjectNum; i < max; i++) {
            // Returns each effect to this monster, centred and hidden, ready for the next skill.
            skillObject[i].transform.SetParent(this.transform, true);
            skillObject[i].transform.SetLocalPosition(Vector3.zero);
            skillObject[i].SetActive(false);
        }
    }

    protected override void RemoveSort() {
        for (int i = 0, max = skillObjectNum; i < max; i++) {
            ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
        }
    }

}
