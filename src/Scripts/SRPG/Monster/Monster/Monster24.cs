/*
 * Runs a monster with a projectile attack and a teleport skill. The attack effect flies from 40
 * scaled units ahead of the monster to the target's position over attackTime, then base damage is
 * applied. The skill locks onto the farthest living opposing unit and brings it to the front of
 * skillTargetList. At step 1 the monster jumps 100 units past that unit in its facing direction.
 * Step 2 deals one hit, and step 3 returns the monster to where it started.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster24 : MonsterBase {

	GameObject attackObject;
	float attackCount;

	MonsterBase.TargetPhase _targetPhase;

	Vector3 targetPos;
	Vector3	startPos;


	MonsterBase lockOnTarget;

	float attackTime {
		get {
			return 0.75f;
		}
	}

	protected override void SetIndividualInfo () {
		monsterObject = Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id));
		monsterObject.transform.SetParent (transform, false);
		monsterObject.transform.SetLocalPosition (Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation> ();
		ma.mb = this;
		attackObject = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"));
		attackObject.transform.SetParent (transform, false);
		attackObject.transform.SetLocalPosition (Vector3.zero);
		attackObject.transform.SetLocalScale (isBoss ? bossScale : monsterScale);
		attackObject.transform.SetLocalEulerAnglesY (0f);
		attackObject.SetActive (false);

		skillColl = Instantiate (bm.skillColliders [2]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
		skillColl.transform.SetLocalScale (new Vector3 (11f * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

	}

	protected override void AddSort () {
		ssibp.sortTrasforms.Add (attackObject.GetComponent<RectTransform> ());
	}




	protected override void StartAttack () {
		base.StartAttack ();
		attackCount = 0f;
		_targetPhase = targetPhase;
	}

	public override void AttackAction () {
		attackObject.transform.SetParent (transform.parent, true);
		attackObject.transform.SetLocalPosition (transform.localPosition);
		// The forward offset is 40 times the effect's current local x scale. startPos uses the
		// same offset from the monster, so the flight begins where the effect appears.
		attackObject.transform.AddLocalPositionX (GetDirection () ? 40f * attackObject.transform.localScale.x : -40f * attackObject.transform.localScale.x);
		startPos = transform.localPosition;
		startPos += new Vector3 (GetDirection () ? 40f * attackObject.transform.localScale.x : -40f * attackObject.transform.localScale.x, 0, 0);
		attackObject.SetActive (true);
		StartCoroutine (UpdateAttackObject ());
	}

	IEnumerator UpdateAttackObject () {
		while (attackCount < attackTime) {
			if (isDamage || isSkill) {
				attackObject.transform.SetParent (transform, true);
				attackObject.transform.SetLocalPosition (Vector3.zero);
				attackObject.SetActive (false);
				base.FinishAttack ();
				yield break;
			}
			attackCount += Time.deltaTime;
			if (_targetPhase.target != null) {
				targetPos = _targetPhase.target.transform.localPosition;
			}
			// No vertical offset is added, so the effect ends on the target's own position.
			attackObject.transform.SetLocalPosition (Vector3.Lerp (startPos, targetPos , attackCount / attackTime));
			yield return null;
		}
		targetPhase = _targetPhase;
		base.AttackAction ();
		base.FinishAttack ();
		attackObject.transform.SetParent (transform, true);
		attackObject.transform.SetLocalPosition (Vector3.zero);
		attackObject.SetActive (false);
	}

	public override void FinishAttack () {
	}

	/// <summary>
	/// The teleport point and the return point are stored only if a target exists and the base
	/// allows the skill.
	/// </summary>
	public override bool StartSkill () {
		SetSkillTarget ();
		if (!base.StartSkill ()) {
			return false;
		}

		if (lockOnTarget == null) {
			return false;
		}
		// ターゲットをテレポート箇所に指定
		targetPos = lockOnTarget.transform.localPosition;
		// The 100-unit shift follows the monster's facing, not the side it stands on relative to
		// the target. Facing true gives +100 on x.
		targetPos += new Vector3 (GetDirection () ? 100f : -100f, 0f, 0f);
		startPos = transform.localPosition;
		return true;
	}

	/// <summary>
	/// Picks the largest Vector3.Distance. Because highDistance starts at -1, the first valid unit
	/// always qualifies, and ties keep the earliest. The chosen unit is placed at index 0, and the
	/// previous first entry is appended to the end of the list.
	/// </summary>
	void SetSkillTarget () {
		int resultNum = -1;
		float highDistance = -1f;
		lockOnTarget = null;
		for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++) {
			var distance = Vector3.Distance (transform.localPosition, skillTargetList [i].transform.localPosition);
			if (isPlayer != skillTargetList [i].isPlayer && distance > highDistance && !skillTargetList [i].isDead) {
				resultNum = i;
				highDistance = distance;
			}
		}
		if (resultNum >= 0) {
			lockOnTarget = skillTargetList [resultNum];
			if (skillTargetList [0] != lockOnTarget) {
				skillTargetList.Add (skillTargetList [0]);
				skillTargetList [0] = lockOnTarget;
			}
		}
	}


	public override void SkillAction () {
		base.SkillAction ();

		switch (skillActionIdx) {
		case 1:
			// Teleports by setting the position directly, with no movement in between.
			transform.localPosition = targetPos;
			break;
		// A single hit, and only if the locked target is still alive. Damage is reported to bm
		// only for player units.
		case 2:
			if (lockOnTarget != null && !lockOnTarget.isDead) {

				var damage = lockOnTarget.SkillDamage (this);

				if (isPlayer) {
					bm.SetDamage (damage);
				}
			}
			break;
		case 3:
			// Returns to the position stored when the skill started.
			transform.localPosition = startPos;
			break;
		}

	}

	protected override void RemoveSort () {
		ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf (attackObject.GetComponent<RectTransform> ()));
	}
}
