/*
 * Monster3 has only a skill effect, shown at twice the monster's scale. StartSkill keeps
 * opposite-side targets, and SkillAction detaches the effect and nudges it forward in world space.
 * The coroutine then waits 1 s and fires four SkillAttackInvoke calls in one frame. After that it
 * returns the effect and calls base.FinishSkill. Damage during the wait cancels the skill with no
 * hits and no base.FinishSkill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster3 : MonsterBase
{
	GameObject skillObject = null;
	Vector3 targetPos;

	float attackTime
	{
		get
		{
			return 1;
		}
	}

	/// <summary>
	/// Count used by the loops in AddSort, RemoveSort and the cleanup. Each pass acts on the same
	/// single skillObject.
	/// </summary>
	int skillObjectNum
	{
		get
		{
			return 1;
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

		skillColl = Instantiate(bm.skillColliders[1]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		skillColl.transform.SetLocalScaleX(skill.Range);

		skillObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill"));
		skillObject.transform.SetParent(transform, false);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		// The effect is drawn at double the boss or monster scale.
		skillObject.transform.SetLocalScale(isBoss ? bossScale * 2 : monsterScale * 2);
		skillObject.transform.SetLocalEulerAnglesY(0);
		skillObject.SetActive(false);
	}

	protected override void AddSort()
	{
		for(int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>());
		}
	}

	public override bool StartSkill ()
	{
		SetSkillTarget();
		if(!base.StartSkill())
		{
			return false;
		}

		return true;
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

	public override void SkillAction()
	{
		skillObject.transform.SetParent(transform.parent, true);
		// The offset is in world units: 0.2 up, plus 2 × the monster's local X scale sideways. A
		// negative X scale therefore puts the effect to the left.
		skillObject.transform.position += Vector3.up * 0.2f + Vector3.right * 2 * transform.localScale.x;
		skillObject.SetActive(true);

		StartCoroutine(UpdateSkillObject());
	}

	public override void FinishSkill()
	{

	}
	IEnumerator UpdateSkillObject()
	{
		float waitMax = 1;
		float waitCount = 0;
		// Hand-rolled 1 s timer. Only damage is checked, so death does not stop it.
		while(waitCount < waitMax)
		{
			if(isDamage)
			{
				skillObject.transform.SetParent(transform, true);
				skillObject.transform.SetLocalPosition(Vector3.zero);
				skillObject.SetActive(false);
				yield break;
			}

			waitCount += Time.deltaTime;
			yield return null;
		}

		// Four hits in the same frame, with skillAttackIdx advanced between them. Starting from 0,
		// the calls see 0, 1, 2 and 3.
		SkillAttackInvoke();
		skillAttackIdx++;
		SkillAttackInvoke();
		skillAttackIdx++;
		SkillAttackInvoke();
		skillAttackIdx++;
		SkillAttackInvoke();

		for(int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			skillObject.transform.SetParent(transform, true);
			skillObject.transform.SetLocalPosition(Vector3.zero);
			skillObject.SetActive(false);
		}

		// base.FinishSkill runs only after the effect has been sent back and hidden.
		base.FinishSkill();
	}

	protected override void RemoveSort()
	{
		for(int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()));
		}
	}
}
