/*
 * Sends an attack effect from a fixed launch point beside this monster to 35 units above its
 * snapshotted target, and the base attack runs only on arrival. The skill shows an effect in front
 * of the monster at step 1 and invokes the skill attack at steps 2 and 3. StartAttack snapshots
 * targetPhase, AttackAction launches the effect, and UpdateAttackObject either cancels or
 * completes the attack. FinishAttack is emptied, so completion happens only in UpdateAttackObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// グールン
/// </summary>
public class Monster42 : MonsterBase
{
	/// <summary>
	/// 攻撃演出時間
	/// </summary>
	private float attackTime { get { return 0.6666667f; } }
	/// <summary>
	/// 攻撃オブジェクト
	/// </summary>
	private GameObject attackObject;
	/// <summary>
	/// 攻撃演出カウント
	/// </summary>
	private float attackCount;
	/// <summary>
	/// 攻撃対象の位置
	/// </summary>
	private Vector3 targetPos;
	/// <summary>
	/// 開始位置
	/// </summary>
	private Vector3 startPos;
	/// <summary>
	/// ターゲット
	/// </summary>
	private MonsterBase.TargetPhase _targetPhase;
	/// <summary>
	/// スキル1のオブジェ
	/// </summary>
	private GameObject skill1Object;
	/// <summary>
	/// スキル1のエフェクト表示時間
	/// </summary>
	private float skillTimeDefault = 1.55f;

	protected override void SetIndividualInfo()
	{
		// モンスターオブジェクト生成
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id));
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		// 移動状態にしておく
		ma.SetTrigger("Walk");

		// モンスターの攻撃演出
		attackObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"));
		attackObject.transform.SetParent(transform, false);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		attackObject.transform.SetLocalEulerAnglesY(0);
		attackObject.SetActive(false);

		// スキル用のコライダー生成
		skillColl = Instantiate(bm.skillColliders[0]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// The collider's x scale is set to skill.Range, so its width follows the skill's range.
		skillColl.transform.SetLocalScaleX(skill.Range);

		// モンスタースキルオブジェクト
		skill1Object = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
		// The skill effect lives under this monster's parent, so once placed it stays put rather
		// than following the monster.
		skill1Object.transform.SetParent(transform.parent, false);
		skill1Object.transform.SetLocalPosition(Vector3.zero);
		skill1Object.transform.SetLocalScale(isBoss ? bossScale : monsterScale);
		skill1Object.transform.SetLocalEulerAnglesY(0);
		skill1Object.SetActive(false);
	}
	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
	}
	protected override void StartAttack()
	{
		base.StartAttack();

		// 攻撃演出開始
		attackCount = 0;
		_targetPhase = targetPhase;
	}
	public override void AttackAction()
	{
		// 攻撃オブジェクト表示
		attackObject.transform.SetParent(transform.parent, true);
		// The start point is taken in the parent's space after reparenting. It is then shifted 40
		// units toward the facing side (GetDirection true adds +40) and 75 units up.
		attackObject.transform.SetLocalPosition(transform.localPosition);
		attackObject.transform.AddLocalPositionX(GetDirection() ? 40f : -40f);
		attackObject.transform.AddLocalPositionY(75f);
		// startPos is fixed here, so the flight lerps between two set points instead of from the
		// monster's current position.
		startPos = attackObject.transform.localPosition;
		attackObject.SetActive(true);
		StartCoroutine (UpdateAttackObject());
	}
	/// <summary>
	/// 攻撃オブジェクトの更新処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateAttackObject()
	{
		// attackTime is about 2/3 s, so after 1/3 s the effect is halfway from startPos to
		// targetPos.
		while(attackCount < attackTime)
		{
			// ダメージを受けたら攻撃演出をキャンセル
			if (isDamage || isSkill || isDead) {
				// 攻撃オブジェクト非表示
				attackObject.transform.SetParent(transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
				// Damage, a skill start or death cancel the flight; base.FinishAttack runs but
				// base.AttackAction does not.
				base.FinishAttack();
				yield break;
			}

			// 経過時間
			attackCount += Time.deltaTime;
			// Without a target, targetPos keeps its previous value, which is the zero vector
			// before any aimed attack.
			if (_targetPhase.target!=null) {
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35f;
			}
			// ターゲットに向かって移動
			attackObject.transform.SetLocalPosition(Vector3.Lerp(
				startPos,
				targetPos,
				attackCount / attackTime));

			yield return null;
		}
		// The snapshot is written back before base.AttackAction, so the base attack uses the
		// target captured at attack start.
		targetPhase = _targetPhase;
		base.AttackAction();
		base.FinishAttack();
		// 攻撃オブジェクト非表示
		attackObject.transform.SetParent(transform, true);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Empty override: finishing happens only through base.FinishAttack inside UpdateAttackObject.
	/// </summary>
	public override void FinishAttack() {}

	public override bool StartSkill()
	{
		if (!base.StartSkill())	return false;

		return true;
	}
	public override void SkillAction()
	{
		// スキルモーションを行う
		base.SkillAction();
		switch(skillActionIdx) {
		// Step 1 places the effect 50 units ahead and 60 up in the parent's space, and turns it
		// 180 degrees around Y when facing left.
		case 1:// 即死攻撃
			// オブジェクトの位置をセット
			skill1Object.transform.SetLocalPosition(
				transform.localPosition + (Vector3.right * (GetDirection()?50f:-50f)) + (Vector3.up * 60f));
			skill1Object.transform.SetLocalEulerAnglesY(GetDirection() ? 0f : 180f);
			// The parent is already transform.parent from setup, so the local position just set is
			// kept.
			skill1Object.transform.SetParent(transform.parent, false);
			skill1Object.SetActive(true);
			// オブジェクト終了
			StartCoroutine(UpdateSkillObject());
			break;
		// Steps 2 and 3 each apply one skill attack and advance skillAttackIdx.
		case 2:
		case 3:
			SkillAttackInvoke();
			skillAttackIdx++;
			break;
		}
	}
	/// <summary>
	/// スキルオブジェクトの更新処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateSkillObject()
	{
		float time = 0;
		// The effect stays up for at most 1.55 s, less if the skill ends first, and damage hides
		// it at once.
		while(isSkill && time < skillTimeDefault)
		{
			// ダメージを受けたら攻撃演出をキャンセル
			if (isDamage) {
				// 攻撃オブジェクト非表示
				skill1Object.SetActive(false);
				yield break;
			}

			// 経過時間
			time += Time.deltaTime;
			yield return null;
		}
		skill1Object.SetActive(false);
		yield break;
	}

	protected override void RemoveSort()
	{
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
	}
}
