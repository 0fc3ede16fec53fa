using System;
using System.Collections.Generic;
using System.Linq;
using JALNEDOR;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace MonsterLife.Tests
{
	/// <summary>Jobs 24, 25, 26 and 27: the Hor raid, the PvP arena, deck editing, the stage select and deck test screens.</summary>
	public class HorPvpTests : GameTest
	{
		// ---- job 24: Hor ----

		[Fact]
		public void ARaidIsSearchedFoughtAndItsResultRecorded()
		{
			EnterCity(t => t["tblUser"]["level"] = 30);
			HorTopDialog top = Dialog<HorTopDialog>(null, false);
			top.Open();
			Until(() => CityDataManager.tblHor != null);

			top.ClickRobButton(0);
			HorSearchDialog search = GameHost.Get<HorSearchDialog>(top, "hsd");
			Until(() => HorSearchDialog.GetHorDeckFromType(0) != null);
			HorDeckDto enemy = HorSearchDialog.GetHorDeckFromType(0);
			Assert.Contains(enemy.enemyName, Master("mstOpponent").Select(r => (string)r["name"]));
			int reward = CityDataManager.LoadTblHorFromType(0).rewardVolume;
			Assert.Equal(reward, (int)User["tblHor"][0]["rewardVolume"]);

			search.ClickBattle();
			HorReadyDialog ready = GameHost.Get<HorReadyDialog>(search, "hrd");
			Until(() => GameHost.Get<HorDeckDto>(ready, "horDeckDto") != null);
			ready.ClickFormationButton();
			int life = CityDataManager.User.horLife, coin = (int)User["tblUser"]["coin"];
			GameHost.Get<HorDeckDialog>(ready, "hdd").ClickPlay();
			Until(() => Server.Calls.Contains("Cytevel/StartHorBattle"));
			Until(() => SceneManager.GetSceneByName("Hor").isLoaded, 3000);
			Assert.Equal(life - 1, (int)User["tblUser"]["horLife"]);

			bool win = Fight<BattleManagerHor>();
			Until(() => Server.Calls.Contains("Cytevel/EndHorBattle"));
			Engine.Run(1f);
			JObject history = (JObject)User["hstHor"].Last;
			Assert.Equal(enemy.enemyName, (string)history["enemyName"]);
			Assert.Equal(win, (bool)history["userWin"]);
			Assert.Equal(1, (int)history["user"]);
			Assert.Equal(coin + (win ? reward : 0), (int)User["tblUser"]["coin"]);
			Assert.Empty(User["tblHorEnemy"]);
			CityDataManager.open = CityDataManager.Open.None;
		}

		[Fact]
		public void TheStartingAndSupportingDecksAreSaved()
		{
			EnterCity(t => { t["tblUser"]["level"] = 30; AddUnit(t, 4); AddUnit(t, 5); });
			LoadDecks();
			HorReadyDialog ready = Dialog<HorReadyDialog>();
			HorDeckDialog deck = GameHost.Get<HorDeckDialog>(ready, "hdd");
			ready.ClickFormationButton();

			Cmis(deck, "listCmis").First(i => i.unitId == 4).OnPointerClick(null);
			deck.ClickDeckButton(false);
			Until(() => !GameHost.Get<bool>(deck, "isStart"));
			Cmis(deck, "listCmis").First(i => i.unitId == 5).OnPointerClick(null);
			deck.Close();

			Until(() => Server.Calls.Count(c => c.EndsWith("/UpdateTblHorDeck")) == 2);
			Engine.Run(0.5f);
			Assert.Equal(new[] { 1, 2, 4, 3 }, DeckRow(4));
			Assert.Equal(new[] { 5, 0, 0, 0 }, DeckRow(5));
		}

		[Theory]
		[InlineData(100, true)]
		[InlineData(10, false)]
		public void ALifeIsBoughtForJewelsAndRefusedForTooFew(int jewel, bool bought)
		{
			EnterCity(t => { t["tblUser"]["level"] = 30; t["tblUser"]["horLife"] = 0; t["tblUser"]["horUpdateDatetime"] = DateTime.Now; });
			HorTopDialog top = Dialog<HorTopDialog>(null, false);
			top.Open();
			top.ClickRobButton(0);
			HorLifeBuyDialog buy = GameHost.Get<HorLifeBuyDialog>(top, "hld");
			Assert.True(buy.gameObject.activeSelf);
			User["tblUser"]["jewel"] = jewel;

			buy.ClickOKButton();

			Until(() => Server.Calls.Contains("Cytevel/BuyHorLife"));
			Engine.Run(0.5f);
			Assert.Equal(bought ? 3 : 0, (int)User["tblUser"]["horLife"]);
			Assert.Equal(bought ? jewel - Define.JEWEL_PER_ADD_HOR_LIFE[0] : jewel, (int)User["tblUser"]["jewel"]);
			Assert.Equal(bought, CityDataManager.User.horLife == 3);
			Assert.Equal(!bought, Object.FindObjectOfType<FailureServiceCanvas>() != null);
			if (!bought) Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void ADefenderThatHeldTakesItsDefenceRewardOnce()
		{
			string defender = Register();
			EnterCity(t => t["tblUser"]["level"] = 30);
			string attacker = UserStatus.GenerateId;
			HorTopDialog top = Dialog<HorTopDialog>(null, false);
			top.Open();
			top.ClickRobButton(1);
			Until(() => HorSearchDialog.GetHorDeckFromType(1) != null);
			Execute<TblHorDto>(Cytevel.StartHorBattle, 1);
			Execute<TblHorDto>(Cytevel.EndHorBattle, 0, 1);

			UserStatus.GenerateId = defender;
			HorHistoryDialog history = GameHost.Get<HorHistoryDialog>(top, "hhd");
			history.Open();
			Until(() => Server.Calls.Contains("Cytevel/LoadHstHor"));
			Engine.Frame();
			HstHorNode node = (HstHorNode)Nodes(GameHost.Get<HstHorContent>(history, "hhc")).Single();
			Assert.True(GameHost.Get<GameObject>(node, "rewardButton").activeSelf);
			JObject item = ItemRow(Server.UserTables(defender), 3);
			int before = item == null ? 0 : (int)item["volumeCurrent"];

			node.OnClick();
			Until(() => Server.Calls.Count(c => c.EndsWith("/GetDefenseReward")) == 1 && !GameHost.Get<bool>(history, "isConnected"));
			node.OnClick();
			Until(() => Server.Calls.Count(c => c.EndsWith("/GetDefenseReward")) == 2);
			Engine.Run(0.5f);

			Assert.Equal(before + 1, (int)ItemRow(Server.UserTables(defender), 3)["volumeCurrent"]);
			Assert.Equal(0, (int)Server.UserTables(defender)["hstHor"][0]["get"]);
			Assert.Equal((string)Server.UserTables(attacker)["tblUser"]["name"], (string)Server.UserTables(defender)["hstHor"][0]["enemyName"]);
			Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		// ---- job 25: PvP ----

		[Fact]
		public void APvpMatchIsSearchedFoughtAndRegisteredWithItsRank()
		{
			EnterCity();
			PvpDialog pvp = Dialog<PvpDialog>(d =>
			{
				foreach (string icons in new[] { "_topDeckIcons", "_readyDeckIcons", "_readyDeckEnemyIcons" }) GameHost.Set(d, icons, Icons(4));
				Node<PvpEnemyNode>(GameHost.Get<PvpEnemyContent>(d, "_pvpEnemyContent"), n => { GameHost.Set(n, "_pvpDialog", d); GameHost.Set(n, "_cityMonsterIconList", Icons(4)); });
				Node<HstPvpNode>(GameHost.Get<HstPvpContent>(d, "_hstPvpContent"));
				Node<PvpBoardNode>(GameHost.Get<PvpBoardContent>(d, "_pvpBoardContent"));
			}, false);
			pvp.Open();
			Until(() => pvp.PvpUserJo != null);
			Assert.Equal(10, pvp.PvpUserJo.rank);

			pvp.OpenSearchWindow();
			Until(() => GameHost.Get<PvpDeckJo>(pvp, "_pvpDeckJo") != null);
			PvpEnemyNode first = (PvpEnemyNode)Nodes(GameHost.Get<PvpEnemyContent>(pvp, "_pvpEnemyContent")).First();
			first.Click();
			pvp.StartPvp();
			Until(() => SceneManager.GetSceneByName("Pvp").isLoaded, 3000);
			Assert.Equal(4, (int)User["tblUser"]["pvpLife"]);

			bool win = Fight<BattleManagerPvp>();
			Until(() => Server.Calls.Contains("PVP/RegisterHstPvp"));
			Engine.Run(1f);
			Assert.Equal(win ? 20 : 0, (int)User["tblPvpUser"]["point"]);
			Assert.Equal(win ? 9 : 10, (int)User["tblPvpUser"]["rank"]);
			Assert.Equal(PvpDialog.EnemyName, (string)User["hstPvp"][0]["enemyName"]);

			pvp.OpenHistoryWindow();
			Until(() => Server.Calls.Contains("PVP/LoadHstPvp"));
			Engine.Frame();
			Assert.Single(Nodes(GameHost.Get<HstPvpContent>(pvp, "_hstPvpContent")));
			pvp.OpenBoardWindow();
			Until(() => GameHost.Get<PvpBoardJo>(pvp, "pvpBoardJo") != null);
			Assert.Equal(Master("mstOpponent").Select(r => (int)r["rank"]).Append((int)User["tblPvpUser"]["rank"]).Distinct().Count(), Nodes(GameHost.Get<PvpBoardContent>(pvp, "_pvpBoardContent")).Count());
			CityDataManager.open = CityDataManager.Open.None;
		}

		[Fact]
		public void TheBoardRanksThePlayersByTheirPoints()
		{
			Register(t => t["tblPvpUser"] = new JObject { ["rank"] = 7, ["point"] = 450 });
			EnterCity(t => t["tblPvpUser"] = new JObject { ["rank"] = 9, ["point"] = 120 });
			PvpDialog pvp = InCity<PvpDialog>();
			// The board's row as the dialog's prefab holds it (until the City scene lays the arena out).
			Node<PvpBoardNode>(GameHost.Get<PvpBoardContent>(pvp, "_pvpBoardContent"));
			pvp.Open();
			Until(() => pvp.PvpUserJo != null);

			pvp.OpenBoardWindow();

			Until(() => GameHost.Get<PvpBoardJo>(pvp, "pvpBoardJo") != null);
			int[] points = Master("mstOpponent").Select(r => (int)r["point"]).Concat(new[] { 450, 120 }).OrderByDescending(p => p).ToArray();
			Assert.Equal(points, GameHost.Get<PvpBoardJo>(pvp, "pvpBoardJo").tblPvpBoardDtoList.Select(r => r.point));
			// One row per rank held, best first (7, 8, 9, 10), each showing its best points; the player's own rank (9) carries its icon.
			List<PvpBoardNode> nodes = Nodes(GameHost.Get<PvpBoardContent>(pvp, "_pvpBoardContent")).Cast<PvpBoardNode>().ToList();
			Assert.Equal("450", GameHost.Get<UnityEngine.UI.Text>(nodes[0], "_point").text);
			Assert.Equal(2, nodes.FindIndex(n => GameHost.Get<CityFrontUIUserIcon>(n, "_userIcon").gameObject.activeSelf));
		}

		[Fact]
		public void ThePvpOpponentsAreSearchedAgainThreeTimesAtMost()
		{
			EnterCity();
			for (int i = 0; i < 5; i++) Execute<PvpDeckJo>(Peltetix.GetTblPvpUserRandom, i == 0 ? 0 : 1);

			Assert.Equal(4, (int)User["tblPvpSearch"]["searchCount"]);
			Assert.Equal(5, Server.Calls.Count(c => c.EndsWith("/GetTblPvpUserRandom")));
			Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		// ---- jobs 26 and 27: deck editing, the deck and stage select test screens ----

		[Fact]
		public void TheTestDeckScreenOpensTheDeckEditedAndSavedAndAnUnchangedDeckIsNotSent()
		{
			EnterCity();
			LoadDecks();
			TestDeck test = GameHost.Create<TestDeck>(null, t => GameHost.Set(t, "dd", Dialog<DeckDialog>(d => GameHost.Set(d, "monsterIconPrefab", Prefab<CityMonsterIcon>(null, true)), false)));
			DeckDialog deck = GameHost.Get<DeckDialog>(test, "dd");
			Engine.Frame();
			test.ClickArrow(1);
			test.ClickButton();
			Assert.True(deck.gameObject.activeSelf);
			Assert.Equal(2, GameHost.Get<int>(deck, "deckId"));

			Cmis(deck, "deckCmis")[0].OnPointerClick(null);
			deck.Close();
			Until(() => CityDataManager.LoadTblDeckFromDeckId(2).unitId1 == 2);
			Assert.Equal(new[] { 2, 3, 0, 0 }, DeckRow(2));

			test.ClickButton();
			deck.Close();
			Engine.Run(0.5f);
			Assert.Equal(1, Server.Calls.Count(c => c.EndsWith("/UpdateTblDeck")));
			Assert.False(deck.gameObject.activeSelf);
		}

		[Fact]
		public void TheTestStageSelectScreenStartsTheTappedQuest()
		{
			EnterCity();
			TestStageSelectDialog select = Dialog<TestStageSelectDialog>();
			TestStageSelectIcon[] icons = GameHost.Get<TestStageSelectIcon[]>(select, "iconPrefab");
			select.ClickArrow(1);

			icons[0].OnCklick();

			Assert.Equal(CityDataManager.mstQuest.list[10].id, QuestManager.questDto.id);
			Until(() => SceneManager.GetSceneByName("Quest").isLoaded);
		}

		// ---- the part the title, the scenes and the prefabs play ----

		private void Until(Func<bool> condition, int frames = 300)
		{
			Assert.True(Engine.RunUntil(condition, frames), string.Join(",", Server.Calls.Skip(Math.Max(0, Server.Calls.Count - 8))));
		}

		private void Execute<T>(Enum product, params int?[] ints) where T : CommonJoExtentions
		{
			int before = Server.Calls.Count;
			Service.Execute<T>(product is Peltetix ? ServiceAuthor.PVP : ServiceAuthor.Cytevel, product, ints, null, null, false, null, null);
			Until(() => Server.Calls.Count > before);
			Engine.Frame();
		}

		/// <summary>Lets the battle run to its end (the stand-in's monsters fight it out; the end banner opens the result).</summary>
		private bool Fight<T>() where T : BattleManagerBase
		{
			T bm = null;
			Until(() => (bm = Object.FindObjectOfType<T>()) != null && bm.isEnd, 30 * 200);
			return GameHost.Get<GameObject>(bm, "clear").activeSelf;
		}

		private void LoadDecks()
		{
			Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.LoadTblDeck, null, null, null, false, r => CityDataManager.tblDeck = r, null);
			Until(() => CityDataManager.tblDeck != null);
		}

		private static void AddUnit(JObject t, int unitId)
		{
			JObject unit = (JObject)t["tblUnit"][0].DeepClone();
			unit["id"] = unitId;
			unit["unitId"] = unitId;
			((JArray)t["tblUnit"]).Add(unit);
		}

		private int[] DeckRow(int deckId)
		{
			JToken deck = User["tblDeck"].First(d => (int)d["deckId"] == deckId);
			return Enumerable.Range(1, 4).Select(n => (int)deck["unitId" + n]).ToArray();
		}

		private static JObject ItemRow(JObject user, int mstId)
		{
			return (JObject)user["tblItem"].FirstOrDefault(i => (int)i["mstType"] == 2 && (int)i["mstId"] == mstId);
		}

		private static List<CityMonsterIcon> Cmis(DeckDialog deck, string field) { return GameHost.Get<List<CityMonsterIcon>>(deck, field); }

		/// <summary>
		/// A dialog as its prefab holds it (see GameTest.Dialog; five levels deep, with the prefabs its lists clone), kept
		/// outside the City scene so that the test may go on with it after a battle scene.
		/// </summary>
		private static T Dialog<T>(Action<T> setup = null, bool active = true) where T : Component
		{
			return GameHost.Create<T>(null, d => { Fill(d); Prefabs(d); setup?.Invoke(d); }, 5, active);
		}

		private static void Prefabs(Component dialog)
		{
			foreach (DeckDialog deck in dialog.GetComponentsInChildren<DeckDialog>(true))
			{
				GameHost.Set(deck, "monsterIconPrefab", deck is HorDeckDialog ? Prefab<HorDeckIcon>(null, true) : Prefab<CityMonsterIcon>(null, true));
				if (deck is HorDeckDialog) GameHost.Set(deck, "positionCovers", new[] { new GameObject("Cover1"), new GameObject("Cover2") });
			}
			foreach (HstHorContent content in dialog.GetComponentsInChildren<HstHorContent>(true)) Node<HstHorNode>(content);
		}

		/// <summary>The nodes a list shows.</summary>
		private static IEnumerable<NodeBase> Nodes(Component content)
		{
			return GameHost.Get<List<NodeBase>>(content, "nodeList").Where(n => n.Active);
		}

		private static CityMonsterIcon[] Icons(int count)
		{
			return Enumerable.Range(0, count).Select(i => ((GameObject)Object.Instantiate(Prefab<CityMonsterIcon>(null, true))).GetComponentInChildren<CityMonsterIcon>(true)).ToArray();
		}
	}
}
