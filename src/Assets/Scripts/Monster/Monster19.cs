/*
 * Gives one monster a thrown attack and a skill that strikes the living enemy with the lowest HP.
 * StartSkill picks that enemy, turns to face it and shows a marker on it. If no enemy qualifies,
 * the skill does not start. On skill action 1, a projectile flies from 60 above the monster to 35
 * above the target over half a second, then deals skill damage to that one target. The attack
 * flies from 30 ahead and 30 up to 35 above its target, then lands the base hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスター19
/// </summary>
public class Monster19 : MonsterBase
{
	/// <summary>スキルオブジェクト</summary>
	private GameObject skillObject;
	/// <summary>スキルオブジェクト2</summary>
	private GameObject skillObject2;
	/// <summary>スキルの標的</summary>
	private MonsterBase lockOnTarget;
	/// <summary>スキル持続時間</summary>
	private float skillTime { get { return 0.5f; } }
	/// <summary>スキルの時間</summary>
	private float skillCount;
	/// <summary>スキルオブジェクトのポジションオフセット</summary>
	private Vector3 skillPositionOffset = new Vector3(0f, 60f,0f);


	/// <summary>攻撃用オブジェクト</summary>
	private GameObject attackObject;
	/// <summary>攻撃時間</summary>
	private float attackTime { get { return 0.5f; } }
	/// <summary>攻撃時間</summary>
	private float attackCount;
	/// <summary>攻撃先ポジション</summary>
	private Vector3 targetPos;

	/// <summary>攻撃先ターゲットフェーズ</summary>
	private TargetPhase _targetPhase;
	/// <summary>攻撃先ポジションオフセット</summary>
	private Vector3 attackPositionOffset = new Vector3(30f, 30f, 0);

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
		skillColl.transform.SetLocalScale(
		new Vector3(11 * skillColl.transform.localScale.x, 5.5f * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

		//スキルオブジェクト
		skillObject = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill2", string.Empty));
		skillObject.transform.SetParent(transform, false);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.transform.SetLocalScale(isBoss ? bossScale : monsterScale); skillObject.transform.SetLocalEulerAnglesY(0f);
		skillObject.SetActive(false);

		//スキルオブジェクト描画だけ
		skillObject2 = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill", string.Empty));
		// The marker from the Skill prefab is left out of the sort list. StartSkill makes it the
		// last sibling instead.
		skillObject2.transform.SetParent(transform, false);
		skillObject2.transform.SetLocalPosition(Vector3.zero);
		skillObject2.transform.SetLocalScale(isBoss ? bossScale : monsterScale); skillObject2.transform.SetLocalEulerAnglesY(0f);
		skillObject2.SetActive(false);
	}

	/// <summary>
	/// ソートリストに加える
	/// </summary>
	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
		// Only the attack effect and the projectile are sorted.
		ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>());
	}

	#region スキル
	/// <summary>
	/// スキル開始
	/// </summary>
	public override bool StartSkill()
	{
		// Cleared first so a target from an earlier cast does not stay set when none qualifies
		// now.
		lockOnTarget = null;
		SetSkillTarget();

		//ターゲットがいなければ
		if (lockOnTarget == null) { return false; }
		// The lock-on check runs before base.StartSkill, so with no living enemy the base is never
		// asked to start.
		if (!base.StartSkill()) { return false; }

		// Turns toward the target: SetDirection gets true when the target lies at greater x.
		Vector3 _d = Vector3.Normalize(lockOnTarget.transform.localPosition - transform.localPosition);
		SetDirection(_d.x > 0);
		skillObject2.transform.SetParent(transform.parent, true);
		// The marker copies the monster's x scale and sits at the target's position in the shared
		// parent space.
		skillObject2.transform.SetLocalScaleX(transform.localScale.x);
		skillObject2.transform.localPosition = lockOnTarget.transform.localPosition;
		// As last sibling, the marker is drawn after the others under the same parent.
		skillObject2.transform.SetAsLastSibling();
		skillObject2.SetActive(true);
		// Flight time counts up from here in the coroutine.
		skillCount = 0f;

		return true;
	}
	/// <summary>
	/// ターゲットセット(敵)
	/// HP最低の対象
	/// </summary>
	private void SetSkillTarget()
	{
		// Picks the lowest HP among living enemies, and -1 means none was found. The strict
		// comparison keeps the earliest on ties: enemies with HP 50, 20, 20 give index 1.
		int _targetNum = -1; int _lessHp = 99999999;
		lockOnTarget = null;
		for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
		{
			//敵の場合
			if (isPlayer != skillTargetList[i].isPlayer && skillTargetList[i].status.Hp < _lessHp && !skillTargetList[i].isDead)
			{
				_targetNum = i; _lessHp = skillTargetList[i].status.Hp;
			}
		}
		if (_targetNum >= 0)
		{
			lockOnTarget = skillTargetList[_targetNum];
			//攻撃対象の書き換え
			if (skillTargetList[0] != lockOnTarget)
			{
				// The old first entry moves to the end and the target takes slot 0, with its
				// original slot left as it was: [A(50), B(20)] becomes [B, B, A]. If the target is
				// already first, the list is unchanged.
				skillTargetList.Add(skillTargetList[0]);
				skillTargetList[0] = lockOnTarget;
				return;
			}
		}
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
				// Moving up a level with world position kept gives it the monster's local
				// position, since it sat at zero under the monster. The next line lifts it 60.
				skillObject.transform.SetParent(transform.parent, true);
				skillObject.transform.localPosition = skillObject.transform.localPosition + skillPositionOffset;
				skillObject.SetActive(true);
				StartCoroutine(UpdateSkillObject());
				break;
		}
	}

	/// <summary>
	/// スキル終了
	/// </summary>
	public override void FinishSkill()
	{

	}

	/// <summary>
	/// オブジェクト操作
	/// </summary>
	private IEnumerator UpdateSkillObject()
	{
		while (skillCount < skillTime)
		{
			//スキル中のダメージまたは標的がいない場合，スキルを止める
			if (isDamage || lockOnTarget == null)
			{
				// Damage or a missing target hides both effects and stops. No damage is dealt, and
				// base.FinishSkill is skipped.
				skillObject.transform.SetParent(transform, true);
				skillObject.transform.SetLocalPosition(Vector3.zero);
				skillObject.SetActive(false);
				skillObject2.transform.SetParent(transform, true);
				skillObject2.transform.SetLocalPosition(Vector3.zero);
				skillObject2.SetActive(false);
				yield break;
			}
			skillCount += Time.deltaTime;
			// Flies from 60 above the monster to 35 above the target's current position, so a
			// moving target is followed.
			skillObject.transform.SetLocalPosition(
				Vector3.Lerp(transform.localPosition + skillPositionOffset, lockOnTarget.transform.localPosition + Vector3.up * 35f, skillCount / skillTime));
			yield return null;
		}
		//対象が生き残っていれば
		if (lockOnTarget != null && !lockOnTarget.isDead)
		{
			// Damage goes only to the locked target, through SkillDamage rather than
			// SkillAttackInvoke. A target that died during the flight takes none.
			int _damage = lockOnTarget.SkillDamage(this);
			//与えたダメージ支払い
			if (isPlayer) { bm.SetDamage(_damage); }
		}
		// Both effects go back under this monster, hidden, before the base class ends the skill.
		skillObject.transform.SetParent(transform, true);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.SetActive(false);
		skillObject2.transform.SetParent(transform, true);
		skillObject2.transform.SetLocalPosition(Vector3.zero);
		skillObject2.SetActive(false);
		base.FinishSkill();
		yield break;
	}
	#endregion
	#region 攻撃
	/// <summary>
	/// 攻撃開始
	/// </summary>
	protected override void StartAttack()
	{
		base.StartAttack();
		// StartAttack must run before AttackAction, since the flight timer is reset here.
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
		// The start point is 30 ahead and 30 up, with the x offset mirrored by localScale.x.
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
				// Damage or a skill cancels the attack: the effect is hidden and no hit lands.
				attackObject.transform.SetParent(transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
				base.FinishAttack();
				yield break;
			}
			attackCount += Time.deltaTime;
			//ターゲット座標更新
			if (_targetPhase.target != null) { targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35f; }
			// Aims 35 above the target. If the target is gone, the last aim point is kept.
			attackObject.transform.SetLocalPosition(
				Vector3.Lerp(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x, attackPositionOffset.y, 0f), targetPos, attackCount / attackTime));
			yield return null;
		}
		//targetSetで攻撃時に敵が死んでいた場合，攻撃前のターゲットを再び登録
		targetPhase = _targetPhase;
		// The saved target is restored first, so the base hit lands on it.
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
		// Removes the two transforms AddSort added. The marker was never added.
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()));
	}
}
