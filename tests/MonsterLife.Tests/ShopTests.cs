using System;
using System.Collections.Generic;
using System.Linq;
using MonsterLife.Start;
using MonsterLife.Stubs;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace MonsterLife.Tests
{
	/// <summary>The shop, buying jewels with real money, summons, login rewards, achievements, the present box.</summary>
	public class ShopTests : GameTest, IDisposable
	{
		private readonly PurchaseServer purchases;
		
		public ShopTests()
		{
			// The variable is set before any test body runs, so the game posts receipts to this
			// server's URL.
			purchases = new PurchaseServer(Server);
			Environment.SetEnvironmentVariable("MONSTERLIFE_PURCHASE_SERVER", purchases.Url);
		}

		void IDisposable.Dispose()
		{
			// AnswersPaid is static. It is reset so that a paid answer does not carry over into
			// the next test.
			StandInStoreController.AnswersPaid = false;
			Dispose();
			purchases.Dispose();
		}

		// ---- the shop ----

		[Fact]
		public void AShopTabListsItsLineupAndBuysAnItemWithCoins()
		{
			EnterCity();
			ShopDialog sd = OpenShop(ShopDialog.ShopMenu.Coin);
			BuyResultDialog result = GameHost.Get<BuyResultDialog>(sd, "buyResultDialog");
			// A coin pack bought with jewels: its result shows the pack's picture, and the next call is answered.
			ShopIcon pack = Icons(sd, ShopDialog.ShopMenu.Coin)[0];
			// The coin pack costs jewels. Expected values are taken before the tap: jewels minus
			// buyPrice, coins plus buyCount.
			int jewel = Jewel - pack.Data.buyPrice, coins = CityDataManager.User.coin + pack.Data.buyCount;
			Tap(pack.button);
			Call("BuyItem", () => Tap(GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog"), "Buy"));
			Assert.True(result.gameObject.activeSelf);
			Assert.NotNull(GameHost.Get<Image>(result, "icon").sprite);
			// The sprite is checked for non-null first, so two missing sprites cannot pass as
			// equal.
			Assert.Equal(pack.icon.sprite, GameHost.Get<Image>(result, "icon").sprite);
			Assert.Equal(jewel, Jewel);
			Assert.Equal(coins, CityDataManager.User.coin);
			Tap(result, "Close");
			OpenShop(ShopDialog.ShopMenu.Item);

			List<ShopIcon> icons = Icons(sd, ShopDialog.ShopMenu.Item);
			ShopIcon icon = icons[0];
			int coin = CityDataManager.User.coin;
			int potions = ItemVolume(User, icon.Data.itemId);
			Tap(icon.button);
			Call("BuyItem", () => Tap(GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog"), "Buy"));

			// The item tab shows three active icons.
			Assert.Equal(3, icons.Count(i => i.gameObject.activeSelf));
			Assert.Equal(CityDataManager.LoadMstItemFromId(icon.Data.itemId).name, icon.shopTitle.text);
			// Both the server's table and the client's cached user must show the coins spent.
			Assert.Equal(coin - icon.Data.buyPrice, (int)User["tblUser"]["coin"]);
			Assert.Equal(coin - icon.Data.buyPrice, CityDataManager.User.coin);
			Assert.Equal(potions + icon.Data.buyCount, ItemVolume(User, icon.Data.itemId));
			// ItemVolume counts 0 for a missing row, so a first purchase still adds up to
			// buyCount.
			Assert.Equal(potions + icon.Data.buyCount, CityDataManager.LoadTblItemFromMstTypeAndMstId(2, icon.Data.itemId).volumeCurrent);
			Assert.True(GameHost.Get<GameObject>(result, "success").activeSelf);
		}

		[Fact]
		public void AnItemPricedInJewelsTheUserCannotPayOpensTheJewelTab()
		{
			EnterCity();
			// Five jewels left after the login bonus.
			User["tblUser"]["jewel"] = 5;
			// The jewel count is changed on the server only, so the user is reloaded for the
			// client to see 5.
			Call("LoadTblUser", () => UserService.LoadUser(null, null));
			ShopDialog sd = OpenShop(ShopDialog.ShopMenu.Coin);

			Tap(Icons(sd, ShopDialog.ShopMenu.Coin)[0].button);
			Engine.Run(0.5f);

			// Too few jewels moves the dialog to the jewel tab. No BuyItem is sent and the 5
			// jewels stay.
			Assert.Equal((int)ShopDialog.ShopMenu.Jewel, sd.CurrentTab);
			Assert.DoesNotContain("Belravel/BuyItem", Server.Calls);
			Assert.Equal(5, Jewel);
		}

		[Fact]
		public void AnItemGoneFromTheTimedLineupIsNotSold()
		{
			EnterCity();
			ShopDialog sd = OpenShop(ShopDialog.ShopMenu.Item);
			ShopIcon icon = Icons(sd, ShopDialog.ShopMenu.Item)[0];
			int coin = CityDataManager.User.coin;

			// The item tab changes its lineup every 6 hours (mstShop updateSpan).
			Server.Now = () => DateTime.Now.AddHours(6);
			// The lineup on screen belongs to the previous 6-hour span, so the buy fails and the
			// coins stay as they were.
			Tap(icon.button);
			Call("BuyItem", () => Tap(GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog"), "Buy"));

			BuyResultDialog result = GameHost.Get<BuyResultDialog>(sd, "buyResultDialog");
			Assert.True(GameHost.Get<GameObject>(result, "failure").activeSelf);
			Assert.Equal(coin, (int)User["tblUser"]["coin"]);
			Tap(result, "Close");
			// Closing the failure result also closes the shop.
			Assert.False(sd.gameObject.activeSelf);
		}

		[Fact]
		public void TheShopBadgeCountsTheTimedTabsNotYetSeenAndATabWhoseLineupHasChanged()
		{
			EnterCity();
			// The item tab's lineup changes every 6 hours (mstShop updateSpan): the server stands 3 seconds before a change.
			DateTime epoch = new DateTime(2000, 1, 1), change = epoch.AddHours(Math.Ceiling((DateTime.Now - epoch).TotalHours / 6) * 6);
			// The server stands 3 seconds before the change. The Run(3f) below crosses it.
			Server.Now = () => change.AddSeconds(-3);
			ShopDialog sd = Shop();
			ShopUpdateFlag flag = InCity<ShopUpdateFlag>();
			Text count = GameHost.Get<Text>(flag, "text");
			Image itemTab = GameHost.Get<Image[]>(flag, "shopFlagImages")[(int)ShopDialog.ShopMenu.Item];
			// The item and shard tabs, never opened on this device.
			Assert.True(Engine.RunUntil(() => count.text == "2", 300));
			Assert.Contains("Abe/LoadMstShop", Server.Calls);

			OpenShop(ShopDialog.ShopMenu.Item);
			Icons(sd, ShopDialog.ShopMenu.Item);
			Engine.Run(1f);
			// Opening the item tab marks it seen. That leaves only the shard tab counted, and the
			// item tab's flag image is hidden.
			Assert.Equal("1", count.text);
			Assert.False(itemTab.gameObject.activeSelf);

			Tap(sd, "Close");
			// Three seconds on, the item lineup has changed, so the item tab counts again.
			Engine.Run(3f);
			Assert.Equal("2", count.text);
			Assert.True(itemTab.gameObject.activeSelf);
		}

		// ---- jewels for real money ----

		[Fact]
		public void ARealMoneyPurchaseTheStoreLeavesUnpaidFailsWithNoJewels()
		{
			EnterCity();
			ShopIcon jewels = JewelShop(out ShopDialog sd);
			int jewel = Jewel;

			Tap(jewels.button);
			Tap(GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog"), "Buy");
			Engine.Run(0.5f);

			// The game shows no message of its own: the spinner goes and nothing is bought.
			Assert.Empty(purchases.Receipts);
			Assert.False(PurchaseManager._instance.IsProcessed);
			Assert.Null(Object.FindObjectOfType<LoadingServiceCanvas>());
			Assert.Equal(jewel, Jewel);
			Assert.Equal(jewel, CityDataManager.User.jewel);
		}

		[Fact]
		public void APaidPurchasePostsItsReceiptAndReloadsTheUserWithTheJewels()
		{
			EnterCity();
			ShopIcon jewels = JewelShop(out ShopDialog sd);
			// The first jewel product, "diamond_1", adds 10 jewels.
			int jewel = Jewel + 10;
			StandInStoreController.AnswersPaid = true;

			Tap(jewels.button);
			Tap(GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog"), "Buy");

			// This waits on the client's copy, which changes only once the user is reloaded after
			// the receipt is posted.
			Assert.True(Engine.RunUntil(() => CityDataManager.User.jewel == jewel, 300));
			Assert.Equal("diamond_1", purchases.Receipts.Single()["productId"]);
			Assert.Equal(jewel, Jewel);
			// The shop's first resource node shows the jewel count.
			Assert.Equal(jewel.ToString(), GameHost.Get<Text>(GameHost.Get<UserResourceNode[]>(sd, "userResourceNode")[0], "_text").text);
		}

		// ---- summons ----

		[Fact]
		public void AGoldSummonDrawsUnitsIntoTheUnitTableAndRevealsThem()
		{
			EnterCity(u => u["tblUser"]["jewel"] = 1000);
			SummonDialog std = Summon();
			// A ten-draw gold summon costs 450 jewels: 1000 becomes 550.
			int units = CityDataManager.userUnit.list.Count, jewel = Jewel - 450;

			Tap(std, "gold10Button");

			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Cytevel/DoSummon") && !GameHost.Get<bool>(std, "isLoading"), 600));
			ItemAddData[] drawn = GameHost.Get<ItemAddData[]>(GameHost.Get<SummonAnimation>(std, "sa"), "itemData");
			Assert.Equal(10, drawn.Length);
			Assert.Equal(jewel, Jewel);
			Assert.Equal(jewel, CityDataManager.User.jewel);
			// Only draws of type 3 add a row to tblUnit.
			Assert.Equal(units + drawn.Count(d => d.type == 3), ((JArray)User["tblUnit"]).Count);
			// Server and client hold the same unit ids, compared as sorted lists so that order
			// does not matter.
			Assert.Equal(((JArray)User["tblUnit"]).Select(u => (int)u["unitId"]).OrderBy(i => i), CityDataManager.userUnit.list.Select(u => u.unitId).OrderBy(i => i));
			// A unit the user had already comes as its shards.
			Assert.All(drawn.Where(d => d.beforeChangeId > 0), d => Assert.Equal(d.beforeChangeId, CityDataManager.LoadMstItemFromId(d.id).int2));
			// A revealed draw, tapped, opens its detail.
			SummonAnimation sa = GameHost.Get<SummonAnimation>(std, "sa");
			GameHost.Get<ObtainItemIcon[]>(sa, "icons")[0].OnPointerClick(null);
			Assert.True(InCity<ItemDetailDialog>().gameObject.activeSelf);
			// The reveal skipped to its end, its retry draws again, and its OK closes it.
			Tap(sa, "cover");
			Call("DoSummon", () => Tap(sa, "retryButton"));
			Assert.True(Engine.RunUntil(() => !GameHost.Get<bool>(std, "isLoading"), 600));
			// The retry charges another 450: 550 becomes 100.
			Assert.Equal(jewel - 450, Jewel);
			Tap(sa, "cover");
			Tap(sa, "OK");
			Assert.False(sa.gameObject.activeSelf);
		}

		[Fact]
		public void ASummonTheUserCannotPayOpensTheJewelShop()
		{
			// 10 jewels is below the 450 a ten-draw costs.
			EnterCity(u => u["tblUser"]["jewel"] = 10);
			SummonDialog std = Summon();

			Tap(std, "gold10Button");
			Engine.Run(0.5f);

			Assert.DoesNotContain("Cytevel/DoSummon", Server.Calls);
			Assert.True(GameHost.Get<ShopDialog>(std, "sd").gameObject.activeSelf);
			Assert.Equal((int)ShopDialog.ShopMenu.Jewel, GameHost.Get<ShopDialog>(std, "sd").CurrentTab);
		}

		[Fact]
		public void TheBonusSummonIsFreeOnceThreeDaysHavePassed()
		{
			// Three days and one minute ago. The extra minute keeps the free summon due despite
			// run time.
			EnterCity(u => u["tblUser"]["gachaDatetime"] = DateTime.Now.AddDays(-3).AddMinutes(-1));
			// The ruins, which open the summon, show the City's Summon badge.
			UINotice badge = Object.FindObjectOfType<BuildingSummon>().GetComponentInChildren<UINotice>();
			// One frame runs before the badge is read.
			Engine.Frame();
			Assert.True(GameHost.Get<GameObject>(badge, "_badge").activeSelf);
			SummonDialog std = Summon();
			Assert.Equal(1, badge.NoticeStatus);
			int jewel = Jewel;

			Tap(std, "gold1Button");

			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Cytevel/DoSummon") && !GameHost.Get<bool>(std, "isLoading"), 600));
			// A free draw costs nothing. gachaDatetime moves to now and the badge clears.
			Assert.Equal(jewel, Jewel);
			Assert.True((DateTime)User["tblUser"]["gachaDatetime"] > DateTime.Now.AddMinutes(-1));
			Assert.Equal(0, badge.NoticeStatus);
		}

		// ---- login rewards, achievements, present box ----

		[Fact]
		public void EnteringTheCityOpensTheLoginStampWhoseRewardIsTakenAndTheCampaignSendsAPresent()
		{
			int tickets = 0;
			// The lambda reads item 3's volume from the user tables before the city loads.
			EnterCity(u => tickets = ItemVolume(u, 3));
			RewardLoginDialog rld = GameHost.Get<RewardLoginDialog>(Object.FindObjectOfType<CityDataManager>(), "rld");

			Assert.True(Engine.RunUntil(() => rld.gameObject.activeSelf, 300));
			Assert.True(GameHost.Get<GameObject>(rld, "_stampButton").activeSelf);
			Call("RewardLoginStamp", () => Tap(Held(rld, "_stampButton")));

			Assert.Equal(1, (int)User["tblRewardLogin"]["stampCount"]);
			Assert.Equal(tickets + 1, ItemVolume(User, 3));
			Assert.Equal(tickets + 1, CityDataManager.LoadTblItemFromMstTypeAndMstId(2, 3).volumeCurrent);
			Assert.False(GameHost.Get<GameObject>(rld, "_stampButton").activeSelf);
			Assert.True(GameHost.Get<ObtainItemDialog>(rld, "_obtainItemDialog").gameObject.activeSelf);
			// The only present is the one the login campaign sent.
			Assert.Single((JArray)User["tblPresentBox"]);
		}

		[Fact]
		public void TheStartDashGivesOneDaysRewardADay()
		{
			EnterCity();
			RewardLoginDialog rld = GameHost.Get<RewardLoginDialog>(Object.FindObjectOfType<CityDataManager>(), "rld");
			// Entering the city took the first day's.
			int jewel = Jewel;

			Assert.True(Engine.RunUntil(() => rld.gameObject.activeSelf, 300));
			Call("RewardLoginStartDash", () => Tap(Held(rld, "_tabStartDashActive")));

			Assert.Equal(1, (int)User["tblRewardLogin"]["startDashCount"]);
			// Entering the city already gave the first day's dash, leaving 120 jewels. Tapping the
			// tab the same day adds none.
			Assert.Equal(120, jewel);
			Assert.Equal(jewel, Jewel);
			Assert.Equal(jewel, CityDataManager.User.jewel);
			Tap(rld, "Close");
			Engine.Run(0.5f);
			// The next day the menu's login rewards open the stamps again, and their start-dash tab.
			Server.Now = () => DateTime.Now.AddDays(1);
			Call("RewardLoginStamp", () => Tap(MenuButton("Stamp")));
			Call("RewardLoginStartDash", () => Tap(Held(rld, "_tabStartDashActive")));
			Assert.Equal(2, (int)User["tblRewardLogin"]["startDashCount"]);
		}

		[Fact]
		public void AReachedAchievementGivesItsRewardOnce()
		{
			EnterCity(u => u["tblUser"]["level"] = 2);
			AchieveDialog ad = InCity<AchieveDialog>();
			Tap(MenuButton("Achieve"));
			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Evvibex/LoadAchieve") && Object.FindObjectOfType<LoadingServiceCanvas>() == null, 300));
			NodeBase node = GameHost.Get<List<NodeBase>>(GameHost.Get<AchieveContent[]>(ad, "_content")[(int)AchieveType.Total], "nodeList").First(n => n.Active);
			AchieveDto level2 = (AchieveDto)node.Data;
			// get is 1 while the reward is reached but not taken. Taking it sets get to 2.
			Assert.Equal(1, level2.get);

			// This achievement gives 20 jewels.
			int jewel = Jewel + 20;
			Call("GetAchieve", () => Tap(node, "_getButton"));

			Assert.Equal(jewel, Jewel);
			Assert.Equal(jewel, CityDataManager.User.jewel);
			Assert.Equal(2, (int)((JArray)User["tblAchieve"]).First(r => (int)r["tblId"] == level2.tblId)["get"]);
			// A second claim of the same tblId is answered with a failure, and the jewels do not
			// change.
			AchieveService.GetAchieve(level2.tblId, null, null);
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(jewel, Jewel);
		}

		[Fact]
		public void APresentIsClaimedFromTheBoxAndTheBadgeCountsTheRest()
		{
			// Claiming this gift adds 2 of item 3 and 30 jewels, as asserted below.
			EnterCity(u => u["tblPresentBox"] = new JArray(new JObject
			{
				["id"] = 1, ["type"] = 0, ["title"] = "Welcome", ["description"] = "A gift.", ["item"] = "2_3_2;2_252_30", ["insertDatetime"] = DateTime.Now,
			}));
			// The city's badge counts the gift and the present the login campaign sent on entering.
			PresentUINotice badge = InCity<PresentUINotice>();
			PresentUINotice.GetPresentCount();
			Assert.True(Engine.RunUntil(() => badge.NoticeStatus == 2, 300));
			PresentBoxDialog pbd = InCity<PresentBoxDialog>();
			int tickets = ItemVolume(User, 3), jewel = Jewel + 30;

			Tap(MenuButton("Present"));
			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Evvibex/LoadPresentBox") && Object.FindObjectOfType<LoadingServiceCanvas>() == null, 300));
			NodeBase welcome = GameHost.Get<List<NodeBase>>(GameHost.Get<PresentBoxContent[]>(pbd, "_content")[0], "nodeList").First(n => ((TblPresentBox)n.Data).id == 1);
			Call("GetPresentBox", () => Tap(welcome, "_getButton"));

			Assert.DoesNotContain((JArray)User["tblPresentBox"], p => (int)p["id"] == 1);
			Assert.Equal(tickets + 2, CityDataManager.LoadTblItemFromMstTypeAndMstId(2, 3).volumeCurrent);
			Assert.Equal(jewel, Jewel);
			// After the claim, only the campaign's present is left.
			Assert.Equal(1, badge.NoticeStatus);
		}

		// ---- the City scene's dialogs ----

		private static int ItemVolume(JObject user, int mstId)
		{
			JToken row = ((JArray)user["tblItem"]).FirstOrDefault(r => (int)r["mstType"] == 2 && (int)r["mstId"] == mstId);
			// A missing row counts as 0.
			return row == null ? 0 : (int)row["volumeCurrent"];
		}

		private int Jewel => (int)User["tblUser"]["jewel"];

		private static ShopDialog Shop() { return GameHost.Get<ShopDialog>(Object.FindObjectOfType<CityTouchManager>(), "sd"); }

		/// <summary>The button on the object that holder holds in its field of that name.</summary>
		private static Button Held(Component holder, string field) { return GameHost.Get<GameObject>(holder, field).GetComponent<Button>(); }

		/// <summary>The shop the home menu opens, at the tab its tab button shows.</summary>
		private static ShopDialog OpenShop(ShopDialog.ShopMenu tab)
		{
			Tap(MenuButton("Shop"));
			// Tab buttons are named "Tab" plus the tab's enum value.
			Tap(GameHost.Get<GameObject>(Shop(), "_toggles").transform.Find("Tab" + (int)tab).GetComponent<Button>());
			return Shop();
		}

		/// <summary>The icons a shop tab shows once it has loaded.</summary>
		private static List<ShopIcon> Icons(ShopDialog sd, ShopDialog.ShopMenu tab)
		{
			ShopScroll scroll = GameHost.Get<ShopScroll[]>(sd, "_shopScroll")[(int)tab];
			List<ShopIcon> icons = GameHost.Get<List<ShopIcon>>(scroll, "_shopIconList");
			Assert.True(Engine.RunUntil(() => icons.Count > 0 && Object.FindObjectOfType<LoadingServiceCanvas>() == null, 300));
			Engine.Frame();
			return icons;
		}

		/// <summary>The jewel tab with the store's products (the scene's PurchaseManager); answers the first product's icon.</summary>
		private static ShopIcon JewelShop(out ShopDialog sd)
		{
			// The store must be initialized before the jewel tab can list its products.
			Assert.True(Engine.RunUntil(() => PurchaseManager._instance.IsInitialized, 30));
			sd = Shop();
			Tap(MenuButton("Shop"));
			return Icons(sd, ShopDialog.ShopMenu.Jewel)[0];
		}

		/// <summary>The summon dialog the city's ruins open (a tap on them, then their menu's action).</summary>
		private static SummonDialog Summon()
		{
			BuildingUI bu = Object.FindObjectOfType<BuildingUI>();
			// The ruins are touched through BuildingUI directly, not by a tap.
			bu.TouchBuilding(Object.FindObjectOfType<BuildingSummon>());
			Tap(bu, "Action");
			SummonDialog std = GameHost.Get<SummonDialog>(bu, "std");
			Engine.Frame();
			Assert.True(std.gameObject.activeSelf);
			return std;
		}
	}
}
