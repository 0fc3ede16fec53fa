/*
 * Builds a ranged monster whose attack is a projectile that flies from a point ahead of it to 35
 * units above its target over one second. Its skill is a single effect placed ahead of it that
 * strikes enemies six times. SetIndividualInfo creates the body and one attack object and one
 * skill object under this monster, plus a polygon skill collider shifted forward by skill.Range.
 * StartSkill narrows targets to the opposing side, and SkillAction moves the effect out and starts
 * a timed coroutine that invokes each hit and then finishes the skill. The attack target is
 * captured in StartAttack and restored when the projectile lands.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

	public class Monster13 : MonsterBase
	{
		private GameObject skillObject;
		private GameObject attackObject;
		private float attackCount;
		private Vector3 targetPos;
		private TargetPhase _targetPhase; // ターゲットを保持する

		/// <summary>
		/// Used only as the loop bound in AddSort and RemoveSort, which add and remove the single
		/// skill transform once each.
		/// </summary>
		private int skillObjectNum{ get { return 1;} } // スキルオブジェクト数
		private float attackTime { get { return  1.0f; } } // 攻撃待機時間

		/// <summary>
		/// Launch point 60 units ahead (mirrored by localScale.x) and 25 units up from this
		/// monster.
		/// </summary>
		private Vector3 attackPositionOffset = new Vector3 (60.0f, 25.0f, 0.0f); // 攻撃オブジェクト生成オフセット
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
			skillColl = Instantiate (bm.skillColliders [7]);
			skillColl.transform.SetParent (this.transform, false);
			skillColl.transform.SetLocalPosition (Vector3.zero);
			// Shifts the collider forward by skill.Range in its own units instead of scaling it.
			skillColl.GetComponent <PolygonCollider2D> ().offset = new Vector2 (skill.Range, 0.0f);

			// スキルオブジェクト作成
			skillObject = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
			skillObject.transform.SetParent (this.transform, false);
			skillObject.transform.SetLocalPosition (Vector3.zero);
			skillObject.transform.SetLocalScale ((!isBoss) ? monsterScale : bossScale);
			skillObject.transform.SetLocalEulerAnglesY (0);
			skillObject.SetActive (false);
		}

	//***************
	// オブジェクト設定
	//***************
		// Unityの子オブジェクトのソートリストを登録
		protected override void AddSort(){
			ssibp.sortTrasforms.Add (attackObject.GetComponent <RectTransform> ());

			for (int i = 0, iMAX = skillObjectNum; i < iMAX; i++) {
				ssibp.sortTrasforms.Add (skillObject.GetComponent <RectTransform> ());
			}
		}

	//***************
	// スキル攻撃処理
	//***************
		public override bool StartSkill(){
			SetSkillTarget ();

			if (!base.StartSkill ()) {
				return false;
			}

			return true;
		}

		// 敵を対象に設定
		private void SetSkillTarget(){
			// Keeps only targets on the other side (a different isPlayer), so the list may end up
			// empty.
			List <MonsterBase> list = new List <MonsterBase> ();
			for (int i = 0, iMAX = skillTargetList.Count; i < iMAX; i++) {
				if (isPlayer != skillTargetList [i].isPlayer) {
					list.Add (skillTargetList [i]);
				}
			}
			skillTargetList.Clear ();
			skillTargetList = list;
		}

		public override void SkillAction(){
			// Reparented to the field with its world position kept, starting from this monster's
			// position because the object sits at local zero. It is then pushed 3 down and
			// skill.Range * 120 along x times localScale.x; with Range 2 and scale.x -1 the effect
			// lands 240 units to the left. Its scale is then reset to one.
			skillObject.transform.SetParent (this.transform.parent, true);
			skillObject.transform.localPosition = skillObject.transform.localPosition + (Vector3.up * -3.0f) + (Vector3.right * skill.Range * 120.0f * this.transform.localScale.x);
			skillObject.transform.localScale = Vector3.one;
			skillObject.SetActive (true);
			StartCoroutine (UpdateSkillObject ());
		}

		// スキルオブジェクト動作中
		private IEnumerator UpdateSkillObject(){
			// Six rounds of 0.18 s each, about 1.08 s in total; one hit is invoked at the end of
			// each round, with skillAttackIdx advanced after it.
			for (int i = 0, iMAX = 6; i < iMAX; i++) {
				float waitMax = 0.18f;
				float waitCount = 0.0f;
				while (waitCount < waitMax) {
					// 攻撃を受けて止まる
					if (isDamage) {
						skillObject.transform.SetParent (this.transform, true);
						skillObject.transform.SetLocalPosition (Vector3.zero);
						skillObject.SetActive (false);
						yield break;
					}

					waitCount += Time.deltaTime;

					yield return null;
				}
				SkillAttackInvoke ();
				skillAttackIdx++;
			}
			// 親を戻す
			skillObject.transform.SetParent (this.transform, true);
			skillObject.transform.SetLocalPosition (Vector3.zero);
			skillObject.SetActive (false);

			// Skill completion is reported here, because the public FinishSkill override is empty.
			base.FinishSkill ();
		}

		public override void FinishSkill(){		}

	//***************
	// 攻撃処理
	//***************
		protected override void StartAttack(){
			base.StartAttack ();

			attackCount = 0.0f;
			// Captured at attack start, not in AttackAction, and written back before
			// base.AttackAction when the projectile lands.
			_targetPhase = targetPhase;
		}
		public override void AttackAction(){
			attackObject.transform.SetParent (this.transform.parent, true);
			attackObject.transform.SetLocalPosition (this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y, 0.0f));
			attackObject.SetActive (true);
			StartCoroutine (UpdateAttackObject ());
		}
		private IEnumerator UpdateAttackObject(){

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
					// Aims 35 units above the target's position; if the target is null, the last
					// targetPos is reused.
					targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 35.0f;
				}
				// The lerp fraction attackCount / attackTime runs from 0 to 1 over one second, and
				// the start point is recomputed each frame from this monster's current position.
				attackObject.transform.SetLocalPosition (Vector3.Lerp (this.transform.localPosition + new Vector3(attackPositionOffset.x * this.transform.localScale.x, attackPositionOffset.y, 0.0f), targetPos, attackCount / attackTime));

				yield return null;
			}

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
			ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(attackObject.GetComponent <RectTransform> ()));

			for (int i = 0, iMAX = skillObjectNum; i < iMAX; i++) {
				ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(skillObject.GetComponent <RectTransform> ()));
			}
		}
}
