/*
 * Monster unit that creates its model, one travelling attack effect and four skill effects as its
 * children, then drives the effects with coroutines. A normal attack flies the attack effect from
 * a point in front of the monster to the target over attackTime, then calls the base AttackAction
 * and FinishAttack. Taking damage or starting a skill cancels it early. A skill keeps only
 * opposite-side targets, then shows the four effects one after another at growing distances and
 * triggers a hit after each. Effects are moved under the monster's parent while shown and back
 * under the monster afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 害虫5・弾・単体
public class Monster35 : MonsterBase
{
	float skillCount;

	GameObject attackObject;
	float attackCount;
	Vector3 targetPos;
	TargetPhase _targetPhase;

	/// <summary>
	/// One effect per entry of skillPositionOffset; UpdateSkillAttackObject indexes both arrays
	/// with the same index, so their lengths must match.
	/// </summary>
	GameObject[] skillObject = new GameObject[4];

	private readonly Vector3[] skillPositionOffset = new Vector3[] {
		new Vector3(40.0f, 0.0f, 0.0f),
		new Vector3(80.0f, 0.0f, 0.0f),
		new Vector3(120.0f, 0.0f, 0.0f),
		new Vector3(160.0f, 0.0f, 0.0f),
	};
	private readonly Vector3 attackPositionOffset  = new Vector3(30.0f, 50.0f, 0.0f);

	private int skillObjectNum {
		get {
			return skillObject.Length;
		}
	}

    private float skillTime
    {
        get 
        {
			return 0.5f;
        }
    }

    private float attackTime
    {
        get 
        {
			return 0.5f;
        }
    }

	protected override void SetIndividualInfo()
	{
		//スプライトの子に生成
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id.ToString()));
		monsterObject.transform.SetParent(this.transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);

		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");

		attackObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Attack"));
		attackObject.transform.SetParent(this.transform, false);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		// Effects use the same boss or normal scale as the monster itself.
		attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		attackObject.transform.SetLocalEulerAnglesY(0.0f);
		attackObject.SetActive(false);

		for (int count = 0, max = skillObject.Length; count < max; ++count)
		{
			skillObject[count] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill"));
			skillObject[count].transform.SetParent(this.transform, false);
			skillObject[count].transform.SetLocalPosition(Vector3.zero);
			skillObject[count].transform.SetLocalScale(isBoss ? bossScale : monsterScale);
			skillObject[count].transform.SetLocalEulerAnglesY(0.0f);
			skillObject[count].SetActive(false);
		}

		skillColl = Instantiate(bm.skillColliders[0]);
		skillColl.transform.SetParent(this.transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		skillColl.transform.SetLocalScaleX(skill.Range);
	}

	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
		for (int count = 0, max = skillObject.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.Add(skillObject[count].GetComponent<RectTransform>());
		}
	}

    public override bool StartSkill()
    {
		// The filter runs before base.StartSkill, so the base logic only sees units whose isPlayer
		// differs from this monster's.
		SetSkillTarget();

        if (!base.StartSkill())
        {
            return false;
        }
		
        return true;
    }

	void SetSkillTarget()
	{
		List<MonsterBase> newSkillTargetList = new List<MonsterBase>();

		for (int count = 0, max = skillTargetList.Count; count < max; ++count)
		{
			if(isPlayer != skillTargetList[count].isPlayer)
			{
				newSkillTargetList.Add(skillTargetList[count]);
			}
		}
		skillTargetList.Clear();
		// The field now points to a new list rather than to the cleared one.
		skillTargetList = newSkillTargetList;
	}

	public override void SkillAction()
	{
		StartCoroutine(UpdateSkillAttackObject());
	}

	IEnumerator UpdateSkillAttackObject()
	{
		float waitMax = skillTime;
        float waitCount = 0.0f;

		for (int i = 0, iMax = skillObject.Length; i < iMax; ++i)
		{
			skillObject[i].transform.SetParent(this.transform.parent, true);
			// Only the x offset is multiplied by the monster's x scale, so facing decides the
			// side. With localScale.x = -1, the third effect sits 120 units to the left.
			skillObject[i].transform.SetLocalPosition(this.transform.localPosition + Vector3.right * skillPositionOffset[i].x * this.transform.localScale.x + Vector3.up * skillPositionOffset[i].y);
			skillObject[i].transform.SetLocalScaleX(this.transform.localScale.x * -1.0f);
			skillObject[i].SetActive(true);

			waitCount = 0.0f;
			// Each effect stays up for skillTime (0.5 s), so a full skill takes about 2 seconds.
			while(waitCount < waitMax)
			{
				if(isDamage)
				{
					// On damage, all effects are reset and the coroutine ends without calling
					// base.FinishSkill.
					InvalidSkillObjects();
					yield break;
				}
				waitCount += Time.deltaTime;

				yield return null;
			}
			skillObject[i].transform.SetParent(this.transform, true);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].SetActive(false);

			//ダメージ動作
			SkillAttackInvoke();
            skillAttackIdx++;
		}

        // The base version is called directly because this class's own FinishSkill override does
        // nothing, so the coroutine decides when the skill ends.
        base.FinishSkill();

		InvalidSkillObjects();

		yield break;
	}

	void InvalidSkillObjects()
	{
		for (int i = 0, iMax = skillObject.Length; i < iMax; ++i)
		{
			skillObject[i].transform.SetParent(this.transform, true);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].SetActive(false);
		}
	}

	public override void FinishSkill()
	{
	}

	protected override void StartAttack()
	{
		base.StartAttack();

		attackCount = 0;

		// Saves the target at attack start. UpdateAttackObject restores it before calling
		// base.AttackAction, so the hit lands on this target even if targetPhase changes while the
		// effect flies.
		_targetPhase = targetPhase;
	}

	public override void AttackAction()
	{
		// Detaching with worldPositionStays keeps the effect from following the monster's own
		// movement during its flight.
		attackObject.transform.SetParent(this.transform.parent, true);
		attackObject.transform.SetLocalPosition(this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y));
		attackObject.SetActive(true);

		StartCoroutine(UpdateAttackObject());
	}

	IEnumerator UpdateAttackObject()
	{
		while(attackCount < attackTime)
		{
			if(isDamage || isSkill)
			{
	            attackObject.transform.SetParent(this.transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
                base.FinishAttack();

				yield break;
			}

			attackCount += Time.deltaTime;

	        if (_targetPhase.target != null)
            {
				// Aims 35 units above the target. If the target is gone, targetPos keeps its last
				// value.
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35.0f;
            }

			// The interpolation factor is attackCount / attackTime, so after 0.25 s the effect is
			// halfway. Vector3.Lerp clamps the factor at 1 on the final frame.
			attackObject.transform.SetLocalPosition(Vector3.Lerp(this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y), targetPos, attackCount / attackTime));
			yield return null;
		}
		targetPhase = _targetPhase;
		base.AttackAction();
		base.FinishAttack();

		attackObject.transform.SetParent(this.transform, true);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.SetActive(false);

		yield break;
	}

	public override void FinishAttack()
	{
    }

	protected override void RemoveSort()
	{
		// Removes the same transforms that AddSort added, one for the attack effect and one per
		// skill effect.
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
		for (int count = 0, max = skillObject.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[count].GetComponent<RectTransform>()));
		}
	}
}
