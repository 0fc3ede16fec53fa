/*
 * Drives a boss that keeps pools of hidden effect objects under itself and plays one of three
 * special moves, chosen by the current flow step. SetIndividualInfo builds the model, three effect
 * pools and three boss colliders, and AddSort and RemoveSort register and unregister the effect
 * transforms with the shared sorter. SkillAction picks Attack2, Attack3 or the plain skill from
 * nowFlow and starts UpdateSkillAttackObject. That coroutine detaches the effects into the parent,
 * waits or flies for a fixed time, applies damage through SkillAttackInvoke, ends the skill with
 * base.FinishSkill and returns the effects under the boss.
 */
using UnityEngine;
using System.Collections;

public class Monster38 : BossBase {
	private Vector3 targetPos;
	/// <summary>
	/// Pools created once in SetIndividualInfo: three Attack2 projectiles picked by skill action
	/// index, ten Attack3 markers placed one per target, and one effect for the plain skill.
	/// </summary>
	private GameObject[] attack2Object =new GameObject[3];
	private GameObject[] attack3Object =new GameObject[10];
	/// <summary>
	/// Launch offset for Attack2; x is multiplied by the boss's x scale so it flips with facing,
	/// and y is lowered by 50 for each later projectile.
	/// </summary>
	private Vector3 attack2ObjeOffset = new Vector3(40,120,0);
	private Vector3 attack3ObjeOffset = new Vector3(0,0,0);
	/// <summary>
	/// Seconds each move runs before it finishes: an Attack2 projectile flies 0.5 s, Attack3 waits
	/// 1.25 s and the plain skill waits 1 s.
	/// </summary>
	private readonly float attack2Time = 0.5f;
	private readonly float attack3Time = 1.25f;
	private GameObject[] skillObject =new GameObject[1];
	private readonly float skillTime = 1f;
	private Vector3 skillPositionOffset = Vector3.up * 30;

