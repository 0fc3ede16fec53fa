/*
 * Runs one monster's attack and skill by moving prefab effects between the monster and other
 * units. SetIndividualInfo must run first: it builds the body, one attack effect, a skill collider
 * scaled by skill range and ten pooled skill effects, all hidden under this monster. The attack
 * flies its effect from just in front of the monster to the target over half a second, then lands
 * the hit through the base class. The skill targets allies plus this monster, marks each living
 * one with an effect, and lands four hits 0.27 seconds apart before the base class ends it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスター16
/// </summary>
public class Monster16 : MonsterBase
{
	/// <summary>攻撃用オブジェクト</summary>
	private GameObject attackObject;
	/// <summary>攻撃時間</summary>
	private float attackTime { get { return 0.5f; } }
	/// <summary>攻撃時間</summary>
	private float attackCount;
	/// <summary>攻撃先ポジション</summary>
	private Vector3 targetPos;

	/// <summary>スキルオブジェクト（複数）</summary>
	private GameObject[] skillObject = new GameObject[10];
	/// <summary>スキル持続時間</summary>
	private readonly float skillTime = 0.27f;

	/// <summary>攻撃先ターゲットフェーズ</summary>
	private TargetPhase _targetPhase;
	/// <summary>攻撃先ポジションオフセット</summary>
	private Vector3 attackPositionOffset = new Vector3(50f, 30f, 0f);

	/// <summary>
	/// 個別情報セット
	/// </summary>
	protected override void SetIndividualInfo()
	{
		//モンスター
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id, string.Empty));
		// Passing false keeps the prefab's local values, so the body sits at this monster's
		// origin.
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this; ma.SetTrigger("Walk");


		//攻撃オブジェクト
		attackObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack", string.Empty));
		attackObject.transform.SetParent(transform, false);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		// Bosses and normal monsters use different effect scales, and the Y rotation is set to
		// zero.
		attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale); attackObject.transform.SetLocalEulerAnglesY(0f);
		attackObject.SetActive(false);

		//スキルコライダー
		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// The prefab's scale is multiplied: width by twice the skill range, height by the range.
		// With Range 3, a 1 by 1 collider becomes 6 by 3.
		skillColl.transform.SetLocalScale(
			new Vector3(skill.Range * 2 * skillColl.transform.localScale.x, skill.Range * skillColl.transform.localScale.y, skillColl.transform.localScale.z)
		);

		//スキルオブジェクト
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			// Ten effects are pooled in advance, one per possible skill target.
			skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill", string.Empty));
			skillObject[i].transform.SetParent(transform, false);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].transform.SetLocalScale(isBoss ? bossScale : monsterScale); skillObject[i].transform.SetLocalEulerAnglesY(0f);
			skillObject[i].SetActive(false);
		}

	}

	/// <summary>
	/// ソートリストに加える
	/// </summary>
	protected override void AddSort()
	{
		// Every effect made above is registered for sorting, and RemoveSort must drop the same
		// set.
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
		}
	}
	#region スキル
	/// <summary>
	/// スキル開始
	/// </summary>
	public override bool StartSkill()
	{
		// The list is filtered before the base check, so base.StartSkill sees only allies and this
		// monster.
		SetSkillTarget();

		if (!base.StartSkill())
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// ターゲットセット(敵), (味方)自分追加
	/// </summary>
	private void SetSkillTarget()
	{
		List<MonsterBase> _tmp = new List<MonsterBase>();
		for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
		{
			// Keeps units on the same side as this monster and drops enemies.
			if (isPlayer == skillTargetList[i].isPlayer) { _tmp.Add(skillTargetList[i]); }
		}
		// This monster is added last, so it is always the final entry.
		_tmp.Add(this);
		skillTargetList.Clear();
		skillTargetList = _tmp;
	}

	/// <summary>
	/// スキルアクション
	/// skillActionIdx後に呼び出される
	/// </summary>
	public override void SkillAction()
	{
		base.SkillAction();
		switch (skillActionIdx)
		{
			case 0:
				break;
			case 1:
				// Marks hover 60 units above the unit they mark.
				Vector3 tmpOP = Vector3.up * 60f;

				// The count is capped at the pool size so skillObject is never indexed past its
				// end.
				for (int i = 0, iMax = Mathf.Min(skillTargetList.Count, skillObject.Length); i < iMax; i++)
				{

					// Dead allies and this monster's own entry are skipped, and their pool slots
					// stay hidden.
					if (!skillTargetList[i].isDead && isPlayer == skillTargetList[i].isPlayer && skillTargetList[i] != this)
					{
						// Keeping world position while moving up a level puts the effect in the
						// same space as the units' localPosition, so the next line can place it
						// over the target.
						skillObject[i].transform.SetParent(transform.parent, true);
						skillObject[i].transform.SetLocalPosition(skillTargetList[i].transform.localPosition + tmpOP);
						skillObject[i].transform.SetLocalScale(Vector3.one * 0.4f);
						skillObject[i].SetActive(true);
						// With the target as parent, the effect follows that unit.
						skillObject[i].transform.SetParent(skillTargetList[i].transform);
					}
				}
				// This monster's own mark uses the slot just past the list. With 3 allies plus
				// itself, Count is 4: slots 0 to 2 mark allies and slot 4 marks this monster. With
				// ten or more entries, this monster gets no mark.
				if (skillTargetList.Count < skillObject.Length)
				{
					skillObject[skillTargetList.Count].transform.SetParent(transform.parent, true);
					skillObject[skillTargetList.Count].transform.SetLocalPosition(transform.localPosition + tmpOP);
					skillObject[skillTargetList.Count].transform.SetLocalScale(Vector3.one * 0.4f);
					skillObject[skillTargetList.Count].SetActive(true);
					skillObject[skillTargetList.Count].transform.SetParent(transform);
				}
				StartCoroutine(UpdateSkillAttackObject());
				break;
		}
	}
	/// <summary>
	/// オブジェクト操作
	/// </summary>
	private IEnumerator UpdateSkillAttackObject()
	{
		float waitMax = skillTime;
		// Four hits, each after skillTime seconds of frame time, for about 1.08 seconds in all.
		for (int atkCount = 0, atkCountMax = 4; atkCount < atkCountMax; atkCount++)
		{
			float waitCount = 0;
			while (waitCount < waitMax)
			{
				//ダメージ中は止める
				if (isDamage)
				{
					// Damage cancels the remaining hits and hides the effects. base.FinishSkill is
					// not reached on this path.
					InvalidSkillObjects();
					yield break;
				}
				waitCount += Time.deltaTime;
				yield return null;
			}
			// Each completed wait lands one hit, and skillAttackIdx moves on after it.
			SkillAttackInvoke();
			skillAttackIdx++;
		}
		// The skill ends here, not in the empty FinishSkill override, so it ends only after the
		// fourth hit.
		base.FinishSkill();
		InvalidSkillObjects();

		yield break;
	}

	private void InvalidSkillObjects()
	{
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			// Effects parented to other units are pulled back under this monster and reset, so the
			// pool is ready for the next cast.
			skillObject[i].transform.SetParent(transform, true);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].SetActive(false);
		}
	}

	/// <summary>
	/// スキル終了
	/// </summary>
	public override void FinishSkill()
	{

	}
	#endregion

	#region 攻撃
	/// <summary>
	/// 攻撃開始
	/// </summary>
	protected override void StartAttack()
	{
		base.StartAttack();
		// attackCount is reset here, so StartAttack must run before AttackAction starts the
		// flight.
		attackCount = 0f;
		// The target is saved so the hit at the end goes to the target chosen at the start.
		_targetPhase = targetPhase;

	}
	/// <summary>
	/// 攻撃アクション
	/// </summary>
	public override void AttackAction()
	{
		attackObject.transform.SetParent(transform.parent, true);
		// The start point is 50 ahead and 30 up. Multiplying by localScale.x mirrors it, so at
		// scale x -1 the effect starts 50 to the left.
		attackObject.transform.SetLocalPosition(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0f));
		attackObject.SetActive(true);
		StartCoroutine(UpdateAttackObject());
	}
	/// <summary>
	/// 攻撃オブジェクト操作
	/// </summary>
	private IEnumerator UpdateAttackObject()
	{
		while (attackCount < attackTime)
		{
			//攻撃中のダメージまたはスキルの場合，攻撃を止める
			if (isDamage || isSkill)
			{
				// Damage or a skill cancels the attack. The effect is returned and hidden, and the
				// attack ends with no hit.
				attackObject.transform.SetParent(transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
				base.FinishAttack();

				yield break;
			}
			attackCount += Time.deltaTime;
			//ターゲット座標更新
			if (_targetPhase.target != null) { targetPos = _targetPhase.target.transform.localPosition; }
			// If the target is gone, targetPos keeps its last value and the effect still lands
			// there. Lerp clamps its fraction, so the last frame does not overshoot.
			attackObject.transform.SetLocalPosition(
				Vector3.Lerp(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0f), targetPos, attackCount / attackTime)
			);
			yield return null;
		}
		//targetSetで攻撃時に敵が死んでいた場合，攻撃前のターゲットを再び登録
		targetPhase = _targetPhase;
		// The saved target was restored just before this call, so base.AttackAction hits it.
		// Damage lands only after the full half second of flight.
		base.AttackAction();
		base.FinishAttack();
		attackObject.transform.SetParent(transform, true);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.SetActive(false);
		yield break;
	}
	/// <summary>
	/// 攻撃終了
	/// </summary>
	public override void FinishAttack()
	{
	}
	#endregion

	/// <summary>
	/// ソートリストから除く
	/// </summary>
	protected override void RemoveSort()
	{
		// Removes, by reference, the same transforms AddSort added.
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
		}
	}

}
