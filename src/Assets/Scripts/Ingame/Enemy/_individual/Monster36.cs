/*
 * Drives a single-target unit that fights by throwing effect objects instead of striking in place.
 * A normal attack flies the attack effect from a point beside the unit toward the current target
 * over attackTime, and only then runs base.AttackAction and base.FinishAttack. A skill locks on to
 * the living opposing unit with the largest Atk + Matk, flies the skill effect from above the unit
 * to above that target over skillTime, and then applies SkillDamage. While flying, each effect is
 * parented to the unit's parent; afterwards it goes back under the unit, hidden. The FinishAttack
 * and FinishSkill overrides are empty, so only the coroutines end these actions.
 */
using UnityEngine;
using System.Collections;

// 害虫6・隕石・単体
public class Monster36 : MonsterBase
{
	GameObject skillObject;
	/// <summary>
	/// Chosen by SetSkillTarget. A null value makes StartSkill fail and stops the skill flight.
	/// </summary>
	MonsterBase lockOnTarget;
	/// <summary>
	/// Seconds of skill flight so far. StartSkill resets it and UpdateSkillObject advances it.
	/// </summary>
	float skillCount;

	GameObject attackObject;
	float attackCount;
	/// <summary>
	/// Last known target position. It keeps its value once the target becomes null, so the effect
	/// still flies to the last spot.
	/// </summary>
	Vector3 targetPos;
	/// <summary>
	/// Holds targetPhase as it was read in StartAttack. It is assigned back to targetPhase just
	/// before base.AttackAction runs.
	/// </summary>
	TargetPhase _targetPhase;

