/*
 * Gives one monster a single-hit skill against enemies, with no custom attack. SetIndividualInfo
 * builds the body, a skill collider whose x scale is the skill range, and four hidden skill
 * effects. On skill action 2, the four effects appear stacked above the monster. After 0.7 seconds
 * one hit lands and the base class ends the skill, unless damage cuts it short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスター17
/// </summary>
public class Monster17 : MonsterBase
{
	/// <summary>スキルオブジェクト（複数）</summary>
	private GameObject[] skillObject;
	/// <summary>スキルオブジェクトの数</summary>
	private int skillObjectNum { get { return 4; } }

	/// <summary>
	/// 個別情報セット
	/// </summary>
	protected override void SetIndividualInfo()
	{
		//モンスター
		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id, string.Empty));
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this; ma.SetTrigger("Walk");


		//スキルコライダー
		skillColl = Instantiate(bm.skillColliders[1]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// Sets the x scale directly to skill.Range instead of multiplying the prefab's scale.
		skillColl.transform.SetLocalScaleX(skill.Range);

		//スキルオブジェクト
		skillObject = new GameObject[skillObjectNum];
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			skillObject[i] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill", string.Empty));
			skillObject[i].transform.SetParent(transform, false);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].transform.SetLocalScale(1f);
			skillObject[i].transform.SetLocalEulerAnglesY(0f);
			skillObject[i].SetActive(false);
		}

	}

	/// <summary>
	/// ソートリストに加える
	/// </summary>
	protected override void AddSort()
	{
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			ssibp.sortTrasforms.Add(skillObject[i].GetComponent<RectTransform>());
		}
	}

	#region スキル
	/// <summary>
	/// スキル開始
	/// </summary>
	public override bool StartSkill()
	{
		// Targets are narrowed to enemies before the base check runs.
		SetSkillTarget();

		if (!base.StartSkill())
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// ターゲットセット(敵)
	/// </summary>
	private void SetSkillTarget()
	{
		List<MonsterBase> _tmp = new List<MonsterBase>();
		for (int i = 0, iMax = skillTargetList.Count; i < iMax; i++)
		{
			// Keeps only units on the other side.
			if (isPlayer != skillTargetList[i].isPlayer) { _tmp.Add(skillTargetList[i]); }
		}
		skillTargetList.Clear();
		skillTargetList = _tmp;
	}

	/// <summary>
	/// スキルアクション
	/// skillActionIdx後に呼び出される
	/// </summary>
	public override void SkillAction()
	{
		base.SkillAction();
		switch (skillActionIdx)
		{
			case 0:
			case 1:
				break;
			// Actions 0 and 1 do nothing here. The effects start on action index 2.
			case 2:
				StartCoroutine(UpdateSkillObject());
				break;
		}
	}
	private IEnumerator UpdateSkillObject()
	{
		float skillCount = 0f; float skillTime = 0.7f;
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			skillObject[i].transform.SetParent(transform.parent, true);
			// The x offset is zero, so every effect sits at the monster's own x.
			skillObject[i].transform.SetLocalPositionX(transform.localPosition.x + transform.localScale.x * 0f);
			// Effects stack vertically at 10, 90, 170 and 250.
			skillObject[i].transform.SetLocalPositionY(10 + i * 80f);
			skillObject[i].transform.SetLocalScale(Vector3.one);
			// Scale is reset to one, then x takes the monster's x scale, so the effects face the
			// same way as the monster.
			skillObject[i].transform.SetLocalScaleX(transform.localScale.x * skillObject[i].transform.localScale.x);
			skillObject[i].SetActive(true);
		}

		while (skillCount < skillTime)
		{
			//スキル中のダメージの場合，スキルを止める
			if (isDamage)
			{
				// Damage cancels the skill before the hit: the effects go back under this monster,
				// hidden, and base.FinishSkill is not called on this path.
				for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
				{
					skillObject[i].transform.SetParent(transform, true);
					skillObject[i].transform.SetLocalPosition(Vector3.zero);
					skillObject[i].SetActive(false);
				}
				yield break;
			}
			skillCount += Time.deltaTime;
			yield return null;
		}
		// A single hit lands after the full 0.7 seconds of frame time.
		SkillAttackInvoke();
		skillAttackIdx++;
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			skillObject[i].transform.SetParent(transform, true);
			skillObject[i].transform.SetLocalPosition(Vector3.zero);
			skillObject[i].SetActive(false);
		}
		base.FinishSkill();
		yield break;
	}

	/// <summary>
	/// スキル終了
	/// </summary>
	public override void FinishSkill()
	{

	}
	#endregion

	/// <summary>
	/// ソートリストから除く
	/// </summary>
	protected override void RemoveSort()
	{
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			// Mirrors AddSort: removes the same four transforms by reference.
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[i].GetComponent<RectTransform>()));
		}
	}
}
