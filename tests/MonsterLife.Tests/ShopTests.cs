using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALNEDOR;
using MonsterLife.Start;
using MonsterLife.Stubs;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace MonsterLife.Tests
{
	/// <summary>Jobs 16 to 19: the shop, buying jewels with real money, summons, login rewards, achievements, the present box.</summary>
	public class ShopTests : GameTest, IDisposable
	{
		private readonly PurchaseServer purchases;
		private JObject user;

		public ShopTests()
		{
			purchases = new PurchaseServer(Server);
			Environment.SetEnvironmentVariable("MONSTERLIFE_PURCHASE_SERVER", purchases.Url);
			TutorialManagerBase.isTutorial = false;
		}

		void IDisposable.Dispose()
		{
			StandInStoreController.AnswersPaid = false;
			Dispose();
			purchases.Dispose();
		}

		// ---- job 16: the shop ----

		[Fact]
		public void AShopTabListsItsLineupAndBuysAnItemWithCoins()
		{
			EnterCity();
			ShopDialog sd = Shop();

			sd.Open((int)ShopDialog.ShopMenu.Item);
			List<ShopIcon> icons = Icons(sd, ShopDialog.ShopMenu.Item);
			ShopIcon icon = icons[0];
			int coin = CityDataManager.User.coin;
			int potions = ItemVolume(icon.Data.itemId);
			icon.OnClick();
			Call("BuyItem", GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog").BuyConfirmation);

			Assert.Equal(3, icons.Count(i => i.gameObject.activeSelf));
			Assert.Equal(CityDataManager.LoadMstItemFromId(icon.Data.itemId).name, icon.shopTitle.text);
			Assert.Equal(coin - icon.Data.buyPrice, (int)user["tblUser"]["coin"]);
			Assert.Equal(coin - icon.Data.buyPrice, CityDataManager.User.coin);
			Assert.Equal(potions + icon.Data.buyCount, ItemVolume(icon.Data.itemId));
			Assert.Equal(potions + icon.Data.buyCount, CityDataManager.LoadTblItemFromMstTypeAndMstId(2, icon.Data.itemId).volumeCurrent);
			Assert.True(GameHost.Get<GameObject>(GameHost.Get<BuyResultDialog>(sd, "buyResultDialog"), "success").activeSelf);
		}

		[Fact]
		public void AnItemPricedInJewelsTheUserCannotPayOpensTheJewelTab()
		{
			EnterCity(u => u["tblUser"]["jewel"] = 5);
			ShopDialog sd = Shop();
			sd.Open((int)ShopDialog.ShopMenu.Coin);

			Icons(sd, ShopDialog.ShopMenu.Coin)[0].OnClick();
			Engine.Run(0.5f);

			Assert.Equal((int)ShopDialog.ShopMenu.Jewel, sd.CurrentTab);
			Assert.DoesNotContain("Belravel/BuyItem", Server.Calls);
			Assert.Equal(5, (int)user["tblUser"]["jewel"]);
		}

		[Fact]
		public void AnItemGoneFromTheTimedLineupIsNotSold()
		{
			EnterCity();
			ShopDialog sd = Shop();
			sd.Open((int)ShopDialog.ShopMenu.Item);
			ShopIcon icon = Icons(sd, ShopDialog.ShopMenu.Item)[0];
			int coin = CityDataManager.User.coin;

			// The item tab changes its lineup every 6 hours (mstShop updateSpan).
			Server.Now = () => DateTime.Now.AddHours(6);
			icon.OnClick();
			Call("BuyItem", GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog").BuyConfirmation);

			BuyResultDialog result = GameHost.Get<BuyResultDialog>(sd, "buyResultDialog");
			Assert.True(GameHost.Get<GameObject>(result, "failure").activeSelf);
			Assert.Equal(coin, (int)user["tblUser"]["coin"]);
			result.Close();
			Assert.False(sd.gameObject.activeSelf);
		}

		[Fact]
		public void TheShopBadgeCountsTheTimedTabsNotYetSeen()
		{
			EnterCity();
			ShopDialog sd = Shop();
			ShopUpdateFlag flag = GameHost.Create<ShopUpdateFlag>(null, f =>
			{
				GameHost.Set(f, "shopDialog", sd);
				GameHost.Set(f, "_shopScroll", GameHost.Get<ShopScroll[]>(sd, "_shopScroll"));
			});
			Text count = GameHost.Get<Text>(flag, "text");
			Assert.True(Engine.RunUntil(() => count.text == "2", 300));

			sd.Open((int)ShopDialog.ShopMenu.Item);
			Engine.Run(1f);

			Assert.Equal("1", count.text);
			Assert.Contains("Abe/LoadMstShop", Server.Calls);
		}

		// ---- job 17: jewels for real money ----

		[Fact]
		public void ARealMoneyPurchaseTheStoreLeavesUnpaidFailsWithNoJewels()
		{
			EnterCity();
			ShopIcon jewels = JewelShop(out ShopDialog sd);

			jewels.OnClick();
			GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog").BuyConfirmation();
			Engine.Run(1f);

			Assert.Empty(purchases.Receipts);
			Assert.False(PurchaseManager._instance.IsProcessed);
			Assert.Null(Object.FindObjectOfType<LoadingServiceCanvas>());
			Assert.Equal(100, (int)user["tblUser"]["jewel"]);
			Assert.Equal(100, CityDataManager.User.jewel);
		}

		[Fact]
		public void APaidPurchasePostsItsReceiptAndReloadsTheUserWithTheJewels()
		{
			EnterCity();
			ShopIcon jewels = JewelShop(out ShopDialog sd);
			StandInStoreController.AnswersPaid = true;

			jewels.OnClick();
			GameHost.Get<BuyConfirmationDialog>(sd, "buyConfirmationDialog").BuyConfirmation();

			Assert.True(Engine.RunUntil(() => CityDataManager.User.jewel == 110, 300));
			Assert.Equal("diamond_1", purchases.Receipts.Single()["productId"]);
			Assert.Equal(110, (int)user["tblUser"]["jewel"]);
			Assert.Equal("110", GameHost.Get<Text>(GameHost.Get<UserResourceNode[]>(sd, "userResourceNode")[0], "_text").text);
		}

		// ---- job 18: summons ----

		[Fact]
		public void AGoldSummonDrawsUnitsIntoTheUnitTableAndRevealsThem()
		{
			EnterCity(u => u["tblUser"]["jewel"] = 1000);
			SummonDialog std = Summon();
			int units = CityDataManager.userUnit.list.Count;

			std.StartSummon(4);

			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Cytevel/DoSummon") && !GameHost.Get<bool>(std, "isLoading"), 600));
			ItemAddData[] drawn = GameHost.Get<ItemAddData[]>(GameHost.Get<SummonAnimation>(std, "sa"), "itemData");
			Assert.Equal(10, drawn.Length);
			Assert.Equal(550, (int)user["tblUser"]["jewel"]);
			Assert.Equal(550, CityDataManager.User.jewel);
			Assert.Equal(units + drawn.Count(d => d.type == 3), ((JArray)user["tblUnit"]).Count);
			Assert.Equal(((JArray)user["tblUnit"]).Select(u => (int)u["unitId"]).OrderBy(i => i), CityDataManager.userUnit.list.Select(u => u.unitId).OrderBy(i => i));
			// A unit the user had already comes as its shards.
			Assert.All(drawn.Where(d => d.beforeChangeId > 0), d => Assert.Equal(d.beforeChangeId, CityDataManager.LoadMstItemFromId(d.id).int2));
		}

		[Fact]
		public void ASummonTheUserCannotPayOpensTheJewelShop()
		{
			EnterCity(u => u["tblUser"]["jewel"] = 10);
			SummonDialog std = Summon();

			std.StartSummon(3);
			Engine.Run(0.5f);

			Assert.DoesNotContain("Cytevel/DoSummon", Server.Calls);
			Assert.True(GameHost.Get<ShopDialog>(std, "sd").gameObject.activeSelf);
			Assert.Equal((int)ShopDialog.ShopMenu.Jewel, GameHost.Get<ShopDialog>(std, "sd").CurrentTab);
		}

		[Fact]
		public void TheBonusSummonIsFreeOnceThreeDaysHavePassed()
		{
			EnterCity(u => u["tblUser"]["gachaDatetime"] = DateTime.Now.AddDays(-3).AddMinutes(-1));
			UINotice badge = GameHost.Create<UINotice>(null, n => GameHost.Set(n, "_uiNoticeType", UINoticeType.Summon));
			SummonDialog std = Summon();
			Assert.Equal(1, badge.NoticeStatus);

			std.StartSummon(3);

			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Cytevel/DoSummon") && !GameHost.Get<bool>(std, "isLoading"), 600));
			Assert.Equal(100, (int)user["tblUser"]["jewel"]);
			Assert.True((DateTime)user["tblUser"]["gachaDatetime"] > DateTime.Now.AddMinutes(-1));
			Assert.Equal(0, badge.NoticeStatus);
		}

		// ---- job 19: login rewards, achievements, present box ----

		[Fact]
		public void TakingTodaysLoginStampGivesItsRewardAndTheCampaignSendsAPresent()
		{
			EnterCity();
			RewardLoginDialog rld = GameHost.Get<RewardLoginDialog>(Object.FindObjectOfType<CityDataManager>(), "rld");
			Fill(rld);
			Node<RewardLoginNode>(GameHost.Get<RewardLoginContent>(rld, "_rewardLoginContent"));
			int tickets = ItemVolume(3);

			rld.Open();
			Assert.True(Engine.RunUntil(() => rld.gameObject.activeSelf && Server.Calls.Contains("Peltetix/GetPresentCount"), 300));
			Assert.True(GameHost.Get<GameObject>(rld, "_stampButton").activeSelf);
			Call("RewardLoginStamp", rld.ClickStamp);

			Assert.Equal(1, (int)user["tblRewardLogin"]["stampCount"]);
			Assert.Equal(tickets + 1, ItemVolume(3));
			Assert.Equal(tickets + 1, CityDataManager.LoadTblItemFromMstTypeAndMstId(2, 3).volumeCurrent);
			Assert.False(GameHost.Get<GameObject>(rld, "_stampButton").activeSelf);
			Assert.True(GameHost.Get<ObtainItemDialog>(rld, "_obtainItemDialog").gameObject.activeSelf);
			Assert.Single((JArray)user["tblPresentBox"]);
		}

		[Fact]
		public void TheStartDashGivesOneDaysRewardADay()
		{
			EnterCity();
			RewardLoginDialog rld = GameHost.Get<RewardLoginDialog>(Object.FindObjectOfType<CityDataManager>(), "rld");
			Fill(rld);
			Node<RewardLoginNode>(GameHost.Get<RewardLoginContent>(rld, "_rewardLoginContentStartDash"));

			Call("RewardLoginStartDash", rld.OpenStartDash);
			rld.Close();
			Call("RewardLoginStartDash", rld.OpenStartDash);

			Assert.Equal(1, (int)user["tblRewardLogin"]["startDashCount"]);
			Assert.Equal(120, (int)user["tblUser"]["jewel"]);
			Assert.Equal(120, CityDataManager.User.jewel);
			rld.Close();
			Server.Now = () => DateTime.Now.AddDays(1);
			Call("RewardLoginStartDash", rld.OpenStartDash);
			Assert.Equal(2, (int)user["tblRewardLogin"]["startDashCount"]);
		}

		[Fact]
		public void AReachedAchievementGivesItsRewardOnce()
		{
			EnterCity(u => u["tblUser"]["level"] = 2);
			AchieveDialog ad = GameHost.Create<AchieveDialog>(GameObject.Find("CityCanvas").transform, null, 1, false);
			GameHost.Set(ad, "_content", Enum.GetValues(typeof(AchieveType)).Cast<AchieveType>().Select(type =>
				Node<AchieveNode>(GameHost.Create<AchieveContent>(ad.transform, c => GameHost.Set(c, "_type", type)), n =>
					Node<AchieveRewardNode>(GameHost.Get<AchieveRewardContent>(n, "_achieveRewardContent")))).Cast<AchieveContent>().ToArray());
			Fill(ad);
			ad.Open();
			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Evvibex/LoadAchieve") && Object.FindObjectOfType<LoadingServiceCanvas>() == null, 300));
			NodeBase node = GameHost.Get<List<NodeBase>>(GameHost.Get<AchieveContent[]>(ad, "_content")[(int)AchieveType.Total], "nodeList").First(n => n.Active);
			AchieveDto level2 = (AchieveDto)node.Data;
			Assert.Equal(1, level2.get);

			Call("GetAchieve", node.OnClick);

			Assert.Equal(120, (int)user["tblUser"]["jewel"]);
			Assert.Equal(120, CityDataManager.User.jewel);
			Assert.Equal(2, (int)((JArray)user["tblAchieve"]).First(r => (int)r["tblId"] == level2.tblId)["get"]);
			AchieveService.GetAchieve(level2.tblId, null, null);
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(120, (int)user["tblUser"]["jewel"]);
		}

		[Fact]
		public void APresentIsClaimedFromTheBoxAndTheBadgeCountsTheRest()
		{
			EnterCity(u => u["tblPresentBox"] = new JArray(new JObject
			{
				["id"] = 1, ["type"] = 0, ["title"] = "Welcome", ["description"] = "A gift.", ["item"] = "2_3_2;2_252_30", ["insertDatetime"] = DateTime.Now,
			}));
			PresentUINotice badge = GameHost.Create<PresentUINotice>();
			GameObject shown = GameHost.Get<GameObject>(badge, "_badge");
			Assert.True(Engine.RunUntil(() => shown.activeSelf, 300));
			PresentBoxDialog pbd = GameHost.Create<PresentBoxDialog>(GameObject.Find("CityCanvas").transform, null, 1, false);
			GameHost.Set(pbd, "_content", new[]
			{
				(PresentBoxContent)Node<PresentBoxNode>(GameHost.Create<PresentBoxContent>(pbd.transform), n =>
					Node<PresentBoxRewardNode>(GameHost.Get<PresentBoxRewardContent>(n, "_presentBoxRewardContent"))),
			});
			Fill(pbd);
			int tickets = ItemVolume(3);

			pbd.Open();
			Assert.True(Engine.RunUntil(() => Server.Calls.Contains("Evvibex/LoadPresentBox") && Object.FindObjectOfType<LoadingServiceCanvas>() == null, 300));
			Call("GetPresentBox", GameHost.Get<List<NodeBase>>(GameHost.Get<PresentBoxContent[]>(pbd, "_content")[0], "nodeList")[0].OnClick);

			Assert.Empty((JArray)user["tblPresentBox"]);
			Assert.Equal(tickets + 2, CityDataManager.LoadTblItemFromMstTypeAndMstId(2, 3).volumeCurrent);
			Assert.Equal(130, (int)user["tblUser"]["jewel"]);
			Assert.False(shown.activeSelf);
		}

		// ---- the city and the layouts its prefabs would hold ----

		/// <summary>Registers a user (the test may change its tables), then starts the game: the title logs in and loads the City scene.</summary>
		private void EnterCity(Action<JObject> prepare = null)
		{
			string id = null;
			UserService.RegisterUser(u => id = u.generateId, null);
			Assert.True(Engine.RunUntil(() => id != null, 300));
			UserStatus.GenerateId = id;
			user = Server.UserTables(id);
			prepare?.Invoke(user);
			Engine.Start();
			Assert.True(Engine.RunUntil(() => TitleManager.Inatance != null && Object.FindObjectOfType<TitleManager>() == TitleManager.Inatance, 300));
			TitleManager.Inatance.ClickButton();
			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("City").isLoaded && Object.FindObjectOfType<CityDataManager>() != null, 3000));
			Engine.Frame();
		}

		/// <summary>Runs frames until the server has answered the product and the game has taken the answer in.</summary>
		private void Call(string product, Action tap)
		{
			int before = Server.Calls.Count(c => c.EndsWith("/" + product));
			tap();
			Assert.True(Engine.RunUntil(() => Server.Calls.Count(c => c.EndsWith("/" + product)) > before, 300), product + " not sent");
			Engine.Run(0.5f);
		}

		private int ItemVolume(int mstId)
		{
			JToken row = ((JArray)user["tblItem"]).FirstOrDefault(r => (int)r["mstType"] == 2 && (int)r["mstId"] == mstId);
			return row == null ? 0 : (int)row["volumeCurrent"];
		}

		/// <summary>The city's shop with its prefab's layout: a scroll per tab (ShopType = tab + 1), the currency nodes and icons.</summary>
		private static ShopDialog Shop()
		{
			ShopDialog sd = GameHost.Get<ShopDialog>(Object.FindObjectOfType<CityTouchManager>(), "sd");
			GameHost.Set(sd, "_shopScroll", Enumerable.Range(1, 7).Select(type => GameHost.Create<ShopScroll>(sd.transform, s =>
			{
				GameHost.Set(s, "_shopType", (ShopType)type);
				// The level lock text sits on the cover that hides a locked item.
				ShopIcon icon = GameHost.Get<ShopIcon>(s, "_shopIcon");
				GameObject cover = new GameObject("Lock");
				cover.transform.SetParent(icon.transform, false);
				icon.unlock.transform.SetParent(cover.transform, false);
			})).ToArray());
			GameHost.Set(sd, "shopBuyTypeIconList", new Sprite[6]);
			Fill(sd);
			return sd;
		}

		/// <summary>The icons a shop tab shows once it has loaded.</summary>
		private List<ShopIcon> Icons(ShopDialog sd, ShopDialog.ShopMenu tab)
		{
			ShopScroll scroll = GameHost.Get<ShopScroll[]>(sd, "_shopScroll")[(int)tab];
			List<ShopIcon> icons = GameHost.Get<List<ShopIcon>>(scroll, "_shopIconList");
			Assert.True(Engine.RunUntil(() => icons.Count > 0 && Object.FindObjectOfType<LoadingServiceCanvas>() == null, 300));
			Engine.Frame();
			return icons;
		}

		/// <summary>The jewel tab with the store's products (the scene's PurchaseManager); answers the first product's icon.</summary>
		private ShopIcon JewelShop(out ShopDialog sd)
		{
			GameHost.Create<PurchaseManager>();
			Assert.True(Engine.RunUntil(() => PurchaseManager._instance.IsInitialized, 30));
			sd = Shop();
			sd.Open((int)ShopDialog.ShopMenu.Jewel);
			return Icons(sd, ShopDialog.ShopMenu.Jewel)[0];
		}

		/// <summary>The city's summon dialog with its prefab's layout; its shop is the city's.</summary>
		private static SummonDialog Summon()
		{
			SummonDialog std = GameHost.Get<SummonDialog>(Object.FindObjectOfType<BuildingUI>(), "std");
			SummonAnimation sa = GameHost.Get<SummonAnimation>(std, "sa");
			GameHost.Set(sa, "oii", GameHost.Create<ObtainItemIcon>(sa.transform));
			Fill(std);
			GameHost.Set(std, "sd", Shop());
			GameHost.Set(GameHost.Get<CheckSummonBonus>(std, "csb"), "sd", std);
			std.Open();
			Engine.Frame();
			return std;
		}

		/// <summary>Gives a list its node template N (the row the list copies; then lays out the node's own lists); answers the list.</summary>
		private static Component Node<N>(Component list, Action<N> then = null) where N : NodeBase
		{
			N node = GameHost.Create<N>(list.transform);
			then?.Invoke(node);
			Fill(node);
			GameHost.Set(list, "_nodeBase", node);
			return list;
		}

		/// <summary>
		/// Fills what a prefab holds beyond single references: empty arrays of objects or components get blank elements
		/// (their own layout filled in turn), controls get the image they show, item icon lists an icon to copy.
		/// </summary>
		private static void Fill(Component root)
		{
			foreach (Selectable control in root.GetComponentsInChildren<Selectable>(true))
			{
				if (control.image == null) control.image = control.gameObject.AddComponent<Image>();
			}
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				if (c.GetType().Namespace != null && (c.GetType().Namespace.StartsWith("UnityEngine") || c.GetType().Namespace == "uTools")) continue;
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Type e = f.FieldType.GetElementType();
						Array a = f.GetValue(c) as Array;
						if (e == null || e.IsAbstract || (e != typeof(GameObject) && !typeof(Component).IsAssignableFrom(e)) || (a != null && a.Length > 0 && a.GetValue(0) != null)) continue;
						if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
						Array filled = Array.CreateInstance(e, a != null && a.Length > 0 ? a.Length : 10);
						for (int i = 0; i < filled.Length; i++)
						{
							GameObject go = new GameObject(f.Name + i);
							go.transform.SetParent(c.transform, false);
							bool engineType = e.Namespace != null && (e.Namespace.StartsWith("UnityEngine") || e.Namespace == "uTools");
							Component made = e == typeof(GameObject) || engineType ? null : (Component)typeof(GameHost).GetMethod("Create").MakeGenericMethod(e).Invoke(null, new object[] { go.transform, null, 1, true });
							if (made != null) Fill(made);
							filled.SetValue(e == typeof(GameObject) ? go : engineType ? go.AddComponent(e) : made, i);
						}
						f.SetValue(c, filled);
					}
				}
				if (c is ObtainItemDialog obtain && GameHost.Get<GameObject>(obtain, "iconPrefab").GetComponent<ObtainItemIcon>() == null)
				{
					ObtainItemIcon icon = GameHost.Create<ObtainItemIcon>(obtain.transform, null, 1, false);
					Fill(icon);
					GameHost.Set(obtain, "iconPrefab", icon.gameObject);
				}
			}
		}
	}
}
