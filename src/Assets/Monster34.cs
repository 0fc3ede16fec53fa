/*
 * Gives a monster a thrown normal attack and a skill whose three hits land after FinishSkill is
 * called. SetIndividualInfo builds the body, the attack effect, a collider scaled by range and
 * skill.Range, and a skill effect 1.5 times the attack effect's size. The attack path runs
 * StartAttack, AttackAction and UpdateAttackObject. That coroutine flies the effect from an offset
 * point to above the target, then calls base.AttackAction and base.FinishAttack. On skillActionIdx
 * 1, SkillAction detaches the skill effect and shifts it ahead. FinishSkill then starts
 * UpdateSkillObject, which fires three hits 0.15 s apart and then calls base.FinishSkill. Damage
 * cuts either coroutine short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster34 : MonsterBase
{
	GameObject skillObject;
	/// <summary>
	/// Number of times AddSort and RemoveSort register the single skillObject.
	/// </summary>
	int skillObjectNum { get { return 1; } }

	GameObject attackObject;
	float attackTime { get { return 0.5f; } }
	float attackCount = 0;
	Vector3 attackPositionOffset = new Vector3 (50, 25, 0);
	Vector3 targetPos;
	MonsterBase.TargetPhase _targetPhase;

	protected override void SetIndividualInfo()
	{
		monsterObject = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id.ToString ()));
		monsterObject.transform.SetParent (transform, false);
		monsterObject.transform.SetLocalPosition (Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation> ();
		ma.mb = this;

		ma.SetTrigger ("Walk");

		attackObject = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString () + "Attack"));
		attackObject.transform.SetParent (transform, false);
		attackObject.transform.SetLocalPosition (Vector3.zero);
		attackObject.transform.SetLocalScale (isBoss ? bossScale : monsterScale);

		attackObject.transform.SetLocalEulerAnglesY (0);

		attackObject.SetActive (false);

		skillColl = GameObject.Instantiate (bm.skillColliders [3]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
		// The collider's X scale is range times skill.Range, e.g. 1.5 and 2 give 3.
		skillColl.transform.SetLocalScaleX(range * skill.Range);

		skillObject = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString () + "Skill"));
		skillObject.transform.SetParent (transform, false);
		skillObject.transform.SetLocalPosition (Vector3.zero);
		// The skill effect is 1.5 times the size of the attack effect.
		skillObject.transform.SetLocalScale ((isBoss ? bossScale : monsterScale) * 1.5f);

		skillObject.transform.SetLocalEulerAnglesY (0);

		skillObject.SetActive (false);
	}

	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add (attackObject.GetComponent<RectTransform> ());

		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			ssibp.sortTrasforms.Add (skillObject.GetComponent<RectTransform> ());
		}
	}

	public override bool StartSkill()
	{
		SetSkillTarget ();
		if (!base.StartSkill ())
		{
			return false;
		}
		return true;
	}

	void SetSkillTarget()
	{
		List<MonsterBase> mbList = new List<MonsterBase> ();
		for (int i = 0, iMAX = skillTargetList.Count; i < iMAX; i++)
		{
			if (isPlayer != skillTargetList[i].isPlayer)
			{
				mbList.Add (skillTargetList[i]);
			}
		}
		skillTargetList.Clear ();
		skillTargetList = mbList;
	}

	public override void SkillAction ()
	{
		base.SkillAction ();

		switch (skillActionIdx)
		{
			case 1:
				skillObject.transform.SetParent (transform.parent, true);
				// The shift is in world space (position, not localPosition): 3 units times
				// localScale.x, so the effect moves to whichever side the monster faces.
				skillObject.transform.position = skillObject.transform.position + Vector3.up * 0 + Vector3.right * 3 * transform.localScale.x;
				skillObject.SetActive (true);
				break;
		}
	}

	protected override void UpdateSkill ()
	{
		base.UpdateSkill ();
		// Only the base update runs; the action-1 case adds nothing.
		switch (skillActionIdx)
		{
			case 1:
				break;
		}
	}

	public override void FinishSkill ()
	{
		// Hits are deferred to this coroutine, which ends the skill through base.FinishSkill.
		StartCoroutine (UpdateSkillObject ());
	}

	IEnumerator UpdateSkillObject()
	{
		// Three hits, each after a 0.15 s wait, each advancing skillAttackIdx, for about 0.45 s in
		// total.
		for (int i = 0, iMAX = 3; i < iMAX; i++)
		{
			float waitCount = 0;
			float waitMax = 0.15f;
			while (waitCount < waitMax)
			{
				if (isDamage)
				{
					// Damage hides the effect and stops without calling base.FinishSkill.
					skillObject.transform.SetParent (transform, true);
					skillObject.transform.SetLocalPosition (Vector3.zero);
					skillObject.SetActive (false);
					yield break;
				}

				waitCount += Time.deltaTime;

				yield return null;
			}
			SkillAttackInvoke ();
			skillAttackIdx++;
		}
		skillObject.transform.SetParent (transform, true);
		skillObject.transform.SetLocalPosition (Vector3.zero);
		skillObject.SetActive (false);
		base.FinishSkill ();
	}

	override protected void StartAttack()
	{
		base.StartAttack ();
		attackCount = 0;
		_targetPhase = targetPhase;
	}

	public override void AttackAction ()
	{
		attackObject.transform.SetParent (transform.parent, true);
		// With localScale.x of 1 the effect starts 50 units ahead and 25 up. With -1 it starts 50
		// units the other way.
		attackObject.transform.SetLocalPosition (transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0));
		attackObject.SetActive (true);
		StartCoroutine (UpdateAttackObject ());
	}

	IEnumerator UpdateAttackObject()
	{
		while (attackCount < attackTime)
		{
			// If the monster is hit or a skill starts, the effect is hidden and base.AttackAction
			// is never called.
			if (isDamage || isSkill)
			{
				attackObject.transform.SetParent (transform, true);
				attackObject.transform.SetLocalPosition (Vector3.zero);
				attackObject.SetActive (false);
				base.FinishAttack ();
				yield break;
			}
			attackCount += Time.deltaTime;
			if (_targetPhase.target != null)
			{
				// Aims 35 units above the target's origin. If the target is gone, the last aim
				// point is kept.
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35;
			}
			attackObject.transform.SetLocalPosition (Vector3.Lerp(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0), targetPos, attackCount / attackTime));

			yield return null;
		}

		// Restores the target captured in StartAttack before the hit is applied.
		targetPhase = _targetPhase;
		base.AttackAction ();
		base.FinishAttack ();
		attackObject.transform.SetParent (transform, true);
		attackObject.transform.SetLocalPosition (Vector3.zero);
		attackObject.SetActive (false);
		yield break;
	}

	/// <summary>
	/// Empty, so base.FinishAttack runs only from UpdateAttackObject.
	/// </summary>
	public override void FinishAttack ()
	{
	}

	protected override void RemoveSort()
	{
		// Unregisters the attack effect, then the skill effect once per skillObjectNum, matching
		// AddSort.
		ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform> ()));
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform> ()));
		}
	}
}
