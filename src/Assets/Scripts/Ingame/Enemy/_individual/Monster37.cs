/*
 * Drives a boss that rotates through three actions: a skill, a mid-range attack (Attack2) and a
 * far-range attack (Attack3). SetInfoEnemy fills haveSkillIds before the base setup and turns on
 * skill use. SetIndividualInfo builds the ten-step AttackFlow, one effect object for each action,
 * and three boss colliders. SkillAction picks a branch of UpdateSkillAttackObject from nowFlow.
 * That coroutine shows the matching effect, waits, calls SkillAttackInvoke, then base.FinishSkill,
 * and finally hides the effect under the boss again. The skill and Attack3 branches invoke twice,
 * once at half time and once at the end. Attack2 invokes once.
 */
using UnityEngine;
using System.Collections;

// 害虫7・移動足止め誘導・ボス
public class Monster37 : BossBase
{
	Vector3 targetPos;

	/// <summary>
	/// Each array holds one object. Every loop reads Length, so adding slots adds more effects.
	/// </summary>
	GameObject[] attack2Object = new GameObject[1];
	GameObject[] attack3Object = new GameObject[1];

	/// <summary>
	/// Both offsets are zero, so these effects start at the boss's own position.
	/// </summary>
	Vector3 attack2ObjeOffset = new Vector3( 0f , 0f ,0f );   // オフセット
	Vector3 attack3ObjeOffset = new Vector3( 0f , 0f ,0f );   // オフセット
	
	readonly float attack2Time = 1.0f;  // 中距離通常攻撃の時間
	readonly float attack3Time = 1.0f;  // 遠距離通常攻撃の時間

	GameObject[] skillObject = new GameObject[1];
	readonly float       skillTime = 1.0f;      // スキルが発動するまでの時間
	/// <summary>
	/// Raises the skill effect 30 units above the boss.
	/// </summary>
	Vector3 skillPositionOffset = Vector3.up * 30.0f;

	public override void SetInfoEnemy(MstEnemyDto _enemy, MstQuestEnemyDto _questEnemy, int _fomationId, int _fomationNo, BattleManagerBase _bm,
	                                  SortSiblingIndexByPositionY _ssibp, GameObject _damageArea)
	{

		// These ids are filled in before base.SetInfoEnemy is called.
		haveSkillIds = new int[] {
			68,
			67,
			69,
		};

		base.SetInfoEnemy(_enemy, _questEnemy, _fomationId , _fomationNo , _bm, _ssibp, _damageArea);

		//スキル所持してるよ
        skillUse = true;
	}

	protected override void SetIndividualInfo()
	{
		//モンスター
		AttackFlow = new FlowType[] {
			FlowType.normalAttack
			, FlowType.normalAttack
			, FlowType.normalAttack
			, FlowType.Attack3
			, FlowType.normalAttack
			, FlowType.normalAttack
			, FlowType.normalAttack
			, FlowType.Attack2
			, FlowType.normalAttack
			, FlowType.normalAttack
		};

		monsterObject = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster115"));
		monsterObject.transform.SetParent(this.transform, false);
		monsterObject.transform.SetLocalPosition(Vector3.zero);
		ma = monsterObject.GetComponent<MonsterAnimation>();
		ma.mb = this;
		ma.SetTrigger("Walk");

		for (int count = 0, max = attack2Object.Length; count < max; ++count)
		{
			attack2Object[count] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster115Attack2"));
			attack2Object[count].transform.SetParent(this.transform, false);
			attack2Object[count].transform.SetLocalPosition(Vector3.zero);
			attack2Object[count].transform.SetLocalScale(isBoss ? bossScale : monsterScale);
			attack2Object[count].transform.SetLocalEulerAnglesY(0.0f);
			attack2Object[count].SetActive(false);
		}

		for (int count = 0, max = attack3Object.Length; count < max; ++count)
		{
			attack3Object[count] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster115Attack3"));
			attack3Object[count].transform.SetParent(this.transform, false);
			attack3Object[count].transform.SetLocalPosition(Vector3.zero);
			attack3Object[count].transform.SetLocalScale(isBoss ? bossScale : monsterScale);
			attack3Object[count].transform.SetLocalEulerAnglesY(0.0f);
			attack3Object[count].SetActive(false);
		}

		for (int count = 0, max = skillObject.Length; count < max; ++count)
		{
			skillObject[count] = Instantiate(Resources.Load<GameObject>("Prefabs/MonsterEffect/Monster115Skill"));
			skillObject[count].transform.SetParent(this.transform, false);
			skillObject[count].transform.SetLocalPosition(Vector3.zero);
			skillObject[count].transform.SetLocalScale(isBoss ? bossScale : monsterScale);
			skillObject[count].transform.SetLocalEulerAnglesY(0.0f);
			skillObject[count].SetActive(false);
		}

		//スキルコライダー
		bossColliders[0] = Instantiate(Resources.Load<GameObject>("Prefabs/SkillCollider/Boss/type_3"));
		bossColliders[0].transform.SetParent(this.transform, false);
		bossColliders[0].transform.SetLocalPosition(Vector3.zero);
		// Stretches the prefab's scale to 11 times its x and 5.5 times its y.
		bossColliders[0].transform.SetLocalScale(new Vector3(11.0f * bossColliders[0].transform.localScale.x, 5.5f * bossColliders[0].transform.localScale.y, bossColliders[0].transform.localScale.z));
		bossColliders[0].GetComponent<SkillColliderBossBase>().bossSkillType = BossSkillType.Skill;
		//攻撃スキルコライダー
		bossColliders[1] = Instantiate(Resources.Load<GameObject>("Prefabs/SkillCollider/Boss/type_4"));
		bossColliders[1].transform.SetParent(this.transform, false);
		bossColliders[1].transform.SetLocalPosition(Vector3.zero);
		// The Attack_2 collider scales on both axes by haveSkillList[1].Range times range.
		bossColliders[1].transform.SetLocalScaleX(haveSkillList[1].Range * range);
		bossColliders[1].transform.SetLocalScaleY(haveSkillList[1].Range * range);
		bossColliders[1].GetComponent<SkillColliderBossBase>().bossSkillType = BossSkillType.Attack_2;
		//攻撃スキルコライダー
		bossColliders[2] = Instantiate(Resources.Load<GameObject>("Prefabs/SkillCollider/Boss/type_2"));
		bossColliders[2].transform.SetParent(this.transform, false);
		bossColliders[2].transform.SetLocalPosition(Vector3.zero);
		// The Attack_3 collider scales only on x, by haveSkillList[2].Range with no range factor.
		bossColliders[2].transform.SetLocalScaleX(haveSkillList[2].Range);
		bossColliders[2].GetComponent<SkillColliderBossBase>().bossSkillType = BossSkillType.Attack_3;

	}

