using System;
using System.Collections.Generic;
using System.Linq;
using JALNEDOR;
using MonsterLife.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MonsterLife.Tests
{
	/// <summary>Unit detail, unit catalog and profile, item box, the all-unit test catalog.</summary>
	public class UnitTests : GameTest
	{
		/// <summary>
		/// Looked up on each use, so it finds the BuildingUI of the scene now loaded.
		/// </summary>
		private static BuildingUI bu => UnityEngine.Object.FindObjectOfType<BuildingUI>();

		// ---- unit detail ----

		[Fact]
		public void LevelUpFeedsFoodToTheUnit()
		{
			EnterCity(t => t["tblUser"]["level"] = 5);
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int food = CityDataManager.User.food;
			// This is the exp still missing to level 2: mstUser row 1's expUnit minus the unit's
			// exp. The food spent equals it, so expUnit 100 and unit exp 30 cost 70 food.
			int exp = (int)Master("mstUser")[1]["expUnit"] - unit.exp;
			Tap(udd, "Tab3");

			Tap(udd, "button1");

			// RunUntil returns false if the server's answer hasn't reached the local cache within
			// 300. The level is then checked on both the server row and the cache.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).level == 2, 300));
			Assert.Equal(2, (int)Row("tblUnit", unit.id)["level"]);
			Assert.Equal(food - exp, (int)User["tblUser"]["food"]);
			Assert.Equal(food - exp, CityDataManager.User.food);
		}

		[Fact]
		public void TheLevelUpTabShowsTheStatusOfTheUnitTappedInItsList()
		{
			EnterCity(t => t["tblUser"]["level"] = 5);
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			Tap(udd, "Tab3");
			// This unit's master strength differs from the opened unit's, so a status line still
			// showing the first unit cannot pass the check below.
			TblUnitDto other = CityDataManager.userUnit.list.First(u => CityDataManager.LoadMstUnitFromId(u.unitId).str != CityDataManager.LoadMstUnitFromId(unit.unitId).str);

			GameHost.Get<List<CityMonsterIcon>>(udd, "cmiList").First(i => i.unitId == other.unitId).OnPointerClick(null);

			// A new unit's strength is its master's and its own (Str is the status list's second line).
			Assert.Equal((CityDataManager.LoadMstUnitFromId(other.unitId).str + other.str).ToString(), GameHost.Get<Text[]>(udd, "beforeInfo")[1].text);
		}

		[Fact]
		public void LevelUpIsRefusedForTooLittleFood()
		{
			// The food is raised so the level-up page opens offering the level up.
			EnterCity(t => { t["tblUser"]["level"] = 5; t["tblUser"]["food"] = 100000; });
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			Tap(udd, "Tab3");
			// The food is spent elsewhere meanwhile: the page still offers the level up.
			User["tblUser"]["food"] = 0;

			Tap(udd, "button3");

			// A refused level up shows the failure canvas. The level stays 1 on the server and in
			// the cache.
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(1, (int)Row("tblUnit", unit.id)["level"]);
			Assert.Equal(1, CityDataManager.LoadTblUnitFromId(unit.id).level);
		}

		[Fact]
		public void EvolutionSpendsShardsAndCoins()
		{
			JObject shard = null;
			EnterCity(t =>
			{
				shard = AddItem(t, 2, ShardOf((int)t["tblUnit"][0]["unitId"]), 60);
				t["tblUser"]["coin"] = 100000;
			});
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int coin = CityDataManager.User.coin;

			Tap(udd, "rarityButton");
			Tap(GameHost.Get<EvolutionDialog>(udd, "ed"), "OK");

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).rarity == unit.rarity + 1, 300));
			Assert.Equal(unit.rarity + 1, (int)Row("tblUnit", unit.id)["rarity"]);
			// 60 shards less the rarity's need. A need of 50 leaves 10.
			Assert.Equal(60 - Define.UNIT_RARITY[unit.rarity].getNeed(), (int)shard["volumeCurrent"]);
			Assert.Equal(coin - Define.UNIT_RARITY[unit.rarity].getCost(), CityDataManager.User.coin);
		}

		[Fact]
		public void ClassUpNeedsTheClassLessonsDoneAndCoins()
		{
			EnterCity(LessonsDone);
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			Tap(udd, "Tab0");

			Tap(udd, "classUpButton");

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).lessonClass == unit.lessonClass + 1, 300));
			Assert.Equal(unit.lessonClass + 1, (int)Row("tblUnit", unit.id)["lessonClass"]);
		}

		[Fact]
		public void ClassUpIsRefusedWhileALessonIsNotDone()
		{
			EnterCity(LessonsDone);
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			Tap(udd, "Tab0");
			// The server knows of no lesson done (the page still offers the class up).
			User["hstLesson"] = new JArray();

			Tap(udd, "classUpButton");

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(unit.lessonClass, (int)Row("tblUnit", unit.id)["lessonClass"]);
		}

		[Fact]
		public void SkillUpCostsSkillLevelThousandCoins()
		{
			EnterCity(t => t["tblUnit"][0]["level"] = 3);
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int coin = CityDataManager.User.coin;
			Tap(udd, "Tab2");

			Tap(udd, "skillButton");

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).skillLevel == unit.skillLevel + 1, 300));
			Assert.Equal(unit.skillLevel + 1, (int)Row("tblUnit", unit.id)["skillLevel"]);
			// The cost is the skill level before the raise times 1000. Skill level 2 costs 2000.
			Assert.Equal(coin - unit.skillLevel * 1000, (int)User["tblUser"]["coin"]);
		}

		[Fact]
		public void AWeaponHeldByAnotherUnitIsTakenFromIt()
		{
			JObject arms = null;
			EnterCity(t =>
			{
				// The weapon needs unit level 1 or lower, so any unit may equip it.
				arms = AddItem(t, 8, (int)Master("mstArms").First(a => (int)a["unlockUnitLevel"] <= 1)["id"], 1);
				// The only copy is the one the second unit holds, so there is none free to equip.
				arms["volumeCurrent"] = 0;
				t["tblUnit"][0]["armsId"] = 0;
				t["tblUnit"][1]["armsId"] = arms["id"];
			});
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int holder = (int)User["tblUnit"][1]["id"];
			Tap(udd, "Tab4");

			GameHost.Get<List<CityItemIcon>>(udd, "ciiList")[0].OnPointerClick(null);
			EquipUnitDialog eud = GameHost.Get<EquipUnitDialog>(udd, "eud");
			GameHost.Get<List<CityMonsterIcon>>(eud, "cmiList")[0].OnPointerClick(null);
			Tap(GameHost.Get<DetailArmsDialog>(udd, "dad"), "OK");

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).armsId == (int)arms["id"], 300));
			Assert.Equal((int)arms["id"], (int)Row("tblUnit", unit.id)["armsId"]);
			// The former holder loses the weapon on the server and in the cache alike.
			Assert.Equal(0, (int)Row("tblUnit", holder)["armsId"]);
			Assert.Equal(0, CityDataManager.LoadTblUnitFromId(holder).armsId);
		}

		[Fact]
		public void AnAbilityIsSetAtTheDojo()
		{
			JObject ability = null;
			// int2 of this item row is the ability id matched against the dojo icons below.
			int abilityId = (int)Master("mstItem").First(m => (int)m["int1"] == 6 && (int)m["int2"] > 0)["int2"];
			EnterCity(t =>
			{
				((JArray)t["tblBuilding"]).Add(new JObject { ["id"] = 100, ["buildingId"] = Master("mstBuilding").First(b => (int)b["type"] == 5)["id"], ["buildingState"] = 1, ["positionX"] = 520.0, ["positionY"] = 0.0 });
				ability = AddItem(t, 6, abilityId, 1);
				t["tblUser"]["level"] = 5;
				t["tblUnit"][0]["level"] = 5;
				// The unit's class is set to the first value of RELEASE_ABILITY_SLOT_LEVEL.
				t["tblUnit"][0]["lessonClass"] = Define.RELEASE_ABILITY_SLOT_LEVEL[0];
				// The first slot is empty, so the slot's menu 0 sets an ability.
				t["tblUnit"][0]["abilityId1"] = 0;
			});
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int coin = CityDataManager.User.coin;
			// The skill tab's first ability slot.
			Tap(udd, "Tab2");
			Tap(udd, "Ability1");

			Tap(AbilityMenu(udd, 0));
			DojoDialog dd = GameHost.Get<DojoDialog>(udd, "dd");
			Tap(GameHost.Get<DojoIcon[]>(dd, "dis").First(i => GameHost.Get<MstAbilityDto>(i, "ability").id == abilityId), "button");
			Tap(Button(GameHost.Get<DojoCheckDialog>(udd, "dcd"), "check/OK"));

			// The unit's buildingId turning to the dojo's id 100 is taken as the server's answer
			// having arrived.
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).buildingId == 100, 300));
			JObject dojo = Row("tblBuilding", 100);
			// The dojo was added in state 1.
			Assert.Equal(2, (int)dojo["buildingState"]);
			Assert.Equal((int)ability["id"], (int)dojo["buildingMenuValue"]);
			Assert.Equal(100, (int)Row("tblUnit", unit.id)["buildingId"]);
			Assert.True(CityDataManager.User.coin < coin);
			// The only copy of the ability goes into the dojo.
			Assert.Equal(0, (int)ability["volumeCurrent"]);
		}

		[Fact]
		public void AnAbilityTakenOffAtTheDojoGoesBackToTheFreeStockWhenTheLessonEnds()
		{
			EnterCity(t =>
			{
				((JArray)t["tblBuilding"]).Add(new JObject { ["id"] = 100, ["buildingId"] = Master("mstBuilding").First(b => (int)b["type"] == 5)["id"], ["buildingState"] = 1, ["positionX"] = 520.0, ["positionY"] = 0.0 });
				t["tblUser"]["level"] = 5;
				t["tblUnit"][0]["level"] = 5;
			});
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			// abilityId1 holds the id of a tblItem row, read back below to see the item returned.
			int held = unit.abilityId1;
			Tap(udd, "Tab2");
			Tap(udd, "Ability1");

			Tap(AbilityMenu(udd, 1));
			Call("StartBuildingMenu", () => Tap(Button(GameHost.Get<DojoCheckDialog>(udd, "dcd"), "check/OK")));
			Assert.Equal(2, (int)Row("tblBuilding", 100)["buildingMenuValue2"]);
			// The server clock is moved a day ahead, so the dojo's lesson is over when the dojo is
			// touched.
			Server.Now = () => DateTime.Now.AddDays(1);
			BuildingBase dojo = UnityEngine.Object.FindObjectsOfType<BuildingBase>().First(b => b.Tbl.id == 100);
			Call("LoadTblUser", () => Service.Execute<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.LoadTblUser, null, null, null, null, null));
			Engine.Run(0.2f);
			Call("FinishBuildingMenu", dojo.TouchBuilding);

			Assert.Equal(0, (int)Row("tblUnit", unit.id)["abilityId1"]);
			// The item taken off is back to one free copy.
			Assert.Equal(1, (int)Row("tblItem", held)["volumeCurrent"]);
			Assert.Equal(0, CityDataManager.LoadTblUnitFromId(unit.id).abilityId1);
		}

		[Fact]
		public void TheElementTableRatesEachElementAgainstTheUnit()
		{
			EnterCity();
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			UnitElementInfoDialog table = GameHost.Get<UnitElementInfoDialog>(udd, "unitElementInfoDialog");
			int element = (int)UnitBase(unit.unitId)["element"];

			Tap(udd, "ElementInfo");

			Assert.True(table.gameObject.activeSelf);
			// The check covers elements 1 through 9, each rate shown as a whole percent. A rate of
			// 1.5 shows "150%". Math.Round rounds halves to even, so 0.125 shows "12%".
			Assert.Equal(Enumerable.Range(1, 9).Select(e => (int)Math.Round(CityDataManager.CheckElementRate(e, element) * 100) + "%"),
				GameHost.Get<Text[]>(table, "elementTexts").Select(t => t.text));
		}

		[Fact]
		public void TheUnitsLessonsAndACategorysFreeLessonsAreListed()
		{
			// An idle training center: the unit can take its lessons.
			EnterCity(t => ((JArray)t["tblBuilding"]).Add(new JObject { ["id"] = 100, ["buildingId"] = Master("mstBuilding").First(b => (int)b["type"] == 4)["id"], ["buildingState"] = 1, ["positionX"] = 520.0, ["positionY"] = 0.0 }));
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			FreeLessonDialog fld = GameHost.Get<FreeLessonDialog>(udd, "fld");
			Tap(udd, "Tab0");
			List<LessonIcon> lessons = GameHost.Get<List<LessonIcon>>(udd, "lIconList");

			// The free lesson's icon asks for a category: the first (STR).
			Tap(lessons.First(i => i.gameObject.activeSelf && i.mld.id == 1), "button");
			Tap(GameHost.Get<LessonCategoryDialog>(udd, "lcad"), "Category0");

			// One active lesson icon per mstLessonClass row of the unit's class pattern and
			// current step.
			Assert.Equal(Master("mstLessonClass").Count(c => (int)c["pattern"] == (int)UnitBase(unit.unitId)["classPatternId"] && (int)c["step"] == unit.lessonClass), lessons.Count(i => i.gameObject.activeSelf));
			Assert.True(fld.gameObject.activeSelf);
			// Category0 lists the free lessons of category 1 up to the unit's level.
			Assert.Equal(CityDataManager.LoadMstLessonFromNeedLevelAndCategory(unit.level, 1).Select(l => l.id),
				GameHost.Get<List<LessonIcon>>(fld, "liList").Where(i => i.gameObject.activeSelf).Select(i => i.mld.id));
		}

		[Fact]
		public void TheDetailOfTheWolfTheTutorialSummonGivesShowsIt()
		{
			// The wolf is the typeId of the first weighted reward whose weight row has use
			// "tutorial".
			int wolf = (int)Master("mstRewardWeightData").First(r => (string)Master("mstRewardWeight").First(w => (int)w["id"] == (int)r["rewardWeightId"])["use"] == "tutorial")["typeId"];
			EnterCity(t =>
			{
				// The deep clone keeps edits off the first unit's row. Id 4 must be free in the
				// setup's tblUnit.
				JObject unit = (JObject)t["tblUnit"][0].DeepClone();
				unit["id"] = 4;
				unit["unitId"] = wolf;
				((JArray)t["tblUnit"]).Add(unit);
			});

			UnitDetailDialog udd = UnitPage(CityDataManager.LoadTblUnitFromId(4).unitId);

			Assert.Equal((string)UnitBase(wolf)["name"], GameHost.Get<Text>(udd, "unitName").text);
			Assert.Equal((string)Master("mstSkill").First(k => (int)k["id"] == (int)UnitBase(wolf)["skillId"])["name"], GameHost.Get<Text>(udd, "skillName").text);
		}

		// ---- unit catalog and profile ----

		[Theory]
		[InlineData(MonsterSortType.level)]
		[InlineData(MonsterSortType.rare)]
		[InlineData(MonsterSortType.total_power)]
		[InlineData(MonsterSortType.stress)]
		public void TheCatalogSortsByTheChosenType(MonsterSortType type)
		{
			EnterCity(t =>
			{
				JArray units = (JArray)t["tblUnit"];
				// Five units: List.Sort takes each out of the list while placing it (more than three to sort).
				foreach (JToken mst in Master("mstUnit").Where(m => !units.Any(u => (int)u["unitId"] == (int)m["id"])).Take(2))
				{
					JObject added = (JObject)units[0].DeepClone();
					// Ids are taken as 1 to n, so the next one is Count + 1.
					added["id"] = units.Count + 1;
					added["unitId"] = mst["id"];
					// Cleared so the added units share none of the first unit's weapon or ability.
					added["armsId"] = 0;
					added["abilityId1"] = 0;
					units.Add(added);
				}
				for (int i = 0; i < units.Count; i++)
				{
					// With five units, level and rarity run 1 to 5, and stress runs 30, 20, 10, 0,
					// -10. Every key is distinct, so only the chosen type can produce the expected
					// order.
					units[i]["level"] = i + 1;
					units[i]["rarity"] = i + 1;
					units[i]["stress"] = 30 - i * 10;
					// Power in the order opposite to level (the catalog opens sorted by level).
					units[i]["hp"] = 5000 * (units.Count - i);
				}
			});
			UnitCatalogDialog ucd = Catalog();
			CityMonsterSort sort = GameHost.Get<CityMonsterSort>(ucd, "cityMonsterSort");
			Tap(MenuButton("Unit"));

			// Setting Dropdown.value raises its onValueChanged, which applies the sort just as a
			// player's pick would.
			GameHost.Get<Dropdown>(sort, "dropdown").value = (int)type;

			List<TblUnitDto> list = CityDataManager.userUnit.list;
			// Each key is negated where the sort is descending, so OrderBy can serve every type;
			// stress alone sorts ascending. Units with equal keys must come in descending id
			// order, or the comparison fails even when the sort type is right.
			Func<TblUnitDto, double> key = type == MonsterSortType.level ? u => -u.level
				: type == MonsterSortType.rare ? u => -u.rarity
				: type == MonsterSortType.total_power ? u => -CityDataManager.GetMonsterPower(u)
				: (u => u.stress);
			Assert.Equal(list.OrderBy(key).ThenByDescending(u => u.id).Select(u => u.id), list.Select(u => u.id));
			CityMonsterIcon[] icons = GameHost.Get<CityMonsterIcon[]>(ucd, "cmis");
			// Icons past the user's unit count are unused and not compared.
			Assert.Equal(list.Select(u => u.unitId), icons.Take(list.Count).Select(i => i.unitId));
			// The chosen sort type is stored in PlayerPrefs.
			Assert.Equal((int)type, PlayerPrefs.GetInt("CityMonsterSort:SortType"));
		}

		[Fact]
		public void AnElementFilterHidesTheOtherUnits()
		{
			EnterCity();
			UnitCatalogDialog ucd = Catalog();
			CityMonsterSort sort = GameHost.Get<CityMonsterSort>(ucd, "cityMonsterSort");
			Tap(MenuButton("Unit"));
			int element = (int)UnitBase(CityDataManager.userUnit.list[0].unitId)["element"];

			// Element buttons are numbered from 0, elements from 1.
			Tap(sort, "Element" + (element - 1));

			foreach (CityMonsterIcon icon in GameHost.Get<CityMonsterIcon[]>(ucd, "cmis").Take(CityDataManager.userUnit.list.Count))
			{
				Assert.Equal((int)UnitBase(icon.unitId)["element"] != element, icon.transform.parent.gameObject.activeSelf);
			}
		}

		[Fact]
		public void TheProfileIconBecomesTheChosenUnit()
		{
			EnterCity();
			PersonalUnitIconSelectDialog select = InCity<PersonalUnitIconSelectDialog>();
			// The chosen unit differs from the current icon, so a change is visible.
			TblUnitDto chosen = CityDataManager.userUnit.list.Last(u => u.unitId != CityDataManager.User.iconNum);

			Tap(InCity<CityFrontUIUser>(), "Profile");
			Tap(InCity<PersonalDialog>(), "Icon");
			// The match is by reference, so it must be the same DTO taken from userUnit.list.
			PersonalUnitIcon icon = GameHost.Get<List<PersonalUnitIcon>>(select, "createIcons").First(i => i.data == chosen);
			Tap(icon, "Button");
			Tap(select, "Close");

			Assert.True(Engine.RunUntil(() => CityDataManager.User.iconNum == chosen.unitId && !select.gameObject.activeSelf, 300));
			Assert.Equal(chosen.unitId, (int)User["tblUser"]["iconNum"]);
		}

		[Fact]
		public void TheProfileSettingsAreKept()
		{
			EnterCity();
			PersonalDialog pd = InCity<PersonalDialog>();
			Tap(InCity<CityFrontUIUser>(), "Profile");
			Assert.True(pd.gameObject.activeSelf);

			GameHost.Get<Toggle>(pd, "se").OnPointerClick(null);
			GameHost.Get<Toggle>(pd, "bgm").OnPointerClick(null);
			GameHost.Get<Toggle>(pd, "notification").OnPointerClick(null);

			Assert.True(AssetBundleAudioControllerBase.MuteSe);
			Assert.True(AssetBundleAudioControllerBase.MuteBgm);
			Assert.False(CityDataManager.Notification);
			Assert.False(JALNEDOR.Notification.NotificationFlag);
		}

		// ---- item box ----

		[Fact]
		public void ARecoveryItemIsUsedFromTheItemBox()
		{
			JObject item = null;
			EnterCity(t => item = AddItem(t, 2, 4, 2));
			ItemDialog id = ItemBox();
			int life = CityDataManager.User.life;
			Tap(MenuButton("Item"));
			Icon(id, 4).OnPointerClick(null);

			Tap(id, "useButton");

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblItemFromId((int)item["id"]).volumeCurrent == 1, 300));
			Assert.Equal(1, (int)item["volumeCurrent"]);
			// Life rises by the item's int3.
			Assert.Equal(life + (int)MstItem(4)["int3"], CityDataManager.User.life);
			Assert.True(GameHost.Get<UseItemResultDialog>(id, "useItemResultDialog").gameObject.activeSelf);
		}

		[Fact]
		public void ShardsAreCombinedIntoANewUnit()
		{
			JToken shardMst = null;
			JObject shard = null;
			EnterCity(t =>
			{
				// This is the shard of a unit the user does not have yet, so combining it adds a
				// new unit.
				shardMst = Master("mstItem").First(m => (int)m["int1"] == 3 && !t["tblUnit"].Any(u => (int)u["unitId"] == (int)m["int2"]));
				// Exactly int3 shards are given, and all of them are spent, as the zero checked
				// below shows.
				shard = AddItem(t, 2, (int)shardMst["id"], (int)shardMst["int3"]);
				t["tblUser"]["coin"] = 100000;
			});
			ItemDialog id = ItemBox();
			Tap(MenuButton("Item"));
			// The shards' tab.
			Tap(GameHost.Get<Button[]>(id, "tabButtons")[4]);
			Icon(id, (int)shardMst["id"]).OnPointerClick(null);

			Tap(id, "synthesisButton");

			// The wait here is longer than the other tests' 300.
			Assert.True(Engine.RunUntil(() => CityDataManager.IsPossesionTblUnitFromUnitId((int)shardMst["int2"]), 600));
			Assert.Contains(User["tblUnit"], u => (int)u["unitId"] == (int)shardMst["int2"]);
			Assert.Equal(0, (int)shard["volumeCurrent"]);
			Assert.Equal(0, CityDataManager.LoadTblItemFromId((int)shard["id"]).volumeCurrent);
		}

		[Fact]
		public void ShardsAreSoldForShardCoins()
		{
			JObject shard = null;
			int unitId = 0;
			EnterCity(t =>
			{
				unitId = (int)t["tblUnit"][0]["unitId"];
				// The user starts with five shards.
				shard = AddItem(t, 2, ShardOf(unitId), 5);
			});
			ItemDialog id = ItemBox();
			Tap(MenuButton("Item"));
			Icon(id, ShardOf(unitId)).OnPointerClick(null);
			Tap(id, "saleButton");
			ShardSaleDialog ssd = GameHost.Get<ShardSaleDialog>(id, "ssd");
			// Plus raises the sale to two shards, so 5 leaves 3.
			Tap(ssd, "Plus");

			Tap(ssd, "OK");

			// The coins are two shards times rare times SHARD_PRICE_PER_RARITY. For rare 3 and
			// price 10, that is 60.
			int coins = 2 * (int)UnitBase(unitId)["rare"] * Define.SHARD_PRICE_PER_RARITY;
			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblItemFromId((int)shard["id"]).volumeCurrent == 3, 300));
			Assert.Equal(3, (int)shard["volumeCurrent"]);
			Assert.Equal(coins, (int)User["tblUser"]["shardCoin"]);
			Assert.Equal(coins, CityDataManager.User.shardCoin);
			Assert.False(ssd.gameObject.activeSelf);
			// The sale's answer has been taken in: the next call goes out and is answered.
			Call("LoadTblUser", () => Service.Execute<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.LoadTblUser, null, null, null, null, null));
		}

		[Fact]
		public void AStressItemTakesStressOffTheUnit()
		{
			JObject item = null;
			EnterCity(t =>
			{
				item = AddItem(t, 2, 9, 1);
				t["tblUnit"][0]["stress"] = 80;
			});
			ItemDialog id = ItemBox();
			UnitStressRecoverDialog usr = id.unitStressRecoverDialog;
			Tap(MenuButton("Item"));
			Icon(id, 9).OnPointerClick(null);
			Tap(id, "goStressRecoverDialogButton");
			TblUnitDto unit = CityDataManager.userUnit.list.First(u => u.stress > 0);
			CityMonsterIcon icon = GameHost.Get<CityMonsterIcon[]>(usr, "cmis").First(i => i.unitId == unit.unitId);

			icon.OnPointerClick(null);

			// Stress never goes below zero. With int3 at 100, 80 drops to 0.
			double stress = Math.Max(0, 80 - (int)MstItem(9)["int3"]);
			Assert.True(Engine.RunUntil(() => (int)item["volumeCurrent"] == 0 && CityDataManager.LoadTblItemFromId((int)item["id"]).volumeCurrent == 0, 300));
			Assert.Equal(stress, (double)Row("tblUnit", unit.id)["stress"]);
			// Precision 0 compares the double rounded to whole numbers.
			Assert.Equal(stress, unit.stress, 0);
			// The item box no longer lists the item used up.
			Assert.DoesNotContain(GameHost.Get<ItemIcon[]>(id, "itemIcons"), i => i.ActiveSelf() && i.tdata.id == (int)item["id"]);
		}

		[Fact]
		public void TheItemBoxsButtonsOpenTheCitysSummonAndForge()
		{
			// Iron ore, enough for a weapon of the forge.
			JToken ore = Master("mstItem").First(m => (int)m["int1"] == 8 && (int)m["drop_spot_1"] > 0);
			EnterCity(t =>
			{
				AddItem(t, 2, (int)ore["id"], (int)ore["int3"]);
				AddItem(t, 2, 3, 1);
				((JArray)t["tblBuilding"]).Add(new JObject { ["id"] = 100, ["buildingId"] = Master("mstBuilding").First(b => (int)b["type"] == 7)["id"], ["buildingState"] = 1, ["positionX"] = 520.0, ["positionY"] = 0.0 });
			});
			ItemDialog id = ItemBox();
			// A summon ticket's button opens the summon.
			Tap(MenuButton("Item"));
			Icon(id, 3).OnPointerClick(null);
			Tap(id, "goSummonButton");
			Assert.True(Engine.RunUntil(() => InCity<SummonDialog>().gameObject.activeSelf, 300));

			Tap(MenuButton("Item"));
			Icon(id, (int)ore["id"]).OnPointerClick(null);
			Tap(id, "goBlackSmithButton");
			Assert.True(Engine.RunUntil(() => InCity<BlacksmithDialog>().gameObject.activeSelf, 300));
		}

		[Fact]
		public void TheItemBoxAndTheItemDetailShowWhereAnItemIsFound()
		{
			EnterCity();
			ItemDialog id = ItemBox();
			SearchItemDialog search = InCity<SearchItemDialog>();
			JToken potion = MstItem(4);
			Tap(MenuButton("Item"));
			Icon(id, 4).OnPointerClick(null);

			Tap(id, "goSearchItemButton");

			Assert.True(search.gameObject.activeSelf);
			// A drop spot from 1 to 3 is listed only if drop_spot_i is above zero, with string i
			// as its node title.
			Assert.Equal(Enumerable.Range(1, 3).Where(i => (int)potion["drop_spot_" + i] > 0).Select(i => (string)potion["string" + i]),
				GameHost.Get<List<SearchItemDialogNode>>(search, "_nodeList").Where(n => n.gameObject.activeSelf).Select(n => GameHost.Get<Text>(n, "_title").text));
			Tap(search, "Close");
			Tap(id, "LeftItemIcon");
			Assert.Equal((string)potion["name"], GameHost.Get<Text>(InCity<ItemDetailDialog>(), "leftName").text);
			Tap(InCity<ItemDetailDialog>(), "Search");
			Assert.True(search.gameObject.activeSelf);
			// Its place (the quests) leads to the quest map.
			Tap(GameHost.Get<List<SearchItemDialogNode>>(search, "_nodeList").First(n => n.gameObject.activeSelf), "button");
			Assert.True(InCity<QuestAreaDialog>().gameObject.activeSelf);
			Assert.False(search.gameObject.activeSelf);
		}

		[Fact]
		public void TheUnitsHoldingAWeaponAreListedAndOneOpensItsPage()
		{
			EnterCity();
			ItemDialog id = ItemBox();
			// Single below needs this to be the only unit holding the weapon.
			JToken holder = User["tblUnit"].First(u => (int)u["armsId"] > 0);
			Tap(MenuButton("Item"));
			GameHost.Get<List<ItemIcon>>(id, "_itemIconList").First(i => i.tdata.id == (int)holder["armsId"]).OnPointerClick(null);

			Tap(id, "haveWeaponUnitsButton");

			EquipUnitListDialog list = GameHost.Get<EquipUnitListDialog>(id, "eqlDialog");
			CityMonsterIcon icon = GameHost.Get<List<CityMonsterIcon>>(list, "cmiList").Single();
			Assert.Equal((int)holder["unitId"], icon.unitId);
			icon.OnPointerClick(null);
			Assert.True(GameHost.Get<UnitDetailDialog>(bu, "udd").gameObject.activeSelf);
			Assert.False(list.gameObject.activeSelf);
			Assert.False(id.gameObject.activeSelf);
		}

		[Fact]
		public void AnObtainedItemOpensItsDetail()
		{
			EnterCity();
			bu.OpenObtainItemDialog(ObtainItemDialog.Types.None, new ItemAddData(2, 4, 3, 0));

			GameHost.Get<List<ObtainItemIcon>>(InCity<ObtainItemDialog>(), "iconList")[0].OnPointerClick(null);

			ItemDetailDialog idd = InCity<ItemDetailDialog>();
			Assert.True(idd.gameObject.activeSelf);
			Assert.Equal((string)MstItem(4)["name"], GameHost.Get<Text>(idd, "leftName").text);
		}

		// ---- the all-unit test catalog ----

		[Fact]
		public void TheTestCatalogShowsTheTappedMonster()
		{
			EnterCity();
			TestAllUnitCatalogTialog catalog = InCity<TestAllUnitCatalogTialog>();
			TestUnitDisplay display = GameHost.Get<TestUnitDisplay>(catalog, "display");
			GameHost.OpenTestScreen("catalog");
			Assert.True(Engine.RunUntil(() => catalog.gameObject.activeSelf, 300));

			// The last icon, the Hive Queen's: each position names its monster's prefab.
			TestIcon[] icons = GameHost.Get<TestIcon[]>(catalog, "icons");
			icons[icons.Length - 1].OnPointerClick(null);

			Animator shown = GameHost.Get<Animator>(display, "_animator");
			// Instantiate names the copy "<prefab>(Clone)". The last of n icons must show prefab
			// Monster n, e.g. 40 icons show "Monster40(Clone)".
			Assert.Equal("Monster" + icons.Length + "(Clone)", shown.name);
			Assert.Same(GameHost.Get<ScrollRect>(display, "_monsterView").transform, shown.transform.parent);
			Assert.False(catalog.gameObject.activeSelf);
			Tap(display, "Attack");
			Assert.Equal("Attack", shown.currentState);
			Tap(display, "Catalog");
			Assert.True(catalog.gameObject.activeSelf);
		}

		// ---- the City scene's dialogs ----

		/// <summary>The page of the user's first unit, opened from the catalog (the home menu's Unit, then the unit's icon).</summary>
		private UnitDetailDialog UnitDetail(out TblUnitDto unit)
		{
			unit = CityDataManager.LoadTblUnitFromId((int)User["tblUnit"][0]["id"]);
			return UnitPage(unit.unitId);
		}

		/// <summary>The button of the ability slot's menu: 0 sets an ability, 1 takes it off.</summary>
		private static Button AbilityMenu(UnitDetailDialog udd, int menu) { return GameHost.Get<GameObject[]>(udd, "abilityMenu")[menu].GetComponent<Button>(); }

		private static UnitCatalogDialog Catalog() { return GameHost.Get<UnitCatalogDialog>(bu, "ucd"); }

		private static ItemDialog ItemBox() { return InCity<ItemDialog>(); }

		/// <summary>The item box's shown icon of an item (mstItem id).</summary>
		private static ItemIcon Icon(ItemDialog id, int mstId) { return GameHost.Get<List<ItemIcon>>(id, "_itemIconList").First(i => i.gameObject.activeSelf && i.mdata.id == mstId); }

		// ---- rows ----

		private static JToken MstItem(int id) { return Master("mstItem").First(m => (int)m["id"] == id); }

		/// <summary>
		/// This throws if the unit has no shard item row.
		/// </summary>
		private static int ShardOf(int unitId) { return (int)Master("mstItem").First(m => (int)m["int1"] == 3 && (int)m["int2"] == unitId)["id"]; }

		private static JToken UnitBase(int unitId)
		{
			// mstUnit leads to its mstUnitBase row through unitBaseId.
			int baseId = (int)Master("mstUnit").First(u => (int)u["id"] == unitId)["unitBaseId"];
			return Master("mstUnitBase").First(b => (int)b["id"] == baseId);
		}

		/// <summary>Every lesson of the first unit's class done (a free lesson's place taken by lesson 2).</summary>
		private static void LessonsDone(JObject t)
		{
			JObject unit = (JObject)t["tblUnit"][0];
			int pattern = (int)UnitBase((int)unit["unitId"])["classPatternId"];
			JArray hst = new JArray();
			foreach (JToken lc in Master("mstLessonClass").Where(r => (int)r["pattern"] == pattern && (int)r["step"] == (int)unit["lessonClass"]))
			{
				// Lesson id 1 is recorded as lesson 2. freeFlag still marks rows whose class entry
				// named lesson 1.
				int lessonId = (int)lc["lessonId"] > 1 ? (int)lc["lessonId"] : 2;
				int need = (int)Master("mstLesson").First(r => (int)r["id"] == lessonId)["needCount"];
				for (int i = 0; i < need; i++)
				{
					// One finished row is added per needed count, with ids numbered 1, 2, 3 and on
					// across all lessons.
					hst.Add(new JObject { ["id"] = hst.Count + 1, ["unitId"] = unit["id"], ["lessonId"] = lessonId, ["lessonStep"] = unit["lessonClass"], ["freeFlag"] = (int)lc["lessonId"] > 1 ? 0 : 1, ["idx"] = 0, ["finish"] = 1 });
				}
			}
			// This replaces the whole history, so only these rows count as done.
			t["hstLesson"] = hst;
		}

		/// <summary>
		/// This reads the server's rows, not the setup's, and throws if no row has the id.
		/// </summary>
		private JObject Row(string table, int id) { return (JObject)User[table].First(r => (int)r["id"] == id); }

		private static JObject AddItem(JObject t, int mstType, int mstId, int volume)
		{
			JArray items = (JArray)t["tblItem"];
			// An existing row of the same mstType and mstId is reused, so a second AddItem for the
			// same item resets its volumes and never adds a duplicate row.
			JObject item = (JObject)items.FirstOrDefault(i => (int)i["mstType"] == mstType && (int)i["mstId"] == mstId);
			if (item == null)
			{
				// The new id is one above the highest id present, or 1 when tblItem is empty. For
				// ids 3 and 7 the new row gets 8.
				item = new JObject { ["id"] = items.Count == 0 ? 1 : items.Max(i => (int)i["id"]) + 1, ["userId"] = 0, ["mstType"] = mstType, ["mstId"] = mstId };
				items.Add(item);
			}
			// volumeMax is set equal to volume.
			item["volumeCurrent"] = volume;
			item["volumeMax"] = volume;
			return item;
		}
	}
}
