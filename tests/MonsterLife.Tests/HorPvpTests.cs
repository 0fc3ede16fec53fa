using System;
using System.Collections.Generic;
using System.Linq;
using JALNEDOR;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace MonsterLife.Tests
{
	/// <summary>The Hor raid, the PvP arena, deck editing, the stage select and deck test screens.</summary>
	public class HorPvpTests : GameTest
	{
		// ---- Hor ----

		[Fact]
		public void ARaidIsSearchedFoughtAndItsResultRecorded()
		{
			// Level 30 lets the raid open.
			EnterCity(t => t["tblUser"]["level"] = 30);
			TapOn("Hor");
			HorTopDialog top = InCity<HorTopDialog>();
			Assert.True(top.gameObject.activeSelf);
			// The raid top asks for tblHor after it opens, so the test waits for the answer.
			Until(() => CityDataManager.tblHor != null);

			Tap(top, "normal/RobButton0");
			HorSearchDialog search = GameHost.Get<HorSearchDialog>(top, "hsd");
			Until(() => HorSearchDialog.GetHorDeckFromType(0) != null);
			Assert.Contains(HorSearchDialog.GetHorDeckFromType(0).enemyName, Master("mstOpponent").Select(r => (string)r["name"]));
			// A new search costs coins.
			int coin = (int)User["tblUser"]["coin"];
			Call("GetHorEnemy", () => Tap(search, "UpdateButton"));
			// One search costs HOR_SEARCH_PRICE_BASE coins and counts once.
			Assert.Equal(coin - Define.HOR_SEARCH_PRICE_BASE, (int)User["tblUser"]["coin"]);
			Assert.Equal(1, CityDataManager.LoadTblHorFromType(0).searchCount);
			HorDeckDto enemy = HorSearchDialog.GetHorDeckFromType(0);
			int reward = CityDataManager.LoadTblHorFromType(0).rewardVolume;
			// The reward shown in the game matches the server's row.
			Assert.Equal(reward, (int)User["tblHor"][0]["rewardVolume"]);

			Tap(search, "BattleButton");
			HorReadyDialog ready = GameHost.Get<HorReadyDialog>(search, "hrd");
			// The ready dialog must hold the very enemy the search returned.
			Until(() => GameHost.Get<HorDeckDto>(ready, "horDeckDto") == enemy);
			Tap(ready, "FormationButton");
			int life = CityDataManager.User.horLife;
			coin = (int)User["tblUser"]["coin"];
			Tap(GameHost.Get<HorDeckDialog>(ready, "hdd"), "playButton");
			Until(() => Server.Calls.Contains("Cytevel/StartHorBattle"));
			Until(() => SceneManager.GetSceneByName("Hor").isLoaded, 3000);
			// Starting the battle spends one raid life.
			Assert.Equal(life - 1, (int)User["tblUser"]["horLife"]);

			bool win = Fight<BattleManagerHor>();
			Until(() => Server.Calls.Contains("Cytevel/EndHorBattle"));
			Engine.Run(1f);
			JObject history = (JObject)User["hstHor"].Last;
			Assert.Equal(enemy.enemyName, (string)history["enemyName"]);
			Assert.Equal(win, (bool)history["userWin"]);
			Assert.Equal(1, (int)history["user"]);
			// Coins rise by the reward only on a win.
			Assert.Equal(coin + (win ? reward : 0), (int)User["tblUser"]["coin"]);
			// The enemy table is empty once the battle ends.
			Assert.Empty(User["tblHorEnemy"]);
			// The result's status shows each side; its back button goes home, where the raid's top opens again.
			HorResultDialog result = Object.FindObjectOfType<HorResultDialog>();
			Until(() => GameHost.Get<GameObject>(result, "buttons").activeSelf);
			Tap(result, "buttons/StatusButton");
			Assert.True(GameHost.Get<HorStatusDialog>(result, "hsd").gameObject.activeSelf);
			Tap(result, "buttons/BackButton");
			Until(() => SceneManager.GetSceneByName("City").isLoaded && Object.FindObjectOfType<HorTopDialog>() != null && CityDataManager.tblHor != null, 3000);
			CityDataManager.open = CityDataManager.Open.None;
		}

		[Fact]
		public void TheStartingAndSupportingDecksAreSaved()
		{
			EnterCity(t => { t["tblUser"]["level"] = 30; AddUnit(t, 4); AddUnit(t, 5); });
			TapOn("Hor");
			HorTopDialog top = InCity<HorTopDialog>();
			Until(() => CityDataManager.tblHor != null);
			Tap(top, "normal/RobButton0");
			Until(() => HorSearchDialog.GetHorDeckFromType(0) != null);
			Tap(GameHost.Get<HorSearchDialog>(top, "hsd"), "BattleButton");
			HorReadyDialog ready = InCity<HorReadyDialog>();
			Until(() => ready.gameObject.activeSelf);
			HorDeckDialog deck = GameHost.Get<HorDeckDialog>(ready, "hdd");
			Tap(ready, "FormationButton");

			// Unit 4 goes into the starting deck. After SupportButton, isStart turns false and
			// unit 5 goes into the supporting deck.
			Cmis(deck, "listCmis").First(i => i.unitId == 4).OnPointerClick(null);
			Tap(deck, "SupportButton");
			Until(() => !GameHost.Get<bool>(deck, "isStart"));
			Cmis(deck, "listCmis").First(i => i.unitId == 5).OnPointerClick(null);
			Tap(deck, "closeButton");

			// Closing sends one UpdateTblHorDeck per deck, so two in all.
			Until(() => Server.Calls.Count(c => c.EndsWith("/UpdateTblHorDeck")) == 2);
			Engine.Run(0.5f);
			// Deck 4 holds 1, 2, 4, 3 and deck 5 holds unit 5 alone.
			Assert.Equal(new[] { 1, 2, 4, 3 }, DeckRow(4));
			Assert.Equal(new[] { 5, 0, 0, 0 }, DeckRow(5));
		}

		[Theory]
		[InlineData(100, true)]
		[InlineData(10, false)]
		public void ALifeIsBoughtForJewelsAndRefusedForTooFew(int jewel, bool bought)
		{
			// With zero lives and the update time now, no life comes back while the test runs.
			EnterCity(t => { t["tblUser"]["level"] = 30; t["tblUser"]["horLife"] = 0; t["tblUser"]["horUpdateDatetime"] = DateTime.Now; });
			TapOn("Hor");
			HorTopDialog top = InCity<HorTopDialog>();
			Tap(top, "normal/RobButton0");
			HorLifeBuyDialog buy = GameHost.Get<HorLifeBuyDialog>(top, "hld");
			Assert.True(buy.gameObject.activeSelf);
			// The jewels are written into the server's tables after the dialog opens, so the buy
			// uses this amount.
			User["tblUser"]["jewel"] = jewel;

			Tap(buy, "reset/OKButton");

			Until(() => Server.Calls.Contains("Cytevel/BuyHorLife"));
			Engine.Run(0.5f);
			// A buy gives 3 lives. With 10 jewels the server refuses, and the failure screen
			// shows.
			Assert.Equal(bought ? 3 : 0, (int)User["tblUser"]["horLife"]);
			Assert.Equal(bought ? jewel - Define.JEWEL_PER_ADD_HOR_LIFE[0] : jewel, (int)User["tblUser"]["jewel"]);
			Assert.Equal(bought, CityDataManager.User.horLife == 3);
			Assert.Equal(!bought, Object.FindObjectOfType<FailureServiceCanvas>() != null);
			// The failure screen is rebooted before Dispose.
			if (!bought) Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		[Fact]
		public void ADefenderThatHeldTakesItsDefenceRewardOnce()
		{
			// The defender is registered first but never enters the city. The user who enters is
			// the attacker.
			string defender = Register();
			EnterCity(t => t["tblUser"]["level"] = 30);
			string attacker = UserStatus.GenerateId;
			TapOn("Hor");
			HorTopDialog top = InCity<HorTopDialog>();
			Until(() => CityDataManager.tblHor != null);
			Tap(top, "normal/RobButton1");
			Until(() => HorSearchDialog.GetHorDeckFromType(1) != null);
			Execute<TblHorDto>(Cytevel.StartHorBattle, 1);
			Execute<TblHorDto>(Cytevel.EndHorBattle, 0, 1);

			// From here on, calls are made as the defender.
			UserStatus.GenerateId = defender;
			HorHistoryDialog history = GameHost.Get<HorHistoryDialog>(top, "hhd");
			Tap(top, "HistoryButton");
			Until(() => Server.Calls.Contains("Cytevel/LoadHstHor"));
			Engine.Frame();
			HstHorNode node = (HstHorNode)Nodes(GameHost.Get<HstHorContent>(history, "hhc")).Single();
			Tap(node, "StatusButton");
			Assert.True(GameHost.Get<HorStatusDialog>(history, "hsd").gameObject.activeSelf);
			Assert.True(GameHost.Get<GameObject>(node, "rewardButton").activeSelf);
			JObject item = ItemRow(Server.UserTables(defender), 3);
			// The defender may hold no such item row yet, which counts as 0.
			int before = item == null ? 0 : (int)item["volumeCurrent"];

			Tap(node, "_getButton");
			Until(() => Server.Calls.Count(c => c.EndsWith("/GetDefenseReward")) == 1 && !GameHost.Get<bool>(history, "isConnected"));
			// Taken, the row's get button goes; a second call (a stale row) the server refuses.
			Assert.False(GameHost.Get<GameObject>(node, "rewardButton").activeSelf);
			// With the button hidden, the row's handler is called directly for a second
			// GetDefenseReward.
			node.OnClick();
			Until(() => Server.Calls.Count(c => c.EndsWith("/GetDefenseReward")) == 2);
			Engine.Run(0.5f);

			// Only one reward arrives, the row's get reads 0, and it names the attacker.
			Assert.Equal(before + 1, (int)ItemRow(Server.UserTables(defender), 3)["volumeCurrent"]);
			Assert.Equal(0, (int)Server.UserTables(defender)["hstHor"][0]["get"]);
			Assert.Equal((string)Server.UserTables(attacker)["tblUser"]["name"], (string)Server.UserTables(defender)["hstHor"][0]["enemyName"]);
			Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		// ---- PvP ----

		[Fact]
		public void APvpMatchIsSearchedFoughtAndRegisteredWithItsRank()
		{
			EnterCity();
			TapOn("Arena");
			PvpDialog pvp = InCity<PvpDialog>();
			Assert.True(pvp.gameObject.activeSelf);
			Until(() => pvp.PvpUserJo != null);
			Assert.Contains("PVP/LoadTblPvpUser", Server.Calls);
			// A new arena user starts at rank 10.
			Assert.Equal(10, pvp.PvpUserJo.rank);

			Tap(pvp, "activeObject/SearchButton");
			Until(() => GameHost.Get<PvpDeckJo>(pvp, "_pvpDeckJo") != null);
			Assert.Contains("PVP/GetTblPvpUserRandom", Server.Calls);
			PvpEnemyNode first = (PvpEnemyNode)Nodes(GameHost.Get<PvpEnemyContent>(pvp, "_pvpEnemyContent")).First();
			Tap(first, "_getButton");
			Tap(pvp, "readyDialog/DeckButton");
			DeckDialog deck = GameHost.Get<DeckDialog>(pvp, "_deckDialog");
			Assert.True(deck.gameObject.activeSelf);
			Tap(deck, "playButton");
			Until(() => SceneManager.GetSceneByName("Pvp").isLoaded, 3000);
			// Starting the match spends one arena life, leaving 4.
			Assert.Equal(4, (int)User["tblUser"]["pvpLife"]);

			bool win = Fight<BattleManagerPvp>();
			Until(() => Server.Calls.Contains("PVP/RegisterHstPvp"));
			Engine.Run(1f);
			// A win gives 20 points and rank 9, while a loss leaves 0 points and rank 10.
			Assert.Equal(win ? 20 : 0, (int)User["tblPvpUser"]["point"]);
			Assert.Equal(win ? 9 : 10, (int)User["tblPvpUser"]["rank"]);
			Assert.Equal(PvpDialog.EnemyName, (string)User["hstPvp"][0]["enemyName"]);
			// The result shows the rank up only when the rank rose; its status window lists each side's units.
			PvpResultDialog result = Object.FindObjectOfType<PvpResultDialog>();
			Until(() => GameHost.Get<GameObject>(result, "buttons").activeSelf);
			Assert.Equal(win, GameHost.Get<PvpRankUpDialog>(result, "pvpRankUpDialog").gameObject.activeSelf);
			Tap(result, "buttons/StatusButton");
			PvpStatusDialog status = GameHost.Get<PvpStatusDialog>(result, "_pvpStatusDialog");
			// Each unit of the comma-separated player deck shows one active status row.
			Assert.Equal(PvpDialog.PlayerDeck.Split(',').Length, GameHost.Get<List<PvpStatusDialog.UnitStatus>>(status, "_playerUnitList").Count(u => u.activeObject.activeSelf));

			// Back from the result, the City opens the arena again.
			Tap(result, "buttons/StageButton");
			Until(() => SceneManager.GetSceneByName("City").isLoaded && Object.FindObjectOfType<PvpDialog>() != null && Object.FindObjectOfType<PvpDialog>().PvpUserJo != null, 3000);
			pvp = InCity<PvpDialog>();
			Until(() => GameHost.Get<GameObject>(pvp, "_activeObject").activeSelf);
			Tap(pvp, "activeObject/HistoryButton");
			Until(() => Server.Calls.Contains("PVP/LoadHstPvp"));
			Engine.Frame();
			// A past match's row opens its status.
			Tap(Nodes(GameHost.Get<HstPvpContent>(pvp, "_hstPvpContent")).Single(), "_getButton");
			Assert.True(InCity<PvpStatusDialog>().gameObject.activeSelf);
			Tap(pvp, "activeObject/BoardButton");
			Until(() => GameHost.Get<PvpBoardJo>(pvp, "pvpBoardJo") != null);
			// There is one board row per distinct rank, counting the opponents and the user.
			Assert.Equal(Master("mstOpponent").Select(r => (int)r["rank"]).Append((int)User["tblPvpUser"]["rank"]).Distinct().Count(), Nodes(GameHost.Get<PvpBoardContent>(pvp, "_pvpBoardContent")).Count());
			// The City reopened the arena when the test came back, so it is set back to none.
			CityDataManager.open = CityDataManager.Open.None;
		}

		[Fact]
		public void TheRewardWindowListsTheRanksWithTheirRewards()
		{
			EnterCity();
			TapOn("Arena");
			PvpDialog pvp = InCity<PvpDialog>();
			Until(() => pvp.PvpUserJo != null);

			Tap(pvp, "activeObject/RewardButton");
			Until(() => Server.Calls.Contains("PVP/LoadMstPvp") && GameHost.Get<DialogScale>(pvp, "_rewardDialog").gameObject.activeSelf);

			Tap(GameHost.Get<GameObject>(pvp, "_tabWeeklyActive").GetComponent<Button>());

			Until(() => PvpDialog.Weekly == 1 && GameHost.Get<GameObject>(pvp, "_tabDailyActive").activeSelf);
			JToken[] weekly = Master("mstPvp").Where(r => (int)r["dayOrWeek"] == 1).ToArray();
			MstPvpNode[] rows = Nodes(GameHost.Get<MstPvpContent>(pvp, "_mstPvpContent")).Cast<MstPvpNode>().ToArray();
			Assert.Equal(weekly.Select(r => (int)r["rank"]), rows.Select(n => ((MstPvpDto)n.Data).rank));
			Assert.Equal(weekly.Select(r => "x" + (int)r["rewardValue"]), rows.Select(n => GameHost.Get<Text[]>(n, "_rewardTexts")[0].text));
		}

		[Fact]
		public void AnArenaLifeIsBoughtForJewels()
		{
			EnterCity(t => { t["tblUser"]["pvpLife"] = 0; t["tblUser"]["pvpDatetime"] = DateTime.Now; });
			TapOn("Arena");
			PvpDialog pvp = InCity<PvpDialog>();
			Until(() => pvp.PvpUserJo != null);
			Tap(pvp, "_pvpLifeButton");
			PvpLifeBuyDialog buy = GameHost.Get<PvpLifeBuyDialog>(pvp, "_pvpLifeBuyDialog");
			Assert.True(buy.gameObject.activeSelf);
			User["tblUser"]["jewel"] = 100;

			Call("BuyPvpLife", () => Tap(buy, "reset/OKButton"));

			// Buying from 0 lives gives 5.
			Assert.Equal(5, (int)User["tblUser"]["pvpLife"]);
			Assert.Equal(100 - Define.JEWEL_PER_ADD_PVP_LIFE[0], (int)User["tblUser"]["jewel"]);
			Assert.Equal(5, CityDataManager.User.pvpLife);
			Assert.False(buy.gameObject.activeSelf);
		}

		[Fact]
		public void TheShardShopOpensFromItsPlaceOnTheIsland()
		{
			EnterCity();

			TapOn("ShardShop");

			ShopDialog shop = InCity<ShopDialog>();
			Assert.True(shop.gameObject.activeSelf);
			Assert.Equal((int)ShopQueryType.Other, shop.CurrentTab);
		}

		[Fact]
		public void TheBoardRanksThePlayersByTheirPoints()
		{
			// This other user ranks 7 with 450 points, and the user who enters ranks 9 with 120.
			Register(t => t["tblPvpUser"] = new JObject { ["rank"] = 7, ["point"] = 450 });
			EnterCity(t => t["tblPvpUser"] = new JObject { ["rank"] = 9, ["point"] = 120 });
			TapOn("Arena");
			PvpDialog pvp = InCity<PvpDialog>();
			Until(() => pvp.PvpUserJo != null);

			Tap(pvp, "activeObject/BoardButton");

			Until(() => GameHost.Get<PvpBoardJo>(pvp, "pvpBoardJo") != null);
			// The board lists every point total, highest first.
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
			TapOn("Arena");
			PvpDialog pvp = InCity<PvpDialog>();
			Until(() => pvp.PvpUserJo != null);
			Call("GetTblPvpUserRandom", () => Tap(pvp, "activeObject/SearchButton"));

			// Three more searches after the first make a count of 4, after which the button is
			// disabled.
			for (int i = 0; i < 3; i++) Call("GetTblPvpUserRandom", () => Tap(pvp, "_searchCountButton"));

			Assert.False(Button(pvp, "_searchCountButton").interactable);
			Assert.Equal(4, (int)User["tblPvpSearch"]["searchCount"]);
			// A further search (a stale window) the server refuses.
			Execute<PvpDeckJo>(Peltetix.GetTblPvpUserRandom, 1);
			Assert.Equal(4, (int)User["tblPvpSearch"]["searchCount"]);
			Assert.Equal(5, Server.Calls.Count(c => c.EndsWith("/GetTblPvpUserRandom")));
			// The refusal's failure screen is rebooted before Dispose.
			Object.FindObjectOfType<FailureServiceCanvas>().Reboot();
		}

		// ---- deck editing, the deck and stage select test screens ----

		[Fact]
		public void TheArenasDeckOpensWithItsSortPanelFilteringAsTheUserLeftIt()
		{
			EnterCity();
			TapOn("Arena");
			PvpDialog pvp = InCity<PvpDialog>();
			Until(() => pvp.PvpUserJo != null);
			// The sort panel was left hiding the units of element 2 (unit 1's).
			PlayerPrefs.SetInt("CityMonsterSort:FilterElement.1", 0);
			Tap(pvp, "activeObject/SearchButton");
			Until(() => GameHost.Get<PvpDeckJo>(pvp, "_pvpDeckJo") != null);
			Tap(Nodes(GameHost.Get<PvpEnemyContent>(pvp, "_pvpEnemyContent")).First(), "_getButton");

			Tap(pvp, "readyDialog/DeckButton");

			DeckDialog deck = GameHost.Get<DeckDialog>(pvp, "_deckDialog");
			Assert.True(GameHost.Get<CityMonsterSort>(deck, "cityMonsterSort").gameObject.activeSelf);
			// Only units 2 and 3 stay shown, since unit 1 is hidden by the filter.
			Assert.Equal(new[] { 2, 3 }, Cmis(deck, "listCmis").Where(i => i.transform.parent.gameObject.activeSelf).Select(i => i.unitId).OrderBy(id => id));
		}

		[Fact]
		public void TheTestDeckScreenOpensTheDeckEditedAndSavedAndAnUnchangedDeckIsNotSent()
		{
			EnterCity();
			TestDeck test = InCity<TestDeck>();
			DeckDialog deck = GameHost.Get<DeckDialog>(test, "dd");
			GameHost.OpenTestScreen("deck");
			Until(() => test.gameObject.activeSelf);
			Engine.Frame();
			Tap(test, "Arrow1");
			Tap(test, "DeckButton");
			Assert.True(deck.gameObject.activeSelf);
			// The test screen's deck dialog edits deck 2.
			Assert.Equal(2, GameHost.Get<int>(deck, "deckId"));

			Cmis(deck, "deckCmis")[0].OnPointerClick(null);
			Tap(deck, "closeButton");
			// Closing after a change sends UpdateTblDeck, and the game's copy follows.
			Until(() => CityDataManager.LoadTblDeckFromDeckId(2).unitId1 == 2);
			Assert.Equal(new[] { 2, 3, 0, 0 }, DeckRow(2));

			Tap(test, "DeckButton");
			Tap(deck, "closeButton");
			Engine.Run(0.5f);
			// A close with nothing changed sends no call, so the count stays at 1.
			Assert.Equal(1, Server.Calls.Count(c => c.EndsWith("/UpdateTblDeck")));
			Assert.False(deck.gameObject.activeSelf);
		}

		[Fact]
		public void TheTestStageSelectScreenStartsTheTappedQuest()
		{
			EnterCity();
			TestStageSelectDialog select = InCity<TestStageSelectDialog>();
			GameHost.OpenTestScreen("stage");
			Until(() => select.gameObject.activeSelf);
			TestStageSelectIcon[] icons = GameHost.Get<TestStageSelectIcon[]>(select, "iconPrefab");
			Tap(select, "Arrow1");

			Tap(icons[0], "Button");

			// After Arrow1, the first icon starts the quest at index 10 of mstQuest.list.
			Assert.Equal(CityDataManager.mstQuest.list[10].id, QuestManager.questDto.id);
			Until(() => SceneManager.GetSceneByName("Quest").isLoaded);
		}

		// ---- the part the title, the scenes and the prefabs play ----

		private void Until(Func<bool> condition, int frames = 300)
		{
			// On failure, the message shows the last eight server calls.
			Assert.True(Engine.RunUntil(condition, frames), string.Join(",", Server.Calls.Skip(Math.Max(0, Server.Calls.Count - 8))));
		}

		/// <summary>
		/// Taps the island's place on the given layer: once the camera's start zoom is over, the island is scrolled to
		/// the place, and the pointer goes down over it and up in the next frame.
		/// </summary>
		private static void TapOn(string layer)
		{
			// Single throws unless exactly one box collider stands on the layer.
			GameObject place = Object.FindObjectsOfType<BoxCollider>().Select(b => b.gameObject).Single(g => g.layer == LayerMask.NameToLayer(layer));
			// This one second lets the camera's start zoom end.
			Engine.Run(1f);
			Camera.main.transform.position = new Vector3(place.transform.position.x, place.transform.position.y, Camera.main.transform.position.z);
			Engine.Frame();
			Vector3 screen = Camera.main.WorldToScreenPoint(place.transform.position);
			// The place must be on screen, or the tap would miss it.
			Assert.InRange(screen.x, 0f, Screen.width);
			Assert.InRange(screen.y, 0f, Screen.height);
			// The pointer goes down for one frame and up the next. The extra frame lets the
			// handlers the release starts run.
			Input.SetMouse(screen, true);
			Engine.Frame();
			Input.SetMouse(screen, false);
			Engine.Frame();
			Engine.Frame();
		}

		private void Execute<T>(Enum product, params int?[] ints) where T : CommonJoExtentions
		{
			int before = Server.Calls.Count;
			// Peltetix products go to the PVP author and all others to Cytevel.
			Service.Execute<T>(product is Peltetix ? ServiceAuthor.PVP : ServiceAuthor.Cytevel, product, ints, null, null, false, null, null);
			// The wait ends once the server records any new call.
			Until(() => Server.Calls.Count > before);
			Engine.Frame();
		}

		/// <summary>Lets the battle run to its end (the stand-in's monsters fight it out; the end banner opens the result).</summary>
		private bool Fight<T>() where T : BattleManagerBase
		{
			T bm = null;
			// bm is set inside the condition. The cap is 30 × 200 = 6000 frames.
			Until(() => (bm = Object.FindObjectOfType<T>()) != null && bm.isEnd, 30 * 200);
			// A shown clear banner means the player won.
			return GameHost.Get<GameObject>(bm, "clear").activeSelf;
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
			// These are the deck's unitId1 through unitId4, in order.
			return Enumerable.Range(1, 4).Select(n => (int)deck["unitId" + n]).ToArray();
		}

		private static JObject ItemRow(JObject user, int mstId)
		{
			return (JObject)user["tblItem"].FirstOrDefault(i => (int)i["mstType"] == 2 && (int)i["mstId"] == mstId);
		}

		private static List<CityMonsterIcon> Cmis(DeckDialog deck, string field) { return GameHost.Get<List<CityMonsterIcon>>(deck, field); }

		/// <summary>The nodes a list shows.</summary>
		private static IEnumerable<NodeBase> Nodes(Component content)
		{
			// Only the active nodes are shown.
			return GameHost.Get<List<NodeBase>>(content, "nodeList").Where(n => n.Active);
		}
	}
}
