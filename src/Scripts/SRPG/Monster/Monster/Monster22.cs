/*
 * Runs one monster's normal attack and its skill. The normal attack sends an effect from a point
 * above the monster to a point above its target over a fixed time, then applies damage through the
 * base class and hides the effect again. The skill locks onto the living opposing unit with the
 * highest Atk plus Matk. It then sends five copies of the monster's prefab in from fixed offsets
 * around that unit, each on its own randomized timer. When a copy arrives it shows an impact
 * effect and deals one hit, then after a pause its objects are reset. Both FinishAttack and
 * FinishSkill are empty overrides, so the coroutines decide when the base finish methods run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster22 : MonsterBase {

	GameObject attackObject;
	float attackCount;

	Vector3 targetPos;


	/// <summary>
	/// Copy of targetPhase taken in StartAttack and written back just before base.AttackAction, so
	/// damage goes to the target chosen when the attack began.
	/// </summary>
	MonsterBase.TargetPhase	_targetPhase;

	// スキル関係
	MonsterBase lockOnTarget;
	/// <summary>
	/// skillObject, skillObject2, skillCounts, skillTime and skillPositionOffset all hold five
	/// entries and are indexed by the same i. Changing the count means changing every one of them.
	/// </summary>
	MonsterAnimation[] skillObject = new MonsterAnimation[5];
	GameObject[] skillObject2 = new GameObject[5];
	float[] skillCounts = new float[5];
	float[] skillTime = new float[5];
	/// <summary>
	/// Each copy's travel time is this base plus a random value between -0.3 and 0.3, so it lands
	/// between 0.4 and 1.0 seconds.
	/// </summary>
	float skillTimeBase = 0.7f;

	/// <summary>
	/// Start offsets from the locked target. x is multiplied by the monster's localScale.x so the
	/// pattern mirrors with facing, while y is used as is. For example, entry 2 with scale.x of -1
	/// starts 145 units to the target's left.
	/// </summary>
	Vector3[] skillPositionOffset = new Vector3[]{
		new Vector3 (-90f, 90f, 0f),
		new Vector3 (90f, 90f, 0f),
		new Vector3 (145f, 0f, 0f),
		new Vector3 (90f, -90f, 0f),
		new Vector3 (-90f, -90f, 0f),
	};

	/// <summary>
	/// Flight time of the attack effect in seconds, also the divisor of the Lerp factor.
	/// </summary>
	float attackTime {
		get {
			return 0.7f;
		}
	}

	/// <summary>
	/// Every effect and copy is created as a hidden child of this monster so it follows the monster
	/// until it is launched.
	/// </summary>
	protected override void SetIndividualInfo () {
		monsterObject = Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id));
		monsterObject.transform.SetParent (transform, false);
		monsterObject.transform.SetLocalPosition (Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation> ();
		ma.mb = this;
		ma.SetTrigger ("Walk");

		attackObject = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"));
		attackObject.transform.SetParent (transform, false);
		attackObject.transform.SetLocalPosition (Vector3.zero);
		attackObject.transform.SetLocalScale (isBoss ? bossScale : monsterScale);
		attackObject.transform.SetLocalEulerAnglesY (0f);
		attackObject.SetActive (false);

		skillColl = Instantiate (bm.skillColliders [2]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
		// Widens the shared skill collider 11 times and heightens it 5.5 times relative to the
		// prefab's own scale.
		skillColl.transform.SetLocalScale (new Vector3 (11f * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

		for (int i = 0, iMax = skillObject.Length; i < iMax; i++) {
			GameObject	skillObject_ = Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id));
			skillObject [i] = skillObject_.GetComponent<MonsterAnimation> ();
			skillObject [i].transform.SetParent (transform, false);
			skillObject [i].transform.SetLocalPosition (Vector3.zero);
			skillObject [i].transform.SetLocalScale (isBoss ? bossScale : monsterScale);
			skillObject [i].transform.SetLocalEulerAnglesY (0f);
			skillObject [i].gameObject.SetActive (false);
		}
		for (int i = 0, iMax = skillObject2.Length; i < iMax; i++) {
			skillObject2 [i] = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
			skillObject2 [i].transform.SetParent (transform, false);
			skillObject2 [i].transform.SetLocalPosition (Vector3.zero);
			skillObject2 [i].transform.SetLocalScale (isBoss ? bossScale : monsterScale);
			skillObject2 [i].transform.SetLocalEulerAnglesY (0f);
			skillObject2 [i].SetActive (false);
		}
	}

	/// <summary>
	/// RemoveSort removes the same set of transforms that are added here, so both lists must be
	/// kept in step.
	/// </summary>
	protected override void AddSort () {
		ssibp.sortTrasforms.Add (attackObject.GetComponent<RectTransform> ());
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++) {
			ssibp.sortTrasforms.Add (skillObject [i].GetComponent<RectTransform> ());
		}
		for (int i = 0, iMax = skillObject2.Length; i < iMax; i++) {
			ssibp.sortTrasforms.Add (skillObject2 [i].GetComponent<RectTransform> ());
		}
	}

	protected override void StartAttack () {
		base.StartAttack ();
		attackCount = 0f;
		_targetPhase = targetPhase;
	}

	public override void AttackAction () {
		// Reparenting to the monster's parent while keeping the world position stops the effect
		// from following the monster during flight.
		attackObject.transform.SetParent (transform.parent, true);
		attackObject.transform.SetLocalPosition (transform.localPosition);
		attackObject.SetActive (true);
		StartCoroutine (UpdateAttackObject ());
	}

	IEnumerator UpdateAttackObject () {
		while (attackCount < attackTime) {
			// If the monster is hit or starts its skill, the effect is returned and hidden and
			// only base.FinishAttack runs, so this attack deals no damage.
			if (isDamage || isSkill) {
				attackObject.transform.SetParent (transform, true);
				attackObject.transform.SetLocalPosition (Vector3.zero);
				attackObject.SetActive (false);
				base.FinishAttack ();
				yield break;
			}
			attackCount += Time.deltaTime;
			// If the target is gone, the last stored targetPos is used instead.
			if (_targetPhase.target != null) {
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 30f;
			}
			// The start point is recomputed each frame from the monster's current position. At
			// 0.35 s of 0.7 s the effect is halfway along.
			attackObject.transform.SetLocalPosition (Vector3.Lerp (transform.localPosition + Vector3.up * 30f, targetPos , attackCount / attackTime));
			yield return null;
		}
		targetPhase = _targetPhase;
		base.AttackAction ();
		base.FinishAttack ();
		attackObject.transform.SetParent (transform, true);
		attackObject.transform.SetLocalPosition (Vector3.zero);
		attackObject.SetActive (false);
	}

	/// <summary>
	/// Left empty so the base finish only runs from UpdateAttackObject, on arrival or on cancel.
	/// </summary>
	public override void FinishAttack () {
	}

	/// <summary>
	/// The target is chosen before base.StartSkill. The skill is refused if the base refuses or if
	/// no opposing living unit was found.
	/// </summary>
	public override bool StartSkill () {
		SetSkillTarget ();
		if (!base.StartSkill ()) {
			return false;
		}
		if (lockOnTarget == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// A strict greater-than means ties keep the earliest unit in the list. Because highAtk starts
	/// at -1, any non-negative sum qualifies.
	/// </summary>
	void SetSkillTarget () {
		lockOnTarget = null;
		int resultNum = -1;
		int highAtk = -1;
		for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++) {
			if (isPlayer != skillTargetList [i].isPlayer && skillTargetList [i].status.Atk + skillTargetList [i].status.Matk > highAtk && !skillTargetList [i].isDead) {
				resultNum = i;
				highAtk = skillTargetList [i].status.Atk + skillTargetList [i].status.Matk;
			}
		}
		if (resultNum >= 0) {
			lockOnTarget = skillTargetList [resultNum];
			var moveVal = Vector3.Normalize(lockOnTarget.transform.localPosition - transform.localPosition);
			moveVal *= status.Spd * Time.deltaTime;
			// Only the sign of moveVal.x matters here. A zero result faces the monster in the
			// false direction.
			SetDirection (moveVal.x > 0f);
		}
	}


	public override void SkillAction () {
		base.SkillAction ();

		switch (skillActionIdx) {
		case 1:
			StartCoroutine (CreateGhost ());
			break;
		}

	}

	/// <summary>
	/// The loop has no yield, so all five copies start in the same frame. The isDamage and
	/// lockOnTarget check only stops copies that have not yet been launched.
	/// </summary>
	IEnumerator CreateGhost () {

		for (int i = 0, iMax = skillObject.Length; i < iMax; i++) {

			if (isDamage || lockOnTarget == null) {
				yield break;
			}

			skillCounts [i] = 0f;
			skillTime [i] = UnityEngine.Random.Range(-0.3f, 0.3f) + skillTimeBase;

			StartCoroutine (UpdateSkillObject (i));
		}


	}


	IEnumerator UpdateSkillObject (int i) {
		skillObject [i].transform.SetParent (transform.parent, true);
		var startPosi = lockOnTarget.transform.localPosition + new Vector3 (skillPositionOffset [i].x * transform.localScale.x, skillPositionOffset [i].y, 0f);
		skillObject [i].transform.SetLocalPosition (startPosi);

		if (skillPositionOffset [i].x > 0f) {
			skillObject [i].transform.SetLocalScale (new Vector3 (transform.localScale.x * -1f, 1f, 1f) * 0.5f);
		} else {
			skillObject [i].transform.SetLocalScale (transform.localScale * 0.5f);
		}
		skillObject [i].gameObject.SetActive (true);
		skillObject [i].Play ("Run");

		// Moves from the start point toward a point a quarter of the offset away from the target,
		// re-reading the target's position each frame. For offset (-90, 90) with scale.x of 1, it
		// ends at the target plus (-22.5, 22.5).
		while (skillCounts [i] < skillTime [i]) {
			if (isDamage) {
				InvalidSkillObjects (i);
				yield break;
			}

			skillCounts [i] += Time.deltaTime;
			var direction = lockOnTarget.transform.localPosition + Vector3.up * 0f;
			skillObject [i].transform.SetLocalPosition (Vector3.Lerp (startPosi, direction + new Vector3 (skillPositionOffset [i].x * transform.localScale.x, skillPositionOffset [i].y, 0f) / 4f, skillCounts [i] / skillTime [i]));
			yield return null;
		}

		skillObject2 [i].transform.SetParent (transform.parent, true);
		skillObject2 [i].transform.SetLocalPosition (skillObject [i].transform.localPosition);
		skillObject2 [i].transform.SetLocalScale (Vector3.one);
		// Each impact effect is rotated 72 degrees further than the previous one (360 divided by
		// 5).
		skillObject2 [i].transform.SetLocalEulerAnglesZ (360f / skillObject2.Length * i);
		skillObject2 [i].SetActive (true);
		skillObject [i].transform.SetParent (transform, true);
		skillObject [i].transform.SetLocalPosition (Vector3.zero);
		skillObject [i].gameObject.SetActive (false);

		// Only copy 0 narrows skillTargetList to the locked target and invokes the skill effect,
		// so this happens once per skill.
		if (i == 0 && lockOnTarget != null && !lockOnTarget.isDead) {
			skillTargetList.Clear ();
			skillTargetList.Add (lockOnTarget);
			InvokeSkillEffect ();
		}
		// Each copy that arrives while the target lives deals one hit, giving up to five hits.
		// Damage is reported to bm only for player units.
		if (lockOnTarget != null && !lockOnTarget.isDead) {

			var damage = lockOnTarget.SkillDamage (this);
			skillAttackIdx++;

			if (isPlayer) {
				bm.SetDamage (damage);
			}


		}


		// Keeps the impact effect visible for 0.85 seconds before the reset. Taking damage cuts
		// this short.
		float waitMax = 0.85f;
		float waitCount = 0f;
		while (waitCount < waitMax) {
			if (isDamage) {
				InvalidSkillObjects (i);
				yield break;
			}
			waitCount += Time.deltaTime;
			yield return null;
		}

		InvalidSkillObjects (i);

		// Only the last index finishes the skill. Because travel times are random, other copies
		// may still be waiting. If that copy is cancelled by damage, this call is skipped.
		if (i == skillObject2.Length - 1) {
			base.FinishSkill ();
		}
	}

	/// <summary>
	/// Returns copy i and its impact effect to the monster at the origin and hides both.
	/// </summary>
	void InvalidSkillObjects (int i) {
		skillObject [i].transform.SetParent (transform, true);
		skillObject [i].transform.SetLocalPosition (Vector3.zero);
		skillObject [i].gameObject.SetActive (false);
		skillObject2 [i].transform.SetParent (transform, true);
		skillObject2 [i].transform.SetLocalPosition (Vector3.zero);
		skillObject2 [i].SetActive (false);
	}

	/// <summary>
	/// Empty so the skill is finished only by the last copy in UpdateSkillObject.
	/// </summary>
	public override void FinishSkill () {

	}

	protected override void RemoveSort () {
		ssibp.sortTrasforms.Remove (attackObject.GetComponent<RectTransform> ());
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++) {
			ssibp.sortTrasforms.Remove (skillObject [i].GetComponent<RectTransform> ());
		}
		for (int i = 0, iMax = skillObject2.Length; i < iMax; i++) {
			ssibp.sortTrasforms.Remove (skillObject2 [i].GetComponent<RectTransform> ());
		}
	}
}
