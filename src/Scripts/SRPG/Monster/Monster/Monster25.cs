/*
 * Runs a charging skill. Step 1 sets isRun, starts moving the monster horizontally in its facing
 * direction each frame and invokes one skill hit, and step 2 clears isRun to stop the run. While
 * running, each opposing unit that enters the skill collider becomes the only skill target and
 * receives its own hit.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster25 : MonsterBase {

	// スキル関係
	bool	isRun;



	protected override void SetIndividualInfo () {
		monsterObject = Instantiate (Resources.Load<GameObject> ("Prefabs/Monster/Monster" + mstUnitBase.id));
		monsterObject.transform.SetParent (transform, false);
		monsterObject.transform.SetLocalPosition (Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation> ();
		ma.mb = this;
		ma.SetTrigger ("Walk");

		skillColl = Instantiate (bm.skillColliders [3]);
		skillColl.transform.SetParent (transform, false);
		skillColl.transform.SetLocalPosition (Vector3.zero);
		skillColl.transform.SetLocalScale (skill.Range * skillColl.transform.localScale.x);
	}

	public override bool StartSkill () {
		if (!base.StartSkill ()) {
			return false;
		}
		return true;
	}

	public override void SkillAction () {
		base.SkillAction ();

		if (skillActionIdx == 1) {
			isRun = true;
			StartCoroutine (UpdateSkillObject ());
			SkillAttackInvoke ();
		} else if (skillActionIdx == 2) {
			isRun = false;
		}
	}

	IEnumerator UpdateSkillObject () {
		while (isRun) {
			if (isDamage) {
				yield break;
			}
			// Moves at 1.5 times Spd, so Spd 40 gives 60 units per second, and the sign follows
			// GetDirection.
			transform.AddLocalPositionX (Time.deltaTime * (!GetDirection () ? -status.Spd : status.Spd) * 1.5f);
			yield return null;
		}
	}

	/// <summary>
	/// While running, the list is cleared first so each hit lands only on the unit that just
	/// entered. Same-side units are ignored. Outside a run, base handling applies.
	/// </summary>
	public override void SkillTriggerEnter (MonsterBase _mb) {
		if (isRun) {
			if (_mb.isPlayer != isPlayer) {
				skillTargetList.Clear ();
				base.SkillTriggerEnter (_mb);
				SkillAttackInvoke ();
			}
		} else {
			base.SkillTriggerEnter (_mb);
		}
	}


}
