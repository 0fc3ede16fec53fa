/*
 * Monster29 fires a flying attack and a multi-hit skill. The attack moves its effect from 40 units
 * ahead toward the target over 1 s, then applies the base attack. Only damage or a starting skill
 * cancels the attack early. The skill places its effect at a range-based distance ahead. It hits
 * at 0.4, 0.8 and 1.2 s and calls base.FinishSkill at 1.666 s. Only damage cancels the skill, and
 * base.FinishSkill is then skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster29 : MonsterBase
{
	GameObject attackObject = null;
	float attackCount;
	float attackTime
	{
		get
		{
			return 1;
		}
	}
	Vector3 targetPos;
	Vector3 startPos;

	/// <summary>
	/// Copy of targetPhase taken in StartAttack and restored before base.AttackAction.
	/// </summary>
	TargetPhase _targetPhase = null;

	GameObject skillObject = null;
	float skillCount;

	float skillTime
	{
		get
		{
			return 1.666f;
		}
	}

	/// <summary>
	/// Hit times in seconds, indexed by skillAttackIdx; a new array is built on every access.
	/// </summary>
	float[] skillAttackTime
	{
		get
		{
			return new float[]{0.4f, 0.8f, 1.2f};
		}
	}

	protected override void SetIndividualInfo()
	{
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id.ToString()));
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);

		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");

		attackObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Attack"));
		attackObject.transform.SetParent(transform, false);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		attackObject.transform.SetLocalEulerAnglesY(0);
		attackObject.SetActive(false);

		skillColl = Instantiate(bm.skillColliders[6]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// The collider copy is stretched on X by skill.Range.
		skillColl.transform.SetLocalScaleX(skill.Range);

		skillObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill"));
		skillObject.transform.SetParent(transform, false);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		skillObject.transform.SetLocalEulerAnglesY(0);
		skillObject.SetActive(false);
	}

	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
		ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>());
	}

	protected override void StartAttack()
	{
		base.StartAttack();

		attackCount = 0;
		this._targetPhase = targetPhase;
	}

	public override void AttackAction()
	{
		attackObject.transform.SetParent(transform.parent, true);
		attackObject.transform.SetLocalPosition(transform.localPosition);
		// GetDirection false puts the start 40 units to the negative X side, in the parent's
		// space.
		attackObject.transform.AddLocalPositionX(!GetDirection() ? -40 : 40);
		startPos = transform.localPosition;
		startPos += new Vector3(!GetDirection() ? -40 : 40, 0, 0);
		attackObject.SetActive(true);

		StartCoroutine(UpdateAttackObject());
	}

	IEnumerator UpdateAttackObject()
	{
		// Each frame checks damage and then skill; death is not checked in this loop.
		while(attackCount < attackTime)
		{
			if(isDamage)
			{
				attackObject.transform.SetParent(transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
				base.FinishAttack();
				yield break;
			}

			if(isSkill)
			{
				attackObject.transform.SetParent(transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
				base.FinishAttack();
				yield break;
			}

			attackCount += Time.deltaTime;
			if(_targetPhase.target != null)
			{
				targetPos = _targetPhase.target.transform.localPosition;
			}
			// The uncapped t reaches the target at 1 s, since Vector3.Lerp clamps t at 1.
			attackObject.transform.SetLocalPosition(Vector3.Lerp(startPos, targetPos, attackCount / attackTime));
			yield return null;
		}

		// The hit happens only after the full flight, using the phase captured at StartAttack.
		targetPhase = _targetPhase;
		base.AttackAction();
		base.FinishAttack();
		attackObject.transform.SetParent(transform, true);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.SetActive(false);
	}

	public override void FinishAttack()
	{
		
	}

	public override void SkillAction()
	{
		base.SkillAction();

		skillObject.transform.SetLocalPosition(Vector3.zero);
		// Distance ahead is range × (skill.Range - 1). Example: range 100 and Range 3 give 200; a
		// Range of 1 leaves the effect on the monster.
		skillObject.transform.SetLocalPositionX(range * (skill.Range - 1));
		skillObject.SetActive(true);

		skillCount = 0;
		StartCoroutine(UpdateSkillObject());
	}

	IEnumerator UpdateSkillObject()
	{
		while(skillCount < skillTime)
		{
			// Damage is the only cancel condition here; it hides the effect and skips
			// base.FinishSkill.
			if(isDamage)
			{
				skillObject.transform.SetLocalPosition(Vector3.zero);
				skillObject.SetActive(false);
				yield break;
			}

			skillCount += Time.deltaTime;

			// At most one hit per frame, so a long frame spanning two hit times fires the second
			// on the next frame.
			if(skillAttackIdx <= skillAttackTime.Length - 1)
			{
				if(skillAttackTime[skillAttackIdx] <= skillCount)
				{
					SkillAttackInvoke();
					skillAttackIdx++;
				}
			}

			yield return null;
		}

		// base.FinishSkill runs before the effect is reset and hidden.
		base.FinishSkill();
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.SetActive(false);
	}

	public override void FinishSkill()
	{

	}

	protected override void RemoveSort()
	{
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()));
	}
}
