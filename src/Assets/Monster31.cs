/*
 * Gives a monster a two-hit skill with no normal-attack override. SetIndividualInfo builds the
 * body, a collider stretched along X by skill.Range, and two hidden copies of the skill effect.
 * Each SkillAction with skillActionIdx 1 or 2 places the copy picked by skillAttackIdx ahead of
 * the monster, fires a hit and advances that index. FinishSkill calls the base and then returns
 * both copies, hidden, under the monster.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster31 : MonsterBase
{
	GameObject[] skillObject;
	int skillObjectNum { get { return 2; } }

	protected override void SetIndividualInfo()
	{
		monsterObject = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id.ToString ()));
		monsterObject.transform.SetParent (transform, false);
		monsterObject.transform.SetLocalPosition (Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation> ();
		ma.mb = this;

		ma.SetTrigger ("Walk");

		skillColl = GameObject.Instantiate (bm.skillColliders [0]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
		// Only X is scaled, so the collider lengthens along the facing axis while its height stays
		// the prefab's.
		skillColl.transform.SetLocalScaleX (skill.Range);

		skillObject = new GameObject[skillObjectNum];
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			skillObject [i] = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/MonsterEffect/Monster" + mstUnitBase.id.ToString () + "Skill"));
			skillObject [i].transform.SetParent (transform, false);
			skillObject [i].transform.SetLocalPosition (Vector3.zero);
			skillObject [i].transform.SetLocalScale (1);

			skillObject [i].transform.SetLocalEulerAnglesY (0);

			skillObject [i].SetActive (false);
		}
	}

	protected override void AddSort()
	{
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			ssibp.sortTrasforms.Add (skillObject [i].GetComponent<RectTransform> ());
		}
	}

	public override bool StartSkill()
	{
		SetSkillTarget ();
		if (!base.StartSkill ())
		{
			return false;
		}
		return true;
	}

	void SetSkillTarget()
	{
		List<MonsterBase> mbList = new List<MonsterBase> ();
		for (int i = 0, iMAX = skillTargetList.Count; i < iMAX; i++)
		{
			if (isPlayer != skillTargetList[i].isPlayer)
			{
				mbList.Add (skillTargetList[i]);
			}
		}
		skillTargetList.Clear ();
		skillTargetList = mbList;
	}

	public override void SkillAction ()
	{
		base.SkillAction ();

		switch (skillActionIdx)
		{
			case 1:
			case 2:
				// The copy is chosen by skillAttackIdx, which this branch increments, so when the
				// index starts at 0, actions 1 and 2 use copies 0 and 1.
				skillObject[skillAttackIdx].transform.SetParent (transform.parent, true);
				skillObject [skillAttackIdx].transform.SetLocalPositionY (transform.localPosition.y + 15.0f);
				// The distance grows with the action number, and its sign follows localScale.x.
				// With scale 1, action 1 lands 10 units ahead and action 2 lands 20 units ahead.
				// With -1 they go the other way.
				skillObject [skillAttackIdx].transform.SetLocalPositionX (transform.localPosition.x + transform.localScale.x * 10.0f * skillActionIdx);
				// Flips the effect against the monster's X scale so it faces the right way.
				skillObject [skillAttackIdx].transform.SetLocalScaleX (transform.localScale.x * -1.0f);
				skillObject [skillAttackIdx].SetActive (true);
				SkillAttackInvoke ();
				skillAttackIdx++;
				break;
		}
	}

	/// <summary>
	/// Calls base.FinishSkill first, then pulls every copy back to the monster's origin and hides
	/// it.
	/// </summary>
	public override void FinishSkill ()
	{
		base.FinishSkill ();
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			skillObject [i].transform.SetParent (transform, true);
			skillObject [i].transform.SetLocalPosition (Vector3.zero);
			skillObject [i].SetActive (false);
		}
	}

	protected override void RemoveSort()
	{
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			// Unregisters each copy registered in AddSort.
			ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(skillObject [i].GetComponent<RectTransform> ()));
		}
	}
}
