using System;
using System.Collections.Generic;
using System.Linq;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MonsterLife.Tests
{
	/// <summary>The city: laid out from the user's buildings; build, move, finish, level up, sell, clear, skip; facility work.</summary>
	public class CityTests : GameTest
	{
		/// <summary>
		/// Looked up on every use, so the object in the scene now is the one found.
		/// </summary>
		private static BuildingCreator bc => Object.FindObjectOfType<BuildingCreator>();

		private static BuildingUI bu => Object.FindObjectOfType<BuildingUI>();

		private JArray Table(string name) { return (JArray)User[name]; }

		/// <summary>
		/// First throws when no row has the id.
		/// </summary>
		private JObject Row(string table, int id) { return Table(table).Cast<JObject>().First(r => (int)r["id"] == id); }

		private static T MenuDialog<T>(string field) where T : Component { return GameHost.Get<T>(bu, field); }

		private static MstBuildingDto Level1(BuildingType type) { return CityDataManager.BuildingLevel1((int)type); }

		/// <summary>Builds a building of the type through the build button, its icon in the build list and the creator's OK button; answers it once placed.</summary>
		private BuildingBase Build(BuildingType type)
		{
			// The count both checks the new building and spaces the drop point.
			int count = bc.LoadBuilding().Count;
			Tap(bc, "DialogButton");
			Tap(GameHost.Get<List<BuildingIcon>>(InCity<BuildingDialog>(), "biList").First(i => i.gameObject.activeSelf && GameHost.Get<MstBuildingDto>(i, "data").id == Level1(type).id), "button");
			// Dragged to a free place on the grid, away from the other buildings.
			GameHost.Get<GameObject>(bc, "movingPad").transform.localPosition = new Vector3(-2600f + 520f * count, -1530f, 0f);
			// One frame lets the creator take in the pad's new place before OK.
			Engine.Frame();
			Call("UpdateBuildingPosition", () => Tap(bc, "okButton"));
			Assert.Equal(count + 1, bc.LoadBuilding().Count);
			// The building just made is the last one LoadBuilding answers.
			return bc.LoadBuilding().Last();
		}

		/// <summary>
		/// The total offset of the server's clock from real time; each call to Later adds to it.
		/// </summary>
		private double later;

		/// <summary>Moves the server's clock on and lets the game see it (any answer carries the server's time).</summary>
		private void Later(double seconds)
		{
			later += seconds;
			// Reads later at each call, so the server's clock keeps running with real time plus
			// the offset.
			Server.Now = () => DateTime.Now.AddSeconds(later);
			// LoadTblUser is sent only for the server's time it brings back. It also brings any
			// user row edited in the test.
			Call("LoadTblUser", () => Service.Execute<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.LoadTblUser, null, null, null, null, null));
		}

		[Fact]
		public void EnteringTheCityLaysOutTheUsersBuildingsAndTheHeader()
		{
			EnterCity(u => u["tblUser"]["name"] = "Mika");

			List<BuildingBase> buildings = bc.LoadBuilding();
			Assert.Equal(Table("tblBuilding").Count, buildings.Count);
			foreach (JObject row in Table("tblBuilding"))
			{
				BuildingBase building = buildings.Single(b => b.Tbl.id == (int)row["id"]);
				Assert.Equal((int)row["buildingId"], building.mst.id);
				// Stored positions are doubles, and the transform holds floats.
				Assert.Equal((float)(double)row["positionX"], building.transform.localPosition.x);
				Assert.True(building.gameObject.activeInHierarchy);
			}
			Assert.Single(bc.LoadBuildingFromType(BuildingType.House));
			Assert.Equal("Mika", GameObject.Find("Name").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal("Lv.\n1", GameObject.Find("Level").GetComponent<UnityEngine.UI.Text>().text);
			Assert.StartsWith(User["tblUser"]["life"] + "/", GameObject.Find("Life").GetComponent<UnityEngine.UI.Text>().text);
		}

		[Fact]
		public void BuildingPaysAndPlacesItThenMovingAndFinishingIt()
		{
			EnterCity();
			int coin = (int)User["tblUser"]["coin"];
			MstBuildingDto bed = Level1(BuildingType.Bed);

			BuildingBase building = Build(BuildingType.Bed);

			JObject row = Row("tblBuilding", building.Tbl.id);
			Assert.Equal(bed.id, (int)row["buildingId"]);
			// buildingState in these tests: 0 building, 1 standing, 2 at work, 3 being sold.
			Assert.Equal(0, (int)row["buildingState"]);
			Assert.Equal(coin - bed.buyPrice, CityDataManager.User.coin);
			Assert.Equal(coin - bed.buyPrice, (int)User["tblUser"]["coin"]);
			Assert.Equal(building.transform.localPosition.x, (float)(double)row["positionX"]);

			// One second past buildTime, so the building is finished on the server's clock.
			Later(bed.buildTime + 1);
			building.GetComponentInChildren<BuildingCollider>().SetMove();
			GameHost.Get<GameObject>(bc, "movingPad").transform.localPosition = new Vector3(520f, 306f, 0f);
			Call("UpdateBuildingPosition", () => Tap(bc, "okButton"));
			Assert.Equal(520.0, (double)row["positionX"]);
			Assert.Equal(520f, building.transform.localPosition.x);

			Call("FinishBuild", building.TouchBuilding);
			Assert.Equal(1, (int)row["buildingState"]);
			Assert.Equal(1, CityDataManager.tblBuilding.list.Single(t => t.id == building.Tbl.id).buildingState);
			Assert.False(building.isConstruction);
		}

		[Fact]
		public void LevellingUpPaysTheNextLevelAndBuildsIt()
		{
			EnterCity(u => u["tblUser"]["level"] = 3);
			BuildingBase building = bc.LoadBuildingFromType(BuildingType.Food).First();
			MstBuildingDto next = CityDataManager.BuildingLevelUp(building.mst);
			int coin = (int)User["tblUser"]["coin"];
			// The level-up material is an item row of mstType 2 whose mstId is the next level's
			// needItemId.
			JObject material = Table("tblItem").Cast<JObject>().First(i => (int)i["mstType"] == 2 && (int)i["mstId"] == next.needItemId);
			int materials = (int)material["volumeCurrent"];

			bu.TouchBuilding(building);
			Tap(bu, "LevelUp");
			Call("LevelUpBuilding", () => Tap(MenuDialog<BuildingLevelUpDialog>("bld"), "okButton"));

			JObject row = Row("tblBuilding", building.Tbl.id);
			Assert.Equal(next.id, (int)row["buildingId"]);
			Assert.Equal(0, (int)row["buildingState"]);
			Assert.Equal(coin - next.buyPrice, CityDataManager.User.coin);
			Assert.Equal(materials - next.needItemCount, (int)material["volumeCurrent"]);
			Assert.Equal(materials - next.needItemCount, CityDataManager.LoadTblItemFromId((int)material["id"]).volumeCurrent);
			Assert.True(building.isConstruction);
		}

		[Fact]
		public void SellingWithASkipRemovesTheBuildingAndPaysItsPrice()
		{
			EnterCity();
			BuildingBase building = Build(BuildingType.Bed);
			Later(building.mst.buildTime + 1);
			Call("FinishBuild", building.TouchBuilding);
			int id = building.Tbl.id;

			bu.TouchBuilding(building);
			Tap(bu, "Sale");
			// The sale title, not the removal one an island extension shows.
			Assert.Equal("売却", GameHost.Get<UnityEngine.UI.Text[]>(MenuDialog<BuildingSaleDialog>("bsd"), "title").Single().text);
			Call("StartSaleBuilding", () => Tap(MenuDialog<BuildingSaleDialog>("bsd"), "Sale"));
			Assert.Equal(3, (int)Row("tblBuilding", id)["buildingState"]);
			int coin = (int)User["tblUser"]["coin"];
			int jewel = (int)User["tblUser"]["jewel"];

			bu.TouchBuilding(building);
			Tap(bu, "SkipBuild");
			Call("SkipSaleBuilding", () => Tap(MenuDialog<FastConstructDialog>("fcd"), "Skip"));
			// The skip costs jewels.
			Assert.True(jewel > (int)User["tblUser"]["jewel"]);
			Call("FinishSaleBuilding", building.TouchBuilding);

			Assert.DoesNotContain(Table("tblBuilding"), r => (int)r["id"] == id);
			Assert.DoesNotContain(CityDataManager.tblBuilding.list, t => t.id == id);
			Assert.DoesNotContain(bc.LoadBuilding(), b => b.Tbl.id == id);
			// The coin read before the skip, plus salePrice.
			Assert.Equal(coin + building.mst.salePrice, CityDataManager.User.coin);
		}

		[Fact]
		public void ClearingAnIslandExtensionGoesInOrderAndCostsItsPrice()
		{
			EnterCity(u =>
			{
				u["tblUser"]["level"] = 6;
				((JArray)u["tblBuilding"]).Add(new JObject { ["id"] = 99, ["buildingId"] = 132, ["buildingState"] = 1, ["positionX"] = 0.0, ["positionY"] = 1440.0 });
			});
			BuildingBase second = bc.LoadBuildingFromType(BuildingType.ExtensionLv2).First();
			BuildingBase first = bc.LoadBuildingFromType(BuildingType.ExtensionLv1).First();
			// Exactly enough coin. Clearing adds salePrice, so the balance ends at 0.
			User["tblUser"]["coin"] = -first.mst.salePrice;
			// Brings the edited coin into the game without moving the clock.
			Later(0);

			BuildingSaleDialog sale = MenuDialog<BuildingSaleDialog>("bsd");
			bu.TouchBuilding(second);
			Tap(bu, "Sale");
			// The second extension cannot be cleared while the first stands.
			Assert.True(GameHost.Get<GameObject>(sale, "buttonCover").activeSelf);

			bu.TouchBuilding(first);
			Tap(bu, "Sale");
			Assert.Equal("撤去", GameHost.Get<UnityEngine.UI.Text[]>(sale, "title").Single().text);
			Assert.False(GameHost.Get<GameObject>(sale, "buttonCover").activeSelf);
			Call("SaleBuildingObstacle", () => Tap(sale, "Sale"));
			Assert.DoesNotContain(Table("tblBuilding"), r => (int)r["id"] == first.Tbl.id);
			Assert.Equal(0, CityDataManager.User.coin);
			Assert.DoesNotContain(bc.LoadBuilding(), b => b.Tbl.id == first.Tbl.id);
			// The island's new ground is announced, and the notice leads to the achievements.
			ExtensionDialog notice = GameHost.Get<ExtensionDialog>(sale, "ed");
			Assert.True(notice.gameObject.activeInHierarchy);
			// Its button shows half a second after it opens.
			Engine.Run(0.6f);
			Tap(notice, "button");
			Assert.True(Engine.RunUntil(() => InCity<AchieveDialog>().gameObject.activeSelf, 300));

			bu.TouchBuilding(second);
			Tap(bu, "Sale");
			// With the first cleared, the second is open to clearing.
			Assert.False(GameHost.Get<GameObject>(sale, "buttonCover").activeSelf);
		}

		[Fact]
		public void AMineWorksWithAUnitAndItsCoinsAreCollected()
		{
			EnterCity();
			BuildingBase mine = bc.LoadBuildingFromType(BuildingType.Mine).First();
			// A unit that is not at work: buildingId 0.
			TblUnitDto unit = CityDataManager.userUnit.list.First(u => u.buildingId == 0);
			MstBuildingMenuDto menu = CityDataManager.GetMenuFromType((int)BuildingType.Mine).First(m => m.buildingLevel <= 1);

			StartWork(mine, menu, unit);

			JObject row = Row("tblBuilding", mine.Tbl.id);
			Assert.Equal(2, (int)row["buildingState"]);
			Assert.Equal(menu.id, (int)row["buildingMenuId"]);
			Assert.Equal(mine.Tbl.id, (int)Row("tblUnit", unit.id)["buildingId"]);
			Assert.Equal(mine.Tbl.id, CityDataManager.LoadTblUnitFromId(unit.id).buildingId);
			Assert.True(mine.isAction);
			int coin = (int)User["tblUser"]["coin"];

			Later(menu.time + 1);
			// A few frames let the game see the work is over before the tap.
			Engine.Run(0.2f);
			Call("FinishBuildingMenu", mine.TouchBuilding);

			Assert.Equal(1, (int)row["buildingState"]);
			Assert.Equal(coin + menu.value, CityDataManager.User.coin);
			// Collecting frees the unit.
			Assert.Equal(0, CityDataManager.LoadTblUnitFromId(unit.id).buildingId);
			Assert.False(mine.isAction);
		}

		[Fact]
		public void AMinesWorkSkippedWithJewelsIsReadyToCollect()
		{
			EnterCity(u => u["tblUser"]["jewel"] = 1000);
			BuildingBase mine = bc.LoadBuildingFromType(BuildingType.Mine).First();
			MstBuildingMenuDto menu = CityDataManager.GetMenuFromType((int)BuildingType.Mine).First(m => m.buildingLevel <= 1);
			StartWork(mine, menu, CityDataManager.userUnit.list.First(u => u.buildingId == 0));
			int jewel = (int)User["tblUser"]["jewel"];

			bu.TouchBuilding(mine);
			Tap(bu, "SkipAction");
			Call("SkipBuildingMenu", () => Tap(MenuDialog<SkipActionDialog>("sap"), "Skip"));

			Assert.True(jewel > (int)User["tblUser"]["jewel"]);
			Call("FinishBuildingMenu", mine.TouchBuilding);
			Assert.Equal(1, (int)Row("tblBuilding", mine.Tbl.id)["buildingState"]);
			Assert.False(mine.isAction);
		}

		[Fact]
		public void TwoMinesWorkAtOnceForTheNumberChosen()
		{
			EnterCity(t => AddBuilding(t, BuildingType.Mine));
			List<BuildingBase> mines = bc.LoadBuildingFromType(BuildingType.Mine);
			MstBuildingMenuDto menu = CityDataManager.GetMenuFromType((int)BuildingType.Mine).First(m => m.buildingLevel <= 1);
			bu.TouchBuilding(mines[0]);
			Tap(bu, "Action");
			TapMenu(menu);

			// The number of mines to work is chosen, then a unit for each.
			BuildingProductionDialog count = GameHost.Get<BuildingProductionDialog>(MenuDialog<BuildingMenuDialog>("bmd"), "bpd");
			// The slider value is the number of mines set to work.
			GameHost.Get<UnityEngine.UI.Slider>(count, "slider").value = 2;
			Tap(count, "OK");
			SelectUnitDialog select = MenuDialog<SelectUnitDialog>("sud");
			// Each mine needs unitNeedCount units, so 2 x unitNeedCount icons are picked.
			foreach (CityMonsterIcon icon in GameHost.Get<CityMonsterIcon[]>(select, "cmis").Where(i => i.gameObject.activeInHierarchy).Take(2 * menu.unitNeedCount))
			{
				icon.OnPointerClick(null);
			}
			Call("StartMultiBuildingMenu", () => Tap(select, "executeButton"));

			Assert.All(mines, m => Assert.Equal(2, (int)Row("tblBuilding", m.Tbl.id)["buildingState"]));
			Assert.All(mines, m => Assert.True(m.isAction));
		}

		/// <summary>Starts a facility's menu with the unit, as the user picks them in the building menu and the unit choice.</summary>
		private void StartWork(BuildingBase building, MstBuildingMenuDto menu, TblUnitDto unit)
		{
			bu.TouchBuilding(building);
			// (A fishing pier opens its menus on the tap on it.)
			if (building.mst.type != (int)BuildingType.Fishing) Tap(bu, "Action");
			TapMenu(menu);
			SelectUnitDialog select = MenuDialog<SelectUnitDialog>("sud");
			GameHost.Get<CityMonsterIcon[]>(select, "cmis").First(i => i.unitId == unit.unitId).OnPointerClick(null);
			Call("StartMultiBuildingMenu", () => Tap(select, "executeButton"));
		}

		/// <summary>Taps the menu's icon in the facility's menu list.</summary>
		private static void TapMenu(MstBuildingMenuDto menu)
		{
			Tap(GameHost.Get<List<BuildingMenuIcon>>(MenuDialog<BuildingMenuDialog>("bmd"), "bmis").First(i => i.gameObject.activeSelf && GameHost.Get<MstBuildingMenuDto>(i, "data").id == menu.id), "button");
		}

		/// <summary>Adds a working building of the type (level 1) to the user's island.</summary>
		private static void AddBuilding(JObject t, BuildingType type)
		{
			((JArray)t["tblBuilding"]).Add(new JObject
			{
				["id"] = 100, ["buildingId"] = Master("mstBuilding").First(b => (int)b["type"] == (int)type && (int)b["level"] == 1)["id"], ["buildingMenuId"] = 0,
				["buildingState"] = 1, ["positionX"] = 520.0, ["positionY"] = 0.0, ["startDatetime"] = DateTime.Now, ["insertDatetime"] = DateTime.Now,
			});
		}

		[Fact]
		public void AFishingPierWorksWithAUnitAndItsCatchIsCollected()
		{
			EnterCity(t => { AddBuilding(t, BuildingType.Fishing); t["tblUser"]["level"] = 4; t["tblUnit"][0]["level"] = 4; });
			BuildingBase pier = bc.LoadBuildingFromType(BuildingType.Fishing).First();
			TblUnitDto unit = CityDataManager.LoadTblUnitFromId((int)Table("tblUnit")[0]["id"]);
			MstBuildingMenuDto menu = CityDataManager.GetMenuFromType((int)BuildingType.Fishing).First();
			// The pier's catch is any item of its reward group, so the counts are summed over them
			// all.
			int[] catches = Master("mstRewardPercent").Where(r => (int)r["group"] == menu.rewardPercentGroup).Select(r => (int)r["typeId"]).ToArray();
			Func<int> caught = () => Table("tblItem").Where(i => (int)i["mstType"] == 2 && catches.Contains((int)i["mstId"])).Sum(i => (int)i["volumeCurrent"]);
			int before = caught();

			StartWork(pier, menu, unit);
			Assert.True(pier.isAction);
			Assert.Equal(pier.Tbl.id, CityDataManager.LoadTblUnitFromId(unit.id).buildingId);

			Later(menu.time + 1);
			Engine.Run(0.2f);
			Call("FinishBuildingMenu", pier.TouchBuilding);

			// One round of work brings exactly one item.
			Assert.Equal(before + 1, caught());
			Assert.Equal(before + 1, CityDataManager.tblItem.list.Where(i => i.mstType == 2 && catches.Contains(i.mstId)).Sum(i => i.volumeCurrent));
			Assert.False(pier.isAction);
		}

		[Fact]
		public void TheForgeListsEachArmsWithTheMaterialItNeeds()
		{
			EnterCity(t =>
			{
				AddBuilding(t, BuildingType.BlackSmith);
				// The material of the first arms, held to its full int3.
				JToken ore = Master("mstItem").First(m => (int)m["int1"] == 8 && (int)m["int2"] == 1);
				((JArray)t["tblItem"]).Add(new JObject { ["id"] = 100, ["userId"] = 0, ["mstType"] = 2, ["mstId"] = ore["id"], ["volumeCurrent"] = ore["int3"], ["volumeMax"] = ore["int3"] });
			});
			BuildingBase forge = bc.LoadBuildingFromType(BuildingType.BlackSmith).First();

			bu.TouchBuilding(forge);
			Tap(bu, "Action");

			BlacksmithDialog list = MenuDialog<BlacksmithDialog>("bd");
			Assert.True(list.gameObject.activeSelf);
			BlacksmithIcon[] icons = GameHost.Get<BlacksmithIcon[]>(list, "bsis");
			Assert.Equal(CityDataManager.mstArms.list.Count, icons.Length);
			for (int i = 0; i < icons.Length; i++)
			{
				JToken material = Master("mstItem").First(m => (int)m["int1"] == 8 && (int)m["int2"] == CityDataManager.mstArms.list[i].id);
				// The first arms shows its material at full count. The rest show 0 in a colour tag
				// against the amount needed.
				Assert.EndsWith((i == 0 ? (string)material["int3"] : "0</color>") + "/" + material["int3"], GameHost.Get<UnityEngine.UI.Text>(icons[i], "value").text);
			}
			// The first arms, its material at hand, leads to the choice of a unit to forge it.
			Tap(icons[0], "button");
			Assert.True(MenuDialog<SelectUnitDialog>("sud").gameObject.activeSelf);
		}

		[Fact]
		public void TheBuildListAndAFacilitysMenusShowTheirIcons()
		{
			EnterCity();

			Tap(bc, "DialogButton");
			bu.TouchBuilding(bc.LoadBuildingFromType(BuildingType.Food).First());
			Tap(bu, "Action");

			List<BuildingIcon> build = GameHost.Get<List<BuildingIcon>>(InCity<BuildingDialog>(), "biList");
			Assert.Equal(8, build.Count(i => i.gameObject.activeSelf));
			Assert.Contains(build, i => GameHost.Get<UnityEngine.UI.Text>(i, "unlock").gameObject.activeInHierarchy);
			Tap(InCity<BuildingDialog>(), "Tab1");
			Assert.Equal(Master("mstBuilding").Count(b => (int)b["category"] == 2), build.Count(i => i.gameObject.activeSelf));
			Assert.Equal(CityDataManager.GetMenuFromType((int)BuildingType.Food).Length, GameHost.Get<List<BuildingMenuIcon>>(MenuDialog<BuildingMenuDialog>("bmd"), "bmis").Count(i => i.gameObject.activeSelf));
		}

		[Fact]
		public void ATapOnAWorkingFarmSelectsIt()
		{
			EnterCity(u =>
			{
				JObject farm = (JObject)u["tblBuilding"][1];
				farm["buildingState"] = 2;
				farm["buildingMenuId"] = 1;
				// Working since now, so the farm is still at work when the city opens.
				farm["startDatetime"] = DateTime.Now.ToString("s");
			});
			BuildingBase farm = bc.LoadBuildingFromType(BuildingType.Food).First();
			Assert.True(farm.isAction);

			// Once the camera's opening zoom is over, the island dragged to bring the farm to the middle of the screen, its timer over it.
			Engine.Run(1.1f);
			// The camera is centred on the farm.
			Camera.main.transform.position = new Vector3(farm.transform.position.x, farm.transform.position.y, -100f);
			Engine.Frame();
			Vector3 at = Camera.main.WorldToScreenPoint(farm.transform.position);
			// Press and release fall on separate frames, as a tap does.
			Input.SetMouse(at, true);
			Engine.Frame();
			Input.SetMouse(at, false);
			Engine.Frame();

			Assert.Same(farm, bu.selectBb);
		}

		[Fact]
		public void SkippingAConstructionPaysJewelsAndTooFewJewelsOpenTheShopInstead()
		{
			EnterCity(u => u["tblUser"]["jewel"] = 1000);
			BuildingBase building = Build(BuildingType.Bed);
			FastConstructDialog fast = MenuDialog<FastConstructDialog>("fcd");
			// One jewel per TIME_PER_JEWEL of build time, plus one. For a buildTime of 600 at 60,
			// that is 11.
			int need = (int)(building.mst.buildTime / Define.TIME_PER_JEWEL) + 1;
			int jewel = CityDataManager.User.jewel;

			bu.TouchBuilding(building);
			Tap(bu, "SkipBuild");
			Call("SkipBuild", () => Tap(fast, "Skip"));
			// One jewel less is allowed, as the clock runs on between the build and the skip.
			Assert.InRange(jewel - CityDataManager.User.jewel, need - 1, need);
			Call("FinishBuild", building.TouchBuilding);
			Assert.Equal(1, (int)Row("tblBuilding", building.Tbl.id)["buildingState"]);

			BuildingBase poor = Build(BuildingType.TrainingCenter);
			User["tblUser"]["jewel"] = 0;
			// Brings the zero balance into the game.
			Later(0);
			bu.TouchBuilding(poor);
			Tap(bu, "SkipBuild");
			int skips = Server.Calls.Count(c => c.EndsWith("/SkipBuild"));
			Tap(fast, "Skip");
			// Gives a sent call time to show up in Server.Calls.
			Engine.Run(0.5f);
			// No SkipBuild was sent.
			Assert.Equal(skips, Server.Calls.Count(c => c.EndsWith("/SkipBuild")));
			Assert.Equal(0, (int)Row("tblBuilding", poor.Tbl.id)["buildingState"]);
			Assert.True(GameHost.Get<ShopDialog>(fast, "sd").gameObject.activeSelf);
		}
	}
}
