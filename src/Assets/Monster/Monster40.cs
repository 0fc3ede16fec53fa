/*
 * Runs a monster whose skill fires ten effects, one every 0.1 s, each flying from a point around
 * the monster to a point ahead of it and dealing damage when it arrives. CreateFlame launches
 * them, and each UpdateSkillObject coroutine keeps its own timer in skillCounts and skillTime, so
 * the flights overlap. Damage to the monster stops further launches and cancels the flights
 * already under way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster40 : MonsterBase {
	private GameObject[] skillObject= new GameObject[10];
	private float[] skillCounts= new float[10];
	private float[] skillTime= new float[10];
	private float skillTimeBase= 1.3f;
	/// <summary>
	/// Start offsets around the monster, in two rings and a pair near the centre; x is mirrored by
	/// the facing direction.
	/// </summary>
	private Vector3[] skillPositionOffset = new Vector3[10] {new Vector3(-70,70,0),new Vector3(70,70,0),new Vector3(70,-70,0),new Vector3(-70,-70,0),new Vector3(-40,40,0),new Vector3(40,40,0),new Vector3(40,-40,0),new Vector3(-40,-40,0),new Vector3(-20,10,0),new Vector3(20,10,0)}; 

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
		//スキル演出オブジェクト生成
		GameObject _g;
		// The increment clause runs after the body, so i goes up first and i-1 is the slot whose
		// instance was just built.
		for(int i = 0,iMax = skillObject.Length;i < iMax;i++,skillObject[i-1] = _g){
			_g = Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString() + "Skill");
			_g = Instantiate(_g);
			_g.transform.SetParent(transform,false);
			_g.transform.SetLocalPosition(Vector3.zero);
			_g.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
			_g.transform.SetLocalEulerAnglesY(0f);
			_g.SetActive(false);
		}
	}
	//ソートオブジェクトの追加
	protected override void AddSort() {
		for(int i = 0,iMax = skillObject.Length;i < iMax;i++){
			ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
		}
	}
	#endregion

	//スキル開始処理
	public override bool StartSkill (){
		SetSkillTarget();
		if(!base.StartSkill()){
			return false;
		}
		return true;
	}
	//スキルターゲットを設定する
	private void SetSkillTarget () {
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
				StartCoroutine(CreateFlame());
				break;
		}
	}
	IEnumerator CreateFlame() {
		// The last launch comes at 0.9 s, so the final flame lands about 2.2 s after the action.
		for (int i = 0,iMax = skillObject.Length; i < iMax; i++) {
			if (isDamage) {
				yield break;
			}
			skillCounts[i] = 0;
			skillTime[i] = skillTimeBase;
			StartCoroutine (UpdateSkillObject (i));
			yield return new WaitForSeconds (0.1f);
		}
	}
	IEnumerator UpdateSkillObject(int i) {
		skillObject[i].transform.SetParent(transform.parent,true);

		Vector3 startPosi = transform.localPosition + new Vector3 (skillPositionOffset[i].x * transform.localScale.x, skillPositionOffset[i].y, 0f);
		skillObject [i].transform.SetLocalPosition (startPosi);
		// Effects with a positive x offset get the monster's x scale negated, so they face the
		// other way; all are drawn at half size.
		if(skillPositionOffset[i].x > 0){
			skillObject[i].transform.SetLocalScale (new Vector3(transform.localScale.x * -1,1f,1f) * 0.5f);	
		} else {
			skillObject[i].transform.SetLocalScale(transform.localScale * 0.5f);
		}
		skillObject[i].SetActive(true);
		// For offset (-70,70) and scale.x 1 the flight runs from (-70,70) to (100-84, 84) =
		// (16,84) relative to the monster; with scale.x -1 it runs from (70,70) to (-16,84). Start
		// and end are fixed at launch, so the flame does not follow the monster.
		Vector3 direction = transform.localPosition + Vector3.right * 100f * transform.localScale.x + new Vector3 (skillPositionOffset[i].x * transform.localScale.x, skillPositionOffset[i].y, 0f) * 1.2f;
		while (skillCounts[i] < skillTime[i]){	
			if(isDamage){
				InvalidSkillObjects(i);
				yield break;
			}
			skillCounts[i] += Time.deltaTime;
			skillObject[i].transform.localPosition = Vector3.Lerp(startPosi,direction ,skillCounts[i] / skillTime[i]);
			yield return null;
		}
		// Each flame that arrives calls SkillAttackInvoke once, so a full run makes ten hits.
		SkillAttackInvoke();
		skillAttackIdx++;
		skillObject [i].transform.SetParent (transform, true);
		skillObject [i].transform.SetLocalPosition (Vector3.zero);
		skillObject [i].SetActive (false);
		InvalidSkillObjects(i);
		yield break;
	}
	//スキルオブジェクト廃棄
	void InvalidSkillObjects(int i) {
		skillObject[i].transform.SetParent(transform,true);
		skillObject[i].transform.SetLocalPosition(Vector3.zero);
		skillObject[i].SetActive(false);
	}
	//ソートオブジェクトの削除
	protected override void RemoveSort() {
		for(int i = 0,iMax = skillObject.Length;i < iMax;i++){
			// Remove, unlike IndexOf with RemoveAt, does nothing when the transform is already
			// gone.
			ssibp.sortTrasforms.Remove(skillObject[i].GetComponent<RectTransform>());
		}
	}

}
