/*
 * Spawns this monster's model, a skill hit collider sized by the skill's range, and a hidden skill
 * effect object, all under this monster. When a skill starts, the target list is narrowed to
 * monsters on the opposing side before the base class runs. The skill's first action detaches the
 * effect, places it ahead of the monster, starts hit detection and launches a coroutine that
 * slides it forward. The coroutine then ends the skill and puts the effect back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster8 : MonsterBase
{
	GameObject skillObject;

	public Monster8()
	{

    }

	protected override void SetIndividualInfo()
	{
		//monster
		monsterObject = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mstUnitBase.id));
		monsterObject.transform.SetParent(transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");

		//当たり判定オブジェクト生成
		skillColl = GameObject.Instantiate(bm.skillColliders[0]);
		skillColl.transform.SetParent(transform, false);
		skillColl.transform.SetLocalPosition(Vector3.zero);
		// The collider's scale is skill.Range times the prefab's own x scale, e.g. range 2 on an x
		// scale of 0.5 gives 1.
		skillColl.transform.SetLocalScale(skill.Range * skillColl.transform.localScale.x);

		//skillObject生成
		skillObject = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster" + mstUnitBase.id + "Skill"));
		skillObject.transform.SetParent(transform, false);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.transform.SetLocalScale(!isBoss ? monsterScale : bossScale);
		// The effect stays hidden until SkillAction step 0.
		skillObject.SetActive(false);
	}

	protected override void AddSort()
	{
		ssibp.sortTrasforms.Add(skillObject.GetComponent<RectTransform>());
	}
		
	public override bool StartSkill()
	{
		// Filtering runs before the base call, so the list is narrowed even when the base refuses
		// the skill.
		SetSkillTarget();
		//継承元でfalseが帰って来たら、skill開始不可能と言うこと
		if (!base.StartSkill())
			return false;

		return true;
	}

	//ダメージ対象のターゲットをセット
	private void SetSkillTarget()
	{
		var mbList = new List<MonsterBase>();

		for (int i = 0, max = skillTargetList.Count; i < max; i++)
		{
			//ダメージを受けるのは自分が入っているdecksの逆に入ってるモンスター
			if (isPlayer != skillTargetList[i].isPlayer)
				mbList.Add(skillTargetList[i]);

		}
		//skill対象リストを、味方を除いた物に置き換え
		skillTargetList.Clear();
		// Clear empties the old list object for anything else still holding it.
		skillTargetList = mbList;
	}

	//monsterスキルモデルのActionを実装
	public override void SkillAction()
	{
		var idx = skillActionIdx;

		switch (idx)
		{
			//攻撃用オブジェクトを生成
			case 0:
				// Moving the effect to the monster's parent lets it travel on its own; the x scale
				// carries the monster's facing sign.
				skillObject.transform.SetParent(transform.parent);
				skillObject.transform.SetLocalScale(Vector3.one);
				skillObject.transform.SetLocalScaleX(transform.localScale.x*0.8f);
				skillObject.transform.SetLocalScaleY(skillObject.transform.localScale.y*0.8f);
				// The offset is 50 units ahead in the facing direction and 50 up, e.g. an x scale
				// of -1 gives (-50, 50).
				skillObject.transform.SetLocalPosition(transform.localPosition + new Vector3(50 * transform.localScale.x,50,0));
				skillObject.transform.SetLocalEulerAnglesY(0);
				skillObject.SetActive(true);
				//当たり判定を開始
				SkillAttackInvoke();
				skillAttackIdx += 1;

				StartCoroutine(UpdateSkillAttackObject());

				break;
				
			default:
				break;
		}

	}

	//攻撃用オブジェクトを毎フレーム更新
	private IEnumerator UpdateSkillAttackObject()
	{
		var waitMax = 0.6f;
		var waitCount = 0f;
		// At an x scale of 1 the effect moves about 6 units over 0.6 s. If isDamage is set, it
		// stops early and base.FinishSkill is skipped.
		while (waitCount < waitMax)
		{
			if (isDamage)
			{
				InvalidSkillObjects();
				yield break;
			}

			skillObject.transform.Translate(Vector3.right * 10 *  transform.localScale.x* Time.deltaTime);
			waitCount += Time.deltaTime;
			yield return null;
		}

		// 攻撃失敗でも初期状態に戻す
		base.FinishSkill ();
		InvalidSkillObjects ();
	}

	private void InvalidSkillObjects()
	{
		skillObject.transform.SetParent(transform);
		skillObject.transform.SetLocalPosition(Vector3.zero);
		skillObject.SetActive(false);
	}

	//攻撃が終わった後に追加の処理を組みたい場合は追加
	public override void FinishSkill()
	{

	}

	protected override void RemoveSort()
	{
		// Expects AddSort to have added this same RectTransform first.
		ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject.GetComponent<RectTransform>()));
	}
}
