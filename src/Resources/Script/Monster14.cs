/*
 * Builds a melee monster whose skill is a charge: the first skill action starts it running forward
 * at 1.5 times its speed and invokes a hit, and the second stops the run. While it runs, touching
 * an enemy clears the target list, passes that enemy to the base handler and invokes hits with
 * indices 1 and 2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

	public class Monster14 : MonsterBase
	{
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

			// スキルあたり判定の作成
			skillColl = Instantiate (bm.skillColliders [3]);
			skillColl.transform.SetParent (this.transform, false);
			skillColl.transform.SetLocalPosition (Vector3.zero);
			// Passes skill.Range times the prefab's own x scale.
			skillColl.transform.SetLocalScale (skill.Range * skillColl.transform.localScale.x);
		}

	//***************
	// スキル攻撃処理
	//***************
		private bool isRun; // 走る動作処理
		private int skillMoveIdx; // スキル動作cnt
		public override bool StartSkill(){
			if (!base.StartSkill ()) {
				return false;
			}

			skillMoveIdx = 0;

			return true;
		}

		public override void SkillAction(){
			// skillMoveIdx is reset in StartSkill, so each skill sees step 0, then step 1.
			if (skillMoveIdx == 0) {
				isRun = true;
				StartCoroutine (UpdateSkillObject ());
				SkillAttackInvoke ();
			} else if (skillMoveIdx == 1) {
				isRun = false;
			}
			skillMoveIdx++;
		}

		private IEnumerator UpdateSkillObject(){
			while (isRun) {
				// 攻撃を受けて止まる
				if (isDamage) {
					yield break;
				}

				// GetDirection returning false moves toward negative x; for example, Spd 100 at 60
				// fps moves 2.5 units per frame.
				this.transform.AddLocalPositionX (Time.deltaTime * (!GetDirection () ? -status.Spd : status.Spd) * 1.5f);

				yield return null;
			}
			yield break;
		}

		// 走行中は当たった敵だけを攻撃対象にする
		public override void SkillTriggerEnter(MonsterBase _mb){
			// Outside the run, triggers go to the base handler unchanged.
			if (isRun) {
				if (_mb.isPlayer != isPlayer) {
					skillTargetList.Clear ();
					base.SkillTriggerEnter (_mb);
					skillAttackIdx = 1;
					SkillAttackInvoke ();
					skillAttackIdx++;
					SkillAttackInvoke ();
				}
			} else {
				base.SkillTriggerEnter (_mb);
			}
		}
}
