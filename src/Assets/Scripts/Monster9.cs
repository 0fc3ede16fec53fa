/*
 * A monster whose skill dashes it beside the nearest living opponent and then strikes twice. Setup
 * loads its model by unit id and adds a skill collider sized from the skill range. StartSkill
 * picks the target before the base check runs. SkillAction step 1 starts the dash toward that
 * target, and steps 2 and 3 each fire an attack and advance skillAttackIdx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Monster9 : MonsterBase {
	float skillCount;
	MonsterBase skillTarget;
	Vector3 targetPos = Vector3.zero;

	float skillTime { get { return 0.6f; } }

	protected override void SetIndividualInfo () {
		isSkillUseSearch = true;
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id, string.Empty));
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");

		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// Range 3 on a unit-scale collider gives (6, 3, 1).
		skillColl.transform.SetLocalScale(new Vector3(skill.Range * 2 * skillColl.transform.localScale.x, skill.Range * skillColl.transform.localScale.y, skillColl.transform.localScale.z));
	}

	public override bool StartSkill () {
		// The target is chosen even when the base check then refuses the skill.
		SetSkillTarget();
		if (!base.StartSkill()) {
			return false;
		}

		return true;
	}

	void SetSkillTarget () {
		skillTarget = null;
		float? minDist = null;
		for (int i = 0, cnt = skillSearchList.Count; i < cnt; i++) {
			if (isPlayer != skillSearchList [i].isPlayer && !skillSearchList [i].isDead) {
				float dist = Vector3.Distance(transform.localPosition, skillSearchList [i].transform.localPosition);
				if (minDist == null || minDist > dist) {
					minDist = dist;
					skillTarget = skillSearchList [i];
				}
			}
		}
	}

	public override void SkillAction () {
		base.SkillAction();

		switch (skillActionIdx) {
		case 1:
			StartCoroutine(UpdateSkillObject());
			break;
		case 2:
			SkillAttackInvoke();
			skillAttackIdx++;
			break;
		case 3:
			SkillAttackInvoke();
			skillAttackIdx++;
			break;
		}
	}

	IEnumerator UpdateSkillObject () {
		if (skillTarget != null) {
			// Stops 80 units short, on this monster's side of the target; with no target the
			// previous targetPos, initially zero, is kept.
			targetPos = skillTarget.transform.localPosition + Vector3.right * (transform.localPosition.x < skillTarget.transform.localPosition.x ? -80 : 80);
		}

		skillCount = 0;
		while (skillCount < skillTime) {
			if (isDamage) {
				yield break;
			}

			skillCount += Time.deltaTime;
			// Lerping from the current position eases the motion out, and Lerp clamps t, so the
			// final frame lands on targetPos.
			transform.SetLocalPosition(Vector3.Lerp(transform.localPosition, targetPos, skillCount / skillTime));
			yield return null;
		}
	}

	public override void FinishSkill () {
		base.FinishSkill();
	}
}
