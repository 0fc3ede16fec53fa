// Game server stand-in: the unit and item products (unit detail, profile icon, item box): level up with food,
// evolution with shards, class up, skill up, weapons, the profile icon, using items, combining shards into a
// unit and selling shards. Each takes its cost from the user's rows as the master rows say and answers the
// changed rows in the shape the client reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		// TblItemDto.mstType of weapons (materials are ShopTypeItem; a unit's shards have MstItemDto.int1 ShopItemCategoryShard).
		private const int UnitItemTypeWeapon = 8;

		// Shard coins paid per shard and per rarity of the unit (the sale dialog shows Define.SHARD_PRICE_PER_RARITY).
		private const int UnitShardPricePerRarity = 50;

		// The highest class (lesson step) and rarity a unit reaches.
		private const int UnitMaxLessonClass = 15;
		private const int UnitMaxRarity = 5;

		partial void RegisterUnitProducts()
		{
			products["UnitLevelUp"] = UnitLevelUp;
			products["UpdateRarity"] = UpdateRarity;
			products["UpdateClass"] = UpdateClass;
			products["SkillLevelUp"] = SkillLevelUp;
			products["UpdateArms"] = UpdateArms;
			products["UpdateUserIcon"] = UpdateUserIcon;
			products["UseItem"] = UseItem;
			products["SynthesisUnit"] = SynthesisUnit;
			products["SaleShard"] = SaleShard;
		}

		/// <summary>Feeds food to a unit (int01 tblUnit id) until it is int02 levels higher; no higher than the user's level.</summary>
		private JObject UnitLevelUp(Request request)
		{
			JObject user = UserOf(request);
			JObject unit = UnitRow(user, request.Int(1));
			int level = unit.Value<int>("level") + (request.Int(2) ?? 0);
			JArray levels = Master("mstUser");
			if (level <= unit.Value<int>("level") || level > levels.Count || level > user["tblUser"].Value<int>("level"))
			{
				throw new RefusedException("E601", "the unit cannot reach level " + level);
			}
			int exp = levels.First(r => r.Value<int>("id") == level).Value<int>("expUnit");
			UnitPay(user, "food", Math.Max(0, exp - unit.Value<int>("exp")));
			unit["level"] = level;
			unit["exp"] = exp;
			return (JObject)unit.DeepClone();
		}

		/// <summary>Raises a unit's rarity (int01 tblUnit id) with its shards and coins as mstUnitRarity says.</summary>
		private JObject UpdateRarity(Request request)
		{
			JObject user = UserOf(request);
			JObject unit = UnitRow(user, request.Int(1));
			int rarity = unit.Value<int>("rarity") + 1;
			if (rarity > UnitMaxRarity) throw new RefusedException("E602", "the unit has the highest rarity");
			JToken cost = UnitRarity(rarity);
			JObject shard = UnitShardItem(user, unit.Value<int>("unitId"));
			int need = cost.Value<int>("need");
			if (shard == null || shard.Value<int>("volumeCurrent") < need) throw new RefusedException("E603", "too few shards");
			UnitPay(user, "coin", cost.Value<int>("cost"));
			shard["volumeCurrent"] = shard.Value<int>("volumeCurrent") - need;
			unit["rarity"] = rarity;
			return UnitMenuResult(user, new[] { unit }, new[] { shard });
		}

		/// <summary>Raises a unit's class (int01 tblUnit id) once every lesson of its class is done; costs coins.</summary>
		private JObject UpdateClass(Request request)
		{
			JObject user = UserOf(request);
			JObject unit = UnitRow(user, request.Int(1));
			int lessonClass = unit.Value<int>("lessonClass");
			if (lessonClass >= UnitMaxLessonClass) throw new RefusedException("E604", "the unit has the highest class");
			if (!UnitLessonsDone(user, unit)) throw new RefusedException("E605", "the lessons of this class are not done");
			UnitPay(user, "coin", (int)((lessonClass + 1.0f) * 1000 * ((lessonClass + 1.0f) / 2)));
			unit["lessonClass"] = lessonClass + 1;
			return (JObject)unit.DeepClone();
		}

		/// <summary>Raises a unit's skill level (int01 tblUnit id) for skill level x 1000 coins; no higher than the unit's level.</summary>
		private JObject SkillLevelUp(Request request)
		{
			JObject user = UserOf(request);
			JObject unit = UnitRow(user, request.Int(1));
			int skillLevel = unit.Value<int>("skillLevel");
			if (skillLevel >= unit.Value<int>("level")) throw new RefusedException("E606", "the skill level cannot pass the unit's level");
			UnitPay(user, "coin", skillLevel * 1000);
			unit["skillLevel"] = skillLevel + 1;
			return (JObject)unit.DeepClone();
		}

		/// <summary>
		/// Equips a unit (int01 tblUnit id) with a weapon (int02 tblItem id; 0 takes the weapon off). A free copy of the
		/// weapon is used, or with int03 the weapon is taken from that unit (tblUnit id). The weapon taken off goes back.
		/// </summary>
		private JObject UpdateArms(Request request)
		{
			JObject user = UserOf(request);
			JObject unit = UnitRow(user, request.Int(1));
			int armsId = request.Int(2) ?? 0;
			List<JObject> units = new List<JObject> { unit };
			List<JObject> items = new List<JObject>();
			JObject arms = null;
			if (armsId != 0)
			{
				arms = UnitRows(user, "tblItem").FirstOrDefault(r => r.Value<int>("id") == armsId && r.Value<int>("mstType") == UnitItemTypeWeapon);
				if (arms == null) throw new RefusedException("E607", "no such weapon");
				JToken mstArms = Master("mstArms").FirstOrDefault(r => r.Value<int>("id") == arms.Value<int>("mstId"));
				if (mstArms != null && mstArms.Value<int>("unlockUnitLevel") > unit.Value<int>("level")) throw new RefusedException("E608", "the unit's level is too low for this weapon");
				int removeUnitId = request.Int(3) ?? 0;
				if (removeUnitId != 0)
				{
					JObject other = UnitRow(user, removeUnitId);
					if (other.Value<int>("armsId") != armsId) throw new RefusedException("E609", "that unit does not hold this weapon");
					other["armsId"] = 0;
					units.Add(other);
				}
				else
				{
					if (arms.Value<int>("volumeCurrent") <= 0) throw new RefusedException("E610", "no free copy of this weapon");
					arms["volumeCurrent"] = arms.Value<int>("volumeCurrent") - 1;
				}
				items.Add(arms);
			}
			int oldId = unit.Value<int>("armsId");
			if (oldId != 0)
			{
				JObject old = UnitRows(user, "tblItem").FirstOrDefault(r => r.Value<int>("id") == oldId);
				if (old != null)
				{
					old["volumeCurrent"] = old.Value<int>("volumeCurrent") + 1;
					if (!items.Contains(old)) items.Add(old);
				}
			}
			unit["armsId"] = armsId;
			return UnitMenuResult(user, units, items);
		}

		/// <summary>Sets the profile icon to one of the user's units (int01 mst unit id); answers the user.</summary>
		private JObject UpdateUserIcon(Request request)
		{
			JObject user = UserOf(request);
			int unitId = request.Int(1) ?? 0;
			if (!UnitRows(user, "tblUnit").Any(r => r.Value<int>("unitId") == unitId)) throw new RefusedException("E611", "the user has no such unit");
			user["tblUser"]["iconNum"] = unitId;
			JObject mirror = (JObject)user["tblUser"].DeepClone();
			mirror["generateId"] = request.GenerateId;
			return mirror;
		}

		/// <summary>
		/// Uses int03 of an item (int01 mstType, int02 mstId): on a unit (int04 mst unit id) it takes the item's value
		/// (mstItem int3) off the unit's stress; with no unit (-1) it gives the user the value in life.
		/// </summary>
		private JObject UseItem(Request request)
		{
			JObject user = UserOf(request);
			int count = request.Int(3) ?? 1;
			JObject item = UnitRows(user, "tblItem").FirstOrDefault(r => r.Value<int>("mstType") == request.Int(1) && r.Value<int>("mstId") == request.Int(2));
			if (count < 1 || item == null || item.Value<int>("volumeCurrent") < count) throw new RefusedException("E612", "too few of this item");
			JToken mstItem = UnitMstItem(item.Value<int>("mstId"));
			int value = mstItem.Value<int>("int3") * count;
			int unitId = request.Int(4) ?? -1;
			if (unitId > 0)
			{
				JObject unit = UnitRows(user, "tblUnit").FirstOrDefault(r => r.Value<int>("unitId") == unitId);
				if (unit == null) throw new RefusedException("E611", "the user has no such unit");
				unit["stress"] = Math.Max(0, unit.Value<double>("stress") - value);
			}
			else
			{
				user["tblUser"]["life"] = user["tblUser"].Value<int>("life") + value;
			}
			item["volumeCurrent"] = item.Value<int>("volumeCurrent") - count;
			return (JObject)item.DeepClone();
		}

		/// <summary>Combines a unit's shards (int01 mstType, int02 mstId) into the unit, for coins as mstUnitRarity says.</summary>
		private JObject SynthesisUnit(Request request)
		{
			JObject user = UserOf(request);
			JObject item = UnitRows(user, "tblItem").FirstOrDefault(r => r.Value<int>("mstType") == request.Int(1) && r.Value<int>("mstId") == request.Int(2));
			JToken mstItem = item == null ? null : UnitMstItem(item.Value<int>("mstId"));
			if (mstItem == null || mstItem.Value<int>("int1") != ShopItemCategoryShard) throw new RefusedException("E613", "not a unit's shard");
			int unitId = mstItem.Value<int>("int2");
			if (UnitRows(user, "tblUnit").Any(r => r.Value<int>("unitId") == unitId)) throw new RefusedException("E614", "the user has this unit already");
			int need = mstItem.Value<int>("int3");
			if (item.Value<int>("volumeCurrent") < need) throw new RefusedException("E603", "too few shards");
			int rare = UnitBaseOf(unitId).Value<int>("rare");
			UnitPay(user, "coin", UnitRarity(rare).Value<int>("cost"));
			item["volumeCurrent"] = item.Value<int>("volumeCurrent") - need;
			JArray tblUnit = (JArray)user["tblUnit"];
			JObject unit = new JObject
			{
				["id"] = tblUnit.Count == 0 ? 1 : tblUnit.Max(r => r.Value<int>("id")) + 1,
				["unitId"] = unitId,
				["level"] = 1,
				["exp"] = Master("mstUser").First(r => r.Value<int>("id") == 1).Value<int>("expUnit"),
				["rarity"] = rare,
				["lessonClass"] = 1,
				["skillLevel"] = 1,
				["buildingId"] = 0,
				["armsId"] = 0,
				["abilityId1"] = 0,
				["abilityId2"] = 0,
				["abilityId3"] = 0,
				["stress"] = 0,
			};
			tblUnit.Add(unit);
			return (JObject)unit.DeepClone();
		}

		/// <summary>Sells int02 of a unit's shards (int01 tblItem id) for shard coins: the unit's rarity x 50 each.</summary>
		private JObject SaleShard(Request request)
		{
			JObject user = UserOf(request);
			int count = request.Int(2) ?? 0;
			JObject item = UnitRows(user, "tblItem").FirstOrDefault(r => r.Value<int>("id") == request.Int(1));
			JToken mstItem = item == null || item.Value<int>("mstType") != ShopTypeItem ? null : UnitMstItem(item.Value<int>("mstId"));
			if (mstItem == null || mstItem.Value<int>("int1") != ShopItemCategoryShard) throw new RefusedException("E613", "not a unit's shard");
			if (count < 1 || count > item.Value<int>("volumeCurrent")) throw new RefusedException("E612", "too few of this item");
			item["volumeCurrent"] = item.Value<int>("volumeCurrent") - count;
			JObject tblUser = (JObject)user["tblUser"];
			tblUser["shardCoin"] = tblUser.Value<int>("shardCoin") + count * UnitBaseOf(mstItem.Value<int>("int2")).Value<int>("rare") * UnitShardPricePerRarity;
			return (JObject)item.DeepClone();
		}

		/// <summary>Whether every lesson of the unit's class is done (hstLesson rows finished as many times as the lesson needs).</summary>
		private bool UnitLessonsDone(JObject user, JObject unit)
		{
			int lessonClass = unit.Value<int>("lessonClass");
			int pattern = UnitBaseOf(unit.Value<int>("unitId")).Value<int>("classPatternId");
			List<JObject> done = UnitRows(user, "hstLesson").Where(r => r.Value<int>("unitId") == unit.Value<int>("id") && r.Value<int>("lessonStep") == lessonClass && r.Value<int>("finish") == 1).ToList();
			int freeIdx = 0;
			foreach (JToken row in Master("mstLessonClass").Where(r => r.Value<int>("pattern") == pattern && r.Value<int>("step") == lessonClass))
			{
				int lessonId = row.Value<int>("lessonId");
				List<JObject> count;
				if (lessonId > 1)
				{
					count = done.Where(r => r.Value<int>("freeFlag") == 0 && r.Value<int>("lessonId") == lessonId).ToList();
				}
				else
				{
					// A free slot: the lesson chosen for the idx-th free slot, done as often as it needs.
					int idx = freeIdx++;
					count = done.Where(r => r.Value<int>("freeFlag") == 1 && r.Value<int>("idx") == idx).ToList();
					if (count.Count == 0) return false;
					lessonId = count[0].Value<int>("lessonId");
				}
				JToken lesson = Master("mstLesson").FirstOrDefault(r => r.Value<int>("id") == lessonId);
				if (lesson == null || count.Count < lesson.Value<int>("needCount")) return false;
			}
			return true;
		}

		/// <summary>The FinishBuildingMenuResult shape: the user and the changed units and items.</summary>
		private static JObject UnitMenuResult(JObject user, IEnumerable<JObject> units, IEnumerable<JObject> items)
		{
			return new JObject
			{
				["user"] = user["tblUser"].DeepClone(),
				["unitList"] = new JArray(units.Select(u => u.DeepClone())),
				["itemList"] = new JArray(items.Select(i => i.DeepClone())),
				["addItemList"] = new JArray(),
			};
		}

		/// <summary>Takes an amount of a currency of the user (coin, food, ...); too little is refused.</summary>
		private static void UnitPay(JObject user, string currency, int amount)
		{
			JObject tblUser = (JObject)user["tblUser"];
			if (tblUser.Value<int>(currency) < amount) throw new RefusedException("E600", "not enough " + currency);
			tblUser[currency] = tblUser.Value<int>(currency) - amount;
		}

		private static IEnumerable<JObject> UnitRows(JObject user, string table)
		{
			return user[table] is JArray rows ? rows.OfType<JObject>() : Enumerable.Empty<JObject>();
		}

		private static JObject UnitRow(JObject user, int? id)
		{
			JObject unit = UnitRows(user, "tblUnit").FirstOrDefault(r => r.Value<int>("id") == id);
			if (unit == null) throw new RefusedException("E611", "the user has no such unit");
			return unit;
		}

		/// <summary>The user's shards of a unit: the tblItem row of the mstItem whose int1 is Unit and int2 the unit.</summary>
		private JObject UnitShardItem(JObject user, int unitId)
		{
			JToken mstItem = Master("mstItem").FirstOrDefault(r => r.Value<int>("int1") == ShopItemCategoryShard && r.Value<int>("int2") == unitId);
			return mstItem == null ? null : UnitRows(user, "tblItem").FirstOrDefault(r => r.Value<int>("mstType") == ShopTypeItem && r.Value<int>("mstId") == mstItem.Value<int>("id"));
		}

		private JToken UnitMstItem(int id)
		{
			JToken row = Master("mstItem").FirstOrDefault(r => r.Value<int>("id") == id);
			if (row == null) throw new RefusedException("E615", "no such item");
			return row;
		}

		private JToken UnitBaseOf(int unitId)
		{
			JToken mstUnit = Master("mstUnit").First(r => r.Value<int>("id") == unitId);
			return Master("mstUnitBase").First(r => r.Value<int>("id") == mstUnit.Value<int>("unitBaseId"));
		}

		/// <summary>The shards and coins to reach a rarity (the client's Define.UNIT_RARITY, one row per rarity).</summary>
		private JToken UnitRarity(int rarity)
		{
			return Master("mstUnitRarity").First(r => r.Value<int>("id") == rarity);
		}
	}
}