	private readonly Vector3 skillPositionOffset   = new Vector3(0.0f, 60.0f, 0.0f);
	/// <summary>
	/// The x part is multiplied by transform.localScale.x, so it flips with facing. For example,
	/// localScale.x = -1 gives an x offset of -30.
	/// </summary>
	private readonly Vector3 attackPositionOffset  = new Vector3(30.0f, 30.0f, 0.0f);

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
		// The scale depends on the isBoss flag.
		attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		attackObject.transform.SetLocalEulerAnglesY(0.0f);
		attackObject.SetActive(false);

		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(this.transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// Stretches the copied collider to 11 times its prefab width and 5.5 times its height.
		skillColl.transform.SetLocalScale(new Vector3(11.0f * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

		skillObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill"));
		skillObject.transform.SetParent(this.transform, false);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		skillObject.transform.SetLocalEulerAnglesY(0.0f);
		skillObject.SetActive(false);
	}

	protected override void AddSort()
	{
		// RemoveSort later looks up these same two RectTransforms by IndexOf, so both lists must
		// stay in step.
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
		ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>());
	}

    /// <summary>
    /// Looks for a target before calling base.StartSkill. If no target is found, the base call is
    /// skipped and false is returned.
    /// </summary>
    public override bool StartSkill()
    {
		lockOnTarget = null;
		SetSkillTarget();

		if (lockOnTarget == null || !base.StartSkill())
		{
			return false;
		}
		Vector3 targetDir = Vector3.Normalize(lockOnTarget.transform.localPosition - this.transform.localPosition);
		// The unit faces the target by the sign of the x difference only.
		SetDirection(targetDir.x > 0);

		//スキルカウント
		skillCount = 0.0f;

        return true;
    }

	/// <summary>
	/// Scans skillTargetList for the living unit on the other side with the highest Atk + Matk.
	/// Because the check is a strict greater-than, a tie keeps the earlier index.
	/// </summary>
	void SetSkillTarget()
	{
		lockOnTarget = null;
		int targetIndex = -1;
		// Starting at -1 means any unit whose sum is 0 or more can be chosen.
		int targetHp = -1;

		for (int count = 0, max = skillTargetList.Count; count < max; ++count)
		{
			if(isPlayer != skillTargetList[count].isPlayer && (skillTargetList[count].status.Atk + skillTargetList[count].status.Matk) > targetHp && !skillTargetList[count].isDead)
			{
				targetIndex = count;
				targetHp = skillTargetList[count].status.Atk + skillTargetList[count].status.Matk;
			}
		}
		if(targetIndex >= 0)
		{
			lockOnTarget = skillTargetList[targetIndex];

			//スキルターゲット
			if(skillTargetList[0] != lockOnTarget)
			{
				// The former first entry is appended to the end, and the target is written into
				// index 0. The target also stays at its original index.
				skillTargetList.Add(skillTargetList[0]);
				skillTargetList[0] = lockOnTarget;
			}
		}
	}


    public override void SkillAction()
    {
		base.SkillAction();

		switch(skillActionIdx)
		{
			//射撃１発目
			case 1:
				// worldPositionStays is true, so the effect keeps its world spot as it leaves the
				// unit.
				skillObject.transform.SetParent(this.transform.parent, true);
				skillObject.transform.localPosition += skillPositionOffset;
				skillObject.SetActive(true);

				StartCoroutine(UpdateSkillObject());
				break;
		}
    }

	public override void FinishSkill()
	{
	}

	/// <summary>
	/// Stops early, with no damage and no base.FinishSkill, if the unit is hit or the target is
	/// gone. For example, at skillCount 0.25 the effect is halfway between its start and 35 units
	/// above the target.
	/// </summary>
	IEnumerator UpdateSkillObject()
	{
		while(skillCount < skillTime)
		{
            if (isDamage || lockOnTarget == null)
            {
                skillObject.transform.SetParent(this.transform, true);
				skillObject.transform.SetLocalPosition(Vector3.zero);
				skillObject.SetActive(false);

				yield break;
            }

			skillCount += Time.deltaTime;

			skillObject.transform.SetLocalPosition(Vector3.Lerp(this.transform.localPosition + skillPositionOffset, lockOnTarget.transform.localPosition + Vector3.up * 35.0f, skillCount / skillTime));
			yield return null;
		}

		// The damage is applied only after the full flight. Only the player side passes it on to
		// bm.SetDamage.
		int damage = lockOnTarget.SkillDamage(this);
		if(isPlayer)
		{
			bm.SetDamage(damage);
		}

		skillObject.transform.SetParent(this.transform, true);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.SetActive(false);
        base.FinishSkill();
	}

	protected override void StartAttack()
	{
		base.StartAttack();

		// This counter belongs to the flight started later in AttackAction.
		attackCount = 0;

		_targetPhase = targetPhase;
	}

	/// <summary>
	/// Begins the flight only. The hit itself happens at the end of UpdateAttackObject.
	/// </summary>
	public override void AttackAction()
	{
		attackObject.transform.SetParent(this.transform.parent, true);
		attackObject.transform.SetLocalPosition(this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y));
		attackObject.SetActive(true);

		StartCoroutine(UpdateAttackObject());
	}

	IEnumerator UpdateAttackObject()
	{
		while(attackCount < attackTime)
		{
			// Being hit or starting a skill cancels the throw. base.FinishAttack is called, but
			// base.AttackAction is not, so no hit lands.
			if(isDamage || isSkill)
			{
	            attackObject.transform.SetParent(this.transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
                base.FinishAttack();

				yield break;
			}

			attackCount += Time.deltaTime;

	        // The target position is refreshed each frame while the target exists, so the effect
	        // follows a moving target.
	        if (_targetPhase.target != null)
            {
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35.0f;
            }

			attackObject.transform.SetLocalPosition(Vector3.Lerp(this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y), targetPos, attackCount / attackTime));
			yield return null;
		}
		// Puts back the targetPhase captured in StartAttack before the base hit runs.
		targetPhase = _targetPhase;
		base.AttackAction();
		base.FinishAttack();

		attackObject.transform.SetParent(this.transform, true);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.SetActive(false);

		yield break;
	}

	/// <summary>
	/// This is left empty on purpose. UpdateAttackObject calls base.FinishAttack itself when the
	/// flight ends or is cancelled.
	/// </summary>
	public override void FinishAttack()
	{

    }

	protected override void RemoveSort()
	{
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()));
	}
}
