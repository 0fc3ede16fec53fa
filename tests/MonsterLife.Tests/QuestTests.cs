using System;
using System.Linq;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace MonsterLife.Tests
{
	/// <summary>Jobs 21, 22 and 23: quests (area, stage, ready, battle, clear, failure, skip, reset), extra challenges, survival.</summary>
	public class QuestTests : GameTest
	{
		// ---- job 21: quest ----

		[Fact]
		public void AQuestIsChosenStartedForItsLifeFoughtAndClearedWithItsStarsAndRewards()
		{
			EnterCity(Strong);
			QuestAreaDialog qad = QuestDialogs();
			QuestStageDialog qsd = GameHost.Get<QuestStageDialog>(qad, "qsd");
			QuestReadyDialog qrd = GameHost.Get<QuestReadyDialog>(qsd, "qrd");
			qad.Open();

			GameHost.Get<QuestDialogButton[]>(qad, "abs")[0].OnClick();
			Assert.True(Engine.RunUntil(() => qsd.gameObject.activeSelf, 300));
			Assert.Equal("Green Forest", GameHost.Get<UnityEngine.UI.Text>(qsd, "areaName").text);
			GameHost.Get<QuestDialogButton[]>(qsd, "sbs")[0].OnClick();
			Assert.True(Engine.RunUntil(() => qrd.gameObject.activeSelf, 300));
			Assert.Equal("Green Forest 1", GameHost.Get<UnityEngine.UI.Text>(qrd, "nameText").text);
			int life = (int)User["tblUser"]["life"], coin = (int)User["tblUser"]["coin"], food = (int)User["tblUser"]["food"];

			qrd.ClickFormationButton();
			GameHost.Get<DeckDialog>(qrd, "dd").ClickPlay();

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BattleManagerQuest>() != null, 600));
			Assert.Equal(life - 3, (int)User["tblUser"]["life"]);
			Assert.Equal(1, (int)User["questPlay"]["questId"]);
			// The battle runs on its own (auto) until the boss falls; the result dialog sends the clear.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(1) != null, 6000));
			JObject row = (JObject)User["tblQuest"].Single(), quest = (JObject)Master("mstQuest")[0];
			Assert.Equal(1, (int)row["questId"]);
			Assert.InRange((int)row["rank"], 1, 3);
			Assert.Equal((int)row["rank"], CityDataManager.LoadTblQuestFromQuestId(1).rank);
			Assert.Equal(coin + Reward(1, 1), (int)User["tblUser"]["coin"]);
			Assert.Equal(food + Reward(1, 2), (int)User["tblUser"]["food"]);
			Assert.Equal((int)quest["userExp"], (int)User["tblUser"]["exp"]);
			Assert.Equal((int)quest["unitExp"], (int)User["tblUnit"][0]["exp"]);
			Assert.Null(User["questPlay"]);
			// The result dialog shows the stars won and the coins given.
			QuestResultDialog result = GameHost.Get<QuestResultDialog>(UnityEngine.Object.FindObjectOfType<BattleManagerQuest>(), "qrd");
			Assert.True(Engine.RunUntil(() => GameHost.Get<GameObject>(result, "buttons").activeSelf, 300));
			Assert.Equal((int)row["rank"], GameHost.Get<GameObject[]>(result, "stars").Count(s => s.activeSelf));
			Assert.Equal("+" + Reward(1, 1), GameHost.Get<UnityEngine.UI.Text>(result, "getCoin").text);
		}

		[Fact]
		public void AQuestsBossComesOnTheFieldAndItsFallClearsTheQuest()
		{
			JToken boss = Master("mstQuestEnemy").First(e => (int)e["bossFlag"] == 1 && Master("mstUnitBase").Any(b => (int)b["scriptId"] == 37
				&& (int)b["id"] == (int)Master("mstEnemy").First(n => (int)n["id"] == (int)e["enemyId"])["unitBaseId"]));
			int questId = (int)boss["questId"];
			EnterCity(Strong);
			BattleManagerQuest bm = StartQuest(Ready((int)Master("mstQuest").First(q => (int)q["id"] == questId)["no"], true));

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

			qrd.ClickFormationButton();
			Assert.True(GameHost.Get<LifeBuyDialog>(qrd, "lbd").gameObject.activeSelf);

			// The client counts life the server no longer has (spent elsewhere): the server refuses the start.
			CityDataManager.User.life = 20;
			qrd.ClickFormationButton();
			Call("QuestStart", GameHost.Get<DeckDialog>(qrd, "dd").ClickPlay);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			Assert.Equal(2, (int)User["tblUser"]["life"]);
			Assert.Null(User["questPlay"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void ALostBattleSendsTheFailureShowsTheHintAndNoClearIsTakenAfterIt()
		{
			EnterCity(Strong);
			BattleManagerQuest bm = StartQuest(Ready(3, true));
			int life = (int)User["tblUser"]["life"];

			Call("QuestFailure", bm.GameOver);

			Assert.True(GameHost.Get<QuestHintDialog>(bm, "qhd").gameObject.activeSelf);
			Assert.Null(User["questPlay"]);
			Assert.Equal(life, (int)User["tblUser"]["life"]);
			Call("QuestEnd", () => GameHost.Get<QuestResultDialog>(bm, "qrd").SetFinish(3, new int[3], 60));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			Assert.Empty(User["tblQuest"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void AThreeStarQuestIsSkippedForItsLifeWithItsRewardsAndBelowThreeStarsTheSkipIsRefused()
		{
			EnterCity(t => t["tblQuest"] = JArray.FromObject(new[] { QuestRow(3, 3, 0), QuestRow(6, 2, 0) }));
			QuestReadyDialog qrd = Ready(3, true);
			Assert.True(GameHost.Get<GameObject>(qrd, "skipButton").activeSelf);
			int life = (int)User["tblUser"]["life"], coin = (int)User["tblUser"]["coin"];

			qrd.ClickSkip();

			SkipResultDialog srd = GameHost.Get<SkipResultDialog>(qrd, "srd");
			Assert.True(Engine.RunUntil(() => srd.gameObject.activeSelf, 600));
			Assert.Equal("+" + Reward(1, 2), GameHost.Get<UnityEngine.UI.Text>(srd, "getFood").text);
			Assert.Equal("+" + Reward(1, 1), GameHost.Get<UnityEngine.UI.Text>(srd, "getCoin").text);
			Assert.Equal(life - 3, (int)User["tblUser"]["life"]);
			Assert.Equal(coin + Reward(1, 1), (int)User["tblUser"]["coin"]);
			Assert.Equal(1, CityDataManager.LoadTblQuestFromQuestId(3).dailyCount);

			qrd = Ready(6, true);
			Assert.False(GameHost.Get<GameObject>(qrd, "skipButton").activeSelf);
			Call("QuestSkip", qrd.ClickSkip);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			Assert.Equal(0, (int)User["tblQuest"][1]["dailyCount"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void TheDailyLimitOfAHardQuestIsResetForJewels()
		{
			EnterCity(t => t["tblQuest"] = JArray.FromObject(new[] { QuestRow(15, 1, 0), QuestRow(16, 1, 3) }));
			QuestReadyDialog qrd = Ready(1, false);
			int jewel = (int)User["tblUser"]["jewel"];

			qrd.ClickFormationButton();
			QuestResetDialog reset = GameHost.Get<QuestResetDialog>(qrd, "qrd");
			Assert.True(reset.gameObject.activeSelf);
			Call("ResetQuest", reset.ClickOKButton);

			Assert.Equal(0, CityDataManager.LoadTblQuestFromQuestId(16).dailyCount);
			Assert.Equal(jewel - Define.JEWEL_PER_RESET_QUEST[0], (int)User["tblUser"]["jewel"]);
			Assert.Equal(1, (int)User["tblQuest"][1]["resetCount"]);
			Assert.False(reset.gameObject.activeSelf);
		}

		// ---- job 22: extra challenges ----

		[Fact]
		public void ACoinChallengeIsStartedFoughtAndEndedWithItsPointsPaidInCoins()
		{
			EnterCity(Strong);
			ExtraDialog ed = Dialog<ExtraDialog>(d => { Layout(d); GameHost.Set(d, "iconPrefab", Prefab<ExtraIcon>()); }, false, 5);
			ExtraReadyDialog erd = GameHost.Get<ExtraReadyDialog>(ed, "erd");
			ed.Open();
			ed.ClickIcon(CityDataManager.LoadMstAreaFromId(21));
			Assert.True(Engine.RunUntil(() => erd.gameObject.activeSelf, 300));
			int life = (int)User["tblUser"]["life"], coin = (int)User["tblUser"]["coin"];

			erd.ClickFormationButton();
			GameHost.Get<DeckDialog>(erd, "dd").ClickPlay();

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BattleManagerExtra>() != null, 600));
			Assert.Contains("Belravel/QuestStart", Server.Calls);
			Assert.Equal(life - 5, (int)User["tblUser"]["life"]);
			ExtraResultDialog result = GameHost.Get<ExtraResultDialog>(UnityEngine.Object.FindObjectOfType<BattleManagerExtra>(), "erd");
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(21) != null, 6000));
			int volume = GameHost.Get<int>(result, "getVolumeNum");
			Assert.True(volume > 0);
			Assert.Equal(coin + volume, (int)User["tblUser"]["coin"]);
			// The result dialog counts up to the coins given.
			Assert.True(Engine.RunUntil(() => GameHost.Get<UnityEngine.UI.Text>(result, "getVolume").text == "x" + volume, 300));
			Assert.Equal(1, (int)User["tblQuest"][0]["dailyCount"]);
		}

		[Fact]
		public void TheExtraListOpensTheRaidOfItsHorArea()
		{
			EnterCity(t => t["tblUser"]["level"] = 30);
			ExtraDialog ed = InCity<ExtraDialog>();
			// Until the City scene lays the extra list out and points it at its raid top (the quest and Hor/PvP layouts).
			GameHost.Set(ed, "iconPrefab", Prefab<ExtraIcon>());
			GameHost.Set(ed, "htd", InCity<HorTopDialog>());
			HorTopDialog top = GameHost.Get<HorTopDialog>(ed, "htd");
			ed.Open();
			ExtraIcon hor = GameHost.Get<GameObject>(ed, "iconContent").GetComponentsInChildren<ExtraIcon>(true).Single(i => GameHost.Get<MstAreaDto>(i, "mad").type == 4);

			Call("LoadTblHor", hor.OnClick);

			Assert.True(top.gameObject.activeSelf);
			Assert.False(ed.gameObject.activeSelf);
			Assert.Equal(Master("mstHor").Count, CityDataManager.tblHor.list.Count);
		}

		// ---- job 23: survival ----

		[Fact]
		public void ASurvivalStageShowsItsOpponentAndIsStartedOnTheSurvivalDeck()
		{
			EnterCity(Strong);
			ExtraDialog ed = Dialog<ExtraDialog>(d => { Layout(d); GameHost.Set(d, "iconPrefab", Prefab<ExtraIcon>()); }, false, 5);
			SurvivalMapDialog smd = GameHost.Get<SurvivalMapDialog>(ed, "smd");
			SurvivalReadyDialog srd = GameHost.Get<SurvivalReadyDialog>(smd, "srd");
			SurvivalReadyDialog.tsdList = null;
			ed.Open();
			ed.ClickIcon(CityDataManager.LoadMstAreaFromId(23));
			Assert.True(Engine.RunUntil(() => smd.gameObject.activeSelf, 300));

			GameHost.Get<QuestDialogButton[]>(smd, "qdb")[0].OnClick();

			Assert.True(Engine.RunUntil(() => srd.gameObject.activeSelf, 300));
			JObject opponent = (JObject)Master("mstOpponent")[0];
			Assert.Equal((string)opponent["name"], GameHost.Get<UnityEngine.UI.Text>(srd, "vsName").text);
			Assert.Equal(opponent["start"].Count(), SurvivalReadyDialog.tsdList.Count);
			Assert.Equal(1, (int)User["tblSurvival"][0]["stageNo"]);
			srd.ClickFormationButton();
			GameHost.Get<DeckDialog>(srd, "dd").ClickPlay();

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<SurvivalManager>() != null, 600));
			Assert.Equal(23, SurvivalManager.questDto.id);
			Assert.Equal(23, (int)User["questPlay"]["questId"]);
			// Cleared: today's count of the stage opens the next one on the map.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(23) != null, 6000));
			Assert.Equal(1, (int)User["tblQuest"][0]["dailyCount"]);
		}

		[Fact]
		public void ASurvivalContinueBoughtForJewelsRaisesTheFallenUnitsOncePerDay()
		{
			EnterCity(t =>
			{
				Strong(t);
				t["tblUser"]["jewel"] = 400;
				t["tblUser"]["survivalContinueDatetime"] = DateTime.Now.AddDays(-1);
				t["tblUnit"][0]["currentHp"] = 0;
				t["tblUnit"][0]["survivalDatetime"] = DateTime.Now;
			});
			// Opened from the survival deck, whose decks the extra dialog has loaded.
			Call("LoadTblDeck", () => Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.LoadTblDeck, null, null, null, false, r => CityDataManager.tblDeck = r, null));
			SurvivalContinueDialog scd = Dialog<SurvivalContinueDialog>(Layout, false, 5);
			scd.SetInfo();
			int jewel = (int)User["tblUser"]["jewel"];

			scd.ClickOKButton();

			int unitId = (int)User["tblUnit"][0]["id"];
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unitId).currentHp == 100, 300));
			Assert.Equal(jewel - Define.JEWEL_PER_CONTINUE_SURVIVAL, (int)User["tblUser"]["jewel"]);
			Assert.Equal(DateTime.Now.Date, ((DateTime)User["tblUser"]["survivalContinueDatetime"]).Date);
			Assert.True(Engine.RunUntil(() => GameHost.Get<DeckDialog>(GameHost.Get<SurvivalReadyDialog>(scd, "srd"), "dd").gameObject.activeSelf, 300));

			// A second continue the same day is refused.
			User["tblUnit"][0]["currentHp"] = 0;
			Call("BuySurvivalContinue", scd.ClickOKButton);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			Assert.Equal(jewel - Define.JEWEL_PER_CONTINUE_SURVIVAL, (int)User["tblUser"]["jewel"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		// ---- tables ----

		private static void Strong(JObject t)
		{
			foreach (JObject unit in t["tblUnit"].Cast<JObject>()) unit["level"] = 20;
		}

		private static JObject QuestRow(int questId, int rank, int dailyCount)
		{
			return new JObject { ["questId"] = questId, ["rank"] = rank, ["dailyCount"] = dailyCount, ["resetCount"] = 0, ["updateDatetime"] = DateTime.Now };
		}

		/// <summary>The volume of a reward group's coins (1) or food (2).</summary>
		private static int Reward(int group, int id) { return (int)Master("mstRewardPercent").First(r => (int)r["group"] == group && (int)r["typeId"] == id)["volume"]; }

		/// <summary>The ready dialog of a stage, opened as the item search's way to a quest does (area 1).</summary>
		private static QuestReadyDialog Ready(int no, bool normal)
		{
			QuestAreaDialog qad = QuestDialogs();
			QuestReadyDialog qrd = GameHost.Get<QuestReadyDialog>(GameHost.Get<QuestStageDialog>(qad, "qsd"), "qrd");
			qad.Open();
			qad.StartQuestFromItemSearch(1, normal, no);
			Assert.True(Engine.RunUntil(() => qrd.gameObject.activeSelf, 300));
			return qrd;
		}

		/// <summary>Starts the ready dialog's quest on the quest deck and waits for its battle.</summary>
		private static BattleManagerQuest StartQuest(QuestReadyDialog qrd)
		{
			qrd.ClickFormationButton();
			GameHost.Get<DeckDialog>(qrd, "dd").ClickPlay();
			BattleManagerQuest bm = null;
			Assert.True(Engine.RunUntil(() => (bm = UnityEngine.Object.FindObjectOfType<BattleManagerQuest>()) != null, 600));
			return bm;
		}

		// ---- dialogs as their prefabs hold them ----

		/// <summary>The area dialog with its stage and ready dialogs, pointing at each other as the scene does.</summary>
		private static QuestAreaDialog QuestDialogs()
		{
			QuestAreaDialog qad = Dialog<QuestAreaDialog>(Layout, false, 5);
			QuestStageDialog qsd = GameHost.Get<QuestStageDialog>(qad, "qsd");
			GameHost.Set(qsd, "qad", qad);
			GameHost.Set(qsd, "sbs", Made<QuestDialogButton>(qsd.transform, 15));
			GameHost.Set(qsd, "bgs", Made<UnityEngine.UI.Image>(qsd.transform, 4));
			QuestReadyDialog qrd = GameHost.Get<QuestReadyDialog>(qsd, "qrd");
			GameHost.Set(GameHost.Get<QuestResetDialog>(qrd, "qrd"), "qrd", qrd);
			return qad;
		}

		/// <summary>What the quest dialogs' prefabs hold beyond Fill: the icons they copy, a deck's four places; the dialogs they open are closed until then.</summary>
		private static void Layout(Component dialog)
		{
			foreach (DeckDialog deck in dialog.GetComponentsInChildren<DeckDialog>(true)) GameHost.Set(deck, "monsterIconPrefab", Prefab<CityMonsterIcon>());
			foreach (QuestReadyDialog ready in dialog.GetComponentsInChildren<QuestReadyDialog>(true))
			{
				GameHost.Set(ready, "itemIconPrefab", Prefab<ObtainItemIcon>());
				GameHost.Set(ready, "deckIcons", Made<CityMonsterIcon>(ready.transform, 4));
			}
			foreach (ExtraReadyDialog ready in dialog.GetComponentsInChildren<ExtraReadyDialog>(true)) GameHost.Set(ready, "cmi", Made<CityMonsterIcon>(ready.transform, 4));
			foreach (SkipResultDialog skip in dialog.GetComponentsInChildren<SkipResultDialog>(true))
			{
				GameHost.Set(skip, "iconPrefab", Prefab<ObtainItemIcon>(c => c.gameObject.AddComponent<uTools.uTweenScale>()));
			}
			foreach (DialogBase closed in dialog.GetComponentsInChildren<DialogBase>(true).Where(c => c != (object)dialog)) closed.gameObject.SetActive(false);
		}

		/// <summary>Count components T, each in a holder of its own under parent (monster icons show and hide their holder).</summary>
		private static T[] Made<T>(Transform parent, int count) where T : Component
		{
			return Enumerable.Range(0, count).Select(i =>
			{
				GameObject holder = new GameObject(typeof(T).Name + i);
				holder.transform.SetParent(parent, false);
				return GameHost.Create<T>(holder.transform, c => Fill(c), 1);
			}).ToArray();
		}
	}
}