	#region 初回処理
	//キャラクター情報をセットする
	public override void SetInfoEnemy(MstEnemyDto _enemy,MstQuestEnemyDto _questEnemy,int _fomationId,int _fomationNo,BattleManagerBase _bm,SortSiblingIndexByPositionY _ssibp,GameObject _damageArea) {
        // Set before the base call so the base already sees these three skill ids;
        // haveSkillList[1] later sizes the Attack2 collider.
        haveSkillIds = new int[3]{71, 70, 72};
    	base.SetInfoEnemy(_enemy,_questEnemy,_fomationId,_fomationNo,_bm,_ssibp,_damageArea);
		skillUse = true;
	}
	public override void AttackAction() {
		base.AttackAction();
		// SkillCur is set to 40 after the base attack has run, replacing any value the base left.
		SkillCur = 40;
	}
	//キャラクター固有の情報を生成し参照を確保する
	protected override void SetIndividualInfo() {
		// Seven-step attack sequence: Attack3 is the second step, Attack2 the fifth, and the rest
		// are normal attacks.
		AttackFlow = new FlowType[7]{FlowType.normalAttack,FlowType.Attack3,FlowType.normalAttack,FlowType.normalAttack,FlowType.Attack2,FlowType.normalAttack,FlowType.normalAttack};
		// The model and effects come from fixed Monster116 paths rather than from the unit id.
		monsterObject = Resources.Load<GameObject>("Prefabs/Monster/Monster116");
		monsterObject = Instantiate(monsterObject);
		monsterObject.transform.SetParent(transform,false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");
		GameObject _g;
		// The increment clause runs after the body, so i goes up first and i-1 is the slot just
		// built; each instance lands in its own slot.
		for(int i = 0,iMax = attack2Object.Length;i < iMax;i++,attack2Object[i-1] = _g){
			_g = Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster116Attack2");	
			_g = Instantiate(_g);
			_g.transform.SetParent(transform,false);
			_g.transform.SetLocalPosition(Vector3.zero);
			_g.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
			_g.transform.SetLocalEulerAnglesY(0f);
			_g.SetActive(false);
		}
		for(int i = 0,iMax = attack3Object.Length;i < iMax;i++,attack3Object[i-1] = _g){
			_g = Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster116Attack3");	
			_g = Instantiate(_g);
			_g.transform.SetParent(transform,false);
			_g.transform.SetLocalPosition(Vector3.zero);
			_g.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
			_g.transform.SetLocalEulerAnglesY(0f);
			_g.SetActive(false);
		}
		for(int i = 0,iMax = skillObject.Length;i < iMax;i++,skillObject[i-1] = _g){
			_g = Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster116Skill");
			_g = Instantiate(_g);
			_g.transform.SetParent(transform,false);
			_g.transform.SetLocalPosition(Vector3.zero);
			_g.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
			_g.transform.SetLocalEulerAnglesY(0f);
			_g.SetActive(false);
		}
		//BOSS攻撃位置演出
		bossColliders[0] = Resources.Load<GameObject>("Prefabs/SkillCollider/Boss/type_3");
		bossColliders[0] = Instantiate(bossColliders [0]);
		bossColliders[0].transform.SetParent(transform,false);
		bossColliders[0].transform.SetLocalPosition(Vector3.zero);
		// type_3 is stretched to 11 times its prefab width and 5.5 times its height; a prefab
		// scale of (1,1,1) gives (11,5.5,1). Collider 0 serves the plain skill, 1 Attack2 and 2
		// Attack3.
		bossColliders[0].transform.SetLocalScale(new Vector3(11f * bossColliders[0].transform.localScale.x, 5.5f * bossColliders[0].transform.localScale.y, bossColliders[0].transform.localScale.z));
		bossColliders [0].GetComponent<SkillColliderBossBase> ().bossSkillType = BossSkillType.Skill;

		bossColliders[1] = Resources.Load<GameObject>("Prefabs/SkillCollider/Boss/type_1");
		bossColliders[1] = Instantiate(bossColliders [1]);
		bossColliders[1].transform.SetParent(transform,false);
		bossColliders[1].transform.SetLocalPosition(Vector3.zero);
		bossColliders[1].transform.SetLocalScaleX(haveSkillList[1].Range);
		bossColliders [1].GetComponent<SkillColliderBossBase> ().bossSkillType = BossSkillType.Attack_2;


		bossColliders [2] = Resources.Load<GameObject>("Prefabs/SkillCollider/Boss/type_3");
		bossColliders [2] = Instantiate(bossColliders [2]);
		bossColliders [2].transform.SetParent(transform, false);
		bossColliders [2].transform.SetLocalPosition (Vector3.zero);
		bossColliders [2].transform.SetLocalScale(new Vector3(11f * bossColliders [2].transform.localScale.x, 5.5f * bossColliders [2].transform.localScale.y, bossColliders [2].transform.localScale.z));
		bossColliders [2].GetComponent<SkillColliderBossBase> ().bossSkillType = BossSkillType.Attack_3;
	}
	//ソートオブジェクトの追加
	protected override void AddSort() {
		// Registers every pooled effect with the shared sorter; RemoveSort takes out the same set.
		for(int i = 0,iMax = skillObject.Length;i < iMax;i++){
			ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
		}
		for(int i = 0,iMax = attack2Object.Length;i < iMax;i++){
			ssibp.sortTrasforms.Add(attack2Object[i].GetComponent<RectTransform>());
		}
		for(int i = 0,iMax = attack3Object.Length;i < iMax;i++){
			ssibp.sortTrasforms.Add(attack3Object[i].GetComponent<RectTransform>());
		}
	}
	#endregion

	//通常攻撃開始処理
	protected override void StartAttack() {
		base.StartAttack();
	}
	//特殊攻撃開始処理
	public override void SkillAction() {
		base.SkillAction();
		// Attack2 deals damage as soon as the action fires and each action launches one
		// projectile; Attack3 and the plain skill deal damage only after their wait.
		if(nowFlow == FlowType.Attack2){
			SkillAttackInvoke();
			StartCoroutine(UpdateSkillAttackObject(BossSkillType.Attack_2,skillActionIdx));
		} else if(nowFlow == FlowType.Attack3){
			StartCoroutine(UpdateSkillAttackObject(BossSkillType.Attack_3,skillActionIdx));
		} else {
			StartCoroutine(UpdateSkillAttackObject(BossSkillType.Skill,skillActionIdx));
		}
	}
	//攻撃オブジェクト動作処理
	private IEnumerator UpdateSkillAttackObject(BossSkillType skillType,int _skillAttackIdx) {
		// waitCount grows by frame time, so each wait ends on the first frame at or past its
		// limit.
		float waitCount = 0f;
		float waitMax;
		if (skillType == BossSkillType.Skill) {
			for(int i = 0,iMax = skillObject.Length;i < iMax;i++){
				// Detached into the parent with the world position kept, so the effect stays put
				// while the boss moves; it is returned under the boss afterwards.
				skillObject[i].transform.SetParent(transform.parent,true);
				skillObject[i].transform.SetLocalPosition(skillObject[i].transform.localPosition + skillPositionOffset);
				skillObject[i].transform.SetLocalScale(Vector3.one);
				skillObject[i].SetActive(true);
			}
			waitMax = skillTime;
			while (waitCount < waitMax){
				waitCount += Time.deltaTime;
				yield return null;
			}
			SkillAttackInvoke();
			skillAttackIdx++;
			// Ends the skill through the base directly, because this class's FinishSkill override
			// does nothing.
			base.FinishSkill();
			for(int i = 0,iMax = skillObject.Length;i < iMax;i++){
				skillObject[i].transform.SetParent(transform,true);
				skillObject[i].transform.SetLocalPosition(Vector3.zero);
				skillObject[i].SetActive(false);
			}

			yield break;
		} else if(skillType == BossSkillType.Attack_2) {
			// Action index 1 to 3 maps to projectile 0 to 2, so Attack2 expects its actions
			// numbered 1 to 3.
			int nowIdx = _skillAttackIdx - 1;
			attack2Object[nowIdx].transform.SetParent(transform.parent,true);
			// With boss scale.x -1 and nowIdx 2 the added offset is (-40, 120-100, 0) = (-40, 20,
			// 0).
			attack2Object [nowIdx].transform.SetLocalPosition(attack2Object[nowIdx].transform.localPosition + new Vector3(attack2ObjeOffset.x * transform.localScale.x,attack2ObjeOffset.y,attack2ObjeOffset.z) + (Vector3.up * -50f * nowIdx));
			// The first two projectiles are drawn at 0.4 scale, the third at full size.
			var scale = (nowIdx != 2 ? 0.4f : 1.0f);
			attack2Object[nowIdx].transform.SetLocalScale(new Vector3(transform.localScale.x,1f,1f) * scale);
			attack2Object[nowIdx].SetActive(true);
			waitMax = attack2Time;
			float speed = 10f;
			while (waitCount < waitMax){
				waitCount += Time.deltaTime;
				// Moves 10 units per second along its own x axis, with the sign flipped by the
				// boss's facing; over 0.5 s that is about 5 units.
				attack2Object[nowIdx].transform.Translate(Vector3.right * transform.localScale.x * speed * Time.deltaTime);
				yield return null;
			}
			// Only the third projectile ends the skill; the first two just fly and vanish.
			if(nowIdx == 2){
				base.FinishSkill();
			}
			attack2Object[nowIdx].transform.SetParent(transform,true);
			attack2Object[nowIdx].transform.SetLocalPosition(Vector3.zero);
			attack2Object[nowIdx].SetActive(false);
			yield break;
		} else if(skillType == BossSkillType.Attack_3) {
			// One marker per target, placed at the target's position, since the offset is zero,
			// and drawn at 0.6 scale.
			for(int i = 0,iMax = skillTargetList.Count;i < iMax;i++){
				attack3Object[i].transform.SetParent(transform.parent,true);
				attack3Object[i].transform.SetLocalPosition(skillTargetList[i].transform.localPosition + new Vector3(attack3ObjeOffset.x * transform.localScale.x,attack3ObjeOffset.y,attack3ObjeOffset.z));
				attack3Object[i].transform.SetLocalScale(Vector3.one * 0.6f);
				attack3Object[i].SetActive(true);
			}
			waitMax = attack3Time;
			while (waitCount < waitMax){
				waitCount += Time.deltaTime;
				yield return null;
			}
			SkillAttackInvoke();
			skillAttackIdx++;
			base.FinishSkill();
			// All ten markers are returned and hidden, not only the ones used.
			for(int i = 0,iMax = attack3Object.Length;i < iMax;i++){
				attack3Object[i].transform.SetParent(transform,true);
				attack3Object[i].transform.SetLocalPosition(Vector3.zero);
				attack3Object[i].SetActive(false);
			}
			yield break;
		}
	}
	//特殊攻撃終了処理
	public override void FinishSkill() {
	}
	//ソートオブジェクトの削除
	protected override void RemoveSort() {
		// IndexOf returns -1 for a transform not in the list and RemoveAt(-1) throws, so this
		// relies on AddSort having run first.
		for(int i = 0,iMax = skillObject.Length;i < iMax;i++){
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
		}
		for(int i = 0,iMax = attack2Object.Length;i < iMax;i++){
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attack2Object[i].GetComponent<RectTransform>()));
		}
		for(int i = 0,iMax = attack3Object.Length;i < iMax;i++){
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attack3Object[i].GetComponent<RectTransform>()));
		}
	}
}
