/*
 * Controls a monster whose normal attack is a projectile that flies to its target before damage is
 * applied, and whose skill is an effect that slides forward while hitting three times.
 * AttackAction launches the projectile, and UpdateAttackObject delays base.AttackAction until it
 * arrives, restoring the target captured at launch. StartSkill filters targets and resets
 * skillCount, which SkillMove then advances. SkillMove and SkillAttackCall run side by side, and
 * each stops and hides the effect when the monster takes damage.
 */
using UnityEngine;
using System.Collections;

public class Monster4 : MonsterBase {
	private GameObject skillObject;
	private float skillCount;
	/// <summary>
	/// Copy of targetPhase taken at launch, so the hit goes to the target chosen then even if
	/// targetPhase changes during the flight.
	/// </summary>
	private MonsterBase.TargetPhase _targetPhase;
	private GameObject attackObject;
	private Vector3 targetPos;
	private readonly int skillObjectNum = 1;
	private readonly float skillTime = 1.75f;
	private Vector3 skillPositionOffset = new Vector3(0,150,0);

	private readonly float attackTime = 0.5f;
	private Vector3 attackPositionOffset = new Vector3(35,65,0);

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

		attackObject = Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Attack");
		attackObject = Instantiate(attackObject);
		attackObject.transform.SetParent(transform,false);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
		attackObject.transform.SetLocalEulerAnglesY(0f);
		attackObject.SetActive(false);

