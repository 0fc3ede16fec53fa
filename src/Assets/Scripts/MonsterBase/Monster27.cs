/*
 * Monster27 has no attack effect, only a skill projectile. StartSkill locks onto the nearest
 * living opposite-side target and fails if there is none. SkillAction detaches the projectile and
 * aims it once. UpdateSkillObject then moves it over 0.4 s toward a point 30 units above the
 * target. On arrival it applies one SkillDamage for each entry in skill.Weight and finishes.
 * Damage or death during flight cancels the skill with no damage and no base.FinishSkill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster27 : MonsterBase
{
	GameObject skillObject = null;
	Transform skillTransfrom;
	float skillCount;
	float skillTime
	{
		get
		{
			return 0.4f;
		}
	}

	Vector3 targetPos;
	Vector3 startPos;
	/// <summary>
	/// Target chosen by SetSkillTarget; null when no valid target exists.
	/// </summary>
	MonsterBase lockOnTarget;

	protected override void SetIndividualInfo()
	{
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id.ToString()));
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);

		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");

		skillObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill"));
		skillObject.transform.SetParent(transform, false);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		skillObject.transform.SetLocalEulerAnglesY(0);
		skillObject.SetActive(false);

		// The collider copy is scaled to 11× on X and 5.5× on Y of its prefab scale.
		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		skillColl.transform.SetLocalScale(new Vector3(11 * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

		// The grandchild of the effect is the part that is turned toward the target at launch.
		skillTransfrom = skillObject.transform.GetChild(0).GetChild(0);
	}

	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>());
	}

	public override bool StartSkill ()
	{
		SetSkillTarget();
		// Returns false if the base refuses or no target was found; skillCount is reset only on
		// success.
		if(!base.StartSkill())
		{
			return false;
		}
		if(lockOnTarget == null)
		{
			return false;
		}
		skillCount = 0;
		return true;
	}

	/// <summary>
	/// Linear search by localPosition distance that skips allies and the dead. Because the
	/// comparison is strict, a tie keeps the earlier entry. If the list is empty, lockOnTarget
	/// stays null.
	/// </summary>
	void SetSkillTarget()
	{
		int idx = -1;
		// Starting bound; targets at this distance or farther are never chosen.
		float distance = 9999999;
		lockOnTarget = null;
		for(int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
		{
			float tmpDist = Vector3.Distance(transform.localPosition, skillTargetList[i].transform.localPosition);

			if(isPlayer != skillTargetList[i].isPlayer && tmpDist < distance && !skillTargetList[i].isDead)
			{
				idx = i;
				distance = tmpDist;
			}
		}

		if(idx >= 0)
		{
			lockOnTarget = skillTargetList[idx];
			// The chosen target is placed at index 0 and the old first entry is appended. Example:
			// [A,B,C] with B nearest becomes [B,B,C,A].
			if(skillTargetList[0] != lockOnTarget)
			{
				skillTargetList.Add(skillTargetList[0]);
				skillTargetList[0] = lockOnTarget;
			}
		}
	}

	public override void SkillAction()
	{
		// The effect's X scale is mirrored to match GetDirection before it is placed.
		float scaleX = Mathf.Abs(skillObject.transform.localScale.x);
		if(!GetDirection())
		{
			scaleX = -scaleX;
		}
		skillObject.transform.SetLocalScaleX(scaleX);

		skillObject.transform.SetParent(transform.parent, true);
		skillObject.transform.SetLocalPosition(transform.localPosition);
		// The launch point is 180 times the effect's local X scale after reparenting, to the side
		// chosen by GetDirection. startPos repeats it so the Lerp starts from there.
		skillObject.transform.AddLocalPositionX(!GetDirection() ? -180 * skillObject.transform.localScale.x : 180 * skillObject.transform.localScale.x);
		startPos = transform.localPosition;
		startPos += new Vector3(!GetDirection() ? -180 * skillObject.transform.localScale.x : 180 * skillObject.transform.localScale.x, 0, 0);
		skillObject.SetActive(true);

		if(lockOnTarget != null && !lockOnTarget.isDead)
		{
			targetPos = lockOnTarget.transform.localPosition;
		}
		// Heading is set once here; the flight loop moves the projectile but does not turn it.
		Vector3 diff = (targetPos - skillObject.transform.localPosition).normalized;
		skillTransfrom.rotation = Quaternion.FromToRotation(Vector3.right, diff);

		StartCoroutine(UpdateSkillObject());
	}

	IEnumerator UpdateSkillObject()
	{
		while(skillCount < skillTime)
		{
			if(isDamage)
			{
				skillObject.transform.SetParent(transform, true);
				skillObject.transform.SetLocalPosition(Vector3.zero);
				skillObject.SetActive(false);
				yield break;
			}

			if(isDead)
			{
				skillObject.transform.SetParent(transform, true);
				skillObject.transform.SetLocalPosition(Vector3.zero);
				skillObject.SetActive(false);
				yield break;
			}

			skillCount += Time.deltaTime;
			if(lockOnTarget != null && !lockOnTarget.isDead)
			{
				// The aim point is updated only while the target is alive; otherwise the last
				// point is kept.
				targetPos = lockOnTarget.transform.localPosition + Vector3.up * 30;
			}
			// Example: skillCount 0.2 gives rate 0.5. The cap keeps the last frame just short of
			// targetPos.
			float rate = skillCount / skillTime;
			if(rate >= 1)
			{
				rate = 0.999999f;
			}
			skillObject.transform.SetLocalPosition(Vector3.Lerp(startPos, targetPos, rate));

			yield return null;
		}

		// Runs one hit per Weight entry, so 3 entries give three SkillDamage calls. skillAttackIdx
		// still advances when the target is gone. The result is sent to bm.SetDamage only on the
		// player side.
		for(int i = 0, iMax = skill.Weight.Length; i < iMax; i++)
		{
			if(lockOnTarget != null && !lockOnTarget.isDead)
			{
				int damage = lockOnTarget.SkillDamage(this);
				if(isPlayer)
				{
					bm.SetDamage(damage);
				}
			}
			skillAttackIdx++;
		}

		base.FinishSkill();
		skillObject.transform.SetParent(transform, true);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.SetActive(false);
	}

	/// <summary>
	/// Left empty; the skill finishes through base.FinishSkill at the end of UpdateSkillObject.
	/// </summary>
	public override void FinishSkill()
	{

	}

	protected override void RemoveSort()
	{
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()));
	}
}
