/*
 * Gives one monster a thrown attack and a delayed skill that marks every living enemy.
 * SetIndividualInfo builds the body, an attack effect, a fixed-size skill collider and ten pooled
 * skill effects, all hidden under this monster. The attack carries its effect from 30 units in
 * front of the monster to 35 above the target over half a second, then lands the hit through the
 * base class. The skill places an effect over each living enemy on action 1. One hit lands after
 * 1.5 seconds of frame time, and then the base class ends the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスター18
/// </summary>
public class Monster18 : MonsterBase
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
	/// <summary>スキルオブジェクトのポジションオフセット</summary>
	private Vector3 skillPositionOffset = new Vector3(0f, 35f, 0f);
	/// <summary>スキル持続時間</summary>
	private float skillTime { get { return 1.5f; } }
	/// <summary>スキル時間</summary>
	private float skillCount;

	/// <summary>攻撃先ターゲットフェーズ</summary>
	private TargetPhase _targetPhase;
	/// <summary>攻撃先ポジションオフセット</summary>
	private Vector3 attackPositionOffset = new Vector3(30f, 0, 0);

	/// <summary>
	/// 個別情報セット
	/// </summary>
	protected override void SetIndividualInfo()
	{
		//モンスター
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id, string.Empty));
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this; ma.SetTrigger("Walk");


		//攻撃オブジェクト
		attackObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack", string.Empty));
		attackObject.transform.SetParent(transform, false);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale); attackObject.transform.SetLocalEulerAnglesY(0f);
		attackObject.SetActive(false);

		//スキルコライダー
		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// Fixed multipliers: the prefab's x scale is multiplied by 11 and y by 5.5, whatever the
		// skill range.
		skillColl.transform.SetLocalScale(
		new Vector3(11 * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

		//スキルオブジェクト
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			// Slot i marks skillTargetList[i], so effects are tied to positions in the target
			// list.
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
		SetSkillTarget();

		if (!base.StartSkill())
		{
			return false;
		}
		// skillCount is reset only once the base check passes. The skill coroutine counts up from
		// zero.
		skillCount = 0f;
		return true;
	}
	/// <summary>
	/// ターゲットセット(敵)
	/// </summary>
	private void SetSkillTarget()
	{
		List<MonsterBase> _tmp = new List<MonsterBase>();
		for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
		{
			// Keeps only units on the other side.
			if (isPlayer != skillTargetList[i].isPlayer) { _tmp.Add(skillTargetList[i]); }
		}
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
			case 1:
				// A dead enemy leaves its slot hidden but still takes up its index.
				for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
				{
					//生存している敵のみにスキル付与
					if (!skillTargetList[i].isDead && isPlayer != skillTargetList[i].isPlayer)
					{
						skillObject[i].transform.SetParent(transform.parent, true);
						// Placed 35 above the target in the shared parent space, then re-parented
						// so it follows the target.
						skillObject[i].transform.localPosition = skillTargetList[i].transform.localPosition + skillPositionOffset;
						// Marks are shown at a quarter of unit scale.
						skillObject[i].transform.SetLocalScale(Vector3.one * 0.25f);
						skillObject[i].SetActive(true);
						skillObject[i].transform.SetParent(skillTargetList[i].transform);
					}
				}
				StartCoroutine(UpdateSkillObject());
				break;
		}
	}
	/// <summary>
	/// オブジェクト操作
	/// </summary>
	private IEnumerator UpdateSkillObject()
	{
		// Waits 1.5 seconds of frame time, counted from when the marks appear.
		while (skillCount < skillTime)
		{
			//スキル中のダメージの場合，スキルを止める
			if (isDamage)
			{
				// Damage hides every effect and stops. No hit lands, and base.FinishSkill is
				// skipped.
				InvalidSkillObjects();
				yield break;
			}
			skillCount += Time.deltaTime;
			yield return null;
		}
		// One hit is dealt once the wait ends, and the effects are hidden before the base class
		// ends the skill.
		SkillAttackInvoke();
		skillAttackIdx++;
		InvalidSkillObjects();
		base.FinishSkill();
		yield break;
	}

	private void InvalidSkillObjects()
	{
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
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
		// Resetting here means StartAttack must come before AttackAction.
		attackCount = 0f;
		// The target is saved so the final hit goes to the target chosen at the start.
		_targetPhase = targetPhase;

	}
	/// <summary>
	/// 攻撃アクション
	/// </summary>
	public override void AttackAction()
	{
		attackObject.transform.SetParent(transform.parent, true);
		// The start point is 30 ahead, mirrored by localScale.x, with no height offset.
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
				// Damage or a skill cancels the attack: the effect is hidden and the attack ends
				// with no hit.
				attackObject.transform.SetParent(transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
				base.FinishAttack();
				yield break;
			}
			attackCount += Time.deltaTime;
			//ターゲット座標更新
			if (_targetPhase.target != null) { targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35f; }
			// The aim point is 35 above the target. Without a target, the last aim point is kept,
			// and Lerp clamps its fraction on the final frame.
			attackObject.transform.SetLocalPosition(
				Vector3.Lerp(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0f), targetPos, attackCount / attackTime));
			yield return null;
		}
		//targetSetで攻撃時に敵が死んでいた場合，攻撃前のターゲットを再び登録
		targetPhase = _targetPhase;
		// The saved target is restored just before this call, so the base hit goes to it.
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
