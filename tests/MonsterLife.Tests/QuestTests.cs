using System;
using System.Linq;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace MonsterLife.Tests
{
	/// <summary>Quests (area, stage, ready, battle, clear, failure, skip, reset), extra challenges, survival.</summary>
	public class QuestTests : GameTest
	{
		// ---- quest ----

		[Fact]
		public void AQuestIsChosenOnTheCitysMapsStartedFoughtAndClearedWithItsStarsAndRewards()
		{
			EnterCity(Strong);
			QuestAreaDialog qad = InCity<QuestAreaDialog>();
			QuestStageDialog qsd = GameHost.Get<QuestStageDialog>(qad, "qsd");
			QuestReadyDialog qrd = GameHost.Get<QuestReadyDialog>(qsd, "qrd");
			Tap(MenuButton("Quest"));

			Tap(GameHost.Get<QuestDialogButton[]>(qad, "abs")[0], "button");
			Assert.True(Engine.RunUntil(() => qsd.gameObject.activeSelf, 300));
			Assert.Equal("Green Forest", GameHost.Get<UnityEngine.UI.Text>(qsd, "areaName").text);
			Tap(GameHost.Get<QuestDialogButton[]>(qsd, "sbs")[0], "button");
			Assert.True(Engine.RunUntil(() => qrd.gameObject.activeSelf, 300));
			Assert.Equal("Green Forest 1", GameHost.Get<UnityEngine.UI.Text>(qrd, "nameText").text);
			int life = (int)User["tblUser"]["life"], coin = (int)User["tblUser"]["coin"], food = (int)User["tblUser"]["food"];

			Tap(qrd, "FormationButton");
			Tap(GameHost.Get<DeckDialog>(qrd, "dd"), "playButton");

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BattleManagerQuest>() != null, 600));
			// Starting a quest costs 3 life, taken when the battle opens, not at the clear.
			Assert.Equal(life - 3, (int)User["tblUser"]["life"]);
			Assert.Equal(1, (int)User["questPlay"]["questId"]);
			// The battle runs on its own (auto) until the boss falls; the result dialog sends the clear.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(1) != null, 6000));
			// Single: the first clear writes exactly one row. Master row 0 is taken as quest 1.
			JObject row = (JObject)User["tblQuest"].Single(), quest = (JObject)Master("mstQuest")[0];
			Assert.Equal(1, (int)row["questId"]);
			Assert.InRange((int)row["rank"], 1, 3);
			Assert.Equal((int)row["rank"], CityDataManager.LoadTblQuestFromQuestId(1).rank);
			Assert.Equal(coin + Reward(1, 1), (int)User["tblUser"]["coin"]);
			Assert.Equal(food + Reward(1, 2), (int)User["tblUser"]["food"]);
			// Equality, not a sum, holds only while the user and the unit start at zero exp.
			Assert.Equal((int)quest["userExp"], (int)User["tblUser"]["exp"]);
			Assert.Equal((int)quest["unitExp"], (int)User["tblUnit"][0]["exp"]);
			Assert.Null(User["questPlay"]);
			// The result dialog shows the stars won and the coins given.
			QuestResultDialog result = GameHost.Get<QuestResultDialog>(UnityEngine.Object.FindObjectOfType<BattleManagerQuest>(), "qrd");
			Assert.True(Engine.RunUntil(() => GameHost.Get<GameObject>(result, "buttons").activeSelf, 300));
			// One active star object per rank point.
			Assert.Equal((int)row["rank"], GameHost.Get<GameObject[]>(result, "stars").Count(s => s.activeSelf));
			Assert.Equal("+" + Reward(1, 1), GameHost.Get<UnityEngine.UI.Text>(result, "getCoin").text);

			// Back to the city's stage map.
			Tap(result, "buttons/StageButton");
			Assert.True(Engine.RunUntil(() => GameObject.Find("CityCanvas") != null && InCity<QuestStageDialog>().gameObject.activeInHierarchy, 600));
		}

		[Fact]
		public void AClearThatRaisesTheUsersLevelShowsTheLevelUpOverTheResult()
		{
			// Exp sits just below the level reached by this clear's userExp. The dialog is
			// expected to read "Lv.2".
			EnterCity(t => { Strong(t); t["tblUser"]["exp"] = 95; });
			BattleManagerQuest bm = StartQuest(Ready(1, true));
			QuestResultDialog result = GameHost.Get<QuestResultDialog>(bm, "qrd");
			LevelUpDialog lud = GameHost.Get<LevelUpDialog>(result, "lud");

			// The result opens alone (its status and level up closed); once it has shown all, the level up comes over it.
			Assert.True(Engine.RunUntil(() => result.gameObject.activeInHierarchy, 6000));
			Assert.False(lud.gameObject.activeSelf);
			Assert.False(GameHost.Get<QuestStatusDialog>(result, "qsd").gameObject.activeSelf);
			Assert.True(Engine.RunUntil(() => GameHost.Get<GameObject>(result, "buttons").activeSelf, 300));
			Assert.True(lud.gameObject.activeSelf);
			Assert.Equal("Lv.2", GameHost.Get<UnityEngine.UI.Text[]>(lud, "afterValues")[0].text);
			Tap(lud, "Close");
			Assert.True(Engine.RunUntil(() => !lud.gameObject.activeSelf, 300));
			Assert.True(result.gameObject.activeInHierarchy);
		}

		[Fact]
		public void AQuestsBossComesOnTheFieldAndItsFallClearsTheQuest()
		{
			// Picks a boss row whose unit base runs script 37, reached through mstEnemy's
			// unitBaseId. First throws if the master tables hold no such boss.
			JToken boss = Master("mstQuestEnemy").First(e => (int)e["bossFlag"] == 1 && Master("mstUnitBase").Any(b => (int)b["scriptId"] == 37
				&& (int)b["id"] == (int)Master("mstEnemy").First(n => (int)n["id"] == (int)e["enemyId"])["unitBaseId"]));
			int questId = (int)boss["questId"];
			EnterCity(Strong);
			// Ready takes a stage number, not a quest id, and always opens area 1 as a normal
			// stage, so the boss quest found above has to sit there.
			BattleManagerQuest bm = StartQuest(Ready((int)Master("mstQuest").First(q => (int)q["id"] == questId)["no"], true));

			// Single also checks that the quest fields exactly one boss.
			MonsterBase queen = bm.EnemyList.SelectMany(g => g.monsters).Single(m => m.isBoss);
			Assert.IsType<Monster37>(queen);
			Assert.True(Engine.RunUntil(() => queen.isBattle, 6000));
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(questId) != null, 6000));
			Assert.True(queen.isDead);
		}

		[Fact]
		public void TooLittleLifeOpensTheLifeShopAndTheServerRefusesTheStart()
		{
			EnterCity(t => t["tblUser"]["life"] = 2);
			QuestReadyDialog qrd = Ready(1, true);

			Tap(qrd, "FormationButton");
			Assert.True(GameHost.Get<LifeBuyDialog>(qrd, "lbd").gameObject.activeSelf);

			// The client counts life the server no longer has (spent elsewhere): the server refuses the start.
			CityDataManager.User.life = 20;
			Tap(qrd, "FormationButton");
			Call("QuestStart", () => Tap(GameHost.Get<DeckDialog>(qrd, "dd"), "playButton"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			// The refused start spends nothing and leaves no play open.
			Assert.Equal(2, (int)User["tblUser"]["life"]);
			Assert.Null(User["questPlay"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void ALostBattleSendsTheFailureShowsTheHintWhoseCloseReopensTheQuestsReadyDialog()
		{
			EnterCity(Strong);
			BattleManagerQuest bm = StartQuest(Ready(3, true));
			int life = (int)User["tblUser"]["life"];

			Call("QuestFailure", bm.GameOver);

			QuestHintDialog qhd = GameHost.Get<QuestHintDialog>(bm, "qhd");
			Assert.True(qhd.gameObject.activeSelf);
			Assert.Null(User["questPlay"]);
			// A failure neither spends more life nor gives back the 3 taken at the start.
			Assert.Equal(life, (int)User["tblUser"]["life"]);
			Tap(qhd, "Close");
			Assert.True(Engine.RunUntil(() => GameObject.Find("CityCanvas") != null && InCity<QuestReadyDialog>().gameObject.activeInHierarchy, 600));
			Assert.Equal("Green Forest 3", GameHost.Get<UnityEngine.UI.Text>(InCity<QuestReadyDialog>(), "nameText").text);
		}

		[Fact]
		public void AThreeStarQuestIsSkippedForItsLifeWithItsRewardsAndBelowThreeStarsTheSkipIsRefused()
		{
			// Quest 3 holds three stars and quest 6 holds two. Only a three-star quest may be
			// skipped.
			EnterCity(t => t["tblQuest"] = JArray.FromObject(new[] { QuestRow(3, 3, 0), QuestRow(6, 2, 0) }));
			QuestReadyDialog qrd = Ready(3, true);
			Assert.True(GameHost.Get<GameObject>(qrd, "skipButton").activeSelf);
			int life = (int)User["tblUser"]["life"], coin = (int)User["tblUser"]["coin"];

			Tap(qrd, "skipButton");

			SkipResultDialog srd = GameHost.Get<SkipResultDialog>(qrd, "srd");
			Assert.True(Engine.RunUntil(() => srd.gameObject.activeSelf, 600));
			Assert.Equal("+" + Reward(1, 2), GameHost.Get<UnityEngine.UI.Text>(srd, "getFood").text);
			Assert.Equal("+" + Reward(1, 1), GameHost.Get<UnityEngine.UI.Text>(srd, "getCoin").text);
			// A skip costs the same 3 life as a start and pays the same reward group.
			Assert.Equal(life - 3, (int)User["tblUser"]["life"]);
			Assert.Equal(coin + Reward(1, 1), (int)User["tblUser"]["coin"]);
			// A skip counts as one of the day's plays.
			Assert.Equal(1, CityDataManager.LoadTblQuestFromQuestId(3).dailyCount);
			// Its button shows once the rewards have come in, and closes it.
			Assert.True(Engine.RunUntil(() => GameHost.Get<uTools.uTweenScale>(srd, "button").gameObject.activeSelf, 600));
			Tap(srd, "button");
			Assert.True(Engine.RunUntil(() => !srd.gameObject.activeSelf, 300));

			// Below three stars the button is hidden, and a skip sent anyway is refused.
			qrd = Ready(6, true);
			Assert.False(GameHost.Get<GameObject>(qrd, "skipButton").activeSelf);
			Call("QuestSkip", qrd.ClickSkip);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			// Row 1 is quest 6. Its daily count stays 0 because the refused skip wrote nothing.
			Assert.Equal(0, (int)User["tblQuest"][1]["dailyCount"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void TheDailyLimitOfAHardQuestIsResetForJewels()
		{
			// Quest 16 has used 3 plays today, so opening hard stage 1 (expected to be quest 16)
			// shows the reset dialog instead of the deck.
			EnterCity(t => t["tblQuest"] = JArray.FromObject(new[] { QuestRow(15, 1, 0), QuestRow(16, 1, 3) }));
			QuestReadyDialog qrd = Ready(1, false);
			int jewel = (int)User["tblUser"]["jewel"];

			Tap(qrd, "FormationButton");
			QuestResetDialog reset = GameHost.Get<QuestResetDialog>(qrd, "qrd");
			Assert.True(reset.gameObject.activeSelf);
			Call("ResetQuest", () => Tap(reset, "reset/OKButton"));

			Assert.Equal(0, CityDataManager.LoadTblQuestFromQuestId(16).dailyCount);
			// Index 0 is the price of the first reset, because resetCount started at 0.
			Assert.Equal(jewel - Define.JEWEL_PER_RESET_QUEST[0], (int)User["tblUser"]["jewel"]);
			// The reset clears the daily count but raises resetCount, so the next reset is priced
			// from the next index.
			Assert.Equal(1, (int)User["tblQuest"][1]["resetCount"]);
			Assert.False(reset.gameObject.activeSelf);
		}

		// ---- extra challenges ----

		[Fact]
		public void ACoinChallengeIsChosenOnTheCitysExtraListStartedFoughtAndEndedWithItsPointsPaidInCoins()
		{
			// The quest deck's second slot is empty.
			EnterCity(t => { Strong(t); t["tblDeck"][0]["unitId2"] = 0; });
			ExtraDialog ed = InCity<ExtraDialog>();
			ExtraReadyDialog erd = GameHost.Get<ExtraReadyDialog>(ed, "erd");
			Tap(MenuButton("Extra"));
			Tap(Extra(ed, "Coin Challenge"), "button");
			Assert.True(Engine.RunUntil(() => erd.gameObject.activeSelf, 300));
			int life = (int)User["tblUser"]["life"], coin = (int)User["tblUser"]["coin"];

			Tap(erd, "formationButton");
			Tap(GameHost.Get<DeckDialog>(erd, "dd"), "playButton");

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BattleManagerExtra>() != null, 600));
			// Extra challenges start through the same QuestStart call as quests, but cost 5 life.
			Assert.Contains("Belravel/QuestStart", Server.Calls);
			Assert.Equal(life - 5, (int)User["tblUser"]["life"]);
			ExtraResultDialog result = GameHost.Get<ExtraResultDialog>(UnityEngine.Object.FindObjectOfType<BattleManagerExtra>(), "erd");
			// The coin challenge clears as quest 21. Its row appears only after the end is sent.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(21) != null, 6000));
			int volume = GameHost.Get<int>(result, "getVolumeNum");
			Assert.True(volume > 0);
			// The coins given are the result dialog's volume, so they vary per run; only the sum
			// is checked.
			Assert.Equal(coin + volume, (int)User["tblUser"]["coin"]);
			// The result dialog counts up to the coins given.
			Assert.True(Engine.RunUntil(() => GameHost.Get<UnityEngine.UI.Text>(result, "getVolume").text == "x" + volume, 300));
			Assert.Equal(1, (int)User["tblQuest"][0]["dailyCount"]);

			// Back to the city's ready dialog of the challenge.
			Assert.True(Engine.RunUntil(() => GameHost.Get<GameObject>(result, "buttons").activeSelf, 300));
			Tap(result, "buttons/StageButton");
			Assert.True(Engine.RunUntil(() => GameObject.Find("CityCanvas") != null && InCity<ExtraReadyDialog>().gameObject.activeInHierarchy, 600));
		}

		[Fact]
		public void TheExtraListOpensTheRaidOfItsHorArea()
		{
			EnterCity(t => t["tblUser"]["level"] = 30);
			ExtraDialog ed = InCity<ExtraDialog>();
			HorTopDialog top = GameHost.Get<HorTopDialog>(ed, "htd");
			Tap(MenuButton("Extra"));
			// The true argument also finds inactive icons. The one of area type 4 is taken.
			ExtraIcon hor = GameHost.Get<GameObject>(ed, "iconContent").GetComponentsInChildren<ExtraIcon>(true).Single(i => GameHost.Get<MstAreaDto>(i, "mad").type == 4);

			Call("LoadTblHor", () => Tap(hor, "button"));

			Assert.True(top.gameObject.activeSelf);
			Assert.False(ed.gameObject.activeSelf);
			Assert.Equal(Master("mstHor").Count, CityDataManager.tblHor.list.Count);
		}

		// ---- survival ----

		[Fact]
		public void ASurvivalStageFieldsTheSurvivalDeckAgainstTheOpponentShownWithoutTheFallenAndIsClearedBackToTheMap()
		{
			EnterCity(t =>
			{
				Strong(t);
				t["tblUser"]["level"] = 20;
				// Unit 1 fell in today's survival; the quest deck holds only it.
				t["tblUnit"][0]["survivalDatetime"] = DateTime.Now;
				// The chained assignment empties slots 2 and 3. The survival deck must therefore
				// differ from this quest deck, since the fielded units are 2 and 3.
				t["tblDeck"][0]["unitId2"] = t["tblDeck"][0]["unitId3"] = 0;
				// Today's opponent of stage 1, whose second unit has fallen.
				t["tblSurvival"] = new JArray(new JObject
				{
					["stageNo"] = 1, ["createDatetime"] = DateTime.Now, ["vsUserName"] = "Rival", ["vsUserIcon"] = 2,
					["list"] = new JArray(new[] { 100, 0, 40 }.Select((hp, i) => new JObject
					{
						["stageNo"] = 1, ["vsUserLevel"] = 30, ["unitId"] = i + 1, ["level"] = 1, ["rarity"] = 1, ["lessonClass"] = 1, ["skillLevel"] = 1, ["currentHp"] = hp,
					})),
				});
			});
			ExtraDialog ed = InCity<ExtraDialog>();
			SurvivalMapDialog smd = GameHost.Get<SurvivalMapDialog>(ed, "smd");
			SurvivalReadyDialog srd = GameHost.Get<SurvivalReadyDialog>(smd, "srd");
			Tap(MenuButton("Extra"));
			Tap(Extra(ed, "Survival Tower"), "button");
			Assert.True(Engine.RunUntil(() => smd.gameObject.activeSelf, 300));
			Tap(GameHost.Get<QuestDialogButton[]>(smd, "qdb")[0], "button");
			Assert.True(Engine.RunUntil(() => srd.gameObject.activeSelf, 300));
			Assert.Equal("Rival", GameHost.Get<UnityEngine.UI.Text>(srd, "vsName").text);

			Tap(srd, "FormationButton");
			// Starting from the survival ready dialog saves the deck before the battle opens.
			Call("UpdateTblDeck", () => Tap(GameHost.Get<DeckDialog>(srd, "dd"), "playButton"));

			BattleManagerQuest bm = null;
			Assert.True(Engine.RunUntil(() => (bm = UnityEngine.Object.FindObjectOfType<BattleManagerQuest>()) != null, 600));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<SurvivalManager>());
			// Survival stages are played as quest 23.
			Assert.Equal(23, (int)User["questPlay"]["questId"]);
			// The survival deck's standing units against the opponent's standing units, each made from its row.
			Assert.Equal(new[] { 2, 3 }, bm.PlayerMonster.Select(m => m.tblUnit.id));
			MonsterBase[] enemies = bm.EnemyList.SelectMany(g => g.monsters).ToArray();
			Assert.Equal(new[] { 1, 3 }, enemies.Select(m => m.tblSurvival.unitId));
			// Each enemy's max HP comes from its survival row, not from a master enemy.
			Assert.All(enemies, m => Assert.Equal(CityDataManager.GetMonsterAllStatus(m.tblSurvival).HpMax, m.status.HpMax));

			// The opponent falls: the clear counts today's stage, and the result goes back to the survival map.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(23) != null, 6000));
			Assert.Equal(1, (int)User["tblQuest"][0]["dailyCount"]);
			QuestResultDialog result = GameHost.Get<QuestResultDialog>(bm, "qrd");
			Assert.True(Engine.RunUntil(() => GameHost.Get<GameObject>(result, "buttons").activeSelf, 300));
			Tap(result, "buttons/StageButton");
			Assert.True(Engine.RunUntil(() => GameObject.Find("CityCanvas") != null && InCity<SurvivalMapDialog>().gameObject.activeInHierarchy, 600));
		}

		[Fact]
		public void ASurvivalContinueBoughtForJewelsFromTheSurvivalDeckRaisesTheFallenUnitsOncePerDay()
		{
			EnterCity(t =>
			{
				Strong(t);
				t["tblUser"]["level"] = 20;
				t["tblUser"]["jewel"] = 400;
				// Yesterday's continue leaves today's free to buy.
				t["tblUser"]["survivalContinueDatetime"] = DateTime.Now.AddDays(-1);
				// HP 0 together with today's survival date makes unit 1 a fallen unit the continue
				// can raise.
				t["tblUnit"][0]["currentHp"] = 0;
				t["tblUnit"][0]["survivalDatetime"] = DateTime.Now;
			});
			ExtraDialog ed = InCity<ExtraDialog>();
			ed.Open();
			ed.OpenSurvivalFromSearchItemDialog();
			SurvivalMapDialog smd = GameHost.Get<SurvivalMapDialog>(ed, "smd");
			SurvivalReadyDialog srd = GameHost.Get<SurvivalReadyDialog>(smd, "srd");
			Assert.True(Engine.RunUntil(() => smd.gameObject.activeSelf, 300));
			Tap(GameHost.Get<QuestDialogButton[]>(smd, "qdb")[0], "button");
			Assert.True(Engine.RunUntil(() => srd.gameObject.activeSelf, 300));
			Tap(srd, "FormationButton");
			DeckDialog dd = GameHost.Get<DeckDialog>(srd, "dd");
			SurvivalContinueDialog scd = InCity<SurvivalContinueDialog>();
			Tap(dd, "_survivalRiviveButton");
			Assert.True(scd.gameObject.activeSelf);
			int jewel = (int)User["tblUser"]["jewel"];

			Tap(scd, "reset/OKButton");

			int unitId = (int)User["tblUnit"][0]["id"];
			// A continue raises the fallen unit to 100 HP.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unitId).currentHp == 100, 300));
			Assert.Equal(jewel - Define.JEWEL_PER_CONTINUE_SURVIVAL, (int)User["tblUser"]["jewel"]);
			// Only the date is compared. The server stamps its own time.
			Assert.Equal(DateTime.Now.Date, ((DateTime)User["tblUser"]["survivalContinueDatetime"]).Date);
			// The deck shows the raised unit again.
			Assert.True(Engine.RunUntil(() => dd.gameObject.activeSelf && !GameHost.Get<UnityEngine.UI.Button>(dd, "_survivalRiviveButton").interactable, 300));

			// When a unit falls again the same day, the continue dialog says it was bought today, and the server refuses a second one.
			User["tblUnit"][0]["currentHp"] = 0;
			CityDataManager.LoadTblUnitFromId(unitId).currentHp = 0;
			Tap(srd, "FormationButton");
			Tap(dd, "_survivalRiviveButton");
			Assert.True(GameHost.Get<GameObject>(scd, "warning").activeSelf);
			Assert.False(GameHost.Get<GameObject>(scd, "reset").activeSelf);
			Call("BuySurvivalContinue", scd.ClickOKButton);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			// The refused second continue takes no jewels.
			Assert.Equal(jewel - Define.JEWEL_PER_CONTINUE_SURVIVAL, (int)User["tblUser"]["jewel"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		// ---- tables ----

		private static void Strong(JObject t)
		{
			// Every unit at level 20 lets the auto battles end in a clear within the waits used.
			foreach (JObject unit in t["tblUnit"].Cast<JObject>()) unit["level"] = 20;
		}

		private static JObject QuestRow(int questId, int rank, int dailyCount)
		{
			// A prior clear row; rank is the stars won.
			return new JObject { ["questId"] = questId, ["rank"] = rank, ["dailyCount"] = dailyCount, ["resetCount"] = 0, ["updateDatetime"] = DateTime.Now };
		}

		/// <summary>The volume of a reward group's coins (1) or food (2).</summary>
		private static int Reward(int group, int id) { return (int)Master("mstRewardPercent").First(r => (int)r["group"] == group && (int)r["typeId"] == id)["volume"]; }

		/// <summary>The city's ready dialog of a stage, opened as the item search's way to a quest does (area 1).</summary>
		private static QuestReadyDialog Ready(int no, bool normal)
		{
			QuestAreaDialog qad = InCity<QuestAreaDialog>();
			QuestReadyDialog qrd = GameHost.Get<QuestReadyDialog>(GameHost.Get<QuestStageDialog>(qad, "qsd"), "qrd");
			qad.Open();
			// Area 1 is fixed; normal chooses between the normal and hard stages.
			qad.StartQuestFromItemSearch(1, normal, no);
			Assert.True(Engine.RunUntil(() => qrd.gameObject.activeSelf, 300));
			return qrd;
		}

		/// <summary>Starts the ready dialog's quest on the quest deck and waits for its battle.</summary>
		private static BattleManagerQuest StartQuest(QuestReadyDialog qrd)
		{
			Tap(qrd, "FormationButton");
			Tap(GameHost.Get<DeckDialog>(qrd, "dd"), "playButton");
			BattleManagerQuest bm = null;
			// The wait's lambda stores the manager it found, so it is returned without a second
			// search.
			Assert.True(Engine.RunUntil(() => (bm = UnityEngine.Object.FindObjectOfType<BattleManagerQuest>()) != null, 600));
			return bm;
		}

		/// <summary>The extra list's icon of the challenge named.</summary>
		private static ExtraIcon Extra(ExtraDialog ed, string name)
		{
			// Without the true argument only active icons are searched, so a hidden challenge
			// makes Single throw.
			return GameHost.Get<GameObject>(ed, "iconContent").GetComponentsInChildren<ExtraIcon>().Single(i => GameHost.Get<UnityEngine.UI.Text>(i, "name").text == name);
		}
	}
}
