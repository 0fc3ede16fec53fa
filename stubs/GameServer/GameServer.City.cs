// Game server stand-in: the city's products (build, move, finish, level up, sell or clear, skip with jewels,
// facility menus with units). Each works on the user's tblBuilding / tblUnit / tblItem / tblUser rows and
// takes its costs and times from the master rows the request names (mstBuilding, mstBuildingMenu, mstArms, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		/// <summary>Seconds of waiting one jewel skips (the client's Define.TIME_PER_JEWEL).</summary>
		private const double SecondsPerJewel = 45;

		/// <summary>How far the client's clock may run ahead of the server's when it reports a timer as done.</summary>
		private static readonly TimeSpan ClockTolerance = TimeSpan.FromSeconds(2);

		partial void RegisterCityProducts()
		{
			products["BuyBuilding"] = BuyBuilding;
			products["UpdateBuildingPosition"] = UpdateBuildingPosition;
			products["FinishBuild"] = FinishBuild;
			products["LevelUpBuilding"] = LevelUpBuilding;
			products["StartSaleBuilding"] = StartSaleBuilding;
			products["FinishSaleBuilding"] = FinishSaleBuilding;
			products["SaleBuildingObstacle"] = SaleBuildingObstacle;
			products["SkipBuild"] = request => SkipTimer(request, 0);
			products["SkipSaleBuilding"] = request => SkipTimer(request, 3);
			products["SkipBuildingMenu"] = request => SkipTimer(request, 2);
			products["StartMultiBuildingMenu"] = StartMultiBuildingMenu;
			products["StartBuildingMenu"] = StartBuildingMenu;
			products["FinishBuildingMenu"] = FinishBuildingMenu;
		}

		// buildingState: 0 building, 1 standing idle, 2 working a menu, 3 being sold.

		/// <summary>int01 mstBuilding id: pays the price and adds the building (under construction, a decoration stands at once).</summary>
		private JObject BuyBuilding(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			JObject mst = CityMasterRow("mstBuilding", request.Int(1));
			if ((int)tblUser["level"] < (int)mst["unlockUserLevel"]) throw new RefusedException("E401", "building locked at this level");
			int type = (int)mst["type"];
			int limit = CityBuildingLimit(tblUser, type);
			if (limit >= 0 && CityTable(user, "tblBuilding").Count(b => (int)CityMasterRow("mstBuilding", (int)b["buildingId"])["type"] == type) >= limit)
			{
				throw new RefusedException("E402", "no more buildings of this type at this level");
			}
			JObject item = CityPay(user, (int)mst["buyType"], (int)mst["buyPrice"], (int)mst["needItemId"], (int)mst["needItemCount"]);
			JArray buildings = CityTable(user, "tblBuilding");
			JObject building = new JObject
			{
				["id"] = CityNextId(buildings),
				["buildingId"] = mst["id"],
				["buildingMenuId"] = 0,
				["buildingMenuValue"] = 0,
				["buildingMenuValue2"] = 0,
				["buildingState"] = (int)mst["category"] == 2 ? 1 : 0,
				["positionX"] = 0.0,
				["positionY"] = 0.0,
				["startDatetime"] = Now(),
				["insertDatetime"] = Now(),
			};
			buildings.Add(building);
			return new JObject { ["user"] = tblUser.DeepClone(), ["building"] = building.DeepClone(), ["item"] = item };
		}

		/// <summary>int01 tblBuilding id, double01/02 the new position.</summary>
		private JObject UpdateBuildingPosition(Request request)
		{
			JObject building = CityBuilding(UserOf(request), request.Int(1));
			building["positionX"] = request.Double(1) ?? 0.0;
			building["positionY"] = request.Double(2) ?? 0.0;
			return (JObject)building.DeepClone();
		}

		/// <summary>int01 tblBuilding id: a construction whose build time has passed stands.</summary>
		private JObject FinishBuild(Request request)
		{
			JObject building = CityBuilding(UserOf(request), request.Int(1));
			JObject mst = CityMasterRow("mstBuilding", (int)building["buildingId"]);
			CityCheckDone(building, 0, (int)mst["buildTime"]);
			building["buildingState"] = 1;
			return (JObject)building.DeepClone();
		}

		/// <summary>int01 tblBuilding id: pays the next level's price and starts building it.</summary>
		private JObject LevelUpBuilding(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			JObject building = CityBuilding(user, request.Int(1));
			if ((int)building["buildingState"] != 1) throw new RefusedException("E403", "the building is busy");
			JObject mst = CityMasterRow("mstBuilding", (int)building["buildingId"]);
			JObject next = Master("mstBuilding").Cast<JObject>().FirstOrDefault(m => (int)m["type"] == (int)mst["type"] && (int)m["level"] == (int)mst["level"] + 1);
			if (next == null) throw new RefusedException("E404", "the building is at its highest level");
			if ((int)tblUser["level"] < (int)next["unlockUserLevel"]) throw new RefusedException("E401", "level locked at this user level");
			JObject item = CityPay(user, (int)next["buyType"], (int)next["buyPrice"], (int)next["needItemId"], (int)next["needItemCount"]);
			building["buildingId"] = next["id"];
			building["buildingState"] = 0;
			building["startDatetime"] = Now();
			return new JObject { ["user"] = tblUser.DeepClone(), ["building"] = building.DeepClone(), ["item"] = item };
		}

		/// <summary>int01 tblBuilding id: starts selling (or clearing) a building; the money moves when it finishes.</summary>
		private JObject StartSaleBuilding(Request request)
		{
			JObject user = UserOf(request);
			JObject building = CityBuilding(user, request.Int(1));
			if ((int)building["buildingState"] != 1) throw new RefusedException("E403", "the building is busy");
			JObject mst = CityMasterRow("mstBuilding", (int)building["buildingId"]);
			if ((int)((JObject)user["tblUser"])["level"] < (int)mst["unlockUserLevel"]) throw new RefusedException("E401", "locked at this user level");
			CitySaleMoney(user, mst, false);
			building["buildingState"] = 3;
			building["startDatetime"] = Now();
			return (JObject)building.DeepClone();
		}

		/// <summary>int01 tblBuilding id: a sale whose time has passed removes the building and pays its sale price.</summary>
		private JObject FinishSaleBuilding(Request request)
		{
			JObject user = UserOf(request);
			JObject building = CityBuilding(user, request.Int(1));
			JObject mst = CityMasterRow("mstBuilding", (int)building["buildingId"]);
			CityCheckDone(building, 3, (int)mst["saleTime"]);
			CitySaleMoney(user, mst, true);
			CityRemoveBuilding(user, building);
			return CityUserMirror(request);
		}

		/// <summary>int01 tblBuilding id of an island extension (types 31-34): pays its price and clears it at once, in order.</summary>
		private JObject SaleBuildingObstacle(Request request)
		{
			JObject user = UserOf(request);
			JObject building = CityBuilding(user, request.Int(1));
			JObject mst = CityMasterRow("mstBuilding", (int)building["buildingId"]);
			int type = (int)mst["type"];
			if (type < 31 || type > 34) throw new RefusedException("E405", "not an island extension");
			if ((int)((JObject)user["tblUser"])["level"] < (int)mst["unlockUserLevel"]) throw new RefusedException("E401", "locked at this user level");
			if (type > 31 && CityTable(user, "tblBuilding").Any(b => (int)CityMasterRow("mstBuilding", (int)b["buildingId"])["type"] == type - 1))
			{
				throw new RefusedException("E406", "the previous extension comes first");
			}
			CitySaleMoney(user, mst, true);
			CityRemoveBuilding(user, building);
			return CityUserMirror(request);
		}

		/// <summary>int01 tblBuilding id in the given state: pays one jewel per 45 s left and ends the timer now.</summary>
		private JObject SkipTimer(Request request, int state)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			JObject building = CityBuilding(user, request.Int(1));
			if ((int)building["buildingState"] != state) throw new RefusedException("E407", "nothing to skip");
			double seconds = CityTimerSeconds(user, building);
			double left = Math.Max(0, ((DateTime)building["startDatetime"]).AddSeconds(seconds).Subtract(Now()).TotalSeconds);
			int jewel = (int)(left / SecondsPerJewel) + 1;
			if ((int)tblUser["jewel"] < jewel) throw new RefusedException("E408", "not enough jewels");
			tblUser["jewel"] = (int)tblUser["jewel"] - jewel;
			building["startDatetime"] = Now().AddSeconds(-seconds);
			return new JObject { ["user"] = tblUser.DeepClone(), ["building"] = building.DeepClone() };
		}

		/// <summary>
		/// int01 mstBuildingMenu id, int02 how many buildings, then that many tblBuilding ids, then the units
		/// (unitNeedCount for each building, in order): pays the menu's price for each and starts them.
		/// </summary>
		private JObject StartMultiBuildingMenu(Request request)
		{
			JObject user = UserOf(request);
			JObject menu = CityMasterRow("mstBuildingMenu", request.Int(1));
			int count = request.Int(2) ?? 0;
			if (count < 1) throw new RefusedException("E409", "no building chosen");
			int need = (int)menu["unitNeedCount"];
			List<JObject> buildings = new List<JObject>();
			for (int i = 0; i < count; i++) buildings.Add(CityIdleBuildingFor(user, request.Int(3 + i), menu));
			List<JObject> units = CityFreeUnits(user, CityInts(request, 3 + count, need * count), menu);
			CityPay(user, BuyCoin, (int)menu["price"] * count, 0, 0);
			JArray buildingList = new JArray();
			JArray unitList = new JArray();
			for (int i = 0; i < count; i++)
			{
				CityStartMenu(buildings[i], menu, 0, 0);
				buildingList.Add(buildings[i].DeepClone());
				for (int j = i * need; j < (i + 1) * need; j++)
				{
					units[j]["buildingId"] = buildings[i]["id"];
					unitList.Add(units[j].DeepClone());
				}
			}
			return new JObject { ["buildingList"] = buildingList, ["unitList"] = unitList };
		}

		/// <summary>
		/// int01 tblBuilding id, int02 mstBuildingMenu id, then the menu's units, then the menu's value (the arms to make
		/// at the blacksmith, the ability item at the dojo) and a second value: pays the price (the arms' price and
		/// materials at the blacksmith) and starts the menu. Answers the user's items whole.
		/// </summary>
		private JObject StartBuildingMenu(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			JObject menu = CityMasterRow("mstBuildingMenu", request.Int(2));
			JObject building = CityIdleBuildingFor(user, request.Int(1), menu);
			int need = (int)menu["unitNeedCount"];
			List<JObject> units = CityFreeUnits(user, CityInts(request, 3, need), menu);
			int value = request.Int(3 + need) ?? 0;
			int value2 = request.Int(4 + need) ?? 0;
			if ((int)menu["buildingType"] == 7)
			{
				JObject arms = CityMasterRow("mstArms", value);
				if ((int)tblUser["level"] < (int)arms["unlockUserLevel"]) throw new RefusedException("E401", "arms locked at this user level");
				JObject material = Master("mstItem").Cast<JObject>().FirstOrDefault(m => (int)m["int1"] == 8 && (int)m["int2"] == value);
				CityPay(user, (int)arms["buyType"], (int)arms["buyPrice"], material == null ? 0 : (int)material["id"], material == null ? 0 : (int)material["int3"]);
			}
			else
			{
				CityPay(user, BuyCoin, (int)menu["price"], 0, 0);
			}
			if ((int)menu["buildingType"] == 5 && value2 != 2)
			{
				// The ability item (a tblItem row) to be learnt leaves the free stock now; taking one off (2) gives it back at the end.
				JObject ability = CityTable(user, "tblItem").Cast<JObject>().FirstOrDefault(i => (int)i["id"] == value && (int)i["mstType"] == 6);
				if (ability == null || (int)ability["volumeCurrent"] < 1) throw new RefusedException("E402", "no free ability item");
				ability["volumeCurrent"] = (int)ability["volumeCurrent"] - 1;
			}
			CityStartMenu(building, menu, value, value2);
			JArray unitList = new JArray();
			foreach (JObject unit in units)
			{
				unit["buildingId"] = building["id"];
				unitList.Add(unit.DeepClone());
			}
			return new JObject
			{
				["user"] = tblUser.DeepClone(),
				["building"] = building.DeepClone(),
				["unitList"] = unitList,
				["itemList"] = CityTable(user, "tblItem").DeepClone(),
				["addItemList"] = new JArray(),
			};
		}

		/// <summary>
		/// int01 tblBuilding id: a menu whose time has passed gives its yield (food, coins, stress rest, wood, dungeon or
		/// fishing finds, the forged arms, the learnt ability), sends its units home and leaves the building idle.
		/// </summary>
		private JObject FinishBuildingMenu(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			JObject building = CityBuilding(user, request.Int(1));
			CityCheckDone(building, 2, CityTimerSeconds(user, building));
			JObject menu = CityMasterRow("mstBuildingMenu", (int)building["buildingMenuId"]);
			List<JObject> units = CityTable(user, "tblUnit").Cast<JObject>().Where(u => (int)u["buildingId"] == (int)building["id"]).ToList();
			JArray itemList = new JArray();
			JArray addItemList = new JArray();
			int value = (int)menu["value"];
			switch ((int)menu["buildingType"])
			{
				case 1:
					tblUser["food"] = (int)tblUser["food"] + value;
					break;
				case 3:
					tblUser["coin"] = (int)tblUser["coin"] + value;
					break;
				case 5:
					// The dojo teaches the ability item (buildingMenuValue) in the unit's first free slot, or with
					// buildingMenuValue2 2 takes it off the unit and back into the free stock.
					bool remove = (int?)building["buildingMenuValue2"] == 2;
					foreach (JObject unit in units)
					{
						string slot = new[] { "abilityId1", "abilityId2", "abilityId3" }.FirstOrDefault(s => ((int?)unit[s] ?? 0) == (remove ? (int)building["buildingMenuValue"] : 0));
						if (slot != null) unit[slot] = remove ? 0 : (int)building["buildingMenuValue"];
					}
					JObject learnt = CityTable(user, "tblItem").Cast<JObject>().FirstOrDefault(i => (int)i["id"] == (int)building["buildingMenuValue"]);
					if (remove && learnt != null)
					{
						learnt["volumeCurrent"] = (int)learnt["volumeCurrent"] + 1;
						itemList.Add(learnt.DeepClone());
					}
					break;
				case 6:
				case 9:
					foreach (JObject unit in units)
					{
						JObject[] finds = Master("mstRewardPercent").Cast<JObject>().Where(r => (int)r["group"] == (int)menu["rewardPercentGroup"]).ToArray();
						if (finds.Length > 0)
						{
							JObject find = finds[random.Next(finds.Length)];
							CityAddItem(user, (int)find["type"], (int)find["typeId"], 1, itemList, addItemList);
						}
					}
					break;
				case 7:
					CityAddItem(user, 8, (int)building["buildingMenuValue"], 1, itemList, addItemList);
					break;
				case 8:
					JObject wood = (JObject)Master("mstWood")[value - 1];
					CityAddItem(user, 2, (int)wood["itemId"], (int)wood["value"], itemList, addItemList);
					break;
			}
			JArray unitList = new JArray();
			foreach (JObject unit in units)
			{
				unit["buildingId"] = 0;
				unit["stress"] = Math.Min(100.0, Math.Max(0.0, (double)unit["stress"] + (int)menu["stress"]));
				unitList.Add(unit.DeepClone());
			}
			building["buildingState"] = 1;
			building["buildingMenuId"] = 0;
			building["buildingMenuValue"] = 0;
			building["buildingMenuValue2"] = 0;
			return new JObject
			{
				["user"] = tblUser.DeepClone(),
				["building"] = building.DeepClone(),
				["unitList"] = unitList,
				["itemList"] = itemList,
				["addItemList"] = addItemList,
			};
		}

		private const int BuyCoin = 1;
		private const int BuyJewel = 2;

		/// <summary>A user table (a list of rows), made empty when the user has none yet.</summary>
		private static JArray CityTable(JObject user, string name)
		{
			if (!(user[name] is JArray table))
			{
				table = new JArray();
				user[name] = table;
			}
			return table;
		}

		private JObject CityMasterRow(string table, int? id)
		{
			JObject row = Master(table)?.Cast<JObject>().FirstOrDefault(r => (int)r["id"] == id);
			if (row == null) throw new RefusedException("E410", "no " + table + " row " + id);
			return row;
		}

		private static int CityNextId(JArray table)
		{
			return table.Count == 0 ? 1 : table.Max(r => (int)r["id"]) + 1;
		}

		private static JObject CityBuilding(JObject user, int? id)
		{
			JObject building = CityTable(user, "tblBuilding").Cast<JObject>().FirstOrDefault(b => (int)b["id"] == id);
			if (building == null) throw new RefusedException("E411", "no such building");
			return building;
		}

		private JObject CityUserLevelRow(JObject tblUser)
		{
			return Master("mstUser").Cast<JObject>().FirstOrDefault(r => (int)r["id"] == (int)tblUser["level"]);
		}

		/// <summary>How many buildings of a type the user's level allows (mstUser columns, as the build list counts them); -1 when unlimited.</summary>
		private int CityBuildingLimit(JObject tblUser, int type)
		{
			string[] columns = { "food", "bed", "dig", "lesson", "dojo", "dungeon", "blacksmith", "wood" };
			JObject level = CityUserLevelRow(tblUser);
			if (type < 1 || type > columns.Length || level == null) return -1;
			return (int)level[columns[type - 1]];
		}

		/// <summary>Takes a price (jewels when buyType is Jewel, else coins) and needed material items; answers the item row changed.</summary>
		private JObject CityPay(JObject user, int buyType, int price, int needItemId, int needItemCount)
		{
			JObject tblUser = (JObject)user["tblUser"];
			string money = buyType == BuyJewel ? "jewel" : "coin";
			if ((int)tblUser[money] < price) throw new RefusedException("E412", "not enough " + money);
			JObject item = null;
			if (needItemId > 0 && needItemCount > 0)
			{
				item = CityTable(user, "tblItem").Cast<JObject>().FirstOrDefault(i => (int)i["mstType"] == 2 && (int)i["mstId"] == needItemId);
				if (item == null || (int)item["volumeCurrent"] < needItemCount) throw new RefusedException("E413", "not enough materials");
				item["volumeCurrent"] = (int)item["volumeCurrent"] - needItemCount;
				item["volumeMax"] = (int)item["volumeMax"] - needItemCount;
				item["updateDatetime"] = Now();
			}
			tblUser[money] = (int)tblUser[money] - price;
			return item == null ? null : (JObject)item.DeepClone();
		}

		/// <summary>Checks (or, when pay, moves) a building's sale price: a sale pays it, clearing an obstacle costs it (a negative price).</summary>
		private static void CitySaleMoney(JObject user, JObject mst, bool pay)
		{
			JObject tblUser = (JObject)user["tblUser"];
			string money = (int)mst["saleType"] == BuyJewel ? "jewel" : "coin";
			int after = (int)tblUser[money] + (int)mst["salePrice"];
			if (after < 0) throw new RefusedException("E412", "not enough " + money);
			if (pay) tblUser[money] = after;
		}

		private static void CityRemoveBuilding(JObject user, JObject building)
		{
			foreach (JObject unit in CityTable(user, "tblUnit").Cast<JObject>().Where(u => (int)u["buildingId"] == (int)building["id"])) unit["buildingId"] = 0;
			CityTable(user, "tblBuilding").Remove(building);
		}

		private JObject CityUserMirror(Request request)
		{
			JObject mirror = (JObject)request.User["tblUser"].DeepClone();
			mirror["generateId"] = request.GenerateId;
			return mirror;
		}

		/// <summary>Refuses unless the building is in the state and its timer of the given seconds has run out.</summary>
		private void CityCheckDone(JObject building, int state, double seconds)
		{
			if ((int)building["buildingState"] != state) throw new RefusedException("E407", "nothing to finish");
			if (((DateTime)building["startDatetime"]).AddSeconds(seconds) > Now() + ClockTolerance) throw new RefusedException("E414", "not finished yet");
		}

		/// <summary>The length of a building's running timer: its build time, its sale time, or its menu's time.</summary>
		private double CityTimerSeconds(JObject user, JObject building)
		{
			JObject mst = CityMasterRow("mstBuilding", (int)building["buildingId"]);
			switch ((int)building["buildingState"])
			{
				case 0: return (int)mst["buildTime"];
				case 3: return (int)mst["saleTime"];
			}
			JObject menu = CityMasterRow("mstBuildingMenu", (int)building["buildingMenuId"]);
			double seconds = (int)menu["time"];
			int abilityId = 0;
			switch ((int)mst["type"])
			{
				case 5:
					if ((int)building["buildingMenuValue2"] == 2) seconds /= 2;
					abilityId = 23;
					break;
				case 6: abilityId = 22; break;
				case 7:
					seconds = (int)CityMasterRow("mstArms", (int)building["buildingMenuValue"])["buildTime"];
					abilityId = 25;
					break;
				case 9: abilityId = 24; break;
			}
			return seconds * CityAbilityTimeRate(user, building, abilityId);
		}

		/// <summary>The time rate the units' abilities give a building (each held ability item of the id takes value % off), as the client counts.</summary>
		private double CityAbilityTimeRate(JObject user, JObject building, int abilityId)
		{
			JObject ability = abilityId == 0 ? null : Master("mstAbility")?.Cast<JObject>().FirstOrDefault(a => (int)a["id"] == abilityId);
			if (ability == null) return 1.0;
			JArray items = CityTable(user, "tblItem");
			int count = 0;
			foreach (JObject unit in CityTable(user, "tblUnit").Cast<JObject>().Where(u => (int)u["buildingId"] == (int)building["id"]))
			{
				foreach (string slot in new[] { "abilityId1", "abilityId2", "abilityId3" })
				{
					if (items.Cast<JObject>().Any(i => (int)i["id"] == ((int?)unit[slot] ?? 0) && (int)i["mstType"] == 6 && (int)i["mstId"] == abilityId)) count++;
				}
			}
			return 1.0 - count * (int)ability["value"] * 0.01;
		}

		/// <summary>An idle building of the menu's type and level.</summary>
		private JObject CityIdleBuildingFor(JObject user, int? id, JObject menu)
		{
			JObject building = CityBuilding(user, id);
			JObject mst = CityMasterRow("mstBuilding", (int)building["buildingId"]);
			if ((int)building["buildingState"] != 1) throw new RefusedException("E403", "the building is busy");
			if ((int)mst["type"] != (int)menu["buildingType"] || (int)mst["level"] < (int)menu["buildingLevel"]) throw new RefusedException("E415", "the building cannot work this menu");
			return building;
		}

		private static List<int?> CityInts(Request request, int first, int count)
		{
			List<int?> ints = new List<int?>();
			for (int i = 0; i < count; i++) ints.Add(request.Int(first + i));
			return ints;
		}

		/// <summary>The units named, each owned, free, of the menu's level and not too stressed (beds and fishing take stressed ones).</summary>
		private static List<JObject> CityFreeUnits(JObject user, List<int?> ids, JObject menu)
		{
			List<JObject> units = new List<JObject>();
			foreach (int? id in ids)
			{
				JObject unit = CityTable(user, "tblUnit").Cast<JObject>().FirstOrDefault(u => (int)u["id"] == id);
				if (unit == null || units.Contains(unit)) throw new RefusedException("E416", "a unit is missing");
				int type = (int)menu["buildingType"];
				if ((int)unit["buildingId"] != 0 || (int)unit["level"] < (int)menu["unitNeedLevel"] || ((double)unit["stress"] >= 100 && type != 2 && type != 9))
				{
					throw new RefusedException("E417", "a unit cannot work");
				}
				units.Add(unit);
			}
			return units;
		}

		private void CityStartMenu(JObject building, JObject menu, int value, int value2)
		{
			building["buildingState"] = 2;
			building["buildingMenuId"] = menu["id"];
			building["buildingMenuValue"] = value;
			building["buildingMenuValue2"] = value2;
			building["startDatetime"] = Now();
		}

		/// <summary>Adds items to the user's stack of that kind (a new row when there is none) and notes the change and the gain.</summary>
		private void CityAddItem(JObject user, int mstType, int mstId, int volume, JArray itemList, JArray addItemList)
		{
			JArray items = CityTable(user, "tblItem");
			JObject item = items.Cast<JObject>().FirstOrDefault(i => (int)i["mstType"] == mstType && (int)i["mstId"] == mstId);
			if (item == null)
			{
				item = new JObject { ["id"] = CityNextId(items), ["userId"] = 0, ["mstType"] = mstType, ["mstId"] = mstId, ["volumeCurrent"] = 0, ["volumeMax"] = 0 };
				items.Add(item);
			}
			item["volumeCurrent"] = (int)item["volumeCurrent"] + volume;
			item["volumeMax"] = (int)item["volumeMax"] + volume;
			item["updateDatetime"] = Now();
			itemList.Add(item.DeepClone());
			addItemList.Add(new JObject { ["type"] = mstType, ["id"] = mstId, ["volume"] = volume, ["beforeChangeId"] = 0 });
		}
	}
}
