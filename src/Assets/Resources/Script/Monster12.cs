/*
 * Builds a monster whose basic attack is a single projectile that flies from it to its target over
 * one second. Its skill places an effect on each living target on its own side and on itself, then
 * strikes three times. SetIndividualInfo creates the body, the attack object, a skill collider and
 * ten pooled skill objects, all parented under this monster and hidden; AddSort and RemoveSort add
 * and drop those same eleven transforms in the shared sort list. StartSkill filters the target
 * list before the base check, SkillAction lays out the effects, and a coroutine times the hits and
 * ends the skill. Attacks run through AttackAction and a coroutine that calls base.AttackAction
 * only when the flight completes without interruption.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

	public class Monster12 : MonsterBase
	{
		/// <summary>
		/// Pool of ten skill effects; SkillAction uses slots 0 to Count-1 for the targets and slot
		/// Count for the extra effect on this monster, and InvalidSkillObjects hides all ten.
		/// </summary>
		private GameObject[] skillObject = new GameObject [10];
		private GameObject attackObject;
		private float attackCount;
		private Vector3 targetPos;
		/// <summary>
		/// Captured in AttackAction and written back to targetPhase when the projectile lands, so
		/// the hit uses the phase seen at launch.
		/// </summary>
		private TargetPhase _targetPhase; // ターゲットを保持する

		private readonly float skillTime = 1.0f; // スキル時間
		private float attackTime { get { return 1.0f; } } // 攻撃待機時間

		/// <summary>
		/// Zero here, so the projectile starts at this monster's own position; x is multiplied by
		/// localScale.x, so a nonzero offset would mirror with the monster's facing.
		/// </summary>
		private Vector3 attackPositionOffset = new Vector3 (0.0f, 0.0f, 0.0f); // 攻撃オブジェクト生成オフセット
	//*************************************************
	// 個別情報を外で作る
	//*************************************************
		protected override void SetIndividualInfo(){
			// モンスター作成
			monsterObject = Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id));
			monsterObject.transform.SetParent (this.transform, false);
			monsterObject.transform.SetLocalPosition (Vector3.zero);
			// Animator処理作成
			ma = monsterObject.GetComponent<MonsterAnimation> ();
			ma.mb = this;
			ma.SetTrigger ("Walk");
			// 攻撃オブジェクト作成
			attackObject = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"));
			attackObject.transform.SetParent (this.transform, false);
			attackObject.transform.SetLocalPosition (Vector3.zero);
			attackObject.transform.SetLocalScale ((!isBoss) ? monsterScale : bossScale);
			attackObject.transform.SetLocalEulerAnglesY (0);
			attackObject.SetActive (false);

			// スキルあたり判定の作成
			skillColl = Instantiate (bm.skillColliders [2]);
			skillColl.transform.SetParent (this.transform, false);
			skillColl.transform.SetLocalPosition (Vector3.zero);
			// Width becomes skill.Range * 2 and height skill.Range, each times the prefab's own
			// scale; with Range 3 and a unit-scale prefab the collider is 6 by 3.
			skillColl.transform.SetLocalScale (new Vector3 (skill.Range * 2.0f * skillColl.transform.localScale.x, skill.Range * skillColl.transform.localScale.y, skillColl.transform.localScale.z));

			// スキルオブジェクト作成
			for (int i = 0, iMAX = skillObject.Length; i < iMAX; i++) {
				skillObject [i] = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
				skillObject [i].transform.SetParent (this.transform, false);
				skillObject [i].transform.SetLocalPosition (Vector3.zero);
				skillObject [i].transform.SetLocalScale ((!isBoss) ? monsterScale : bossScale);
				skillObject [i].transform.SetLocalEulerAnglesY (0);
				skillObject [i].SetActive (false);
			}
		}

	//***************
	// オブジェクト設定
	//***************
		// Unityの子オブジェクトのソートリストを登録
		protected override void AddSort(){
			ssibp.sortTrasforms.Add (attackObject.GetComponent <RectTransform> ());

			for (int i = 0, iMAX = skillObject.Length; i < iMAX; i++) {
				ssibp.sortTrasforms.Add (skillObject [i].GetComponent <RectTransform> ());
			}			
		}

	//***************
	// スキル攻撃処理
	//***************
		public override bool StartSkill(){
			// Runs before base.StartSkill, so the list is already narrowed even when the base call
			// returns false.
			SetSkillTarget ();

			if (!base.StartSkill ()) {
				return false;
			}

			return true;
		}

		// 味方および自分を対象に設定
		private void SetSkillTarget(){
			// Keeps targets on this monster's side (same isPlayer) and appends this monster if
			// absent, so the list is never empty; the old list is cleared before the field is
			// pointed at the new one.
			List <MonsterBase> list = new List <MonsterBase> ();
			for (int i = 0, iMAX = skillTargetList.Count; i < iMAX; i++) {
				if (isPlayer == skillTargetList [i].isPlayer) {
					list.Add (skillTargetList [i]);
				}
			}
			if (!list.Contains (this)) {
				list.Add (this);
			}
			skillTargetList.Clear ();
			skillTargetList = list;
		}

		public override void SkillAction(){
			// Dead targets are skipped but keep their slot, so slot i always belongs to target i;
			// each effect is placed at the target's position in the shared parent and then
			// reparented to the target with its world position kept, so it follows that target.
			for (int i = 0, iMAX = skillTargetList.Count; i < iMAX; i++) {
				if (!skillTargetList [i].isDead) {
					if (isPlayer == skillTargetList [i].isPlayer) {
						skillObject [i].transform.SetParent (this.transform.parent, true);
						skillObject [i].transform.SetLocalPosition (skillTargetList [i].transform.localPosition);
						skillObject [i].SetActive (true);

						// 対象に追従させる
						skillObject [i].transform.SetParent (skillTargetList [i].transform, true);
					}
				}
			}
			// Slot Count, one past the last target, is placed on this monster and parented back to
			// it, so it moves with the caster.
			skillObject [skillTargetList.Count].transform.SetParent (this.transform.parent, true);
			skillObject [skillTargetList.Count].transform.SetLocalPosition (this.transform.localPosition);
			skillObject [skillTargetList.Count].SetActive (true);
			skillObject [skillTargetList.Count].transform.SetParent (this.transform, true);

			StartCoroutine (UpdateSkillAttackObject ());
		}

		// スキルオブジェクト動作中
		private IEnumerator UpdateSkillAttackObject(){

			// Hits land twice on the first frame (before the loop, and on its first pass because
			// waitCount is 0, which is below 0.5) and once more after skillTime; skillAttackIdx
			// advances after each of the first two, so the final hit reuses the index left by the
			// second.
			float waitMax = skillTime; // スキルオブジェクトの時間
			SkillAttackInvoke ();
			skillAttackIdx++;
			bool invokeFlag = true;
			float waitCount = 0.0f;

			while (waitCount < waitMax) {
				// 攻撃を受けて止まる
				if (isDamage) {
					InvalidSkillObjects ();
					yield break;
				}

				if (waitCount < (waitMax / 2.0f)) {
					if (invokeFlag) {
						invokeFlag = false;
						SkillAttackInvoke ();
						skillAttackIdx++;
					}
				}
				waitCount += Time.deltaTime;

				yield return null;
			}

			SkillAttackInvoke ();
			// The public FinishSkill override is empty, so this direct base call is where this
			// class finishes the skill.
			base.FinishSkill ();
			InvalidSkillObjects ();

			yield break;
		}

		// スキルオブジェクトを無効
		private void InvalidSkillObjects(){
			for (int i = 0, iMAX = skillObject.Length; i < iMAX; i++) {
				skillObject [i].transform.SetParent (this.transform, true);
				skillObject [i].transform.SetLocalPosition (Vector3.zero);
				skillObject [i].SetActive (false);
			}
		}

		/// <summary>
		/// Left empty; finishing happens in UpdateSkillAttackObject through base.FinishSkill.
		/// </summary>
		public override void FinishSkill(){		}

	//***************
	// 攻撃処理
	//***************
		protected override void StartAttack(){
			base.StartAttack ();

			// attackCount is reset here rather than in AttackAction; UpdateAttackObject counts it
			// up to attackTime.
			attackCount = 0.0f;
		}
		public override void AttackAction(){
			// Detached to the monster's parent with its world position kept, so the projectile
			// stays put on the field instead of moving with the monster.
			attackObject.transform.SetParent (this.transform.parent, true);
			attackObject.transform.SetLocalPosition (this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y, 0.0f));
			attackObject.SetActive (true);
			_targetPhase = targetPhase;
			StartCoroutine (UpdateAttackObject ());
		}
		private IEnumerator UpdateAttackObject(){

			// Each frame lerps from the start point to targetPos by attackCount / attackTime; with
			// attackTime 1 and 0.25 s elapsed, the projectile is a quarter of the way there. If
			// the target becomes null, targetPos keeps its last value and the flight ends there.
			while (attackCount < attackTime) {
				// 攻撃オブジェクトロスト
				if (isDamage || isSkill) {
					attackObject.transform.SetParent (this.transform, true);
					attackObject.transform.SetLocalPosition (Vector3.zero);
					attackObject.SetActive (false);
					base.FinishAttack ();
					yield break;
				}

				attackCount += Time.deltaTime;

				if (_targetPhase.target != null) {
					targetPos = _targetPhase.target.transform.localPosition;
				}
				attackObject.transform.SetLocalPosition (Vector3.Lerp (this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y, 0.0f), targetPos, attackCount / attackTime));
				yield return null;
			}

			// Restores the phase captured at launch before base.AttackAction, then finishes the
			// attack and returns the projectile to this monster, hidden.
			targetPhase = _targetPhase;
			base.AttackAction ();
			base.FinishAttack ();

			// 親を戻す
			attackObject.transform.SetParent (this.transform, true);
			attackObject.transform.SetLocalPosition (Vector3.zero);
			attackObject.SetActive (false);
		}

		public override void FinishAttack(){	}

	//***************
	// オブジェクト解除
	//***************
		// Unityの子オブジェクトのソートリストを削除
		protected override void RemoveSort(){
			// Removes each transform that AddSort added, one entry per object.
			ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(attackObject.GetComponent <RectTransform> ()));

			for (int i = 0, iMAX = skillObject.Length; i < iMAX; i++) {
				ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(skillObject [i].GetComponent <RectTransform> ()));
			}
		}
}
