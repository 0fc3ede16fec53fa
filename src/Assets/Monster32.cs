/*
 * Gives a monster a skill that drops two rocks one after the other, each dealing one hit.
 * SetIndividualInfo builds the body, a collider stretched by skill.Range and two hidden rock
 * effects. On skillActionIdx 1, SkillAction starts CreateRock, which launches one
 * UpdateSkillObject coroutine per rock, 0.1 s apart. Each rock grows for skillTime, hits, lingers
 * 0.5 s and is hidden. The last rock calls base.FinishSkill. Damage stops every stage, and in that
 * case nothing calls base.FinishSkill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster32 : MonsterBase
{
	GameObject[] skillObject;
	int skillObjectNum { get { return 2; } }
	/// <summary>
	/// Elapsed time per rock, one slot per skillObject entry, so the two rock coroutines time
	/// themselves independently.
	/// </summary>
	float[] skillCounts = new float[2];
	float skillTime = 0.6f;
	/// <summary>
	/// Scale applied to rock 0 and rock 1.
	/// </summary>
	float[] skillObjectLocalScales = new float[]{ 0.5f, 1.0f };

	protected override void SetIndividualInfo()
	{
		monsterObject = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id.ToString ()));
		monsterObject.transform.SetParent (transform, false);
		monsterObject.transform.SetLocalPosition (Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation> ();
		ma.mb = this;

		ma.SetTrigger ("Walk");

		skillColl = GameObject.Instantiate (bm.skillColliders [1]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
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
				// Only action 1 starts the rock sequence.
				StartCoroutine (CreateRock ());
				break;
		}
	}

	IEnumerator CreateRock()
	{
		for (int i = 0, iMax = skillObject.Length; i < iMax; i++)
		{
			// Damage before a rock is launched stops further launches; rocks already launched
			// watch for damage in their own coroutine.
			if (isDamage)
			{
				yield break;
			}
			skillCounts [i] = 0;
			StartCoroutine (UpdateSkillObject (i));
			// Staggers launches: rock 0 at once, rock 1 after 0.1 s.
			yield return new WaitForSeconds (0.1f);
		}
	}

	IEnumerator UpdateSkillObject(int i)
	{
		skillObject [i].transform.SetParent (transform.parent, true);
		// Rock i lands 60 * (i + 1) units along the facing: 60 for rock 0 and 120 for rock 1. A
		// localScale.x of -1 mirrors this.
		skillObject[i].transform.SetLocalPosition (transform.localPosition + Vector3.right * transform.localScale.x * 60.0f * (i + 1.0f));
		skillObject [i].transform.SetLocalScale (Vector3.one * skillObjectLocalScales[i]);
		skillObject [i].SetActive (true);

		while (skillCounts[i] < skillTime)
		{
			if (isDamage)
			{
				InvalidSkillObjects (i);
				yield break;
			}

			skillCounts [i] += Time.deltaTime;

			yield return null;
		}
		// The hit fires after skillTime (0.6 s). Each rock advances skillAttackIdx, so the two
		// rocks count as separate hits.
		SkillAttackInvoke ();
		skillAttackIdx++;

		float waitCount = 0;
		float waitMax = 0.5f;

		while (waitCount < waitMax)
		{
			if (isDamage)
			{
				InvalidSkillObjects (i);
				yield break;
			}

			waitCount += Time.deltaTime;
			yield return null;
		}

		InvalidSkillObjects (i);
		Debug.Log (i + " / " + (skillObjectNum - 1));
		// Only the last rock ends the skill, about 0.1 + 0.6 + 0.5 = 1.2 s after the sequence
		// begins.
		if (i == skillObjectNum - 1)
		{
			base.FinishSkill ();
		}
	}

	void InvalidSkillObjects(int i)
	{
		skillObject [i].transform.SetParent (transform, true);
		skillObject[i].transform.SetLocalPosition (Vector3.zero);
		skillObject [i].SetActive (false);
	}

	/// <summary>
	/// Empty, so the skill ends only when the last rock's coroutine calls base.FinishSkill.
	/// </summary>
	public override void FinishSkill ()
	{
	}

	protected override void RemoveSort()
	{
		for (int i = 0, iMax = skillObjectNum; i < iMax; i++)
		{
			// Unregisters each rock registered in AddSort.
			ssibp.sortTrasforms.RemoveAt (ssibp.sortTrasforms.IndexOf(skillObject [i].GetComponent<RectTransform> ()));
		}
	}
}
