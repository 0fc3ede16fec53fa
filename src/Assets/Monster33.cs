/*
 * Gives a monster a thrown normal attack and a three-wave barrage skill. SetIndividualInfo builds
 * the body, the attack effect, a pool of 30 hidden skill effects and a collider enlarged 11 by
 * 5.5. The attack path runs StartAttack, AttackAction and UpdateAttackObject. That coroutine flies
 * the effect from an offset point to above the target, then calls base.AttackAction and
 * base.FinishAttack. The barrage starts when FinishSkill is called. Each wave scatters ten effects
 * around the monster, waits skillTime, sets skillAttackIdx to the wave number and fires a hit.
 * After the three waves it calls base.FinishSkill and hides the pool. Damage ends either coroutine
 * early, and the attack coroutine also ends early when a skill starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster33 : MonsterBase
{
	/// <summary>
	/// Pool of 30 effects: three waves of ten, with each wave taking the next ten slots through
	/// count.
	/// </summary>
	GameObject[] skillObject = new GameObject[30];
	int skillObjectNum { get { return 10; } }
	float skillCount = 0;
	float skillTime { get { return 0.1f; } }
	/// <summary>
	/// Ten fixed spots around the monster, one per effect in a wave, with random jitter added to
	/// each.
	/// </summary>
	Vector3[] skillPositionOffset = new Vector3[]{ new Vector3 (0, 80, 0), new Vector3 (0, -80, 0), new Vector3 (460, 0, 0), new Vector3 (-460, 0, 0), new Vector3 (460, 80, 0), new Vector3 (-460, -80, 0), new Vector3 (460, -80, 0), new Vector3 (-460, 80, 0), new Vector3 (230, 40, 0), new Vector3 (-230, -40, 0) }; 
	/// <summary>
	/// Jitter half-ranges. X jitter lies in [-180, 180], and randY sets the Z jitter in [-40, 40];
	/// Y gets no jitter.
	/// </summary>
	float randX = 180;
	float randY = 40;

	GameObject attackObject;
	/// <summary>
	/// Start point of the attack effect relative to the monster. Its X is multiplied by
	/// localScale.x so it follows the facing.
	/// </summary>
	Vector3 attackPositionOffset = new Vector3 (10, 30, 0);
	float attackCount = 0;
	float attackTime { get { return 0.3f; } }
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

		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			skillObject[i] = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString () + "Skill"));
			skillObject[i].transform.SetParent (transform, false);
			skillObject[i].transform.SetLocalPosition (Vector3.zero);
			skillObject[i].transform.SetLocalScale (isBoss ? bossScale : monsterScale);

			skillObject[i].transform.SetLocalEulerAnglesY (0);

			skillObject [i].SetActive (false);
		}

		skillColl = GameObject.Instantiate (bm.skillColliders [2]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
		// Scales the collider to 11 times its prefab X and 5.5 times its prefab Y, leaving Z
		// unchanged.
		skillColl.transform.SetLocalScale (new Vector3(11.0f * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));
	}

	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add (attackObject.GetComponent<RectTransform> ());

		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			ssibp.sortTrasforms.Add (skillObject [i].GetComponent<RectTransform> ());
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

	IEnumerator UpdateSkillAttackObject()
	{
		float waitMax = skillTime;
		float waitCount = 0;
		int count = 0;

		skillActionIdx = 0;
		// Each pass is one wave: place ten effects, wait skillTime (0.1 s), then hit. The three
		// waves take about 0.3 s plus frame overshoot.
		for (int j = 0; j < 3; j++)
		{
			waitCount = 0;
			for (int i = 0, iMax = 10; i < iMax; i++)
			{
				// Each effect lands at its fixed offset plus a random shift in X and Z, e.g.
				// offset (460, 0) and jitter (-100, 0, 20) give (360, 0, 20) from the monster.
				Vector3 rand = new Vector3 (Random.Range (-randX, randX), 0, Random.Range (-randY, randY));
				skillObject [count].transform.SetParent (transform.parent, true);
				skillObject [count].transform.SetLocalPosition (transform.localPosition + skillPositionOffset [i] + rand );
				skillObject [count].SetActive (true);
				count++;
			}

			while (waitCount < waitMax)
			{
				if (isDamage)
				{
					// Damage hides the whole pool and stops without calling base.FinishSkill.
					InvalidSkillObjects ();
					yield break;
				}

				waitCount += Time.deltaTime;

				yield return null;
			}

			// The hit index is set to the wave number (0, 1, 2) rather than incremented, so each
			// wave fires with its own index.
			skillAttackIdx = j;
			SkillAttackInvoke ();
		}
		base.FinishSkill ();
		InvalidSkillObjects ();
		yield break;
	}

	void InvalidSkillObjects()
	{
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			skillObject [i].transform.SetParent (transform, true);
			skillObject [i].transform.SetLocalPosition (Vector3.zero);
			skillObject [i].SetActive (false);
		}
	}

	/// <summary>
	/// The barrage starts here, so base.FinishSkill is delayed until the last wave has hit.
	/// </summary>
	public override void FinishSkill ()
	{
		StartCoroutine (UpdateSkillAttackObject ());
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
		// With localScale.x of -1 the effect starts at (-10, 30) from the monster, and with 1 at
		// (10, 30).
		attackObject.transform.SetLocalPosition (transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0));
		// Flips the effect against the monster's X scale so it faces the direction of travel.
		attackObject.transform.SetLocalScaleX (transform.localScale.x * -1);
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
			// The start point is recomputed from the monster's current position each frame. The
			// fraction attackCount / attackTime reaches 0.5 at 0.15 s.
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
		// Unregisters the attack effect and all 30 pool entries registered in AddSort.
		ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform> ()));
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(skillObject [i].GetComponent<RectTransform> ()));
		}
	}
}