	protected override void AddSort()
	{
		// Adds the skill, Attack2 and Attack3 effects for sorting. RemoveSort finds each one by
		// IndexOf, so the order here does not matter there.
		for (int count = 0, max = skillObject.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.Add(skillObject[count].GetComponent<RectTransform>());
		}
		for (int count = 0, max = attack2Object.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.Add(attack2Object[count].GetComponent<RectTransform>());
		}
		for (int count = 0, max = attack3Object.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.Add(attack3Object[count].GetComponent<RectTransform>());
		}
	}

    protected override void StartAttack()
    {
        base.StartAttack();
    }


    public override void SkillAction()
    {
		base.SkillAction();

		switch (skillActionIdx)
		{
			//射撃中
			case 1:
				// Any flow other than Attack2 or Attack3, normal attack included, runs the skill
				// branch.
				if (nowFlow == FlowType.Attack2)
				{
					//中距離通常攻撃エフェクト攻撃
					StartCoroutine(UpdateSkillAttackObject(BossSkillType.Attack_2));
				}
				else if (nowFlow == FlowType.Attack3)
				{
					//遠距離通常攻撃エフェクト攻撃
					StartCoroutine(UpdateSkillAttackObject(BossSkillType.Attack_3));
				}
				else
				{
					//スキルエフェクト攻撃ダメージ処理あり
					StartCoroutine(UpdateSkillAttackObject(BossSkillType.Skill));
				}
				break;
		}
    }

