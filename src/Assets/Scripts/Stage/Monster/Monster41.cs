/*
 * Throws an attack effect from a point beside this monster toward its target, and the base attack
 * runs only when the effect arrives. The skill locks onto the nearest valid opposing monster and
 * glides toward it each frame. At skill step 1 the monster makes itself the battle manager's
 * current target and invokes the skill on itself, then releases that target at step 2. The moving
 * and diving flags are shared by StartSkill, SkillAction, the coroutines, StartDamage and
 * FinishSkill, so whichever path ends the skill also stops the glide and releases the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 水着ヤイチマン
/// </summary>
public class Monster41 : MonsterBase
{
	/// <summary>
	/// 攻撃演出時間
	/// </summary>
	private float attackTime { get { return 0.5f; } }
	/// <summary>
	/// ロックオンターゲット
	/// </summary>
	private MonsterBase lockOnTarget;
	/// <summary>
	/// 攻撃オブジェクト
	/// </summary>
	private GameObject attackObject;
	/// <summary>
	/// 攻撃存在時間カウント
	/// </summary>
	private float attackCount;
	/// <summary>
	/// ターゲットポジション
	/// </summary>
	private Vector3 targetPos;
	/// <summary>
	/// 攻撃オブジェクトのオフセット
	/// </summary>
	private Vector3 attackPositionOffset = new Vector3(50f, 30f, 0f);
	/// <summary>
	/// ターゲット
	/// </summary>
	private MonsterBase.TargetPhase _targetPhase;
	/// <summary>
	/// 移動中かどうか
	/// </summary>
	private bool moving;
	/// <summary>
	/// ダイビングスキル中
	/// </summary>
	private bool diving;
	/// <summary>
	/// スキルオブジェクト
	/// </summary>
	private GameObject[] skillObject = new GameObject[0];

	/// <summary>
	/// Builds the body, the hidden attack effect and the hidden skill collider under this
	/// transform; each starts at local zero and is shown later by AttackAction or SkillAction.
	/// </summary>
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
		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		skillColl.SetActive(false);

		// モンスタースキルオブジェクト
		for (int i=0; i < skillObject.Length; ++i)
		{
			skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
			skillObject[i].transform.SetParent(transform, false);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].transform.SetLocalScale(isBoss ? bossScale : monsterScale);
			skillObject[i].transform.SetLocalEulerAnglesY(0);
			skillObject[i].SetActive(false);
		}
	}
	protected override void AddSort()
	{
		// RemoveSort looks this RectTransform up with IndexOf, so it must stay paired with this
		// Add.
		ssibp.sortTrasforms.Add(attackObject.GetComponent<RectTransform>());
	}
	public override bool StartSkill()
	{
		// Clearing moving first makes a glide coroutine left over from an earlier skill exit at
		// its next loop check.
		moving = false;

		// スキル対象者の選択
		SetSkillTarget();

		if (!base.StartSkill())	return false;
		// With no valid opposing monster the start is refused, even though base.StartSkill has
		// already returned true.
		if (lockOnTarget == null)	return false;

		// targetPos records where the target stood at start; the glide itself follows the target's
		// live position.
		targetPos = lockOnTarget.transform.localPosition;
		moving = true;

		StartCoroutine(SkillAttackMove());

		return true;
	}
	/// <summary>
	/// スキルの対象者を設定
	/// </summary>
	private void SetSkillTarget()
	{
		// 対象を初期化
		skillTargetList.Clear();

		// 対象にスキル発動者を登録
		skillTargetList.Add(this);

		// スキル発動者に最も近い生存者を検索
		int idx = -1;
		// maxVal holds the shortest distance found so far, and the large start value lets the
		// first living candidate win.
		float maxVal = 999999f;
		lockOnTarget = null;

		// 候補のリスト
		List<MonsterBase> nextTargetCandidateL = new List<MonsterBase>();

		// プレイヤーサイドの場合はエネミーが候補
		if (isPlayer) {
			// An enemy is a candidate only if its group is in battle and not destroyed, and it is
			// active and alive, stands at or below bm.Wall in x, and is not bm.exdemptEnemy.
			List<BattleManagerBase.MonsterGroup> enemyMGL = bm.EnemyList;
			for (int i=0; enemyMGL.Count>i; i++) {
				// 戦闘しているか、壊滅していないか
				if (!enemyMGL[i].isBattle || enemyMGL[i].isDestruction)	continue;

				for (int j=0; j<enemyMGL[i].monsters.Length; j++) {
					if (enemyMGL[i].monsters[j].gameObject.activeSelf) {
						// 生存している、壁の内側にいる、除外対象ではない
						if (!enemyMGL[i].monsters[j].isDead && bm.Wall >= enemyMGL[i].monsters[j].transform.localPosition.x &&
							enemyMGL[i].monsters[j] != bm.exdemptEnemy)
						{
							nextTargetCandidateL.Add(enemyMGL[i].monsters[j]);
						}
					}
				}
			}
		}
		// エネミーサイドの場合はプレイヤーが候補
		else	nextTargetCandidateL.AddRange(bm.PlayerMonster);

		// 距離が近いものを取得
		for (int i=0; nextTargetCandidateL.Count>i; i++) {
			// 距離を測る
			float len = Vector3.Distance(transform.localPosition, nextTargetCandidateL[i].transform.localPosition);
			// Player-side candidates were added without a death check, so dead ones are dropped
			// here. Strict < keeps the earlier candidate on ties: distances 80, 50, 50 give idx 1.
			if (len<maxVal && !nextTargetCandidateL[i].isDead) {
				// 対象を更新
				idx = i;
				maxVal = len;
			}
		}

		// 存在すればターゲットに登録
		if (idx>=0)	lockOnTarget = nextTargetCandidateL[idx];
	}
	public override void SkillAction()
	{
		// スキルモーションを行う
		base.SkillAction();

		switch(skillActionIdx) {
		// Step 1 registers this monster as bm's target for its own side. It narrows the skill
		// targets to itself so SkillAttackInvoke applies here, and clearing moving ends the glide.
		case 1:// 潜る前のスキル演出
			// スキル対象をターゲットにする
			if (isPlayer)	bm.targetPlayer = this;
			else			bm.SetTargetEnemy(this);

			// diving records that bm still points at this monster, so StartDamage or FinishSkill
			// can release it if the skill is cut short.
			diving = true;

			// スキルの対象
			skillTargetList.Clear();
			skillTargetList.Add(this);

			// スキルすぐに実行
			SkillAttackInvoke();

			moving = false;
			break;
		// Step 2 releases the slot only if bm still points at this monster, which leaves another
		// monster that took it alone.
		case 2:// 潜ったあとのスキル演出
			if (isPlayer) {
				if (bm.targetPlayer == this)	bm.targetPlayer = null;
			}
			else if (bm.targetEnemy == this)
				bm.targetEnemy = null;

			diving = false;
			break;
		}
	}
	/// <summary>
	/// ダイビングスキルの移動
	/// </summary>
	/// <returns></returns>
	private IEnumerator SkillAttackMove()
	{
		// The loop ends when moving is cleared (by step 1, FinishSkill or a new StartSkill), or
		// early on damage, a lost target or the skill ending.
		while(moving) {
			// ターゲットが存在しなければ終了
			if (isDamage || lockOnTarget == null || !isSkill) {
				// スキル処理を終了
				yield break;
			}

			// Factor deltaTime*5 closes a fixed share of the remaining world-space gap each frame,
			// about 8% at 60 fps (5/60), so the approach slows near the target.
			transform.position = Vector3.Lerp(
				transform.position,
				lockOnTarget.transform.position,
				Time.deltaTime * 5f);

			yield return null;
		}
		yield break;
	}
	/// <summary>
	/// スキルオブジェクトを削除する
	/// </summary>
	private void InvalidSkillObjects()
	{
		for (int i=0; i<skillObject.Length; ++i) {
			// Reparenting with world position kept, then zeroing the local position, snaps each
			// object back onto this monster before it is hidden.
			skillObject[i].transform.SetParent(transform, true);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].SetActive(false);
		}
	}
	protected override void StartDamage()
	{
		// スキル中にダメージを受けた場合
		if (diving) {
			// ターゲットを解除
			if (isPlayer) {
				// While diving, bm may still point at this monster, so damage frees that slot
				// before the base damage handling runs.
				if (bm.targetPlayer == this)	bm.targetPlayer = null;
			}
			else if (bm.targetEnemy == this)
				bm.targetEnemy = null;
		}

		base.StartDamage();
	}
	public override void FinishSkill()
	{
		base.FinishSkill();

		// スキルオブジェクトを削除する
		InvalidSkillObjects();

		// Stops the glide coroutine on its next frame.
		moving = false;

		// スキル中にスキル終了した場合
		if (diving) {
			// ターゲットを解除
			if (isPlayer) {
				if (bm.targetPlayer == this)	bm.targetPlayer = null;
			}
			else if (bm.targetEnemy == this)
				bm.targetEnemy = null;
		}

		// スキルのロックオンをリセット
		diving = false;
	}

	protected override void StartAttack()
	{
		base.StartAttack();
		// 攻撃演出開始
		attackCount = 0;
		// Snapshot of targetPhase at attack start; UpdateAttackObject aims at it and writes it
		// back before base.AttackAction.
		_targetPhase = targetPhase;
	}
	/// <summary>
	/// 攻撃時演出
	/// </summary>
	public override void AttackAction()
	{
		// 攻撃オブジェクト表示
		attackObject.transform.SetParent(transform.parent, true);
		// The effect is reparented to this monster's parent so this local position shares its
		// space. The x offset is multiplied by localScale.x, so at scale -1 it starts 50 units to
		// the other side.
		attackObject.transform.SetLocalPosition(transform.localPosition + new Vector3(
			attackPositionOffset.x * transform.localScale.x,
			attackPositionOffset.y,
			0f));
		attackObject.SetActive(true);
		StartCoroutine (UpdateAttackObject());
	}
	/// <summary>
	/// 攻撃オブジェクトの更新処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateAttackObject()
	{
		// Over attackTime (0.5 s) the effect moves from the launch point to 35 units above the
		// target; at attackCount 0.25 it is halfway.
		while(attackCount < attackTime)
		{
			// ダメージを受けたら攻撃演出をキャンセル
			if (isDamage || isSkill) {
				// 攻撃オブジェクト非表示
				attackObject.transform.SetParent(transform, true);
				attackObject.transform.SetLocalPosition(Vector3.zero);
				attackObject.SetActive(false);
				// A cancelled flight calls base.FinishAttack without ever reaching
				// base.AttackAction.
				base.FinishAttack();
				yield break;
			}

			// 経過時間
			attackCount += Time.deltaTime;
			// With no target in the snapshot, targetPos keeps its last value, which may come from
			// StartSkill or an earlier attack.
			if (_targetPhase.target!=null) {
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35f;
			}
			// ターゲットに向かって移動
			attackObject.transform.SetLocalPosition(Vector3.Lerp(
				transform.localPosition + new Vector3(
					attackPositionOffset.x * transform.localScale.x,
					attackPositionOffset.y,
					0f),
				targetPos,
				attackCount / attackTime));

			yield return null;
		}
		// On arrival the snapshot is restored, then the base attack action and finish run in that
		// order before the effect is hidden.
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
	/// Empty, so virtual calls to FinishAttack do nothing; the attack finishes only through the
	/// base.FinishAttack calls in UpdateAttackObject.
	/// </summary>
	public override void FinishAttack() {}

	protected override void RemoveSort()
	{
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attackObject.GetComponent<RectTransform>()));
	}
}
