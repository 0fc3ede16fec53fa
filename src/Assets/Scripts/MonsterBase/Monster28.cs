/*
 * Monster28 pairs a flying attack with a skill that marks every opposite-side target. The attack
 * moves its effect from 180 × its scale ahead toward the target over 0.415 s, then applies the
 * base attack. Damage, a starting skill or death cancels it without a hit. The skill places a
 * pooled effect on each filtered target. It fires one SkillAttackInvoke once 0.666 s have passed
 * and calls base.FinishSkill at 0.916 s. Damage or death ends the skill coroutine early, and
 * base.FinishSkill is then skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster28 : MonsterBase
{
	GameObject attackObject = null;
	float attackCount;
	Vector3 targetPos;
	Vector3 startPos;

	TargetPhase _targetPhase = null;

	float attackTime
	{
		get
		{
			return 0.415f;
		}
	}

	/// <summary>
	/// Loaded asset, not an instance; it serves as the pool key in SkillAction.
	/// </summary>
	GameObject skillPrefab = null;
	float skillCount;
	float skillTime
	{
		get
		{
			return 0.916f;
		}
	}

	float skillAttackTime
	{
		get
		{
			return 0.666f;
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

		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// The collider copy is scaled to 11× on X and 5.5× on Y of its prefab scale.
		skillColl.transform.SetLocalScale(new Vector3(11 * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

		skillPrefab = Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill");
	}

	protected override void AddSort()
	{
		// Only the attack effect is registered; skill effects live under their targets.
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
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
		// Abs makes GetDirection alone pick the side. Example: an X scale of -0.5 gives 90 units.
		attackObject.transform.AddLocalPositionX(!GetDirection() ? -180 * Mathf.Abs(attackObject.transform.localScale.x) : 180 * Mathf.Abs(attackObject.transform.localScale.x));
		startPos = transform.localPosition;
		startPos += new Vector3(!GetDirection() ? -180 * Mathf.Abs(attackObject.transform.localScale.x) : 180 * Mathf.Abs(attackObject.transform.localScale.x), 0, 0);
		attackObject.SetActive(true);

		StartCoroutine(UpdateAttackObject());
	}

	IEnumerator UpdateAttackObject()
	{
		// Each frame checks damage, then skill, then death. Any of them sends the effect home and
		// calls base.FinishAttack without a hit.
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

			if(isDead)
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
			// t is not capped. Unity's Vector3.Lerp clamps it, so a final t of about 1.04 (0.43 /
			// 0.415) lands exactly on targetPos.
			attackObject.transform.SetLocalPosition(Vector3.Lerp(startPos, targetPos, attackCount / attackTime));
			yield return null;
		}

		// The captured phase is restored so base.AttackAction hits the target chosen at
		// StartAttack.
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

	public override bool StartSkill()
	{
		// Filtering runs before the base check, so the base works on opposite-side targets only.
		SetSkillTarget();
		if(!base.StartSkill())
		{
			return false;
		}

		return true;
	}

	public override void SkillAction()
	{
		base.SkillAction();

		skillCount = 0;
		// One pooled effect per target. It is parented with local values at 0.7× the target's
		// local scale. The X sign is flipped when the target's GetDirection is true. Example: X
		// scale 1 facing true gives -0.7.
		for(int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
		{
			GameObject tmpGO = ObjectPool.instance.GetGameObject(skillPrefab);
			tmpGO.transform.SetParent(skillTargetList[i].transform, false);
			tmpGO.transform.SetLocalScale(skillTargetList[i].transform.localScale * 0.7f);
			tmpGO.transform.SetLocalScaleX(!skillTargetList[i].GetDirection() ? skillTargetList[i].transform.localScale.x * 0.7f : skillTargetList[i].transform.localScale.x * -0.7f);
		}
		StartCoroutine(UpdateSkillObject());
	}

	IEnumerator UpdateSkillObject()
	{
		while(skillCount < skillTime)
		{
			if(isDamage)
			{
				yield break;
			}

			if(isDead)
			{
				yield break;
			}

			skillCount += Time.deltaTime;

			// The index check makes this a single hit, fired on the first frame at or past 0.666
			// s.
			if(skillAttackTime <= skillCount && skillAttackIdx == 0)
			{
				SkillAttackInvoke();
				skillAttackIdx++;
			}

			yield return null;
		}

		base.FinishSkill();
	}

	/// <summary>
	/// Keeps only targets whose isPlayer differs from this monster's. Clearing the old list also
	/// empties it for any other holder of it.
	/// </summary>
	void SetSkillTarget()
	{
		List<MonsterBase> tmpSkillList = new List<MonsterBase>();
		for(int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
		{
			if(isPlayer != skillTargetList[i].isPlayer)
			{
				tmpSkillList.Add(skillTargetList[i]);
			}
		}
		skillTargetList.Clear();
		skillTargetList = tmpSkillList;
	}

	public override void FinishSkill()
	{

	}

	protected override void RemoveSort()
	{
		// Throws if the attack effect was never added by AddSort.
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
	}
}
