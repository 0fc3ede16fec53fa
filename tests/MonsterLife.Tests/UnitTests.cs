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
	/// <summary>Jobs 13, 14, 15 and 27: unit detail, unit catalog and profile, item box, the all-unit test catalog.</summary>
	public class UnitTests : GameTest
	{
		private static BuildingUI bu => UnityEngine.Object.FindObjectOfType<BuildingUI>();

		// ---- job 13: unit detail ----

		[Fact]
		public void LevelUpFeedsFoodToTheUnit()
		{
			EnterCity(t => t["tblUser"]["level"] = 5);
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int food = CityDataManager.User.food;
			int exp = (int)Master("mstUser")[1]["expUnit"] - unit.exp;

			udd.LevelUp(1);

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).level == 2, 300));
			Assert.Equal(2, (int)Row("tblUnit", unit.id)["level"]);
			Assert.Equal(food - exp, (int)User["tblUser"]["food"]);
			Assert.Equal(food - exp, CityDataManager.User.food);
		}

		[Fact]
		public void LevelUpIsRefusedForTooLittleFood()
		{
			EnterCity(t => { t["tblUser"]["level"] = 5; t["tblUser"]["food"] = 0; });
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);

			udd.LevelUp(3);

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

			udd.ClickEvolution();
			GameHost.Get<EvolutionDialog>(udd, "ed").ClickButton();

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).rarity == unit.rarity + 1, 300));
			Assert.Equal(unit.rarity + 1, (int)Row("tblUnit", unit.id)["rarity"]);
			Assert.Equal(60 - Define.UNIT_RARITY[unit.rarity].getNeed(), (int)shard["volumeCurrent"]);
			Assert.Equal(coin - Define.UNIT_RARITY[unit.rarity].getCost(), CityDataManager.User.coin);
		}

		[Fact]
		public void ClassUpNeedsTheClassLessonsDoneAndCoins()
		{
			EnterCity(t =>
			{
				JObject unit = (JObject)t["tblUnit"][0];
				int pattern = (int)UnitBase((int)unit["unitId"])["classPatternId"];
				JArray hst = new JArray();
				foreach (JToken lc in Master("mstLessonClass").Where(r => (int)r["pattern"] == pattern && (int)r["step"] == (int)unit["lessonClass"]))
				{
					int lessonId = (int)lc["lessonId"] > 1 ? (int)lc["lessonId"] : 2;
					int need = (int)Master("mstLesson").First(r => (int)r["id"] == lessonId)["needCount"];
					for (int i = 0; i < need; i++)
					{
						hst.Add(new JObject { ["id"] = hst.Count + 1, ["unitId"] = unit["id"], ["lessonId"] = lessonId, ["lessonStep"] = unit["lessonClass"], ["freeFlag"] = (int)lc["lessonId"] > 1 ? 0 : 1, ["idx"] = 0, ["finish"] = 1 });
					}
				}
				t["hstLesson"] = hst;
			});
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);

			udd.ClickClassUp();

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).lessonClass == unit.lessonClass + 1, 300));
			Assert.Equal(unit.lessonClass + 1, (int)Row("tblUnit", unit.id)["lessonClass"]);
		}

		[Fact]
		public void ClassUpIsRefusedWhileALessonIsNotDone()
		{
			EnterCity(t => t["hstLesson"] = new JArray());
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);

			udd.ClickClassUp();

			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 300));
			Assert.Equal(unit.lessonClass, (int)Row("tblUnit", unit.id)["lessonClass"]);
		}

		[Fact]
		public void SkillUpCostsSkillLevelThousandCoins()
		{
			EnterCity(t => t["tblUnit"][0]["level"] = 3);
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int coin = CityDataManager.User.coin;

			udd.ClickSkillButton();

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).skillLevel == unit.skillLevel + 1, 300));
			Assert.Equal(unit.skillLevel + 1, (int)Row("tblUnit", unit.id)["skillLevel"]);
			Assert.Equal(coin - unit.skillLevel * 1000, (int)User["tblUser"]["coin"]);
		}

		[Fact]
		public void AWeaponHeldByAnotherUnitIsTakenFromIt()
		{
			JObject arms = null;
			EnterCity(t =>
			{
				arms = AddItem(t, 8, (int)Master("mstArms").First(a => (int)a["unlockUnitLevel"] <= 1)["id"], 1);
				arms["volumeCurrent"] = 0;
				t["tblUnit"][0]["armsId"] = 0;
				t["tblUnit"][1]["armsId"] = arms["id"];
			});
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int holder = (int)User["tblUnit"][1]["id"];

			GameHost.Get<List<CityItemIcon>>(udd, "ciiList")[0].OnPointerClick(null);
			EquipUnitDialog eud = GameHost.Get<EquipUnitDialog>(udd, "eud");
			GameHost.Get<List<CityMonsterIcon>>(eud, "cmiList")[0].OnPointerClick(null);
			GameHost.Get<DetailArmsDialog>(udd, "dad").ClickButton();

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).armsId == (int)arms["id"], 300));
			Assert.Equal((int)arms["id"], (int)Row("tblUnit", unit.id)["armsId"]);
			Assert.Equal(0, (int)Row("tblUnit", holder)["armsId"]);
			Assert.Equal(0, CityDataManager.LoadTblUnitFromId(holder).armsId);
		}

		[Fact]
		public void AnAbilityIsSetAtTheDojo()
		{
			JObject ability = null;
			int abilityId = (int)Master("mstItem").First(m => (int)m["int1"] == 6 && (int)m["int2"] > 0)["int2"];
			EnterCity(t =>
			{
				((JArray)t["tblBuilding"]).Add(new JObject { ["id"] = 100, ["buildingId"] = Master("mstBuilding").First(b => (int)b["type"] == 5)["id"], ["buildingState"] = 1, ["positionX"] = 520.0, ["positionY"] = 0.0 });
				ability = AddItem(t, 6, abilityId, 1);
				t["tblUser"]["level"] = 5;
				t["tblUnit"][0]["level"] = 5;
				t["tblUnit"][0]["lessonClass"] = Define.RELEASE_ABILITY_SLOT_LEVEL[0];
			});
			UnitDetailDialog udd = UnitDetail(out TblUnitDto unit);
			int coin = CityDataManager.User.coin;
			udd.SetUnitInDojo(unit);

			udd.ClickSetAbility();
			DojoDialog dd = GameHost.Get<DojoDialog>(udd, "dd");
			GameHost.Get<DojoIcon[]>(dd, "dis").First(i => GameHost.Get<MstAbilityDto>(i, "ability").id == abilityId).Click();
			GameHost.Get<DojoCheckDialog>(udd, "dcd").OnClick();

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblUnitFromId(unit.id).buildingId == 100, 300));
			JObject dojo = Row("tblBuilding", 100);
			Assert.Equal(2, (int)dojo["buildingState"]);
			Assert.Equal((int)ability["id"], (int)dojo["buildingMenuValue"]);
			Assert.Equal(100, (int)Row("tblUnit", unit.id)["buildingId"]);
			Assert.True(CityDataManager.User.coin < coin);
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
			int held = unit.abilityId1;
			udd.SetUnitInDojo(unit);
			GameHost.Set(udd, "slotIdx", 0);

			udd.ClickRemoveAbility();
			Call("StartBuildingMenu", GameHost.Get<DojoCheckDialog>(udd, "dcd").OnClick);
			Assert.Equal(2, (int)Row("tblBuilding", 100)["buildingMenuValue2"]);
			Server.Now = () => DateTime.Now.AddDays(1);
			BuildingBase dojo = UnityEngine.Object.FindObjectsOfType<BuildingBase>().First(b => b.Tbl.id == 100);
			Call("LoadTblUser", () => Service.Execute<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.LoadTblUser, null, null, null, null, null));
			Engine.Run(0.2f);
			Call("FinishBuildingMenu", dojo.TouchBuilding);

			Assert.Equal(0, (int)Row("tblUnit", unit.id)["abilityId1"]);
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

			udd.UnitElementInfoDialogOpen();

			Assert.True(table.gameObject.activeSelf);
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

			udd.ClickCategory(1);

			List<LessonIcon> lessons = GameHost.Get<List<LessonIcon>>(udd, "lIconList");
			Assert.Equal(Master("mstLessonClass").Count(c => (int)c["pattern"] == (int)UnitBase(unit.unitId)["classPatternId"] && (int)c["step"] == unit.lessonClass), lessons.Count(i => i.gameObject.activeSelf));
			Assert.True(fld.gameObject.activeSelf);
			Assert.Equal(CityDataManager.LoadMstLessonFromNeedLevelAndCategory(unit.level, 1).Select(l => l.id),
				GameHost.Get<List<LessonIcon>>(fld, "liList").Where(i => i.gameObject.activeSelf).Select(i => i.mld.id));
		}

		[Fact]
		public void TheDetailOfTheWolfTheTutorialSummonGivesShowsIt()
		{
			int wolf = (int)Master("mstRewardWeightData").First(r => (string)Master("mstRewardWeight").First(w => (int)w["id"] == (int)r["rewardWeightId"])["use"] == "tutorial")["typeId"];
			EnterCity(t =>
			{
				JObject unit = (JObject)t["tblUnit"][0].DeepClone();
				unit["id"] = 4;
				unit["unitId"] = wolf;
				((JArray)t["tblUnit"]).Add(unit);
			});
			UnitDetailDialog udd = GameHost.Get<UnitDetailDialog>(bu, "udd");

			udd.SetUnit(CityDataManager.LoadTblUnitFromId(4));
			udd.Open();

			Assert.Equal((string)UnitBase(wolf)["name"], GameHost.Get<Text>(udd, "unitName").text);
			Assert.Equal((string)Master("mstSkill").First(k => (int)k["id"] == (int)UnitBase(wolf)["skillId"])["name"], GameHost.Get<Text>(udd, "skillName").text);
		}

		// ---- job 14: unit catalog and profile ----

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
					added["id"] = units.Count + 1;
					added["unitId"] = mst["id"];
					added["armsId"] = 0;
					added["abilityId1"] = 0;
					units.Add(added);
				}
				for (int i = 0; i < units.Count; i++)
				{
					units[i]["level"] = i + 1;
					units[i]["rarity"] = i + 1;
					units[i]["stress"] = 30 - i * 10;
					// Power in the order opposite to level (the catalog opens sorted by level).
					units[i]["hp"] = 5000 * (units.Count - i);
				}
			});
			UnitCatalogDialog ucd = Catalog();
			CityMonsterSort sort = GameHost.Get<CityMonsterSort>(ucd, "cityMonsterSort");
			ucd.OpenFromUI();

			GameHost.Get<Dropdown>(sort, "dropdown").value = (int)type;
			sort.ChengeSortType();

			List<TblUnitDto> list = CityDataManager.userUnit.list;
			Func<TblUnitDto, double> key = type == MonsterSortType.level ? u => -u.level
				: type == MonsterSortType.rare ? u => -u.rarity
				: type == MonsterSortType.total_power ? u => -CityDataManager.GetMonsterPower(u)
				: (Func<TblUnitDto, double>)(u => u.stress);
			Assert.Equal(list.OrderBy(key).ThenByDescending(u => u.id).Select(u => u.id), list.Select(u => u.id));
			CityMonsterIcon[] icons = GameHost.Get<CityMonsterIcon[]>(ucd, "cmis");
			Assert.Equal(list.Select(u => u.unitId), icons.Take(list.Count).Select(i => i.unitId));
			Assert.Equal((int)type, PlayerPrefs.GetInt("CityMonsterSort:SortType"));
		}

		[Fact]
		public void AnElementFilterHidesTheOtherUnits()
		{
			EnterCity();
			UnitCatalogDialog ucd = Catalog();
			CityMonsterSort sort = GameHost.Get<CityMonsterSort>(ucd, "cityMonsterSort");
			ucd.OpenFromUI();
			int element = (int)UnitBase(CityDataManager.userUnit.list[0].unitId)["element"];

			sort.ChengeRefineElemnt(element - 1);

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
			TblUnitDto chosen = CityDataManager.userUnit.list.Last(u => u.unitId != CityDataManager.User.iconNum);

			InCity<CityFrontUIUser>().transform.Find("Profile").GetComponent<Button>().onClick.Invoke();
			InCity<PersonalDialog>().transform.Find("Icon").GetComponent<Button>().onClick.Invoke();
			PersonalUnitIcon icon = GameHost.Get<List<PersonalUnitIcon>>(select, "createIcons").First(i => i.data == chosen);
			icon.Click();
			select.Close();

			Assert.True(Engine.RunUntil(() => CityDataManager.User.iconNum == chosen.unitId && !select.gameObject.activeSelf, 300));
			Assert.Equal(chosen.unitId, (int)User["tblUser"]["iconNum"]);
		}

		[Fact]
		public void TheProfileSettingsAreKept()
		{
			EnterCity();
			PersonalDialog pd = InCity<PersonalDialog>();
			InCity<CityFrontUIUser>().transform.Find("Profile").GetComponent<Button>().onClick.Invoke();
			Assert.True(pd.gameObject.activeSelf);

			GameHost.Get<Toggle>(pd, "se").isOn = false;
			GameHost.Get<Toggle>(pd, "bgm").isOn = false;
			GameHost.Get<Toggle>(pd, "notification").isOn = false;

			Assert.True(AssetBundleAudioControllerBase.MuteSe);
			Assert.True(AssetBundleAudioControllerBase.MuteBgm);
			Assert.False(CityDataManager.Notification);
			Assert.False(JALNEDOR.Notification.NotificationFlag);
		}

		// ---- job 15: item box ----

		[Fact]
		public void ARecoveryItemIsUsedFromTheItemBox()
		{
			JObject item = null;
			EnterCity(t => item = AddItem(t, 2, 4, 2));
			ItemDialog id = ItemBox();
			int life = CityDataManager.User.life;
			id.Open();
			id.SelectItem(4);

			GameHost.Get<Button>(id, "useButton").onClick.Invoke();

			Assert.True(Engine.RunUntil(() => CityDataManager.LoadTblItemFromId((int)item["id"]).volumeCurrent == 1, 300));
			Assert.Equal(1, (int)item["volumeCurrent"]);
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
				shardMst = Master("mstItem").First(m => (int)m["int1"] == 3 && !t["tblUnit"].Any(u => (int)u["unitId"] == (int)m["int2"]));
				shard = AddItem(t, 2, (int)shardMst["id"], (int)shardMst["int3"]);
				t["tblUser"]["coin"] = 100000;
			});
			ItemDialog id = ItemBox();
			id.Open();
			id.SelectItem((int)shardMst["id"]);

			Assert.True(GameHost.Get<Button>(id, "synthesisButton").interactable);
			id.SynthesisStart();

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
				shard = AddItem(t, 2, ShardOf(unitId), 5);
			});
			ItemDialog id = ItemBox();
			id.Open();
			id.SelectItem(ShardOf(unitId));
			id.ClickSale();
			ShardSaleDialog ssd = GameHost.Get<ShardSaleDialog>(id, "ssd");
			ssd.ClickArrow(1);

			ssd.ClickButton();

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
			id.Open();
			id.SelectItem(9);
			id.GoUnitStressRecoverDialog();
			TblUnitDto unit = CityDataManager.userUnit.list.First(u => u.stress > 0);
			CityMonsterIcon icon = GameHost.Get<CityMonsterIcon[]>(usr, "cmis").First(i => i.unitId == unit.unitId);

			icon.OnPointerClick(null);

			double stress = Math.Max(0, 80 - (int)MstItem(9)["int3"]);
			Assert.True(Engine.RunUntil(() => (int)item["volumeCurrent"] == 0 && CityDataManager.LoadTblItemFromId((int)item["id"]).volumeCurrent == 0, 300));
			Assert.Equal(stress, (double)Row("tblUnit", unit.id)["stress"]);
			Assert.Equal(stress, unit.stress, 0);
			// The item box no longer lists the item used up.
			Assert.DoesNotContain(GameHost.Get<ItemIcon[]>(id, "itemIcons"), i => i.ActiveSelf() && i.tdata.id == (int)item["id"]);
		}

		[Fact]
		public void TheItemBoxsButtonsOpenTheCitysSummonAndForge()
		{
			EnterCity(t =>
			{
				AddItem(t, 2, 9, 1);
				((JArray)t["tblBuilding"]).Add(new JObject { ["id"] = 100, ["buildingId"] = Master("mstBuilding").First(b => (int)b["type"] == 7)["id"], ["buildingState"] = 1, ["positionX"] = 520.0, ["positionY"] = 0.0 });
			});
			ItemDialog id = ItemBox();
			id.Open();
			GameHost.Get<Button>(id, "goSummonButton").onClick.Invoke();
			Assert.True(Engine.RunUntil(() => InCity<SummonDialog>().gameObject.activeSelf, 300));

			id.Open();
			id.SelectItem(9);
			id.GoBlackSmithDialog();
			Assert.True(Engine.RunUntil(() => InCity<BlacksmithDialog>().gameObject.activeSelf, 300));
		}

		[Fact]
		public void TheItemBoxAndTheItemDetailShowWhereAnItemIsFound()
		{
			EnterCity();
			ItemDialog id = ItemBox();
			SearchItemDialog search = InCity<SearchItemDialog>();
			JToken potion = MstItem(4);
			id.Open();
			id.SelectItem(4);

			id.GoSearchItemDialog();

			Assert.True(search.gameObject.activeSelf);
			Assert.Equal(Enumerable.Range(1, 3).Where(i => (int)potion["drop_spot_" + i] > 0).Select(i => (string)potion["string" + i]),
				GameHost.Get<List<SearchItemDialogNode>>(search, "_nodeList").Where(n => n.gameObject.activeSelf).Select(n => GameHost.Get<Text>(n, "_title").text));
			search.Close();
			id.LeftItemIconClick();
			Assert.Equal((string)potion["name"], GameHost.Get<Text>(InCity<ItemDetailDialog>(), "leftName").text);
			InCity<ItemDetailDialog>().SearchItemDialogOpen();
			Assert.True(search.gameObject.activeSelf);
		}

		[Fact]
		public void TheUnitsHoldingAWeaponAreListedAndOneOpensItsPage()
		{
			EnterCity();
			ItemDialog id = ItemBox();
			JToken holder = User["tblUnit"].First(u => (int)u["armsId"] > 0);
			id.Open();
			id.SelectItem(GameHost.Get<List<ItemIcon>>(id, "_itemIconList").First(i => i.tdata.id == (int)holder["armsId"]));

			id.EquipUnitListDialogOpen();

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

		// ---- job 27: the all-unit test catalog ----

		[Fact]
		public void TheTestCatalogShowsTheTappedMonster()
		{
			EnterCity();
			TestAllUnitCatalogTialog catalog = InCity<TestAllUnitCatalogTialog>();
			catalog.Open();

			GameHost.Get<TestIcon[]>(catalog, "icons")[1].OnPointerClick(null);

			TestUnitDisplay display = GameHost.Get<TestUnitDisplay>(catalog, "display");
			Animator shown = GameHost.Get<Animator>(display, "_animator");
			Assert.Equal("Monster2(Clone)", shown.name);
			Assert.Same(GameHost.Get<ScrollRect>(display, "_monsterView").transform, shown.transform.parent);
			Assert.False(catalog.gameObject.activeSelf);
		}

		// ---- the City scene's dialogs ----

		private static UnitDetailDialog UnitDetail(out TblUnitDto unit)
		{
			UnitDetailDialog udd = GameHost.Get<UnitDetailDialog>(bu, "udd");
			unit = CityDataManager.userUnit.list[0];
			udd.SetUnit(unit);
			udd.Open();
			return udd;
		}

		private static UnitCatalogDialog Catalog() { return GameHost.Get<UnitCatalogDialog>(bu, "ucd"); }

		private static ItemDialog ItemBox() { return InCity<ItemDialog>(); }

		// ---- rows ----

		private static JToken MstItem(int id) { return Master("mstItem").First(m => (int)m["id"] == id); }

		private static int ShardOf(int unitId) { return (int)Master("mstItem").First(m => (int)m["int1"] == 3 && (int)m["int2"] == unitId)["id"]; }

		private static JToken UnitBase(int unitId)
		{
			int baseId = (int)Master("mstUnit").First(u => (int)u["id"] == unitId)["unitBaseId"];
			return Master("mstUnitBase").First(b => (int)b["id"] == baseId);
		}

		private JObject Row(string table, int id) { return (JObject)User[table].First(r => (int)r["id"] == id); }

		private static JObject AddItem(JObject t, int mstType, int mstId, int volume)
		{
			JArray items = (JArray)t["tblItem"];
			JObject item = (JObject)items.FirstOrDefault(i => (int)i["mstType"] == mstType && (int)i["mstId"] == mstId);
			if (item == null)
			{
				item = new JObject { ["id"] = items.Count == 0 ? 1 : items.Max(i => (int)i["id"]) + 1, ["userId"] = 0, ["mstType"] = mstType, ["mstId"] = mstId };
				items.Add(item);
			}
			item["volumeCurrent"] = volume;
			item["volumeMax"] = volume;
			return item;
		}
	}
}
