/*
 * Gives a monster a thrown normal attack and a skill effect that lands two timed hits.
 * SetIndividualInfo builds the body, attack effect, skill collider and skill effect as children of
 * this transform, and AddSort/RemoveSort register and unregister the two effects' RectTransforms
 * in ssibp.sortTrasforms. StartAttack stores targetPhase, and AttackAction starts
 * UpdateAttackObject. That coroutine moves the effect toward the target, then calls
 * base.AttackAction and base.FinishAttack. The skill path is StartSkill, which filters targets,
 * then SkillAction, which starts UpdateSkillObject to fire the hits and call base.FinishSkill.
 * Taking damage ends either coroutine early, and the attack coroutine also ends early when a skill
 * starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster30 : MonsterBase
{
	GameObject attackObject;
	/// <summary>
	/// Seconds the effect takes to reach the target; UpdateAttackObject divides attackCount by this
	/// to get its Lerp fraction.
	/// </summary>
	float attackTime { get { return 0.5f; } }
	float attackCount = 0;
	Vector3 targetPos;
	/// <summary>
	/// Snapshot of targetPhase taken in StartAttack and written back just before base.AttackAction,
	/// so the hit uses the target chosen when the attack began.
	/// </summary>
	MonsterBase.TargetPhase _targetPhase;

	GameObject skillObject;
	float skillTime { get { return 0.5f; } }
	/// <summary>
	/// Hit times within skillTime, read by skillAttackIdx; each entry fires SkillAttackInvoke once.
	/// Each read builds a new array.
	/// </summary>
	float[] skillAttackTime { get { return new float[]{ 0.2f, 0.4f }; } }
	float skillCount = 0;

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
		// The collider's size is skill.Range times its prefab X scale, e.g. a range of 2 on a
		// prefab X scale of 1.5 gives 3.
		skillColl.transform.SetLocalScale (skill.Range * skillColl.transform.localScale.x);

		skillObject = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString () + "Skill"));
		skillObject.transform.SetParent (transform, false);
		skillObject.transform.SetLocalPosition (Vector3.zero);
		skillObject.transform.SetLocalScale (isBoss ? bossScale : monsterScale);

		skillObject.SetActive (false);
	}

	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add (attackObject.GetComponent<RectTransform> ());
		ssibp.sortTrasforms.Add (skillObject.GetComponent<RectTransform> ());
	}

	override protected void StartAttack()
	{
		base.StartAttack ();
		attackCount = 0;
		_targetPhase = targetPhase;
	}

	public override void AttackAction ()
	{
		// The effect is moved under the monster's parent and placed at the monster, so it travels
		// in the shared space without following the monster's own movement.
		attackObject.transform.SetParent (transform.parent, true);
		attackObject.transform.SetLocalPosition (transform.localPosition);
		attackObject.SetActive (true);
		StartCoroutine (UpdateAttackObject ());
	}

	IEnumerator UpdateAttackObject()
	{
		while (attackCount < attackTime)
		{
			// If the monster is hit or a skill starts, the effect is hidden and base.AttackAction
			// is never called for this attack.
			if (isDamage || isSkill)
			{
				attackObject.transform.SetParent (transform, true);
				attackObject.transform.SetLocalPosition (Vector3.zero);
				attackObject.SetActive (false);
				base.FinishAttack (); 
				yield break;
			}
			attackCount += Time.deltaTime;
			// If the target is gone, targetPos keeps its last value, so the effect still flies to
			// where the target last was.
			if (_targetPhase.target != null)
			{
				targetPos = _targetPhase.target.transform.localPosition;
			}
			// Fraction attackCount / attackTime: 0.25 s into 0.5 s puts the effect halfway.
			// targetPos is re-read each frame, so the path bends toward a moving target.
			attackObject.transform.SetLocalPosition (Vector3.Lerp(transform.localPosition, targetPos, attackCount / attackTime));

			yield return null;
		}

		targetPhase = _targetPhase;
		base.AttackAction ();
		base.FinishAttack ();
		attackObject.transform.SetParent (transform, true);
		attackObject.transform.SetLocalPosition (Vector3.zero);
		attackObject.SetActive (false);
		yield break;
	}

	/// <summary>
	/// Left empty, so base.FinishAttack runs only from UpdateAttackObject, once the effect lands or
	/// is cut short.
	/// </summary>
	public override void FinishAttack ()
	{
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
		// Keeps only entries whose isPlayer differs from this monster's. The field is then pointed
		// at a new list, so any other holder of the old list sees it emptied.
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
		skillObject.transform.SetLocalPosition (Vector3.zero);
		skillObject.SetActive (true);
		skillCount = 0;
		StartCoroutine (UpdateSkillObject ());
	}

	IEnumerator UpdateSkillObject()
	{
		while (skillCount < skillTime)
		{
			// Damage hides the effect without calling base.FinishSkill.
			if (isDamage)
			{
				skillObject.transform.SetLocalPosition (Vector3.zero);
				skillObject.SetActive (false);
				yield break;
			}
			skillCount += Time.deltaTime;
			// At skillCount 0.25 with skillAttackIdx 0, the 0.2 s hit fires and the index becomes
			// 1. The bounds check stops further hits after both have fired, and at most one hit
			// fires per frame.
			if (skillAttackIdx <= skillAttackTime.Length - 1 && skillCount >= skillAttackTime[skillAttackIdx])
			{
				SkillAttackInvoke ();
				skillAttackIdx++;
			}
			yield return null;
		}

		base.FinishSkill ();
		skillObject.transform.SetLocalPosition (Vector3.zero);
		skillObject.SetActive (false);
		yield break;
	}

	/// <summary>
	/// Empty, so the skill ends only from UpdateSkillObject after skillTime.
	/// </summary>
	public override void FinishSkill ()
	{
	}

	protected override void RemoveSort()
	{
		// Removes the same two transforms that AddSort registered, each found by IndexOf.
		ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform> ()));
		ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform> ()));
	}
}
