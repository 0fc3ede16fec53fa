/*
 * The skill picks the opposing monster whose distance is closest to an average of in-range
 * distances, turns toward it and leaps to it at step 1. It applies skill attacks at steps 2 and 3
 * and shows a ground effect for 0.45 s at step 3. FinishSkill is emptied, so the skill ends only
 * when UpdateSkillObject completes and calls base.FinishSkill. The jumping flag links SkillAction
 * with the JumpingMove coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 貧乏神
/// </summary>
public class Monster43 : MonsterBase
{
	/// <summary>
	/// ロックオンターゲット
	/// </summary>
	private Transform lockOnTarget;
	/// <summary>
	/// スキルオブジェクト
	/// </summary>
	private GameObject[] skillObject;
	/// <summary>
	/// ジャンプ中
	/// </summary>
	private bool jumping;
	/// <summary>
	/// スキルの使用時間
	/// </summary>
	private float skillTime = 0.45f;
	/// <summary>
	/// スキルオブジェクトの生成数
	/// </summary>
	private int skillObjectNum { get { return 1; } }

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

		// スキル用のコライダー生成
		skillColl = Instantiate(bm.skillColliders[2]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// The collider's x scale follows skill.Range.
		skillColl.transform.SetLocalScaleX(skill.Range);

		// モンスタースキルオブジェクト
		skillObject = new GameObject[skillObjectNum];
		for (int i=0; skillObjectNum>i; i++) {
			skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
			skillObject[i].transform.SetParent(transform, false);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].transform.SetLocalScale(1);
			skillObject[i].transform.SetLocalEulerAnglesY(0);
			skillObject[i].SetActive(false);
		}
	}
	protected override void AddSort()
	{
		for (int i=0; skillObjectNum>i; i++) {
			ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
		}
	}
	public override bool StartSkill()
	{
		// スキル対象者の選択
		SetSkillTarget();

		if (!base.StartSkill())	return false;

		// jumping is reset so JumpingMove only runs once step 1 sets it.
		jumping = false;
		// This replaces the transform SetSkillTarget chose with the first entry of
		// skillTargetList; the two match only when that monster is first in the list.
		lockOnTarget = skillTargetList[0].transform;

		return true;
	}
	/// <summary>
	/// スキルの対象者を設定
	/// </summary>
	private void SetSkillTarget()
	{
		// 距離系の設定
		int idx = -1;
		float maxVal = 999999f;
		// Only candidates nearer than skill.Range * 300 count; Range 2 gives 600 units.
		float range = skill.Range * 300f;

		// ロックオン対象の初期化
		lockOnTarget = null;

		// 候補のリスト
		List<MonsterBase> nextTargetCandidateL = new List<MonsterBase>();

		// プレイヤーサイドの場合はエネミーが候補
		if (isPlayer) {
			// Enemy candidates need a group in battle and not destroyed, and must be active,
			// alive, at or below bm.Wall in x, and not bm.exdemptEnemy.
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

		// 平均を産出する
		float totalDistance = 0;
		float avgDistance = 0;
		for (int i=0; nextTargetCandidateL.Count>i; i++) {
			// 距離を測る
			float len = Vector3.Distance(transform.localPosition, nextTargetCandidateL[i].transform.localPosition);
			// 範囲内に存在すれば平均の計算に入れる
			if (len<range)	totalDistance += len;
		}
		// Only in-range distances are summed, but the sum is divided by every candidate: distances
		// 100, 200, 900 with range 600 give 300 / 3 = 100. With no candidates, 0/0 is NaN, NaN > 0
		// is false, and the next loop is skipped.
		avgDistance = totalDistance / nextTargetCandidateL.Count;

		// 平均距離に近いキャラを選択
		for (int i=0; nextTargetCandidateL.Count>i && avgDistance > 0; i++) {
			// 距離を測る
			float len = Vector3.Distance(transform.localPosition, nextTargetCandidateL[i].transform.localPosition);
			// 平均値への差分を測定
			float dif = (float)Mathf.Abs(len - avgDistance);
			// 範囲内かつ差分が平均に一番近ければ対象を更新
			if (len<range && dif < maxVal) {
				// The in-range candidate nearest the average wins; the example above picks the
				// 100-unit one (difference 0), and strict < keeps the earlier one on ties.
				idx = i;
				maxVal = dif;
			}
		}

		// 範囲内にいれば攻撃キャラとして登録
		if (idx>=0) {
			// Adding only when absent keeps the target in skillTargetList once.
			if (!skillTargetList.Contains(nextTargetCandidateL[idx]))
				skillTargetList.Add(nextTargetCandidateL[idx]);
			lockOnTarget = nextTargetCandidateL[idx].transform;
			Vector3 direction = Vector3.Normalize(lockOnTarget.transform.localPosition - transform.localPosition);
			// Only the sign of x is used to face the target, and scaling by Spd * deltaTime keeps
			// that sign when the product is positive.
			direction *= status.Spd * Time.deltaTime;
			SetDirection((direction.x>0));
		}
	}
	public override void SkillAction()
	{
		// スキルモーションを行う
		base.SkillAction();
		switch(skillActionIdx) {
		case 1:// ターゲットに近づく
			// Step 1 starts the leap, and step 2 clears jumping, which ends JumpingMove at its
			// next check.
			jumping = true;
			StartCoroutine(JumpingMove());
			break;
		case 2:// 攻撃
			jumping = false;
			SkillAttackInvoke();
			skillAttackIdx++;
			break;
		case 3:
			for (int i=0; skillObjectNum>i; i++) {
				// Y is set to -20 while the object is still this monster's child. It is then
				// reparented with its world position kept, so it stays where it appeared.
				skillObject[i].transform.SetLocalPositionY(-20);
				skillObject[i].transform.SetParent(transform.parent, true);
				skillObject[i].SetActive(true);
			}
			StartCoroutine(UpdateSkillObject());
			SkillAttackInvoke();
			skillAttackIdx++;
			break;
		}
	}
	/// <summary>
	/// ジャンプ中の移動
	/// </summary>
	private IEnumerator JumpingMove()
	{
		float jumpTime = 0f;
		float jumpTimeMax = 1.0f;
		// The leap runs for at most 1 s and stops early when step 2 clears jumping or the target
		// Transform is null or destroyed (Unity's object bool check).
		while(jumpTime < jumpTimeMax && jumping && lockOnTarget)
		{
			// ダメージを受けたら終了
			if (isDamage) {
				jumping = false;
				yield break;
			}

			// Lerps from the current position with t = jumpTime / 1 s, so t 0.5 covers half of the
			// gap left that frame.
			transform.SetLocalPosition(Vector3.Lerp(transform.localPosition, lockOnTarget.localPosition, jumpTime/jumpTimeMax));
			jumpTime += Time.deltaTime;
			yield return null;
		}
	}
	/// <summary>
	/// スキルオブジェクトのアップデート
	/// </summary>
	private IEnumerator UpdateSkillObject()
	{
		float skillCount = 0;
		// Damage hides the effect and returns without base.FinishSkill; only the full 0.45 s path
		// reaches it.
		while(skillCount < skillTime)
		{
			// ダメージを受けたら攻撃演出をキャンセル
			if (isDamage) {
				// 攻撃オブジェクト非表示
				for (int i=0, iMax=skillObjectNum; i<iMax; i++) {
					skillObject[i].transform.SetParent(transform, true);
					skillObject[i].transform.SetLocalPosition(Vector3.zero);
					skillObject[i].SetActive(false);
				}
				yield break;
			}

			// 経過時間
			skillCount += Time.deltaTime;
			yield return null;
		}

		// 攻撃オブジェクト非表示
		for (int i=0, iMax=skillObjectNum; i<iMax; i++) {
			skillObject[i].transform.SetParent(transform, true);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].SetActive(false);
		}
		base.FinishSkill();
	}
	/// <summary>
	/// Empty, so the skill is finished only by UpdateSkillObject after the effect runs its full
	/// time.
	/// </summary>
	public override void FinishSkill() {}
	protected override void RemoveSort()
	{
		for (int i=0; skillObjectNum>i; i++) {
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
		}
	}
}