		//攻撃位置演出
		skillColl = Instantiate(bm.skillColliders[6]);
		skillColl.transform.SetParent(transform,false);
		skillColl.transform.SetLocalPosition(Vector3.up * 30f);
		skillColl.transform.SetLocalScaleX(skill.Range);
		//スキル演出オブジェクト生成
		skillObject = Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill");
		skillObject = Instantiate(skillObject);
		skillObject.transform.SetParent(transform,false);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
		skillObject.transform.SetLocalEulerAnglesY(0f);
		skillObject.SetActive(false);
	}
	//ソートオブジェクトの追加
	protected override void AddSort() {
		for(int i = 0,iMax = skillObjectNum;i < iMax;i++){
			ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>());
		}
	}
	#endregion

	//スキル開始処理
	public override bool StartSkill (){
		SetSkillTarget();
		// Reset here because SkillMove reads and advances this shared counter; a leftover value
		// would cut the slide short.
		skillCount = 0;
		if(!base.StartSkill()){
			return false;
		}
		return true;
	}
	//スキルターゲットを設定する
	void SetSkillTarget () {
		// Keeps only monsters on the other side; the old list is emptied and replaced by the
		// filtered one.
		var skillTargets = new System.Collections.Generic.List<MonsterBase>();
		for(int i = 0,iMax = skillTargetList.Count;i < iMax;i++){
			if(isPlayer != skillTargetList[i].isPlayer){
				skillTargets.Add(skillTargetList[i]);
			}
		}
		skillTargetList.Clear();
		skillTargetList = skillTargets;
	}
	//特殊攻撃開始処理
	public override void SkillAction (){
		base.SkillAction();
		int _attackIdx = skillActionIdx - 1;
		switch(_attackIdx){
			case 0:
				// Reparented with the world position kept, so the effect stays in place instead of
				// following the monster.
				skillObject.transform.SetParent(transform.parent,true);
				skillObject.transform.position =  skillObject.transform.position + skillPositionOffset * transform.localScale.x;
				skillObject.SetActive(true);
				StartCoroutine(SkillAttackCall());
				StartCoroutine(SkillMove());
				break;
		}
	}
	//特殊攻撃終了処理
	public override void FinishSkill () {
	}
	//スキルアニメーション管理コルーチン
	IEnumerator SkillMove() {
		while (skillCount < skillTime){
			if(isDamage){
				InvalidSkillObjects();
				yield break;
			}
			skillCount += Time.deltaTime;
			// Runs from 150 above the monster to that point plus skill.Range times range ahead.
			// Lerp clamps t at 1, so the last frame sits exactly on the end. With skill.Range *
			// range = 300 and scale.x = -1, the effect moves 300 units left over 1.75 s. Both ends
			// are recomputed each frame from the monster's current position.
			skillObject.transform.localPosition = Vector3.Lerp(transform.localPosition + skillPositionOffset,transform.localPosition + skillPositionOffset + Vector3.right * skill.Range * range * transform.localScale.x,skillCount / skillTime);
			yield return null;
		}
		base.FinishSkill();
		InvalidSkillObjects();
		yield break;
	}
	//スキル攻撃管理コルーチン
	IEnumerator SkillAttackCall() {
		// Three hits, each after its own wait with the counter reset in between: about 0.35 s,
		// 0.45 s and 0.55 s after the action.
		float[] waitMax = new float[3] {0.35f,0.1f,0.1f};
		float waitCount = 0;
		int waitProgress = 0;
		while (waitMax.Length > waitProgress){			
			if(isDamage){
				InvalidSkillObjects();
				yield break;
			}
			waitCount += Time.deltaTime;
			yield return null;
			// The check runs on the frame after the time is added, so each hit lands one frame
			// after its threshold.
			if(waitCount >= waitMax[waitProgress]){
				waitProgress ++;
				waitCount = 0f;
				SkillAttackInvoke();
				skillAttackIdx++;
			}
		}
		yield break;
	}
	//スキルオブジェクト廃棄
	void InvalidSkillObjects() {
		skillObject.transform.SetParent(transform,true);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.SetActive(false);
	}
	//通常攻撃開始処理
	public override void AttackAction() {
		attackObject.transform.SetParent(transform.parent,true);
		attackObject.transform.SetLocalPosition(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x,attackPositionOffset.y,0));
		attackObject.SetActive(true);
		_targetPhase = targetPhase;
		StartCoroutine(UpdateAttackObject());
	}
	//攻撃オブジェクト動作処理
	IEnumerator UpdateAttackObject() {
		float waitMax = attackTime;
		float waitCount = 0;
		while (waitCount < waitMax){
			if(isDamage || isSkill || isDead){
				InvalidAttackObjects();
				base.FinishAttack();
				yield break;
			}
			if(_targetPhase.target != null){
				// When the target is gone, targetPos keeps its last value and the projectile still
				// flies to where the target was.
				targetPos = _targetPhase.target.transform.localPosition + Vector3.up * 30.0f;
			}
			attackObject.transform.SetLocalPosition(Vector3.Lerp(transform.localPosition + new Vector3(attackPositionOffset.x * transform.localScale.x,attackPositionOffset.y,0),targetPos,waitCount / waitMax));
			waitCount += Time.deltaTime;
			yield return null;
		}
		// Checked once more after the flight, so damage, a skill or death on the last frame
		// cancels the hit.
		if(isDamage || isSkill || isDead){
			InvalidAttackObjects();
			base.FinishAttack();
			yield break;
		}
		// Restores the target captured at launch before base.AttackAction applies damage.
		targetPhase = _targetPhase;
		base.AttackAction();
		base.FinishAttack();
		InvalidAttackObjects();
		yield break;
	}
	//通常攻撃終了処理
	public override void FinishAttack () {
		// Undoes the detach done in AttackAction: the projectile goes back under the monster at
		// its origin and is hidden.
		attackObject.transform.SetParent(transform,true);
		attackObject.transform.SetLocalPosition(Vector3.zero);
		attackObject.SetActive(false);
	}
	//攻撃オブジェクト廃棄
	void InvalidAttackObjects() {
	}
	//ソートオブジェクトの削除
	protected override void RemoveSort() {
		for(int i = 0,iMax = skillObjectNum;i < iMax;i++){
			// Each transform must still be in the list, because IndexOf returns -1 for a missing
			// item and RemoveAt(-1) throws.
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()));
		}
	}
}
