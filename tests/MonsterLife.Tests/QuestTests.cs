using System;
using System.Linq;
using System.Reflection;
using JALNEDOR;
using MonsterLife.Start;
using MonsterLife.Stubs;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace MonsterLife.Tests
{
	/// <summary>Jobs 21, 22 and 23: quests (area, stage, ready, battle, clear, failure, skip, reset), extra challenges, survival.</summary>
	public class QuestTests : GameTest, IDisposable
	{
		private readonly AssetServer assets = new AssetServer();
		private JObject tables;

		public QuestTests()
		{
			Environment.SetEnvironmentVariable("MONSTERLIFE_ASSETS", assets.Url);
		}

		void IDisposable.Dispose()
		{
			Dispose();
			assets.Dispose();
		}

		// ---- job 21: quest ----

		[Fact]
		public void AQuestIsChosenStartedForItsLifeFoughtAndClearedWithItsStarsAndRewards()
		{
			Login(Strong);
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
			int life = (int)tables["tblUser"]["life"], coin = (int)tables["tblUser"]["coin"], food = (int)tables["tblUser"]["food"];

			qrd.ClickFormationButton();
			GameHost.Get<DeckDialog>(qrd, "dd").ClickPlay();

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BattleManagerQuest>() != null, 600));
			Assert.Equal(life - 3, (int)tables["tblUser"]["life"]);
			Assert.Equal(1, (int)tables["questPlay"]["questId"]);
			// The battle runs on its own (auto) until the boss falls; the result dialog sends the clear.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(1) != null, 6000));
			JObject row = (JObject)tables["tblQuest"].Single(), quest = (JObject)Master("mstQuest")[0];
			Assert.Equal(1, (int)row["questId"]);
			Assert.InRange((int)row["rank"], 1, 3);
			Assert.Equal((int)row["rank"], CityDataManager.LoadTblQuestFromQuestId(1).rank);
			Assert.Equal(coin + Reward(1, 1), (int)tables["tblUser"]["coin"]);
			Assert.Equal(food + Reward(1, 2), (int)tables["tblUser"]["food"]);
			Assert.Equal((int)quest["userExp"], (int)tables["tblUser"]["exp"]);
			Assert.Equal((int)quest["unitExp"], (int)tables["tblUnit"][0]["exp"]);
			Assert.Null(tables["questPlay"]);
		}

		[Fact]
		public void TooLittleLifeOpensTheLifeShopAndTheServerRefusesTheStart()
		{
			Login(t => t["tblUser"]["life"] = 2);
			QuestReadyDialog qrd = Ready(1, true);

			qrd.ClickFormationButton();
			Assert.True(GameHost.Get<LifeBuyDialog>(qrd, "lbd").gameObject.activeSelf);

			// The client counts life the server no longer has (spent elsewhere): the server refuses the start.
			CityDataManager.User.life = 20;
			qrd.ClickFormationButton();
			GameHost.Get<DeckDialog>(qrd, "dd").ClickPlay();
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(2, (int)tables["tblUser"]["life"]);
			Assert.Null(tables["questPlay"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void ALostBattleSendsTheFailureShowsTheHintAndNoClearIsTakenAfterIt()
		{
			Login(Strong);
			BattleManagerQuest bm = StartQuest(Ready(3, true));
			int life = (int)tables["tblUser"]["life"];

			bm.GameOver();

			Assert.True(Engine.RunUntil(() => GameHost.Get<QuestHintDialog>(bm, "qhd").gameObject.activeSelf, 300));
			Assert.Null(tables["questPlay"]);
			Assert.Equal(life, (int)tables["tblUser"]["life"]);
			GameHost.Get<QuestResultDialog>(bm, "qrd").SetFinish(3, new int[3], 60);
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Empty(tables["tblQuest"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void AThreeStarQuestIsSkippedForItsLifeWithItsRewardsAndBelowThreeStarsTheSkipIsRefused()
		{
			Login(t => t["tblQuest"] = JArray.FromObject(new[] { QuestRow(3, 3, 0), QuestRow(6, 2, 0) }));
			QuestReadyDialog qrd = Ready(3, true);
			Assert.True(GameHost.Get<GameObject>(qrd, "skipButton").activeSelf);
			int life = (int)tables["tblUser"]["life"], coin = (int)tables["tblUser"]["coin"];

			qrd.ClickSkip();

			SkipResultDialog srd = GameHost.Get<SkipResultDialog>(qrd, "srd");
			Assert.True(Engine.RunUntil(() => srd.gameObject.activeSelf, 600));
			Assert.Equal("+" + Reward(1, 2), GameHost.Get<UnityEngine.UI.Text>(srd, "getFood").text);
			Assert.Equal("+" + Reward(1, 1), GameHost.Get<UnityEngine.UI.Text>(srd, "getCoin").text);
			Assert.Equal(life - 3, (int)tables["tblUser"]["life"]);
			Assert.Equal(coin + Reward(1, 1), (int)tables["tblUser"]["coin"]);
			Assert.Equal(1, CityDataManager.LoadTblQuestFromQuestId(3).dailyCount);

			qrd = Ready(6, true);
			Assert.False(GameHost.Get<GameObject>(qrd, "skipButton").activeSelf);
			qrd.ClickSkip();
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(0, (int)tables["tblQuest"][1]["dailyCount"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void TheDailyLimitOfAHardQuestIsResetForJewels()
		{
			Login(t => t["tblQuest"] = JArray.FromObject(new[] { QuestRow(15, 1, 0), QuestRow(16, 1, 3) }));
			QuestReadyDialog qrd = Ready(1, false);
			int jewel = (int)tables["tblUser"]["jewel"];

			qrd.ClickFormationButton();
			QuestResetDialog reset = GameHost.Get<QuestResetDialog>(qrd, "qrd");
			Assert.True(reset.gameObject.activeSelf);
			reset.ClickOKButton();

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(16).dailyCount == 0, 300));
			Assert.Equal(jewel - Define.JEWEL_PER_RESET_QUEST[0], (int)tables["tblUser"]["jewel"]);
			Assert.Equal(1, (int)tables["tblQuest"][1]["resetCount"]);
			Assert.False(reset.gameObject.activeSelf);
		}

		// ---- job 22: extra challenges ----

		[Fact]
		public void ACoinChallengeIsStartedFoughtAndEndedWithItsPointsPaidInCoins()
		{
			Login(Strong);
			ExtraDialog ed = Dialog<ExtraDialog>(d => GameHost.Set(d, "iconPrefab", Prefab<ExtraIcon>()), false);
			ExtraReadyDialog erd = GameHost.Get<ExtraReadyDialog>(ed, "erd");
			ed.Open();
			ed.ClickIcon(CityDataManager.LoadMstAreaFromId(21));
			Assert.True(Engine.RunUntil(() => erd.gameObject.activeSelf, 300));
			int life = (int)tables["tblUser"]["life"], coin = (int)tables["tblUser"]["coin"];

			erd.ClickFormationButton();
			GameHost.Get<DeckDialog>(erd, "dd").ClickPlay();

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BattleManagerExtra>() != null, 600));
			Assert.Contains("Belravel/QuestStart", Server.Calls);
			Assert.Equal(life - 5, (int)tables["tblUser"]["life"]);
			ExtraResultDialog result = GameHost.Get<ExtraResultDialog>(UnityEngine.Object.FindObjectOfType<BattleManagerExtra>(), "erd");
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(21) != null, 6000));
			int volume = GameHost.Get<int>(result, "getVolumeNum");
			Assert.True(volume > 0);
			Assert.Equal(coin + volume, (int)tables["tblUser"]["coin"]);
			Assert.Equal(1, (int)tables["tblQuest"][0]["dailyCount"]);
		}

		// ---- job 23: survival ----

		[Fact]
		public void ASurvivalStageShowsItsOpponentAndIsStartedOnTheSurvivalDeck()
		{
			Login(Strong);
			ExtraDialog ed = Dialog<ExtraDialog>(d => GameHost.Set(d, "iconPrefab", Prefab<ExtraIcon>()), false);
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
			Assert.Equal(1, (int)tables["tblSurvival"][0]["stageNo"]);
			srd.ClickFormationButton();
			GameHost.Get<DeckDialog>(srd, "dd").ClickPlay();

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<SurvivalManager>() != null, 600));
			Assert.Equal(23, SurvivalManager.questDto.id);
			Assert.Equal(23, (int)tables["questPlay"]["questId"]);
			// Cleared: today's count of the stage opens the next one on the map.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblQuestFromQuestId(23) != null, 6000));
			Assert.Equal(1, (int)tables["tblQuest"][0]["dailyCount"]);
		}

		[Fact]
		public void ASurvivalContinueBoughtForJewelsRaisesTheFallenUnitsOncePerDay()
		{
			Login(t =>
			{
				Strong(t);
				t["tblUser"]["jewel"] = 400;
				t["tblUser"]["survivalContinueDatetime"] = DateTime.Now.AddDays(-1);
				t["tblUnit"][0]["currentHp"] = 0;
				t["tblUnit"][0]["survivalDatetime"] = DateTime.Now;
			});
			// Opened from the survival deck, whose decks the extra dialog has loaded.
			Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.LoadTblDeck, null, null, null, false, r => CityDataManager.tblDeck = r, null);
			Assert.True(Engine.RunUntil(() => CityDataManager.tblDeck != null, 300));
			SurvivalContinueDialog scd = Dialog<SurvivalContinueDialog>(null, false);
			scd.SetInfo();

			scd.ClickOKButton();

			int unitId = (int)tables["tblUnit"][0]["id"];
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unitId).currentHp == 100, 300));
			Assert.Equal(400 - Define.JEWEL_PER_CONTINUE_SURVIVAL, (int)tables["tblUser"]["jewel"]);
			Assert.Equal(DateTime.Now.Date, ((DateTime)tables["tblUser"]["survivalContinueDatetime"]).Date);
			Assert.True(Engine.RunUntil(() => GameHost.Get<DeckDialog>(GameHost.Get<SurvivalReadyDialog>(scd, "srd"), "dd").gameObject.activeSelf, 300));

			// A second continue the same day is refused.
			tables["tblUnit"][0]["currentHp"] = 0;
			scd.ClickOKButton();
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(400 - Define.JEWEL_PER_CONTINUE_SURVIVAL, (int)tables["tblUser"]["jewel"]);
			UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		// ---- sign-in and tables ----

		private static void Strong(JObject t)
		{
			foreach (JObject unit in t["tblUnit"].Cast<JObject>()) unit["level"] = 20;
		}

		private void Login(Action<JObject> arrange = null)
		{
			string id = null;
			UserService.RegisterUser(u => id = u.generateId, null);
			Assert.True(Engine.RunUntil(() => id != null, 300));
			UserStatus.GenerateId = id;
			tables = Server.UserTables(id);
			// Past the quest tutorial (10), short of the city's dialogs reopened on entering (11).
			tables["tblUser"]["tutorialProgress"] = 10;
			TutorialManagerBase.isTutorial = false;
			arrange?.Invoke(tables);
			Initialize init = GameHost.Create<Initialize>();
			GameHost.Set(init, "_currentIndex", 1);
			typeof(InitializeBase).GetMethod("StartTask", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(init, null);
			Assert.True(Engine.RunUntil(() => init.CurrentIndex > init.MaxIndex, 3000));
			// The game's own start (MainManager, which loads the mode scenes later), then the city.
			Engine.Start();
			Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Title").isLoaded, 300));
			MainManager.LoadScene(null, Scene.City);
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<CityDataManager>() != null, 600));
			CityDataManager.tblDeck = null;
		}

		private static JObject QuestRow(int questId, int rank, int dailyCount)
		{
			return new JObject { ["questId"] = questId, ["rank"] = rank, ["dailyCount"] = dailyCount, ["resetCount"] = 0, ["updateDatetime"] = DateTime.Now };
		}

		private static readonly JObject data = JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "GameServerData.json")));

		private static JArray Master(string name) { return (JArray)data["master"][name]; }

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
			QuestAreaDialog qad = Dialog<QuestAreaDialog>(null, false);
			QuestStageDialog qsd = GameHost.Get<QuestStageDialog>(qad, "qsd");
			GameHost.Set(qsd, "qad", qad);
			GameHost.Set(qsd, "sbs", Made<QuestDialogButton>(qsd.transform, 15));
			GameHost.Set(qsd, "bgs", Made<UnityEngine.UI.Image>(qsd.transform, 4));
			QuestReadyDialog qrd = GameHost.Get<QuestReadyDialog>(qsd, "qrd");
			GameHost.Set(GameHost.Get<QuestResetDialog>(qrd, "qrd"), "qrd", qrd);
			return qad;
		}

		private static T Dialog<T>(Action<T> setup = null, bool active = true) where T : Component
		{
			return GameHost.Create<T>(null, d =>
			{
				Fill(d);
				Prefabs(d);
				// The dialogs it opens are closed until then.
				foreach (DialogBase closed in d.GetComponentsInChildren<DialogBase>(true).Where(c => c != (object)d)) closed.gameObject.SetActive(false);
				setup?.Invoke(d);
			}, 5, active);
		}

		private static GameObject Prefab<T>() where T : Component
		{
			return GameHost.Create<T>(null, c => Fill(c), 2, false).gameObject;
		}

		private static void Prefabs(Component dialog)
		{
			foreach (DeckDialog deck in dialog.GetComponentsInChildren<DeckDialog>(true)) GameHost.Set(deck, "monsterIconPrefab", Prefab<CityMonsterIcon>());
			// A deck's four places.
			foreach (QuestReadyDialog ready in dialog.GetComponentsInChildren<QuestReadyDialog>(true))
			{
				GameHost.Set(ready, "itemIconPrefab", Prefab<ObtainItemIcon>());
				GameHost.Set(ready, "deckIcons", Made<CityMonsterIcon>(ready.transform, 4));
			}
			foreach (ExtraReadyDialog ready in dialog.GetComponentsInChildren<ExtraReadyDialog>(true)) GameHost.Set(ready, "cmi", Made<CityMonsterIcon>(ready.transform, 4));
			foreach (SkipResultDialog skip in dialog.GetComponentsInChildren<SkipResultDialog>(true))
			{
				GameHost.Set(skip, "iconPrefab", GameHost.Create<ObtainItemIcon>(null, c => { Fill(c); c.gameObject.AddComponent<uTools.uTweenScale>(); }, 2, false).gameObject);
			}
		}

		private static T[] Made<T>(Transform parent, int count) where T : Component
		{
			return Enumerable.Range(0, count).Select(i => GameHost.Create<T>(parent, c => Fill(c), 1)).ToArray();
		}

		private static readonly MethodInfo create = typeof(GameHost).GetMethod("Create");
		private static int filling;

		/// <summary>Fills each empty serialized array of objects with a dozen, made as their prefabs would be.</summary>
		private static void Fill(Component component)
		{
			foreach (Component c in component.GetComponentsInChildren<Component>(true))
			{
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Type e = f.FieldType.GetElementType();
						Array a = f.GetValue(c) as Array;
						if (e == null || (a != null && a.Length > 0 && a.GetValue(0) != null) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
						if (e != typeof(GameObject) && !typeof(Component).IsAssignableFrom(e)) continue;
						Array filled = Array.CreateInstance(e, a != null && a.Length > 0 ? a.Length : 12);
						for (int i = 0; i < filled.Length; i++)
						{
							if (typeof(MonoBehaviour).IsAssignableFrom(e) && e.Namespace == null && filling < 2)
							{
								filling++;
								try { filled.SetValue(create.MakeGenericMethod(e).Invoke(null, new object[] { c.transform, (Action<Component>)Fill, 1, true }), i); }
								finally { filling--; }
								continue;
							}
							GameObject go = new GameObject(f.Name + i);
							go.transform.SetParent(c.transform, false);
							filled.SetValue(e == typeof(GameObject) ? go : (object)go.AddComponent(e.IsAbstract ? e.Assembly.GetTypes().First(x => e.IsAssignableFrom(x) && !x.IsAbstract) : e), i);
						}
						f.SetValue(c, filled);
					}
				}
			}
		}
	}
}
