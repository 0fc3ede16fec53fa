using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MonsterLife.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace MonsterLife.Tests
{
	/// <summary>A battle from BattleManagerBase.CreateMonster to its end, and the rules MonsterBase fights by.</summary>
	public class BattleTests : GameTest
	{
		/// <summary>
		/// Wraps the array as the "list" of an object, the shape every master and user table here
		/// is read in. Json.NET accepts the unquoted names and single-quoted strings the rows use.
		/// </summary>
		private static T Rows<T>(string list) { return JsonConvert.DeserializeObject<T>("{list:" + list + "}"); }

		/// <summary>
		/// The rows a quest battle reads: a deck of one unit (Monster9, melee, skill 1 hitting around it for 200% of ATK),
		/// quest 1 with two enemy groups on the field's data: two weak enemies in sight, then the boss, hidden until
		/// the first group falls (its releaseId).
		/// </summary>
		public BattleTests()
		{
			// With progress this high and isTutorial off, the quest tutorial stays off. The
			// tutorial test sets progress back to 9.
			CityDataManager.UpdateTblUser(new TblUserDto { level = 1, tutorialProgress = 99 });
			TutorialManagerBase.isTutorial = false;
			CityDataManager.mstUnitBase = Rows<MstUnitBase>("[{id:1,name:'Hero',rare:1,attackType:1,range:1,element:1,skillId:1,scriptId:9}," +
				"{id:2,name:'Slime',rare:1,attackType:1,range:1,element:2,scriptId:9},{id:3,name:'King',rare:1,attackType:1,range:1,element:2,scriptId:9}]");
			CityDataManager.mstUnit = Rows<MstUnit>("[{id:1,unitBaseId:1,str:30,inte:10,agi:20,addStrLevel:2,addInteLevel:1,addAgiLevel:1,spd:150,hit:100,span:1}]");
			CityDataManager.mstEnemy = Rows<MstEnemy>("[{id:1,unitBaseId:2,str:5,inte:5,agi:5,spd:60,hit:100,span:2},{id:2,unitBaseId:3,str:12,inte:5,agi:5,spd:60,hit:100,span:2}]");
			CityDataManager.mstSkill = Rows<MstSkill>("[{id:1,attackType:1,skillType:1,range:3,source:2,weight:'1,1',value:200,valueAdd:0}," +
				"{id:67,attackType:1,skillType:1,range:3,source:2,weight:'1',value:100},{id:68,attackType:1,skillType:1,range:3,source:2,weight:'1,1',value:150}," +
				"{id:69,attackType:1,skillType:1,range:3,source:2,weight:'1,1',value:120}]");
			CityDataManager.mstSkillEffect = Rows<MstSkillEffect>("[]");
			// The hero is element 1 and every enemy element 2, so the hero deals 2.0 times and
			// takes 0.5 times.
			CityDataManager.mstElementData = Rows<MstElementData>("[{id:1,attack:1,target:2,rate:2.0},{id:2,attack:2,target:1,rate:0.5}]");
			CityDataManager.mstQuest = Rows<MstQuest>("[{id:1,areaId:1,no:1,difficulty:1,distance:1600,timeLimit:180,dataGroupId:1}]");
			CityDataManager.mstQuestData = Rows<MstQuestData>("[{groupId:1,x:500,y:150,wall:800,visibleFlag:1,releaseId:''},{groupId:1,x:1100,y:150,wall:1500,visibleFlag:0,releaseId:'1'}]");
			// The two order-1 rows are the slimes of the first group, EnemyList[0].monsters[0] and
			// [1]. The order-2 row is the boss of the second group.
			CityDataManager.mstQuestEnemy = Rows<MstQuestEnemy>("[{questId:1,order:1,enemyId:1,enemyLevel:1,rare:1,currentClass:1}," +
				"{questId:1,order:1,enemyId:1,enemyLevel:1,rare:1,currentClass:1},{questId:1,order:2,enemyId:2,bossFlag:1,enemyLevel:1,rare:1,currentClass:1}]");
			CityDataManager.userUnit = Rows<TblUnit>("[{id:11,unitId:1,level:10,rarity:1,lessonClass:1,skillLevel:1}]");
			CityDataManager.tblItem = Rows<UserItem>("[]");
			CityDataManager.tblDeck = Rows<TblDeck>("[{deckId:1,unitId1:11}]");
			// Prefabs are registered by scriptId. A test that changes a scriptId registers the
			// unit base again.
			foreach (MstUnitBaseDto unitBase in CityDataManager.mstUnitBase.list) GameHost.AddMonsterPrefabs(unitBase.id, unitBase.scriptId);
			// This is the shared row itself, so a test may edit it, as the time-up test does with
			// timeLimit.
			QuestManager.questDto = CityDataManager.mstQuest.list[0];
		}

		/// <summary>Loads the Quest scene as the quest start does; QuestManager.Start creates the battle. The auto button is tapped.</summary>
		private static BattleManagerQuest StartBattle()
		{
			SceneManager.LoadScene(Scene.Quest.ToString());
			BattleManagerQuest bm = null;
			Assert.True(Engine.RunUntil(() => (bm = Object.FindObjectOfType<BattleManagerQuest>()) != null && bm.PlayerMonster != null, 10));
			// The battle must fight on its own. The button is tapped only while auto is off.
			if (!bm.isAuto) Tap(bm, "AutoButton");
			return bm;
		}

		private static GameObject Banner(BattleManagerQuest bm, string name) { return GameHost.Get<GameObject>(bm, name); }

		[Fact]
		public void AQuestBattleRunsUntilTheBossFallsAndTheClearIsSent()
		{
			BattleManagerQuest bm = StartBattle();
			MonsterBase hero = bm.PlayerMonster[0];
			MonsterBase boss = bm.EnemyList[1].monsters[0];
			Assert.False(boss.gameObject.activeSelf);

			// The first group falls: the boss's group is released onto the field.
			Assert.True(Engine.RunUntil(() => bm.EnemyList[0].isDestruction, 3000));
			Assert.True(bm.EnemyList[1].isBattle && boss.gameObject.activeSelf && boss.isBattle);
			Assert.True(hero.DamageAggregate > 0);

			Assert.True(Engine.RunUntil(() => bm.isEnd, 3000));
			Assert.True(boss.isDead && !hero.isDead);
			Assert.True(Banner(bm, "clear").activeSelf);
			// The clear banner's end hands the result to the quest: the clear is sent with the stars and the time left.
			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Cytevel/QuestEnd"), 200));
		}

		[Fact]
		public void WhenThePartyFallsTheBattleIsLostAndTheFailureSent()
		{
			// The hero barely scratches and the slimes hit hard, so the party falls first.
			CityDataManager.mstUnit.list[0].str = 1;
			CityDataManager.mstEnemy.list[0].str = 80;
			BattleManagerQuest bm = StartBattle();

			Assert.True(Engine.RunUntil(() => bm.isEnd, 3000));
			Assert.True(bm.PlayerMonster[0].isDead);
			Assert.True(Banner(bm, "gameOver").activeSelf);
			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Cytevel/QuestFailure"), 200));
		}

		[Fact]
		public void WhenTimeRunsOutTheBattleEndsWithTimeUp()
		{
			// Five seconds is far too short to beat both groups.
			QuestManager.questDto.timeLimit = 5;
			BattleManagerQuest bm = StartBattle();

			Assert.True(Engine.RunUntil(() => bm.isEnd, 400));
			Assert.True(bm.timeLimit < 1f);
			Assert.True(Banner(bm, "timeUp").activeSelf);
			Assert.False(Banner(bm, "clear").activeSelf);
			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Cytevel/QuestFailure"), 200));
		}

		[Fact]
		public void TheTutorialQuestPausesTheBattleToExplainTheAutoBattleWhenTheFirstGaugeFills()
		{
			CityDataManager.User.tutorialProgress = 9;
			BattleManagerQuest bm = StartBattle();
			TutorialParts part = GameHost.Get<TutorialParts[]>(GameHost.Get<TutorialManagerQuest>(bm, "tmq"), "tps")[0];
			// The battle waits under the tutorial's boss info until it is tapped away.
			Assert.Equal(0f, Time.timeScale);
			Tap(GameObject.Find(GameHost.Get<GameObject>(bm, "tutorialUIPrefab").name + "(Clone)").GetComponent<Button>());
			Assert.Equal(1f, Time.timeScale);

			// Just short of full, so the first fill comes a few frames into the fight and brings
			// up the tutorial's part.
			GameHost.Set(bm.PlayerMonster[0], "skillCur", 99.9f);
			Assert.True(Engine.RunUntil(() => part.gameObject.activeSelf, 600));
			Assert.Equal(1, TutorialManagerBase.tutorialIdx);
			Assert.Equal(0f, Time.timeScale);
			// A tap shows the whole text, the next ends the part and the battle goes on.
			Tap(part.GetComponent<Button>());
			Tap(part.GetComponent<Button>());
			Assert.Equal(2, TutorialManagerBase.tutorialIdx);
			Assert.False(part.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
		}

		/// <summary>A normal attack landing on target (its animation's AttackAction event); returns the damage taken.</summary>
		private static int Hit(MonsterBase attacker, MonsterBase target)
		{
			int before = target.status.Hp;
			// The target is set directly, so AttackAction lands on it without the walk and the
			// animation.
			GameHost.Set(attacker, "targetPhase", new MonsterBase.TargetPhase(target, MonsterBase.Phase.Attack));
			attacker.AttackAction();
			return before - target.status.Hp;
		}

		[Fact]
		public void DamageFollowsHitCriticalDefenceByAttackTypeElementAndLifeSteal()
		{
			BattleManagerQuest bm = StartBattle();
			MonsterBase hero = bm.PlayerMonster[0];
			MonsterBase slime = bm.EnemyList[0].monsters[0];
			// The stats are overwritten so the damage does not hang on level growth. Hit 100 and
			// Avd 0 let every blow land, and Cri 0 rules out criticals.
			hero.status.Atk = 100;
			hero.status.Matk = 300;
			hero.status.Hit = 100;
			hero.status.Cri = 0;
			slime.status.Def = 20;
			slime.status.Mdef = 50;
			slime.status.Avd = 0;
			// HP high enough that no hit in this test kills the slime.
			slime.status.Hp = slime.status.HpMax = 100000;

			// Physical: (ATK - DEF) x 2.0, the rate of element 1 against element 2.
			Assert.Equal(160, Hit(hero, slime));
			Assert.Equal(160, hero.DamageAggregate);
			hero.status.Cri = 100;
			// A critical is 1.5 times: 160 x 1.5 = 240.
			Assert.Equal(240, Hit(hero, slime));
			hero.status.Cri = 0;
			// Magic attackers hit MATK against MDEF.
			hero.status.AttackType = 2;
			// (300 - 50) x 2.0 = 500.
			Assert.Equal(500, Hit(hero, slime));
			// Hit 0 against avoid: 5 in 100 land (this roll misses).
			hero.status.Hit = -100;
			// A fixed seed makes the 5-in-100 roll repeat; with seed 1 it misses.
			Random.InitState(1);
			Assert.Equal(0, Hit(hero, slime));
			// Life steal: the attacker gets back its LifeRecovery % of the damage done.
			hero.status.Hit = 100;
			hero.status.LifeRecovery = 10;
			hero.status.Hp = 100;
			Assert.Equal(500, Hit(hero, slime));
			// 10% of 500 is 50, so 100 + 50 = 150.
			Assert.Equal(150, hero.status.Hp);
		}

		[Fact]
		public void AFullGaugeFiresTheSkillOnTheTargetsInItsCollider()
		{
			BattleManagerQuest bm = StartBattle();
			MonsterBase hero = bm.PlayerMonster[0];
			MonsterBase near = bm.EnemyList[0].monsters[0], far = bm.EnemyList[0].monsters[1];
			// Waits for a first blow, so the hero stands in reach of the near slime.
			Assert.True(Engine.RunUntil(() => hero.DamageAggregate > 0, 600));
			hero.status.Atk = 100;
			near.status.Def = 20;
			near.status.Hp = near.status.HpMax = 100000;
			far.status.Hp = far.status.HpMax = 100000;
			// 600 to the right puts the far slime outside the skill's collider.
			far.transform.localPosition = near.transform.localPosition + Vector3.right * 600f;
			GameHost.Set(hero, "skillCur", 100f);

			Assert.True(Engine.RunUntil(() => hero.isSkill, 100));
			// The gauge empties as the skill starts.
			Assert.Equal(0f, GameHost.Get<float>(hero, "skillCur"));
			int before = near.status.Hp;
			Assert.True(Engine.RunUntil(() => !hero.isSkill, 100));
			// Skill 1: two hits of weight 1 of 2, each (200% of ATK - DEF) / 2 x 2.0 for the element.
			Assert.Equal(360, before - near.status.Hp);
			Assert.Equal(100000, far.status.Hp);
		}

		[Fact]
		public void EveryUnitANewUserIsGivenFiresItsSkillInAFight()
		{
			// The server's own data: the new user's deck fights quest 1; the monsters are those of the data's scripts.
			EnterCity();
			foreach (JToken unitBase in Master("mstUnitBase")) GameHost.AddMonsterPrefabs((int)unitBase["id"], (int)unitBase["scriptId"]);
			CityDataManager.tblDeck = Rows<TblDeck>(User["tblDeck"].ToString());
			QuestManager.questDto = CityDataManager.LoadMstQuestFromId(1);
			BattleManagerQuest bm = StartBattle();
			// Every unit must keep a live foe to hit through the whole test.
			foreach (MonsterBase enemy in bm.EnemyList.SelectMany(g => g.monsters)) enemy.status.Hp = enemy.status.HpMax = 100000;
			// Empty deck slots leave nulls in PlayerMonster.
			Assert.Equal(User["tblUnit"].Count(), bm.PlayerMonster.Count(m => m != null));
			Assert.True(Engine.RunUntil(() => bm.PlayerMonster.All(m => m.DamageAggregate > 0), 1500));

			foreach (MonsterBase unit in bm.PlayerMonster)
			{
				// Half HP leaves a healing skill room to heal.
				unit.status.Hp = unit.status.HpMax / 2;
				GameHost.Set(unit, "skillCur", 100f);
				Assert.True(Engine.RunUntil(() => unit.isSkill, 100), unit.mstUnitBase.name);
				int hp = unit.status.Hp, damage = unit.DamageAggregate;
				Assert.True(Engine.RunUntil(() => !unit.isSkill, 200), unit.mstUnitBase.name);
				// A skill against the foes hurts them; a healing one heals (the caster at least).
				Assert.True(unit.DamageAggregate > damage || unit.status.Hp > hp, unit.mstUnitBase.name);
			}
		}

		[Fact]
		public void AHealingSkillHealsItsCasterOnce()
		{
			// Monster6 heals the allies in its collider and itself (its own body is not in its collider).
			CityDataManager.mstUnitBase.list[0].scriptId = 6;
			CityDataManager.mstUnitBase.list[0].skillId = 2;
			CityDataManager.mstSkill.list.Add(JsonConvert.DeserializeObject<MstSkillDto>("{id:2,attackType:2,skillType:2,range:3,source:3,weight:'1',value:100}"));
			// The constructor registered unit base 1 under script 9, so it is registered again
			// under 6.
			GameHost.AddMonsterPrefabs(1, 6);
			BattleManagerQuest bm = StartBattle();
			MonsterBase hero = bm.PlayerMonster[0];
			// The enemies are moved far off, so only the caster is in play.
			foreach (MonsterBase enemy in bm.EnemyList[0].monsters) enemy.transform.localPosition = new Vector3(1500f, 150f);
			// The stats are set only after the opening zoom.
			Assert.True(Engine.RunUntil(() => !GameHost.Get<bool>(hero, "isStartZoom"), 200));
			hero.status.Matk = 300;
			hero.status.Hp = 100;
			GameHost.Set(hero, "skillCur", 100f);

			Assert.True(Engine.RunUntil(() => hero.isSkill, 100));
			Assert.True(Engine.RunUntil(() => !hero.isSkill, 100));
			// 100 + 100% of 300 MATK = 400. Healed twice, it would be 700.
			Assert.Equal(400, hero.status.Hp);
		}

		[Fact]
		public void ABossFollowsItsAttackPattern()
		{
			// The king is Monster37, alone in the first group: three normal attacks, then its far attack (Attack3).
			CityDataManager.mstUnitBase.list[2].scriptId = 37;
			CityDataManager.mstUnitBase.list[2].skillId = 68;
			// The two slime rows are dropped, and the boss is moved to order 1, the first and only
			// group.
			CityDataManager.mstQuestEnemy.list.RemoveRange(0, 2);
			CityDataManager.mstQuestEnemy.list[0].order = 1;
			BattleManagerQuest bm = StartBattle();
			MonsterBase hero = bm.PlayerMonster[0];
			MonsterBase boss = bm.EnemyList[0].monsters[0];
			Assert.IsType<Monster37>(boss);
			boss.status.Hp = boss.status.HpMax = 100000;
			hero.status.Hp = hero.status.HpMax = 100000;

			Assert.True(Engine.RunUntil(() => boss.isSkill, 1500));
			Assert.Equal("Attack3", GameHost.Get<object>(boss, "nowFlow").ToString());
			// Three normal attacks came before the far one.
			Assert.Equal(3, GameHost.Get<int>(boss, "nowAttackFlowProgress"));
			int before = hero.status.Hp;
			Assert.True(Engine.RunUntil(() => !boss.isSkill, 100));
			Assert.True(hero.status.Hp < before);
		}
	}
}