	/// <summary>
	/// Exactly one branch runs for each call, and waitCount starts at zero for that branch. Each
	/// SkillAttackInvoke is followed by skillAttackIdx++.
	/// </summary>
	IEnumerator UpdateSkillAttackObject(BossSkillType skillType)
	{
		float waitCount = 0.0f;
		float waitMax;

		if (skillType == BossSkillType.Skill)
		{
			//スキルエフェクト攻撃ダメージ処理あり
			for (int i = 0, iMax = skillObject.Length; i < iMax; ++i)
			{
				skillObject[i].transform.SetParent(this.transform.parent, true);
				// After the reparent the effect sits at the boss's local position, so adding the
				// offset puts it 30 units above the boss.
				skillObject[i].transform.SetLocalPosition(skillObject[i].transform.localPosition + skillPositionOffset);
				// Resets the scale to one, replacing the bossScale or monsterScale set when the
				// effect was created.
				skillObject[i].transform.SetLocalScale(Vector3.one);
				skillObject[i].SetActive(true);
			}
			bool invokeFlag = true;
			waitMax = skillTime;
			while (waitCount < waitMax)
			{
				waitCount += Time.deltaTime;

				// モンスター側にダメージを受けた時x軸に後ろに下げる仕様
				// 大本の材料では毎フレーム回す必要が無さそうなので
				// 攻撃時間の半分に設定する
				if(waitCount > waitMax / 2.0f)
				{
					// invokeFlag allows only one mid-way hit. With skillTime 1.0, the first hit
					// lands a little after 0.5 s and the second after the loop ends, at about 1.0
					// s.
					if (invokeFlag)
					{
						invokeFlag = false;

						//攻撃実行
						this.SkillAttackInvoke();
						skillAttackIdx++;
					}
				}

				yield return null;
			}

			//攻撃実行
			this.SkillAttackInvoke();
			skillAttackIdx++;

			// The action is finished before the effect is put back under the boss and hidden.
			base.FinishSkill();

			for (int i = 0, iMax = skillObject.Length; i < iMax; ++i)
			{
				skillObject[i].transform.SetParent(this.transform, true);
				skillObject[i].transform.SetLocalPosition(Vector3.zero);
				skillObject[i].SetActive(false);
			}
			yield break;
		}


		if (skillType == BossSkillType.Attack_2)
		{
			//中距離通常攻撃エフェクト攻撃
			for (int i = 0, iMax = attack2Object.Length; i < iMax; ++i)
			{
				attack2Object[i].transform.SetParent(this.transform.parent, true);
				attack2Object[i].transform.SetLocalPosition
					(attack2Object[i].transform.localPosition + new Vector3(attack2ObjeOffset.x * this.transform.localScale.x, attack2ObjeOffset.y, attack2ObjeOffset.z));
				// The x scale follows the boss's facing, so the effect flips with it.
				attack2Object[i].transform.SetLocalScale(new Vector3(this.transform.localScale.x , 1f , 1f));
				attack2Object[i].SetActive(true);
			}

			waitMax = attack2Time;
			while (waitCount < waitMax)
			{
				// Attack2 just waits out attack2Time and then hits once.
				waitCount += Time.deltaTime;
				yield return null;
			}

			//攻撃実行
			this.SkillAttackInvoke();
			skillAttackIdx++;

			base.FinishSkill();

			for (int i = 0, iMax = attack2Object.Length; i < iMax; ++i)
			{
				attack2Object[i].transform.SetParent(this.transform, true);
				attack2Object[i].transform.SetLocalPosition(Vector3.zero);
				attack2Object[i].SetActive(false);
			}
			yield break;
		}

		if (skillType == BossSkillType.Attack_3)
		{
			//遠距離通常攻撃エフェクト攻撃
			for (int i = 0, iMax = attack3Object.Length; i < iMax; ++i)
			{
				attack3Object[i].transform.SetParent(this.transform.parent, true);
				attack3Object[i].transform.SetLocalPosition
					(attack3Object[i].transform.localPosition + new Vector3(attack3ObjeOffset.x * this.transform.localScale.x, attack3ObjeOffset.y, attack3ObjeOffset.z));
				attack3Object[i].transform.SetLocalScale( Vector3.one);
				attack3Object[i].SetActive(true);
			}

			waitMax = attack3Time;
			Vector3 fromPosi = this.transform.localPosition + new Vector3(attack3ObjeOffset.x * this.transform.localScale.x, attack3ObjeOffset.y, attack3ObjeOffset.z);
			// The target point is 100 units along the facing direction. With localScale.x = -1,
			// the effect moves 100 units to the left.
			Vector3 toPosi = fromPosi + Vector3.right * 100.0f * this.transform.localScale.x;
			bool invokeFlag = true;
			while (waitCount < waitMax)
			{
				waitCount += Time.deltaTime;
				for (int i = 0, iMax = attack3Object.Length; i < iMax; ++i)
				{
					// Vector3.Lerp clamps t to 0..1, so a last frame that overshoots still ends at
					// toPosi.
					attack3Object[i].transform.SetLocalPosition( Vector3.Lerp(fromPosi , toPosi , waitCount / waitMax));
				}


				// モンスター側にダメージを受けた時x軸に後ろに下げる仕様
				// 大本の材料では毎フレーム回す必要が無さそうなので
				// 攻撃時間の半分に設定する
				if(waitCount > waitMax / 2.0f)
				{
					if (invokeFlag)
					{
						invokeFlag = false;

						//攻撃実行
						this.SkillAttackInvoke();
						skillAttackIdx++;
					}
				}

				yield return null;
			}

			//攻撃実行
			this.SkillAttackInvoke();
			skillAttackIdx++;

			base.FinishSkill();

			for (int i = 0, iMax = attack3Object.Length; i < iMax; ++i)
			{
				attack3Object[i].transform.SetParent(this.transform, true);
				attack3Object[i].transform.SetLocalPosition(Vector3.zero);
				attack3Object[i].SetActive(false);
			}
			yield break;
		}

	}

	/// <summary>
	/// This is left empty on purpose. UpdateSkillAttackObject calls base.FinishSkill itself.
	/// </summary>
	public override void FinishSkill()
	{
	}


	/// <summary>
	/// Removes each effect's RectTransform found by IndexOf. This mirrors the objects that AddSort
	/// registered.
	/// </summary>
	protected override void RemoveSort()
	{
		for (int count = 0, max = skillObject.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(skillObject[count].GetComponent<RectTransform>()));
		}
		for (int count = 0, max = attack2Object.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attack2Object[count].GetComponent<RectTransform>()));
		}
		for (int count = 0, max = attack3Object.Length; count < max; ++count)
		{
			ssibp.sortTrasforms.RemoveAt(ssibp.sortTrasforms.IndexOf(attack3Object[count].GetComponent<RectTransform>()));
		}
	}
}
