using System;
using System.Collections.Generic;
using System.Linq;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace MonsterLife.Tests
{
	/// <summary>Lessons, orders, the home dialogs and the tutorials.</summary>
	public class HomeTests : GameTest
	{
		private static BuildingUI bu => Object.FindObjectOfType<BuildingUI>();

		private JObject TblUser { get { return (JObject)User["tblUser"]; } }

		private IEnumerable<JObject> Table(string name) { return ((JArray)User[name]).Cast<JObject>(); }

		private JObject Item(int mstId) { return Table("tblItem").FirstOrDefault(i => (int)i["mstType"] == 2 && (int)i["mstId"] == mstId); }

		private static JObject ItemRow(int id, int mstId, int volume)
		{
			// Rows with mstType 2 are the ones Item and the other item lookups match.
			return new JObject { ["id"] = id, ["userId"] = 0, ["mstType"] = 2, ["mstId"] = mstId, ["volumeCurrent"] = volume, ["volumeMax"] = volume, ["updateDatetime"] = DateTime.Now };
		}

		/// <summary>A training center (mstBuilding 6) standing idle as tblBuilding 10, and two of each lesson book.</summary>
		private static void TrainingCenter(JObject u)
		{
			((JArray)u["tblBuilding"]).Add(new JObject { ["id"] = 10, ["buildingId"] = 6, ["buildingState"] = 1, ["positionX"] = 480.0, ["positionY"] = 360.0, ["startDatetime"] = DateTime.Now, ["insertDatetime"] = DateTime.Now });
			// This adds ids 20, 21 and 22, holding mstId 6, 7 and 8, two of each.
			for (int i = 0; i < 3; i++) ((JArray)u["tblItem"]).Add(ItemRow(20 + i, 6 + i, 2));
		}

		/// <summary>The city's unit detail of unit 1 at its lessons, opened from the unit catalog (the menu's Unit, then the unit's icon).</summary>
		private static UnitDetailDialog UnitDetail()
		{
			// Table row id 1 is mapped to its unitId, which the catalog icons carry.
			UnitDetailDialog udd = UnitPage(CityDataManager.LoadTblUnitFromId(1).unitId);
			Tap(udd, "Tab0");
			return udd;
		}

		[Fact]
		public void ALessonStartedAtTheCenterThenShortenedWithLessonBooks()
		{
			EnterCity(TrainingCenter);
			UnitDetailDialog udd = UnitDetail();
			LessonCheckDialog lcd = GameHost.Get<LessonCheckDialog>(udd, "lcd");
			MstBuildingMenuDto menu = CityDataManager.GetLessonMenuFromStep(1);
			int coin = (int)TblUser["coin"];

			// This taps the shown lesson icon with id 3, the lesson asserted in hstLesson below.
			Tap(GameHost.Get<List<LessonIcon>>(udd, "lIconList").First(i => i.gameObject.activeSelf && i.mld.id == 3), "button");
			Call("StartLesson", () => Tap(lcd, "Yes"));

			JObject unit = Table("tblUnit").First(u => (int)u["id"] == 1);
			// These assertions read the server's tables. The next block reads the game's own copy,
			// and both must agree.
			Assert.Equal(10, (int)unit["buildingId"]);
			Assert.Equal(2, (int)unit["agi"]);
			Assert.Equal(coin - menu.price, (int)TblUser["coin"]);
			Assert.Equal(2, (int)Table("tblBuilding").First(b => (int)b["id"] == 10)["buildingState"]);
			Assert.Contains(Table("hstLesson"), h => (int)h["unitId"] == 1 && (int)h["lessonId"] == 3 && (int)h["finish"] == 1);
			Assert.Equal(1, CityDataManager.GetHstLessonCountFromUnitIdAndLessonIdAndStep(1, 3, 1));
			Assert.Equal(10, CityDataManager.LoadTblUnitFromId(1).buildingId);
			Assert.Equal(coin - menu.price, CityDataManager.User.coin);

			BuildingBase center = Object.FindObjectOfType<BuildingCreator>().LoadLessonBuilding()[0];
			SkipLessonDialog slp = GameHost.Get<SkipLessonDialog>(bu, "slp");
			// The end time is taken before the skip, so the shift can be measured.
			DateTime end = center.buildTime;
			bu.TouchBuilding(center);
			Tap(bu, "SkipLesson");
			// Arrow1 is tapped before the skip button is.
			Tap(slp, "Arrow1");
			Call("SkipLesson", () => Tap(slp, "lessonButton"));

			// One book of the two is spent, leaving 1, and it moves the end time back by about 60
			// seconds (59 to 61 allows for timing).
			Assert.Equal(1, (int)Item(6)["volumeCurrent"]);
			Assert.Equal(1, CityDataManager.LoadTblItemFromMstTypeAndMstId(2, 6).volumeCurrent);
			Assert.InRange((end - center.buildTime).TotalSeconds, 59, 61);
		}
		[Fact]
		public void ABulkLessonTakesEveryLessonOfTheClassStillNeededAtOnce()
		{
			EnterCity(TrainingCenter);
			UnitDetailDialog udd = UnitDetail();
			LessonProductionDialog lpd = GameHost.Get<LessonProductionDialog>(udd, "lpd");
			int coin = (int)TblUser["coin"];
			// The bulk lesson costs twice the step-1 price, one lesson each for lessons 2 and 3,
			// the two asserted in hstLesson.
			int price = 2 * CityDataManager.GetLessonMenuFromStep(1).price;

			Tap(udd, "bulkButton");
			// The dialog shows the total before anything is sent.
			Assert.Equal(price.ToString(), GameHost.Get<Text>(lpd, "needCoin").text);
			Call("StartLesson", () => Tap(GameHost.Get<GameObject>(lpd, "execute").GetComponent<Button>()));

			Assert.Equal(new[] { 2, 3 }, Table("hstLesson").Select(h => (int)h["lessonId"]).OrderBy(l => l));
			Assert.Equal(coin - price, CityDataManager.User.coin);
			// One lesson raises inte to 2 and the other raises agi to 2.
			Assert.Equal(2, CityDataManager.LoadTblUnitFromId(1).inte);
			Assert.Equal(2, CityDataManager.LoadTblUnitFromId(1).agi);
			Assert.Equal(2, CityDataManager.LoadHstLessonFromUnitIdAndLessonStep(1, 1).Count);
		}

		[Fact]
		public void OrdersListedOneShortcutWithJewelsThenTheGroupsRewardTaken()
		{
			EnterCity(u =>
			{
				u["tblUser"]["level"] = 5;
				((JArray)u["tblBuilding"]).Add(new JObject { ["id"] = 11, ["buildingId"] = 1, ["buildingState"] = 1, ["positionX"] = 480.0, ["positionY"] = 360.0 });
			});
			OrderListDialog old = InCity<OrderListDialog>();
			OrderDisplayDialog odd = GameHost.Get<OrderDisplayDialog>(old, "odd");
			int jewel = (int)TblUser["jewel"];
			// The ticket count is read before any reward, so the +1 below can be checked.
			int tickets = (int)Item(3)["volumeCurrent"];

			Call("LoadOrderDto", () => Tap(MenuButton("Order")));
			List<NodeBase> groups = GameHost.Get<List<NodeBase>>(GameHost.Get<OrderContent>(old, "olc"), "nodeList");
			Assert.Equal(new[] { 1, 2 }, groups.Select(n => ((OrderDto)n.Data).groupId).OrderBy(g => g));
			Tap(groups.First(n => ((OrderDto)n.Data).groupId == 1), "_getButton");
			List<NodeBase> orders = GameHost.Get<List<NodeBase>>(GameHost.Get<OrderContent>(odd, "oc"), "nodeList");
			// The group's reward stays disabled while one of its orders is unfinished.
			Assert.False(GameHost.Get<Button>(odd, "getButton").interactable);

			NodeBase monsters = orders.First(n => ((OrderDto)n.Data).finish == 0);
			// The unfinished order is the one finished with jewels.
			Call("ShortcutOrder", () => Tap(monsters, "_getButton"));
			// The shortcut costs 20 jewels, on the server and in the game's copy alike.
			Assert.Equal(jewel - 20, (int)TblUser["jewel"]);
			Assert.Equal(jewel - 20, CityDataManager.User.jewel);
			Assert.True(GameHost.Get<Button>(odd, "getButton").interactable);

			Call("GetOrderReward", () => Tap(odd, "getButton"));
			Assert.Equal(3, (int)Item(6)["volumeCurrent"]);
			Assert.Equal(tickets + 1, (int)Item(3)["volumeCurrent"]);
			// Every order with an orderId of 2 or less is marked as taken.
			Assert.All(Table("tblOrder").Where(o => (int)o["orderId"] <= 2), o => Assert.Equal(1, (int)o["get"]));
			Assert.True(InCity<ObtainItemDialog>().gameObject.activeSelf);
			// After group 1's reward, group 2 is the group still listed.
			Assert.Equal(2, ((OrderDto)groups.Single(n => n.Active).Data).groupId);
		}
		[Fact]
		public void ANoticeOpenedIsMarkedReadAndGivesWhatItCarries()
		{
			EnterCity();
			NoticeDialog dialog = InCity<NoticeDialog>();
			NoticeMessage message = InCity<NoticeMessage>();
			UINotice badge = MenuButton("Notice").GetComponentInChildren<UINotice>();
			int tickets = (int)Item(3)["volumeCurrent"];

			Call("LoadNotice", () => Tap(MenuButton("Notice")));
			// The badge shows 2 while the gift notice is unread and 1 once it has been read
			// (checked below).
			Assert.Equal(2, badge.NoticeStatus);
			List<NoticeNode> nodes = GameHost.Get<List<NoticeNode>>(dialog, "_nodeList");
			Tap(nodes.First(n => n.NoticeDto.mstType > 0), "Button");
			Assert.Equal("A gift for you", GameHost.Get<Text>(message, "_title").text);
			// The gift is sent as the message closes.
			Call("OpenNotice", () => Tap(message, "Close"));

			Assert.Equal(tickets + 1, (int)Item(3)["volumeCurrent"]);
			Assert.True(InCity<ObtainItemDialog>().gameObject.activeSelf);
			// Opened again, the list shows it read; opening it again gives nothing more.
			Tap(InCity<ObtainItemDialog>(), "Close");
			Tap(dialog, "Close");
			Engine.Run(0.5f);
			Call("LoadNotice", () => Tap(MenuButton("Notice")));
			Assert.Equal(1, badge.NoticeStatus);
			Tap(GameHost.Get<List<NoticeNode>>(dialog, "_nodeList").First(n => n.NoticeDto.mstType > 0), "Button");
			Call("OpenNotice", () => Tap(message, "Close"));
			// A second open leaves the ticket count unchanged.
			Assert.Equal(tickets + 1, (int)Item(3)["volumeCurrent"]);
		}

		[Fact]
		public void ANameIsSavedAndAnEmptyNameCannotBeSent()
		{
			EnterCity();
			NameInputDialog nid = InCity<NameInputDialog>();
			InputField field = GameHost.Get<InputField>(nid, "field");
			Button ok = GameHost.Get<Button>(nid, "button");

			nid.Open();
			// A name of brackets alone cannot be sent.
			field.text = "[]{}";
			Assert.False(ok.interactable);
			// The brackets are dropped, so "Mi[k]a" is saved as "Mika" on both sides.
			field.text = "Mi[k]a";
			Assert.True(ok.interactable);
			Call("UpdateUserName", () => Tap(ok));

			Assert.Equal("Mika", (string)TblUser["name"]);
			Assert.Equal("Mika", CityDataManager.User.name);
			Assert.False(nid.gameObject.activeSelf);
		}

		[Fact]
		public void ChangingTheLanguageSavesItAndRestartsFromTheTitle()
		{
			EnterCity();
			LanguageCheckDialog dialog = InCity<LanguageCheckDialog>();
			Tap(InCity<CityFrontUIUser>(), "Profile");

			Tap(InCity<PersonalDialog>(), "English");
			Call("UpdateUserLanguage", () => Tap(dialog, "Yes"));

			Assert.Equal("en", (string)TblUser["language"]);
			Assert.Equal(Language.English, CityDataManager.Language);
			// The language change sends the app back to the Title scene.
			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded, 300));
		}

		[Fact]
		public void TheHomeMenusButtonsOpenTheirDialogsAndTheMenuFoldsAway()
		{
			EnterCity();
			ShopDialog shop = GameHost.Get<ShopDialog>(Object.FindObjectOfType<CityTouchManager>(), "sd");
			(string, Component)[] opens =
			{
				("Unit", InCity<UnitCatalogDialog>()), ("Item", InCity<ItemDialog>()), ("Shop", shop), ("Achieve", InCity<AchieveDialog>()),
				("Present", InCity<PresentBoxDialog>()), ("Notice", InCity<NoticeDialog>()), ("Help", InCity<HelpDialog>()),
			};
			foreach ((string button, Component dialog) in opens)
			{
				Tap(MenuButton(button));
				// A dialog may take frames to open. The button's name is the failure message.
				Assert.True(Engine.RunUntil(() => dialog.gameObject.activeSelf, 300), button);
			}
			// A help topic opens the city's help message.
			HelpDialogNode topic = InCity<HelpDialog>().GetComponentsInChildren<HelpDialogNode>().First();
			Tap(topic, "Button");
			Assert.Equal(GameHost.Get<Text>(topic, "_title").text, GameHost.Get<Text>(InCity<HelpMessage>(), "_title").text);
			// The header's life shows when it comes back.
			Tap(GameHost.Get<Text[]>(InCity<CityFrontUIUser>(), "_life")[0].GetComponent<Button>());
			Engine.Frame();
			// Only the fixed prefix is checked, since the time that follows it changes.
			Assert.StartsWith("次回回復時間", GameHost.Get<Text>(InCity<LifeInfoDialog>(), "nextLifeTimeText").text);
			Tap(InCity<LifeInfoDialog>(), "Close");
			Assert.False(InCity<LifeInfoDialog>().gameObject.activeSelf);

			MenuAnimation menu = InCity<MenuAnimation>();
			// The first tap folds the menu, and half a second lets its buttons hide.
			Tap(GameHost.Get<Image>(menu, "menu").GetComponent<Button>());
			Engine.Run(0.5f);
			Assert.False(MenuButton("Notice").gameObject.activeSelf);
			Tap(GameHost.Get<Image>(menu, "menu").GetComponent<Button>());
			// The second tap shows the buttons again within the same frame.
			Assert.True(MenuButton("Notice").gameObject.activeSelf);
		}

		[Fact]
		public void AMaintenanceFlagArrivingInTheCityShowsTheNoticeWhoseButtonQuits()
		{
			EnterCity();
			Canvas canvas = GameHost.Get<Canvas>(InCity<MstFlagDialog>(), "_canvas");
			// The flag is put on the server first. The notice load's answer is the one after which
			// the canvas shows.
			Server.SetMstFlag(new JObject { ["category"] = 0, ["title"] = "Maintenance", ["message"] = "Back at 15:00.", ["button"] = "OK" });

			Call("LoadNotice", () => Tap(MenuButton("Notice")));

			Assert.True(canvas.gameObject.activeSelf);
			MaintenaceContent maintenance = canvas.GetComponentsInChildren<MaintenaceContent>().Single();
			Assert.Equal("Back at 15:00.", GameHost.Get<Text>(maintenance, "_message").text);
			Tap(maintenance.GetComponentInChildren<Button>());
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void LifeBoughtWithJewelsThenTheNextCostsMoreThanIsLeft()
		{
			// With 120 jewels, the first life costs 50 and leaves 70. The second costs 100, more
			// than is left, so no BuyLife is sent and the shop opens instead.
			EnterCity(u => u["tblUser"]["jewel"] = 120);
			ShopDialog sd = GameHost.Get<ShopDialog>(GameHost.Get<BuildingLevelUpDialog>(bu, "bld"), "sd");
			LifeBuyDialog dialog = InCity<LifeBuyDialog>();
			int life = (int)TblUser["life"], jewel = (int)TblUser["jewel"] - 50;

			dialog.SetInfo();
			Assert.Equal("50", GameHost.Get<Text>(dialog, "needJewel").text);
			Call("BuyLife", () => Tap(dialog, "OK"));
			Assert.Equal(jewel, (int)TblUser["jewel"]);
			// One purchase adds the life of mstUserDtoList row 0.
			Assert.Equal(life + CityDataManager.mstUserDtoList[0].life, (int)TblUser["life"]);
			Assert.Equal(life + CityDataManager.mstUserDtoList[0].life, CityDataManager.User.life);
			Assert.Equal(1, CityDataManager.User.lifeBuyCount);

			dialog.SetInfo();
			Assert.Equal("100", GameHost.Get<Text>(dialog, "needJewel").text);
			int calls = Server.Calls.Count;
			Tap(dialog, "OK");
			Engine.Run(0.2f);
			Assert.DoesNotContain(Server.Calls.Skip(calls), c => c.EndsWith("/BuyLife"));
			Assert.True(sd.gameObject.activeSelf);
			Assert.Equal(jewel, (int)TblUser["jewel"]);
		}

		[Fact]
		public void TheLevelUpDialogShowsTheNewCapsThenTheReviewRequestSendsAPresent()
		{
			EnterCity(u => u["tblUser"]["level"] = 5);
			// The review request stands active in the scene (its canvas hidden): it loaded its master rows on entering.
			MstRatingDialog rating = InCity<MstRatingDialog>();
			Canvas shown = GameHost.Get<Canvas>(rating, "_canvas");
			LevelUpDialog dialog = InCity<LevelUpDialog>();
			Text[] before = GameHost.Get<Text[]>(dialog, "beforeValues"), after = GameHost.Get<Text[]>(dialog, "afterValues");

			// Rows 3 and 4 of mstUserDtoList are the before and after values this dialog is
			// compared with.
			dialog.SetInfo(5, 20);
			List<LevelUpIcon> icons = GameHost.Get<List<LevelUpIcon>>(dialog, "iconList");
			MstUserDto b = CityDataManager.mstUserDtoList[3], a = CityDataManager.mstUserDtoList[4];
			int[][] caps = { new[] { b.food, a.food }, new[] { b.bed, a.bed }, new[] { b.dig, a.dig }, new[] { b.lesson, a.lesson }, new[] { b.dojo, a.dojo }, new[] { b.dungeon, a.dungeon }, new[] { b.blacksmith, a.blacksmith }, new[] { b.wood, a.wood } };
			// Only caps that rise are shown, then the level of each building unlocked at level 5
			// above level 1.
			string[] texts = caps.Where(c => c[1] > c[0]).Select(c => c[1].ToString())
				.Concat(CityDataManager.mstBuilding.list.Where(m => m.category == 0 && m.unlockUserLevel == 5 && m.level > 1).Select(m => "Lv." + m.level)).ToArray();
			Assert.NotEmpty(texts);
			// Each icon's text is rich text, and the value is what lies between the first '>' and
			// the next '<'.
			Assert.Equal(texts, icons.Where(i => i.gameObject.activeSelf).Select(i => GameHost.Get<Text>(i, "des").text.Split('>')[1].Split('<')[0]));
			Assert.Equal("20/" + b.life, before[1].text);
			Assert.Equal(a.life + "/" + a.life, after[1].text);
			// The build button's badge shows what the new level lets the user build, until the build list is opened.
			Button build = GameHost.Get<Button>(Object.FindObjectOfType<BuildingCreator>(), "DialogButton");
			Assert.Equal(1, build.GetComponentInChildren<UINotice>().NoticeStatus);
			Tap(build);
			Assert.Equal(0, build.GetComponentInChildren<UINotice>().NoticeStatus);
			Tap(InCity<BuildingDialog>(), "Close");

			// The review request's canvas stays hidden until the level-up dialog is closed.
			Assert.False(shown.gameObject.activeSelf);
			Tap(dialog, "Close");
			Assert.True(shown.gameObject.activeSelf);
			Call("GetRatingItem", () => Tap(shown.GetComponentsInChildren<Button>().Single(b => b.name == "Positive")));
			Assert.Contains(Engine.OpenedUrls, u => u.Contains("monsterlife"));
			// The present's item string is compared exactly as it stands.
			Assert.Contains(Table("tblPresentBox"), p => (string)p["item"] == "2_3_1");
			Assert.Contains(Table("tblRating"), r => (int)r["ratingId"] == 1 && (int)r["answer"] == 0);
		}
		[Fact]
		public void TheCityTutorialAsksTheNameAndResumesAfterItWhenTheCityIsEnteredAgain()
		{
			// From progress 0 the tutorial begins, and the zoom brings it to step 1.
			EnterCity(u => u["tblUser"]["tutorialProgress"] = 0);
			TutorialManagerCity1 tutorial = InCity<TutorialManagerCity1>();
			// The camera's zoom onto the island starts the first step.
			Assert.True(Engine.RunUntil(() => TutorialManagerBase.tutorialIdx == 1, 300));
			TutorialParts first = GameHost.Get<TutorialParts[]>(tutorial, "tps")[0];
			Assert.True(first.gameObject.activeSelf);

			// Each part takes two taps to move the tutorial on by one step.
			Tap(first.GetComponent<Button>());
			Tap(first.GetComponent<Button>());
			Assert.Equal(2, TutorialManagerBase.tutorialIdx);
			NameInputDialog nid = GameHost.Get<NameInputDialog>(tutorial, "nid");
			Assert.True(nid.gameObject.activeSelf);
			GameHost.Get<InputField>(nid, "field").text = "Mika";
			Call("UpdateUserName", () => Tap(nid, "button"));
			Assert.Equal(3, TutorialManagerBase.tutorialIdx);
			Assert.Equal("Mika", (string)TblUser["name"]);

			RestartIntoCity();
			// With the name saved at step 3, a restart resumes at step 4.
			Assert.Equal(4, TutorialManagerBase.tutorialIdx);
			Assert.True(TutorialManagerBase.isTutorial);
		}

		[Fact]
		public void TheTutorialsFarmWorkSavesItsProgressAndTheCityResumesFromIt()
		{
			// Back from the first quest (progress 1), at the step that points at the farm.
			EnterCity(u => u["tblUser"]["tutorialProgress"] = 1);
			// Progress 1 puts the city tutorial at step 7.
			Assert.Equal(7, TutorialManagerBase.tutorialIdx);
			TutorialParts[] parts = GameHost.Get<TutorialParts[]>(InCity<TutorialManagerCity1>(), "tps");
			Tap(parts[3].GetComponent<Button>());
			Tap(parts[3].GetComponent<Button>());
			Assert.Equal(8, TutorialManagerBase.tutorialIdx);
			// The camera's move to the farm ends; the farm's tap is asked for.
			Assert.True(Engine.RunUntil(() => TutorialManagerBase.tutorialIdx == 9, 300));
			Tap(parts[4].GetComponent<Button>());
			Tap(parts[4].GetComponent<Button>());
			Assert.Equal(10, TutorialManagerBase.tutorialIdx);
			BuildingBase farm = Object.FindObjectOfType<BuildingCreator>().LoadBuildingFromType(BuildingType.Food)[0];
			MstBuildingMenuDto menu = CityDataManager.GetMenuFromId(1);

			farm.TouchBuilding();
			Tap(bu, "Action");
			BuildingMenuIcon icon = GameHost.Get<List<BuildingMenuIcon>>(GameHost.Get<BuildingMenuDialog>(bu, "bmd"), "bmis").First(i => i.gameObject.activeSelf && GameHost.Get<MstBuildingMenuDto>(i, "data").id == menu.id);
			Call("StartMultiBuildingMenu", () => Tap(icon, "button"));

			Assert.Equal(11, TutorialManagerBase.tutorialIdx);
			// The farm's work saves progress 2, and a restart resumes at step 11 with part 5
			// shown.
			Assert.Equal(2, (int)TblUser["tutorialProgress"]);
			Assert.Equal(2, CityDataManager.User.tutorialProgress);
			RestartIntoCity();
			Assert.Equal(11, TutorialManagerBase.tutorialIdx);
			Assert.True(GameHost.Get<TutorialParts[]>(InCity<TutorialManagerCity1>(), "tps")[5].gameObject.activeSelf);
		}

		[Fact]
		public void TheSecondTutorialsBonusSummonIsTheTutorialBonusSummon()
		{
			// Back from the second quest (progress 10) holding the unit the tutorial summon gave (SummonDialog looks for it).
			JToken tutorialSummon = Master("mstRewardWeight").First(w => (string)w["use"] == "tutorial");
			// given is the unit of the first data row of the tutorial reward weight.
			int given = (int)Master("mstRewardWeightData").First(r => (int)r["rewardWeightId"] == (int)tutorialSummon["id"])["typeId"];
			EnterCity(u =>
			{
				u["tblUser"]["tutorialProgress"] = 10;
				// This is a copy of the first unit row under id 4 with the given unit.
				JObject unit = (JObject)u["tblUnit"][0].DeepClone();
				unit["id"] = 4;
				unit["unitId"] = given;
				((JArray)u["tblUnit"]).Add(unit);
			});
			// The ruins' explanation read, the tutorial points at the summon building.
			TutorialParts ruins = GameHost.Get<TutorialParts[]>(InCity<TutorialManagerCity2>(), "tps")[0];
			Assert.True(Engine.RunUntil(() =>
			{
				// The ruins part is tapped on every frame it shows, until the tutorial reaches
				// step 2.
				if (ruins.gameObject.activeSelf) Tap(ruins.GetComponent<Button>());
				return TutorialManagerBase.tutorialIdx == 2;
			}, 300));
			Object.FindObjectOfType<BuildingCreator>().LoadBuildingFromType(BuildingType.Summon)[0].TouchBuilding();
			Tap(bu, "Action");
			SummonDialog std = GameHost.Get<SummonDialog>(bu, "std");
			Assert.True(Engine.RunUntil(() => std.gameObject.activeSelf, 300));

			Call("DoSummon", () => Tap(std, "gold1Button"));

			// The summon count under key "5" becomes 1, and progress moves from 10 to 11.
			Assert.Equal(1, (int)User["tblSummon"]["5"]);
			Assert.Equal(11, (int)TblUser["tutorialProgress"]);
		}
	}
}
