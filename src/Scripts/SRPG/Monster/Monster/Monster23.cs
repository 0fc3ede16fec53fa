/*
 * Runs a monster with a projectile attack and a travelling skill. The attack effect starts 40
 * units ahead of the monster in its facing direction and 15 units down, then moves toward a point
 * 25 units below the target over attackTime before base damage is applied. Skill step 1 places
 * skill1Object at the monster and slides it horizontally every frame while isSkill holds. Steps 2
 * to 4 each reveal one skill2Objects entry at skill1Object's current spot and invoke a skill hit.
 */
using System;
using UnityEngine;
using System.Collections;

public class Monster23 : MonsterBase {

	GameObject attackObject;
	float attackCount;
	/// <summary>
	/// Flight time of the attack effect in seconds, also the Lerp divisor.
	/// </summary>
	float attackTime {
		get {
			return 0.6666f;
		}
	}

	/// <summary>
	/// Sizes skill2Objects. Skill steps 2, 3 and 4 map to indices 0, 1 and 2 through skillActionIdx
	/// - 2.
	/// </summary>
	int skill2ObjectNum {
		get {
			return 3;
		}
	}

	Vector3 targetPos;
	Vector3	startPos;

	MonsterBase.TargetPhase	_targetPhase;

	GameObject skill1Object;
	GameObject[] skill2Objects;
	float skillSpeed;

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

		// スキル
		skillColl = Instantiate (bm.skillColliders [0]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
		skillColl.transform.SetLocalScaleX (skill.Range);
		// スキルオブジェ
		skill1Object = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
		// The skill objects are parented to the monster's parent, so they stay in place instead of
		// moving with the monster.
		skill1Object.transform.SetParent (transform.parent, false);
		skill1Object.transform.SetLocalPosition (Vector3.zero);
		skill1Object.transform.SetLocalScale (isBoss ? bossScale : monsterScale);
		skill1Object.transform.SetLocalEulerAnglesY (0f);
		skill1Object.SetActive (false);
		skill2Objects = new GameObject[skill2ObjectNum];
		for (int i = 0, iMax = skill2ObjectNum; i < iMax; i++) {
			skill2Objects [i] = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill2"));
			skill2Objects [i].transform.SetParent (transform.parent, false);
			skill2Objects [i].transform.SetLocalPosition (Vector3.zero);
			skill2Objects [i].transform.SetLocalScale (isBoss ? bossScale : monsterScale);
			skill2Objects [i].transform.SetLocalEulerAnglesY (0f);
			skill2Objects [i].SetActive (false);
		}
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
		attackObject.transform.AddLocalPositionX (GetDirection () ? 40f : -40f);
		attackObject.transform.AddLocalPositionY (-15f);
		// The start point is stored once, so the effect starts from a fixed point even if the
		// monster moves.
		startPos = attackObject.transform.localPosition;
		attackObject.SetActive (true);
		StartCoroutine (UpdateAttackObject ());
	}

	IEnumerator UpdateAttackObject () {
		// 移動
		while (attackCount < attackTime) {
			// Being hit, starting the skill or dying all cancel the attack without damage.
			if (isDamage || isSkill || isDead) {
				attackObject.transform.SetParent (transform, true);
				attackObject.transform.SetLocalPosition (Vector3.zero);
				attackObject.SetActive (false);
				base.FinishAttack ();
				yield break;
			}
			attackCount += Time.deltaTime;
			if (_targetPhase.target != null) {
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * -25f;
			}
			// At about 0.333 s of 0.6666 s the effect is halfway from startPos to the target.
			attackObject.transform.SetLocalPosition (Vector3.Lerp (startPos, targetPos, attackCount / attackTime));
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
	/// Empty so the base finish only runs from UpdateAttackObject.
	/// </summary>
	public override void FinishAttack () {
	}

	public override bool StartSkill () {
		return base.StartSkill ();
	}

	public override void SkillAction () {
		base.SkillAction ();

		switch (skillActionIdx) {
		case 1:
			skill1Object.transform.SetLocalPosition (transform.localPosition);
			skill1Object.transform.SetLocalEulerAnglesY (GetDirection () ? 0f : 180f);
			skill1Object.transform.SetParent (transform.parent, false);
			skill1Object.SetActive(true);
			// Speed in units per second, negated when facing the false direction. With skill.Range
			// 2 and range 100 it is 250.
			skillSpeed = skill.Range * range * 1.25f;
			if (!GetDirection ()) {
				skillSpeed = -skillSpeed;
			}
			StartCoroutine (UpdateSkillObject ());
			break;
		case 2:
		case 3:
		case 4:
			// Each of these steps leaves one marker where the sliding object is now, invokes one
			// hit and advances skillAttackIdx.
			skill2Objects [skillActionIdx - 2].transform.SetLocalPosition (skill1Object.transform.localPosition);
			skill2Objects [skillActionIdx - 2].SetActive (true);
			SkillAttackInvoke ();
			skillAttackIdx++;

			break;
		}	
	}


	/// <summary>
	/// Stops once isSkill is false. Only damage hides skill1Object and every marker.
	/// </summary>
	IEnumerator UpdateSkillObject () {
		while (isSkill) {
			if (isDamage) {
				skill1Object.SetActive (false);
				for (int i = 0, iMax = skill2ObjectNum; i < iMax; i++) {
					skill2Objects[i].SetActive (false);
				}
				yield break;
			}
			skill1Object.transform.AddLocalPositionX (skillSpeed * Time.deltaTime);
			yield return null;
		}
	}



	protected override void RemoveSort () {
		// Removes the attack effect's entry, the only transform AddSort registered.
		ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf (attackObject.GetComponent<RectTransform> ()));
	}


}
