/*
 * The skill keeps only opposing monsters as targets and, on each skill action step, launches one
 * of four effect objects forward. Each effect makes five skill attack invocations halfway through
 * its one-second flight. FinishSkill is emptied, so the skill ends when the fourth object's
 * coroutine completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 鏡男
/// </summary>
public class Monster44 : MonsterBase
{
	/// <summary>
	/// スキルオブジェクト
	/// </summary>
	private GameObject[] skillObject;
	/// <summary>
	/// スキルの使用時間
	/// </summary>
	private float skillTime = 1f;
	/// <summary>
	/// スキルオブジェクトの生成数
	/// </summary>
	private int skillObjectNum { get { return 4; } }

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
		skillColl = Instantiate(bm.skillColliders[0]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// The collider's width follows skill.Range.
		skillColl.transform.SetLocalScaleX(skill.Range);

		// モンスタースキルオブジェクト
		skillObject = new GameObject[skillObjectNum];
		for (int i=0; skillObjectNum>i; i++) {
			skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill2"));
			skillObject[i].transform.SetParent(transform, false);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].transform.SetLocalScale(0.4f);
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

		return true;
	}
	/// <summary>
	/// スキルの対象者を設定
	/// </summary>
	private void SetSkillTarget()
	{
		// 対象を設定（敵味方）
		List<MonsterBase> _list = new List<MonsterBase>();
		// Keeps only entries whose side differs from this monster's, before base.StartSkill runs.
		// The old list is cleared and the field then points at the new filtered list.
		for(int i=0, iMax=skillTargetList.Count; i<iMax; i++) {
			if (isPlayer != skillTargetList[i].isPlayer)
				_list.Add(skillTargetList[i]);
		}
		skillTargetList.Clear();
		skillTargetList = _list;
	}
	public override void SkillAction()
	{
		// スキルモーションを行う
		base.SkillAction();
		// 全体攻撃
		skillObject[skillActionIdx-1].transform.SetLocalPositionY(100);
		skillObject[skillActionIdx-1].transform.SetParent(transform.parent, true);
		skillObject[skillActionIdx-1].SetActive(true);
		StartCoroutine(UpdateSkillObject(skillActionIdx-1));
	}
	/// <summary>
	/// スキルオブジェクトのアップデート
	/// </summary>
	private IEnumerator UpdateSkillObject(int index)
	{
		float skillCount = 0;
		bool attackFlag = false;
		while(skillCount < skillTime)
		{
			// ダメージを受けたら攻撃演出をキャンセル
			if (isDamage) {
				// 攻撃オブジェクト非表示
				skillObject[index].transform.SetParent(transform, true);
				skillObject[index].transform.SetLocalPosition(Vector3.zero);
				skillObject[index].SetActive(false);
				yield break;
			}

			// Fires once, on the first frame past 0.5 s: five invocations per object, 20 across
			// all four.
			if (!attackFlag && skillCount > (skillTime/2)) {
				attackFlag = true;
				SkillAttackInvoke();
				SkillAttackInvoke();
				SkillAttackInvoke();
				SkillAttackInvoke();
				SkillAttackInvoke();
			}

			// 移動する
			skillObject[index].transform.Translate(Vector3.right * Time.deltaTime * skill.Range * 1.5f * (GetDirection() ? 1 : -1));

			// 経過時間
			skillCount += Time.deltaTime;
			yield return null;
		}

		// 攻撃オブジェクト非表示
		skillObject[index].transform.SetParent(transform, true);
		skillObject[index].transform.SetLocalPosition(Vector3.zero);
		skillObject[index].SetActive(false);
		// Only the last object's completed flight finishes the skill; if the last object is
		// damaged it returns early without finishing.
		if(index ==(skillObject.Length-1))
		{
			base.FinishSkill();
		}
	}
	/// <summary>
	/// Empty so the skill ends only through the last effect's coroutine.
	/// </summary>
	public override void FinishSkill() {}

	protected override void RemoveSort()
	{
		for (int i=0; skillObjectNum>i; i++) {
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
		}
	}
}
