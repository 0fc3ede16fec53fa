/*
 * Makes a monster whose skill is a charge: the first skill action starts it sliding forward and
 * the second stops it. While it charges, each opposing monster its skill trigger touches is hit at
 * once.
 */
using UnityEngine;
using System.Collections;

public class Monster39 : MonsterBase {
	private bool isRun;
	#region 初回処理
	//キャラクター固有の情報を生成し参照を確保する
	protected override void SetIndividualInfo() {
		monsterObject = Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id.ToString());
		monsterObject = Instantiate(monsterObject);
		monsterObject.transform.SetParent(transform,false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");
		//攻撃位置演出
		skillColl = Instantiate(bm.skillColliders[3]);
		skillColl.transform.SetParent(transform,false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		skillColl.transform.SetLocalScale(skill.Range * skillColl.transform.localScale.x);
	}
	#endregion

	//スキル開始処理
	public override bool StartSkill() {
		if(!base.StartSkill()){
			return false;
		}
		return true;
	}
	//特殊攻撃開始処理
	public override void SkillAction(){
		base.SkillAction();
		if(skillActionIdx == 1){
			isRun = true;
			StartCoroutine(UpdateSkillObject());
			SkillAttackInvoke();
		} else if(skillActionIdx == 2) {
			isRun = false;
		}
	}
	//特殊攻撃終了処理
	public override void FinishSkill () {
		base.FinishSkill ();
		isRun = false;
	}
	//攻撃オブジェクト動作処理
	IEnumerator UpdateSkillObject() {
		while(isRun){
			if(isDamage){
				yield break;
			}
			// The speed is 1.5 times Spd per second, negative when GetDirection is false; with Spd
			// 100 that is 150 units per second.
			transform.AddLocalPositionX(Time.deltaTime * (!GetDirection() ? -status.Spd : status.Spd) * 1.5f);
			yield return null;
		}
		yield break;
	}
	public override void SkillTriggerEnter (MonsterBase _mb) {
		if(isRun){
			if(_mb.isPlayer != isPlayer){
				// Clearing first makes each hit land only on the monster just touched.
				skillTargetList.Clear();
				base.SkillTriggerEnter (_mb);
				SkillAttackInvoke ();
			}
		} else {
			base.SkillTriggerEnter (_mb);
		}
	}
}
