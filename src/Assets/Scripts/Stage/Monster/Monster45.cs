/*
 * The skill locks onto the living opposing monster with the highest Atk + Matk among its skill
 * targets, leaps to it over 0.35 s from step 1, and deals one skill hit at step 2. The leap runs
 * inside the per-frame UpdateSkill override, driven by the jumping flag and jumpTime that
 * SkillAction sets.
 */
using UnityEngine;

/// <summary>
/// 口コミの達人
/// </summary>
public class Monster45 : MonsterBase
{
	/// <summary>
	/// ジャンプ中
	/// </summary>
	private bool jumping;
	/// <summary>
	/// 移動時間
	/// </summary>
	private float jumpTime;
	/// <summary>
	/// 最大移動時間
	/// </summary>
	private const float jumpTimeMax = 0.35f;
	/// <summary>
	/// ロックオンターゲット
	/// </summary>
	private MonsterBase lockOnTarget;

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
		// Keeps the prefab's collider scale but multiplies x by 11 and y by 5.5.
		skillColl.transform.SetLocalScale(new Vector3(skillColl.transform.localScale.x * 11,
			skillColl.transform.localScale.y * 5.5f,
			skillColl.transform.localScale.z));
	}
	public override bool StartSkill()
	{
		// スキル対象者の選択
		SetSkillTarget();

		if (!base.StartSkill())	return false;
		// The start is refused when no living opposing target exists.
		if (lockOnTarget == null)	return false;

		jumping = false;

		return true;
	}
	private void SetSkillTarget()
	{
		// ロックオン対象の初期化
		lockOnTarget = null;

		// 距離系の設定
		int idx = -1;
		// Starting at -1 lets any target with a non-negative sum win, and strict < keeps the
		// earlier one on ties: sums 40, 45, 45 pick the second.
		int maxVal = -1;

		// 対象の中から攻撃力と魔法攻撃力の合計が最も高い敵を探す
		for (int i=0; skillTargetList.Count>i; ++i) {
			// 敵側のみ対象 / 生存状態を確認
			if (isPlayer != skillTargetList[i].isPlayer && maxVal<(skillTargetList[i].status.Atk + skillTargetList[i].status.Matk) && !skillTargetList[i].isDead) {
				idx = i;
				maxVal = skillTargetList[i].status.Atk + skillTargetList[i].status.Matk;
			}
		}
		// 対象がいたらロックオンしてむきをきめる
		if (idx>=0) {
			lockOnTarget = skillTargetList[idx];
			Vector3 direction = Vector3.Normalize(lockOnTarget.transform.localPosition - transform.localPosition);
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
			jumpTime = 0f;
			jumping = true;
			break;
		case 2:// 攻撃
			jumping = false;

			// 生存していればダメージを与える
			if(lockOnTarget != null && !lockOnTarget.isDead) {
				// Damage comes from the target's SkillDamage. Only player-side monsters pass it on
				// to bm.SetDamage, and skillAttackIdx advances only when the hit is dealt.
				int skillDamage = lockOnTarget.SkillDamage(this);
				skillAttackIdx++;
				if (isPlayer) bm.SetDamage(skillDamage);
			}
			break;
		}
	}
	/// <summary>
	/// スキル稼働
	/// </summary>
	protected override void UpdateSkill()
	{
		base.UpdateSkill();
		// 移動
		if (jumping && lockOnTarget != null && !lockOnTarget.isDead) {
			// t = jumpTime / 0.35 from the current position reaches the target by 0.35 s, where
			// Lerp clamps t to 1, and it keeps snapping onto it until step 2 clears jumping.
			transform.SetLocalPosition(Vector3.Lerp(transform.localPosition, lockOnTarget.transform.localPosition, jumpTime/jumpTimeMax));
			jumpTime += Time.deltaTime;
		}
		else	jumping = false;
	}
}
