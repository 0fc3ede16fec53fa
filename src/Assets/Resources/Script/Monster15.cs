/*
 * Builds a monster whose attack lands in three steps. Successive AttackAction calls place three
 * pooled attack objects one third, two thirds and all the way along the line from the monster to
 * its target. The third call invokes base.AttackAction and starts a one-second timer that hides
 * all three. StartAttack resets the step counter and captures the target phase; the timer also
 * clears the objects early if the monster is hit or starts a skill. The skill uses a scaled
 * collider, narrows targets to the opposing side, and invokes a hit when the base class's
 * skillActionIdx is 1 or 2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

	public class Monster15 : MonsterBase
	{	 
		/// <summary>
		/// Pool sized to createAttackObjeMax; attackIdx picks the slot used by the next
		/// AttackAction call.
		/// </summary>
		private GameObject[] attackObject = new GameObject[3];
		private Vector3 targetPos;
		private int attackIdx;
		private TargetPhase _targetPhase; // ターゲットを保持する

		private readonly int createAttackObjeMax = 3; // オブジェクトの生成数
		/// <summary>
		/// Applied to both the start point and the target point, so the whole line sits 18 units
		/// lower.
		/// </summary>
		private Vector3 attackObjeOffset = new Vector3 (0.0f, -18.0f, 0.0f); // オブジェクトの生成オフセット
		private readonly float attackTime = 1.0f; // 攻撃待機時間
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
			for (int i = 0, iMAX = createAttackObjeMax; i < iMAX; i++) {
				attackObject [i] = Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Attack"));
				attackObject [i].transform.SetParent (this.transform, false);
				attackObject [i].transform.SetLocalPosition (Vector3.zero);
				attackObject [i].transform.SetLocalScale ((!isBoss) ? monsterScale : bossScale);
				attackObject [i].transform.SetLocalEulerAnglesY (0);
				attackObject [i].SetActive (false);
			}

			// スキルあたり判定の作成
			skillColl = Instantiate (bm.skillColliders [2]);
			skillColl.transform.SetParent (this.transform, false);
			skillColl.transform.SetLocalPosition (Vector3.zero);
			// Width becomes 2 * skill.Range and height skill.Range, each times the prefab's own
			// scale.
			skillColl.transform.SetLocalScale (new Vector3 (skill.Range * 2.0f * skillColl.transform.localScale.x, skill.Range * skillColl.transform.localScale.y, skillColl.transform.localScale.z));
		}

	//***************
	// オブジェクト設定
	//***************
		// Unityの子オブジェクトのソートリストを登録
		protected override void AddSort(){
			for (int i = 0, iMAX = createAttackObjeMax; i < iMAX; i++) {
				ssibp.sortTrasforms.Add (attackObject [i].GetComponent <RectTransform> ());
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
			List <MonsterBase> list = new List <MonsterBase> ();
			for (int i = 0, iMAX = skillTargetList.Count; i < iMAX; i++) {
				if (isPlayer != skillTargetList [i].isPlayer) {
					list.Add (skillTargetList [i]);
				}
			}
			skillTargetList.Clear ();
			skillTargetList = list;
		}

		/// <summary>
		/// base.SkillAction runs first; a hit is then invoked when skillActionIdx is 1 or 2, so a
		/// skill deals two hits and any other index adds nothing.
		/// </summary>
		public override void SkillAction(){
			base.SkillAction ();
			switch (skillActionIdx) {
			case 1:
				SkillAttackInvoke ();
				skillAttackIdx++;
				break;
			case 2:
				SkillAttackInvoke ();
				skillAttackIdx++;
				break;
			}
		}

	//***************
	//攻撃処理
	//***************
		protected override void StartAttack(){
			base.StartAttack ();

			// Resets the step so each attack begins with slot 0.
			attackIdx = 0;
			_targetPhase = targetPhase;
		}
		public override void AttackAction(){
			
			// targetPos is refreshed only while the target exists; otherwise the previous position
			// is reused.
			if (_targetPhase.target != null) {
				targetPos = _targetPhase.target.transform.localPosition + attackObjeOffset; // ターゲット位置登録
			}

			attackObject [attackIdx].transform.SetParent (this.transform.parent, true);
			Vector3 objePos = this.transform.localPosition + attackObjeOffset;
			// Example: a start x of 0 and a target x of 300 put the objects at 99, 198 and 300.
			// The first two are drawn at 0.75 scale and the last at full scale. Only the third
			// step restores targetPhase, calls base.AttackAction and starts the timer.
			if (attackIdx == 0) {
				attackObject [attackIdx].transform.SetLocalPosition (Vector3.Lerp (objePos, targetPos, 0.33f));
				attackObject [attackIdx].transform.SetLocalScale (Vector3.one * 0.75f);
			} else if (attackIdx == 1) {
				attackObject [attackIdx].transform.SetLocalPosition (Vector3.Lerp (objePos, targetPos, 0.66f));
				attackObject [attackIdx].transform.SetLocalScale (Vector3.one * 0.75f);
			} else if (attackIdx == 2) {
				attackObject [attackIdx].transform.SetLocalPosition (targetPos);
				attackObject [attackIdx].transform.SetLocalScale (Vector3.one);
				targetPhase = _targetPhase;
				base.AttackAction ();
				StartCoroutine (UpdateAttackObject ());
			}
			// Activated after placement; attackIdx then advances to the next slot.
			attackObject [attackIdx].SetActive (true);
			attackIdx++;
		}

		private IEnumerator UpdateAttackObject(){
			
			// Holds all three objects for attackTime after the hit, then hides them and finishes
			// the attack; being hit or starting a skill ends it early with the same cleanup.
			float waitMax = attackTime;
			float waitCount = 0.0f;

			while (waitCount < waitMax) {
				// 攻撃オブジェクトロスト
				if (isDamage || isSkill) {
					InvalidAttackObjects ();
					base.FinishAttack ();
					yield break;
				}

				waitCount += Time.deltaTime;

				yield return null;
			}
			InvalidAttackObjects ();
			base.FinishAttack ();

			yield break;
		}

		// 攻撃オブジェクトを無効化
		private void InvalidAttackObjects(){
			for (int i = 0, iMAX = createAttackObjeMax; i < iMAX; i++) {
				attackObject [i].transform.SetParent (this.transform, true);
				attackObject [i].transform.SetLocalPosition (Vector3.zero);
				attackObject [i].SetActive (false);
			}
		}

		public override void FinishAttack(){	}

	//***************
	// オブジェクト解除
	//***************
		// Unityの子オブジェクトのソートリストを削除
		protected override void RemoveSort(){
			for (int i = 0, iMAX = createAttackObjeMax; i < iMAX; i++) {
				ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(attackObject [i].GetComponent <RectTransform> ()));
			}
		}
}
