// Game server stand-in: the shop (tabs, timed lineups, buying with game currency, the jewel credit of a real-money
// purchase that the purchase check server stand-in hands on), summons, login rewards, achievements and the present box.
// Each works on the user's tblUser / tblItem / tblUnit rows and on its own tables (tblShop, tblSummon, tblRewardLogin,
// tblAchieve, tblPresentBox, made when first needed), taking prices, pools and rewards from the master rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		// Item ids that stand for the user's money rather than for an item row (the client's shop and reward dialogs).
		private const int ShopItemCoin = 1;
		private const int ShopItemFood = 2;
		private const int ShopItemJewel = 252;

		// ItemAddData.type / TblItemDto.mstType: items and units; mstItem.int1 of a unit's shards, whose int2 is the unit.
		private const int ShopTypeItem = 2;
		private const int ShopTypeUnit = 3;
		private const int ShopItemCategoryShard = 3;

		// The summon ticket (SilverId.CallTicket) paid for summons whose buyType is 1; buyType 2 pays jewels.
		private const int ShopSummonTicket = 3;

		// Shards given for a summoned unit the user has already.
		private const int ShopShardsPerDuplicate = 10;

		// BuyItem's answer when the item has left the shop's lineup (the client shows "the shop was updated").
		private const int ShopLineupChanged = -1000;

		// The money field of tblUser per BuyType (Genkin 0 is real money: bought through the purchase check server).
		private static readonly string[] ShopMoney = { null, "coin", "jewel", "survivalCoin", "pvpCoin", "shardCoin" };

		// mstRewardLogin.type (RewardLoginProgressDto.RewardLoginType) and mstAchieve.type (AchieveType).
		private const int LoginLimit = 0;
		private const int LoginStamp = 1;
		private const int LoginStartDash = 2;
		private const int AchieveDaily = 0;
		private const int AchieveWeekly = 2;

		// Order ids the purchase check server has credited (a receipt counts once).
		private readonly HashSet<string> creditedOrders = new HashSet<string>();

		partial void RegisterShopProducts()
		{
			products["LoadMstShop"] = request => new JObject { ["list"] = ShopMasterTabs() };
			products["LoadShop"] = LoadShop;
			products["BuyItem"] = BuyItem;
			products["DoSummon"] = request => Summon(UserOf(request), request.Int(1) ?? 0, false);
			products["DoTutorialSummon"] = request => Summon(UserOf(request), ShopTutorialGacha(), true);
			products["RewardLoginStamp"] = RewardLoginStamp;
			products["RewardLoginStartDash"] = RewardLoginStartDash;
			products["RewardLoginLimit"] = RewardLoginLimit;
			products["LoadAchieve"] = LoadAchieve;
			products["GetAchieve"] = GetAchieve;
			products["LoadPresentBox"] = request => ShopPresentAnswer(UserOf(request), new ShopGain());
			products["GetPresentBox"] = GetPresentBox;
			products["GetPresentCount"] = request => new JObject { ["count"] = ShopTable(UserOf(request), "tblPresentBox").Count };
		}

		// ---- Shop ----

		/// <summary>The mstShop rows in tab order (index = shopId - 1): which tabs change their lineup and every how many hours.</summary>
		private JArray ShopMasterTabs()
		{
			return new JArray(ShopMaster("mstShop").Cast<JObject>().OrderBy(r => (int)r["id"]).Select(r => r.DeepClone()));
		}

		/// <summary>
		/// int01 shopId: the tab's items (ShopJo) with what the user bought of each today. A tab whose mstShop row has
		/// updateFlag 1 shows one item per sortId, taking turns every updateSpan hours; timeLimit is the seconds until the
		/// next change (-1 when the tab never changes).
		/// </summary>
		private JObject LoadShop(Request request)
		{
			JObject user = UserOf(request);
			int shopId = request.Int(1) ?? 0;
			int timeLimit;
			List<JObject> lineup = ShopLineup(shopId, out timeLimit);
			return new JObject
			{
				["timeLimit"] = timeLimit,
				["shopDtoList"] = new JArray(lineup.Select(row => ShopDto(user, row))),
			};
		}

		private List<JObject> ShopLineup(int shopId, out int timeLimit)
		{
			List<JObject> rows = ShopMaster("mstShopItem").Cast<JObject>().Where(r => (int)r["shopId"] == shopId).OrderBy(r => (int)r["id"]).ToList();
			JObject tab = ShopMaster("mstShop").Cast<JObject>().FirstOrDefault(r => (int)r["id"] == shopId);
			timeLimit = -1;
			if (tab == null || (int)tab["updateFlag"] != 1 || (int)tab["updateSpan"] <= 0) return rows;
			double hours = (Now() - new DateTime(2000, 1, 1)).TotalHours;
			int span = (int)tab["updateSpan"];
			long period = (long)Math.Floor(hours / span);
			timeLimit = (int)Math.Ceiling(((period + 1) * span - hours) * 3600);
			return rows.GroupBy(r => (int)r["sortId"]).OrderBy(g => g.Key).Select(g => g.ElementAt((int)(period % g.Count()))).ToList();
		}

		/// <summary>A shop row as ShopDto: the master row and getCount, what the user bought of it today.</summary>
		private JObject ShopDto(JObject user, JObject row)
		{
			JObject dto = (JObject)row.DeepClone();
			JObject bought = ShopBought(user, (int)row["id"]);
			dto["getCount"] = bought == null ? 0 : (int)bought["getCount"];
			return dto;
		}

		/// <summary>The user's tblShop row of a shop item if bought today (yesterday's counts start again at 0).</summary>
		private JObject ShopBought(JObject user, int shopDtoId)
		{
			JObject bought = ShopTable(user, "tblShop").Cast<JObject>().FirstOrDefault(r => (int)r["shopDtoId"] == shopDtoId);
			if (bought != null && ((DateTime)bought["updateDatetime"]).Date < Now().Date) bought["getCount"] = 0;
			return bought;
		}

		/// <summary>
		/// int01 the shop item's id: pays its price in the tab's game currency and gives buyCount of the item (coins and
		/// food go to the user's row, other items to tblItem). Answers UserShopJo: the day's buy count, the shop item and
		/// the item row; an item no longer in the lineup answers dailyBuyCount -1000 and takes nothing.
		/// </summary>
		private JObject BuyItem(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			JObject row = ShopMaster("mstShopItem").Cast<JObject>().FirstOrDefault(r => (int)r["id"] == request.Int(1));
			if (row == null) throw new RefusedException("E701", "no such shop item");
			int timeLimit;
			if (!ShopLineup((int)row["shopId"], out timeLimit).Contains(row))
			{
				return new JObject { ["dailyBuyCount"] = ShopLineupChanged, ["shop"] = ShopDto(user, row) };
			}
			int buyType = (int)row["buyType"];
			if (buyType <= 0 || buyType >= ShopMoney.Length) throw new RefusedException("E702", "bought with real money through the purchase server");
			if ((int)tblUser["level"] < (int)row["unlockUserLevel"]) throw new RefusedException("E703", "locked at this user level");
			JObject bought = ShopBought(user, (int)row["id"]);
			int getCount = bought == null ? 0 : (int)bought["getCount"];
			if ((int)row["dailyLimit"] > 0 && getCount >= (int)row["dailyLimit"]) throw new RefusedException("E704", "sold out today");
			string money = ShopMoney[buyType];
			if ((int)tblUser[money] < (int)row["buyPrice"]) throw new RefusedException("E705", "not enough " + money);
			tblUser[money] = (int)tblUser[money] - (int)row["buyPrice"];
			ShopGain gain = new ShopGain();
			ShopGive(user, ShopTypeItem, (int)row["itemId"], (int)row["buyCount"], gain);
			if (bought == null)
			{
				bought = new JObject { ["shopDtoId"] = row["id"] };
				ShopTable(user, "tblShop").Add(bought);
			}
			bought["getCount"] = getCount + 1;
			bought["updateDatetime"] = Now();
			AchieveCount(user, "buy", 1);
			return new JObject
			{
				["dailyBuyCount"] = getCount + 1,
				["shop"] = ShopDto(user, row),
				["item"] = gain.Items.Count > 0 ? gain.Items[0].DeepClone() : null,
			};
		}

		/// <summary>
		/// The purchase check server's credit of a paid receipt: the jewels of the product (the jewel tab's row with that
		/// productId) go to the user. False for an unknown user or product, or an order already credited.
		/// </summary>
		public bool CreditPurchase(string generateId, string productId, string orderId)
		{
			lock (this)
			{
				JObject row = ShopMaster("mstShopItem").Cast<JObject>().FirstOrDefault(r => (string)r["productId"] == productId);
				if (generateId == null || !users.TryGetValue(generateId, out JObject user) || row == null || string.IsNullOrEmpty(orderId) || !creditedOrders.Add(orderId))
				{
					return false;
				}
				JObject tblUser = (JObject)user["tblUser"];
				tblUser["jewel"] = (int)tblUser["jewel"] + (int)row["buyCount"];
				return true;
			}
		}

		// ---- Summon ----

		/// <summary>The mstRewardWeight row of the tutorial's first summon.</summary>
		private int ShopTutorialGacha()
		{
			JObject row = ShopMaster("mstRewardWeight").Cast<JObject>().FirstOrDefault(r => (string)r["use"] == "tutorial");
			if (row == null) throw new RefusedException("E710", "no tutorial summon");
			return (int)row["id"];
		}

		/// <summary>
		/// Summons with an mstRewardWeight row (ResultSummon): pays buyPrice (buyType 1 summon tickets, 2 jewels), then draws
		/// `count` times from the mstRewardWeightData rows of its `pool` (else its own id) by their `weight` (a pick-up row adds
		/// the units of the running mstRewardWeightPickUp rows). A row with freeDays (the bonus summon) can be used once that
		/// many days have passed since the user's gachaDatetime, which it then sets; a row whose `use` is "once" or
		/// "tutorial" (DoTutorialSummon's) can be used once only.
		/// A new unit joins tblUnit; a unit the user has already comes as its shards (beforeChangeId is the unit).
		/// </summary>
		private JObject Summon(JObject user, int gachaId, bool tutorial)
		{
			JObject tblUser = (JObject)user["tblUser"];
			JObject gacha = ShopMaster("mstRewardWeight").Cast<JObject>().FirstOrDefault(r => (int)r["id"] == gachaId);
			if (gacha == null || (tutorial != ((string)gacha["use"] == "tutorial"))) throw new RefusedException("E711", "no such summon");
			JObject counts = user["tblSummon"] as JObject ?? (JObject)(user["tblSummon"] = new JObject());
			int done = (int?)counts[gachaId.ToString()] ?? 0;
			int freeDays = (int?)gacha["freeDays"] ?? -1;
			if (((string)gacha["use"] == "tutorial" || (string)gacha["use"] == "once") && done > 0) throw new RefusedException("E712", "this summon can be used once");
			if (freeDays >= 0)
			{
				if (((DateTime)tblUser["gachaDatetime"]).AddDays(freeDays) > Now()) throw new RefusedException("E713", "the bonus summon is not ready");
				tblUser["gachaDatetime"] = Now();
			}
			ShopGain gain = new ShopGain();
			int price = (int)gacha["buyPrice"];
			if ((int)gacha["buyType"] == 1)
			{
				JObject ticket = ShopItemRow(user, ShopTypeItem, ShopSummonTicket);
				if (ticket == null || (int)ticket["volumeCurrent"] < price) throw new RefusedException("E714", "not enough summon tickets");
				ticket["volumeCurrent"] = (int)ticket["volumeCurrent"] - price;
				ticket["updateDatetime"] = Now();
				gain.Items.Add(ticket.DeepClone());
			}
			else
			{
				if ((int)tblUser["jewel"] < price) throw new RefusedException("E715", "not enough jewel");
				tblUser["jewel"] = (int)tblUser["jewel"] - price;
			}
			int poolId = (int?)gacha["pool"] ?? gachaId;
			List<JObject> pool = ShopMaster("mstRewardWeightData").Cast<JObject>().Where(r => (int)r["rewardWeightId"] == poolId).ToList();
			if ((string)gacha["use"] == "pickUp")
			{
				foreach (JObject pickUp in ShopMaster("mstRewardWeightPickUp").Cast<JObject>().Where(r => (DateTime)r["startDatetime"] <= Now() && (DateTime)r["endDatetime"] >= Now()))
				{
					pool.Add(new JObject { ["type"] = pickUp["mstType"], ["typeId"] = pickUp["mstId"], ["volume"] = 1, ["weight"] = pickUp["weight"] });
				}
			}
			int total = pool.Sum(r => (int)r["weight"]);
			if (total <= 0) throw new RefusedException("E716", "nothing to summon");
			for (int i = 0, count = (int?)gacha["count"] ?? 1; i < count; i++)
			{
				int pick = random.Next(total);
				JObject drawn = pool.First(r => (pick -= (int)r["weight"]) < 0);
				ShopGive(user, (int)drawn["type"], (int)drawn["typeId"], (int?)drawn["volume"] ?? 1, gain);
			}
			counts[gachaId.ToString()] = done + 1;
			AchieveCount(user, "summon", 1);
			return new JObject { ["tblUnit"] = gain.Units, ["tblItem"] = gain.Items, ["itemAdd"] = gain.Adds };
		}

		// ---- Login rewards ----

		/// <summary>
		/// The stamp card (mstRewardLogin rows of type 1, one per day, starting again after the last): int01 1 takes
		/// today's stamp and its rewards (once a day), 0 only looks. Answers RewardLoginJo: get 1 while today's stamp is
		/// waiting, total the day the card has reached, progress the card's days (get 1 stamped, now 1 today's).
		/// </summary>
		private JObject RewardLoginStamp(Request request)
		{
			JObject user = UserOf(request);
			JObject state = ShopState(user, "tblRewardLogin");
			List<JObject> card = ShopLoginRows(LoginStamp);
			if (card.Count == 0) throw new RefusedException("E720", "no stamp card");
			bool waiting = ShopBeforeToday(state["stampDatetime"]);
			ShopGain gain = new ShopGain();
			if (request.Int(1) == 1)
			{
				if (!waiting) throw new RefusedException("E721", "today's stamp is taken");
				state["stampCount"] = ((int?)state["stampCount"] ?? 0) + 1;
				state["stampDatetime"] = Now();
				waiting = false;
				ShopGiveLoginReward(user, card[((int)state["stampCount"] - 1) % card.Count], gain);
				AchieveCount(user, "stamp", 1);
			}
			int today = ((int?)state["stampCount"] ?? 0) + (waiting ? 1 : 0);
			int day = (today - 1) % card.Count + 1;
			JArray progress = new JArray(card.Select(row => ShopLoginProgress(row, (int)row["day"] < day || (int)row["day"] == day && !waiting, (int)row["day"] == day)));
			return ShopLoginAnswer(waiting ? 1 : 0, today, progress, gain);
		}

		/// <summary>
		/// The beginner's login bonus (mstRewardLogin rows of type 2, day 1 to the last): the first call of each new day
		/// reaches the next day and gives its rewards (int01 is not needed: the client only looks). get 1 when a day was
		/// reached by this call; progress marks the days received (get 1) and the day reached today (now 1).
		/// </summary>
		private JObject RewardLoginStartDash(Request request)
		{
			JObject user = UserOf(request);
			JObject state = ShopState(user, "tblRewardLogin");
			List<JObject> days = ShopLoginRows(LoginStartDash);
			int reached = (int?)state["startDashCount"] ?? 0;
			ShopGain gain = new ShopGain();
			int get = 0;
			if (reached < days.Count && ShopBeforeToday(state["startDashDatetime"]))
			{
				reached++;
				state["startDashCount"] = reached;
				state["startDashDatetime"] = Now();
				ShopGiveLoginReward(user, days[reached - 1], gain);
				get = 1;
			}
			bool today = !ShopBeforeToday(state["startDashDatetime"]);
			JArray progress = new JArray(days.Select(row => ShopLoginProgress(row, (int)row["day"] <= reached, today && (int)row["day"] == reached)));
			return ShopLoginAnswer(get, reached, progress, gain);
		}

		/// <summary>
		/// Limited-time login rewards (mstRewardLogin rows of type 0 running now): the first call of a day sends each
		/// running row's rewards to the present box. limitGet is the number of presents sent.
		/// </summary>
		private JObject RewardLoginLimit(Request request)
		{
			JObject user = UserOf(request);
			JObject state = ShopState(user, "tblRewardLogin");
			List<JObject> running = ShopLoginRows(LoginLimit).Where(r => (DateTime)r["startDatetime"] <= Now() && (DateTime)r["endDatetime"] >= Now()).ToList();
			int sent = 0;
			if (ShopBeforeToday(state["limitDatetime"]))
			{
				state["limitDatetime"] = Now();
				foreach (JObject row in running)
				{
					string item = string.Join(";", ShopLoginRewards(row).Select(r => r["mstType"] + "_" + r["mstId"] + "_" + r["volume"]));
					ShopSendPresent(user, (int)row["imageId"], (string)row["name"], (string)row["description"], item);
					sent++;
				}
			}
			JObject answer = ShopLoginAnswer(0, 0, new JArray(running.Select(row => ShopLoginProgress(row, sent > 0, true))), new ShopGain());
			answer["limitGet"] = sent;
			return answer;
		}

		private List<JObject> ShopLoginRows(int type)
		{
			return ShopMaster("mstRewardLogin").Cast<JObject>().Where(r => (int)r["type"] == type).OrderBy(r => (int)r["day"]).ToList();
		}

		private IEnumerable<JObject> ShopLoginRewards(JObject row)
		{
			return ShopMaster("mstRewardLoginData").Cast<JObject>().Where(r => (int)r["loginRewardId"] == (int)row["id"]);
		}

		private void ShopGiveLoginReward(JObject user, JObject row, ShopGain gain)
		{
			foreach (JObject reward in ShopLoginRewards(row)) ShopGive(user, (int)reward["mstType"], (int)reward["mstId"], (int)reward["volume"], gain);
		}

		private JObject ShopLoginProgress(JObject row, bool got, bool now)
		{
			JObject progress = new JObject
			{
				["now"] = now ? 1 : 0,
				["get"] = got ? 1 : 0,
				["mstRewardLoginId"] = row["id"],
				["type"] = row["type"],
				["day"] = row["day"],
				["count"] = row["day"],
				["imageId"] = row["imageId"],
				["name"] = row["name"],
				["description"] = row["description"],
				["mstRewardLoginDataDtoList"] = new JArray(ShopLoginRewards(row).Select(r => r.DeepClone())),
			};
			if (row["startDatetime"] != null) progress["startDatetime"] = row["startDatetime"];
			if (row["endDatetime"] != null) progress["endDatetime"] = row["endDatetime"];
			return progress;
		}

		private static JObject ShopLoginAnswer(int get, int total, JArray progress, ShopGain gain)
		{
			return new JObject { ["get"] = get, ["total"] = total, ["progress"] = progress, ["itemAddDataList"] = gain.Adds, ["tblItemList"] = gain.Items };
		}

		// ---- Achievements ----

		/// <summary>The user's achievements (AchieveJo): progress, get (0 not reached, 1 reached, 2 received), rewards; timeLimit is the seconds to the daily change.</summary>
		private JObject LoadAchieve(Request request)
		{
			JObject user = UserOf(request);
			JObject answer = ShopAchieveAnswer(user, new ShopGain());
			user["tblUser"]["achieveDialogFlag"] = 0;
			return answer;
		}

		/// <summary>int01 the achievement's tblId: gives the rewards of a reached achievement once.</summary>
		private JObject GetAchieve(Request request)
		{
			JObject user = UserOf(request);
			JObject row = AchieveRows(user).FirstOrDefault(r => (int)r["tblId"] == request.Int(1));
			if (row == null) throw new RefusedException("E730", "no such achievement");
			if ((int)row["get"] != 1) throw new RefusedException("E731", (int)row["get"] == 2 ? "already received" : "not reached yet");
			row["get"] = 2;
			ShopGain gain = new ShopGain();
			foreach (JObject reward in ShopMaster("mstRewardAchieveData").Cast<JObject>().Where(r => (int)r["achieveId"] == (int)row["mstId"]))
			{
				ShopGive(user, (int)reward["mstType"], (int)reward["mstId"], (int)reward["volume"], gain);
			}
			return ShopAchieveAnswer(user, gain);
		}

		/// <summary>
		/// The user's tblAchieve rows, one per mstAchieve row; daily rows start again each day and weekly rows each Monday.
		/// What a row counts (mstAchieve `count`): "level" and "unit" are read from the user's rows, others ("summon",
		/// "buy", "stamp") are added by the products that do them.
		/// </summary>
		private List<JObject> AchieveRows(JObject user)
		{
			JArray rows = ShopTable(user, "tblAchieve");
			DateTime today = Now().Date;
			DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
			foreach (JObject mst in ShopMaster("mstAchieve").Cast<JObject>())
			{
				JObject row = rows.Cast<JObject>().FirstOrDefault(r => (int)r["mstId"] == (int)mst["id"]);
				if (row == null)
				{
					row = new JObject { ["tblId"] = rows.Count + 1, ["mstId"] = mst["id"], ["progress"] = 0, ["get"] = 0, ["updateDatetime"] = Now() };
					rows.Add(row);
				}
				DateTime updated = (DateTime)row["updateDatetime"];
				int type = (int)mst["type"];
				if (type == AchieveDaily && updated.Date < today || type == AchieveWeekly && updated < monday)
				{
					row["progress"] = 0;
					row["get"] = 0;
					row["updateDatetime"] = Now();
				}
				switch ((string)mst["count"])
				{
					case "level": row["progress"] = user["tblUser"]["level"]; break;
					case "unit": row["progress"] = ShopTable(user, "tblUnit").Count; break;
				}
				if ((int)row["get"] == 0 && (int)row["progress"] >= (int)mst["needCount"]) row["get"] = 1;
			}
			user["tblUser"]["achieveFlag"] = rows.Cast<JObject>().Any(r => (int)r["get"] == 1) ? 1 : 0;
			return rows.Cast<JObject>().ToList();
		}

		/// <summary>Adds n to the progress of the achievements counting what.</summary>
		private void AchieveCount(JObject user, string what, int n)
		{
			List<JObject> rows = AchieveRows(user);
			foreach (JObject mst in ShopMaster("mstAchieve").Cast<JObject>().Where(r => (string)r["count"] == what))
			{
				JObject row = rows.First(r => (int)r["mstId"] == (int)mst["id"]);
				row["progress"] = (int)row["progress"] + n;
				row["updateDatetime"] = Now();
			}
			AchieveRows(user);
			user["tblUser"]["achieveDialogFlag"] = 1;
		}

		private JObject ShopAchieveAnswer(JObject user, ShopGain gain)
		{
			List<JObject> rows = AchieveRows(user);
			JArray list = new JArray();
			foreach (JObject mst in ShopMaster("mstAchieve").Cast<JObject>())
			{
				JObject row = rows.First(r => (int)r["mstId"] == (int)mst["id"]);
				JObject dto = new JObject
				{
					["mstId"] = mst["id"],
					["type"] = mst["type"],
					["imageName"] = mst["imageName"],
					["name"] = mst["name"],
					["description"] = mst["description"],
					["categoryId"] = mst["categoryId"],
					["categoryNo"] = mst["categoryNo"],
					["needCount"] = mst["needCount"],
					["tblId"] = row["tblId"],
					["progress"] = row["progress"],
					["get"] = row["get"],
					["updateDatetime"] = row["updateDatetime"],
					["mstRewardAchieveDataList"] = new JArray(ShopMaster("mstRewardAchieveData").Cast<JObject>().Where(r => (int)r["achieveId"] == (int)mst["id"]).Select(r => r.DeepClone())),
				};
				list.Add(dto);
			}
			return new JObject
			{
				["achieveDtoList"] = list,
				["tblItemList"] = gain.Items,
				["itemAddDataList"] = gain.Adds,
				["timeLimit"] = (int)Math.Ceiling((Now().Date.AddDays(1) - Now()).TotalSeconds),
			};
		}

		// ---- Present box ----

		/// <summary>int01 the present's id: gives its items ("type_id_volume;...") and takes it out of the box.</summary>
		private JObject GetPresentBox(Request request)
		{
			JObject user = UserOf(request);
			JArray box = ShopTable(user, "tblPresentBox");
			JObject present = box.Cast<JObject>().FirstOrDefault(r => (int)r["id"] == request.Int(1));
			if (present == null) throw new RefusedException("E740", "no such present");
			ShopGain gain = new ShopGain();
			foreach (string item in ((string)present["item"]).Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] part = item.Split('_');
				ShopGive(user, int.Parse(part[0]), int.Parse(part[1]), int.Parse(part[2]), gain);
			}
			box.Remove(present);
			return ShopPresentAnswer(user, gain);
		}

		/// <summary>Puts a present in the user's box (newest first when listed).</summary>
		private void ShopSendPresent(JObject user, int type, string title, string description, string item)
		{
			JArray box = ShopTable(user, "tblPresentBox");
			int id = Math.Max(box.Cast<JObject>().Select(r => (int)r["id"]).DefaultIfEmpty(0).Max(), (int?)user["presentBoxLastId"] ?? 0) + 1;
			user["presentBoxLastId"] = id;
			box.Add(new JObject { ["id"] = id, ["type"] = type, ["title"] = title, ["description"] = description, ["item"] = item, ["insertDatetime"] = Now() });
		}

		private JObject ShopPresentAnswer(JObject user, ShopGain gain)
		{
			return new JObject
			{
				["tblPresentBoxList"] = new JArray(ShopTable(user, "tblPresentBox").Cast<JObject>().OrderByDescending(r => (int)r["id"]).Select(r => r.DeepClone())),
				["tblItemList"] = gain.Items,
				["itemAddDataList"] = gain.Adds,
			};
		}

		// ---- Giving ----

		/// <summary>What a product gave: new units, the item rows changed (as they are now) and the gains (ItemAddData).</summary>
		private sealed class ShopGain
		{
			public readonly JArray Units = new JArray();
			public readonly JArray Items = new JArray();
			public readonly JArray Adds = new JArray();
		}

		/// <summary>
		/// Gives volume of a thing (ItemAddData type and id): coins, food and jewels to the user's row, items to tblItem,
		/// a unit to tblUnit, or its shards when the user has it already.
		/// </summary>
		private void ShopGive(JObject user, int type, int id, int volume, ShopGain gain)
		{
			JObject tblUser = (JObject)user["tblUser"];
			int beforeChangeId = 0;
			if (type == ShopTypeUnit)
			{
				JArray units = ShopTable(user, "tblUnit");
				if (!units.Cast<JObject>().Any(u => (int)u["unitId"] == id))
				{
					JObject mstUnit = ShopMaster("mstUnit").Cast<JObject>().First(r => (int)r["id"] == id);
					JObject unitBase = ShopMaster("mstUnitBase").Cast<JObject>().First(r => (int)r["id"] == (int)mstUnit["unitBaseId"]);
					JObject unit = new JObject
					{
						["id"] = units.Count == 0 ? 1 : units.Max(r => (int)r["id"]) + 1,
						["unitId"] = id,
						["level"] = 1,
						["exp"] = ShopMaster("mstUser").First(r => (int)r["id"] == 1)["expUnit"],
						["rarity"] = unitBase["rare"],
						["lessonClass"] = 1,
						["skillLevel"] = 1,
						["buildingId"] = 0,
						["armsId"] = 0,
						["abilityId1"] = 0,
						["abilityId2"] = 0,
						["abilityId3"] = 0,
						["stress"] = 0,
					};
					units.Add(unit);
					gain.Units.Add(unit.DeepClone());
					gain.Adds.Add(new JObject { ["type"] = type, ["id"] = id, ["volume"] = 1, ["beforeChangeId"] = 0 });
					return;
				}
				JObject shard = ShopMaster("mstItem").Cast<JObject>().FirstOrDefault(r => (int)r["int1"] == ShopItemCategoryShard && (int)r["int2"] == id);
				if (shard == null) throw new RefusedException("E750", "no shards of unit " + id);
				beforeChangeId = id;
				type = ShopTypeItem;
				id = (int)shard["id"];
				volume = ShopShardsPerDuplicate;
			}
			string money = type != ShopTypeItem ? null : id == ShopItemCoin ? "coin" : id == ShopItemFood ? "food" : id == ShopItemJewel ? "jewel" : null;
			if (money != null)
			{
				tblUser[money] = (int)tblUser[money] + volume;
			}
			else
			{
				JArray items = ShopTable(user, "tblItem");
				JObject item = ShopItemRow(user, type, id);
				if (item == null)
				{
					item = new JObject { ["id"] = items.Count == 0 ? 1 : items.Max(r => (int)r["id"]) + 1, ["userId"] = 0, ["mstType"] = type, ["mstId"] = id, ["volumeCurrent"] = 0, ["volumeMax"] = 0 };
					items.Add(item);
				}
				item["volumeCurrent"] = (int)item["volumeCurrent"] + volume;
				if (volume > 0) item["volumeMax"] = (int)item["volumeMax"] + volume;
				item["updateDatetime"] = Now();
				JToken listed = gain.Items.FirstOrDefault(r => (int)r["id"] == (int)item["id"]);
				if (listed != null) gain.Items.Remove(listed);
				gain.Items.Add(item.DeepClone());
			}
			gain.Adds.Add(new JObject { ["type"] = type, ["id"] = id, ["volume"] = volume, ["beforeChangeId"] = beforeChangeId });
		}

		private static JObject ShopItemRow(JObject user, int type, int id)
		{
			return ShopTable(user, "tblItem").Cast<JObject>().FirstOrDefault(r => (int)r["mstType"] == type && (int)r["mstId"] == id);
		}

		// ---- Tables ----

		/// <summary>A master table, empty when the data file has none.</summary>
		private JArray ShopMaster(string name)
		{
			return Master(name) ?? new JArray();
		}

		/// <summary>A user table (a list of rows), made empty when the user has none yet.</summary>
		private static JArray ShopTable(JObject user, string name)
		{
			if (!(user[name] is JArray table))
			{
				table = new JArray();
				user[name] = table;
			}
			return table;
		}

		/// <summary>A user's single-row table (dates and counters), made empty when the user has none yet.</summary>
		private static JObject ShopState(JObject user, string name)
		{
			if (!(user[name] is JObject state))
			{
				state = new JObject();
				user[name] = state;
			}
			return state;
		}

		/// <summary>Whether a stored date is missing or on a day before today.</summary>
		private bool ShopBeforeToday(JToken datetime)
		{
			return datetime == null || datetime.Type == JTokenType.Null || ((DateTime)datetime).Date < Now().Date;
		}
	}
}
