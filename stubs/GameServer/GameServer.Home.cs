// Game server stand-in: the home's products: lessons at the training center (single, free, bulk, skipped with
// lesson books), orders (requests: list, shortcut with jewels, a group's reward), notices, the user's name and
// language, buying life with jewels and the review request (rating) with its thank-you present. Each works on the
// user's rows (tblUser, tblBuilding, tblUnit, tblItem, hstLesson, tblOrder, tblNotice, tblRating, tblPresentBox)
// and takes its prices and rules from the master rows (mstBuildingMenu, mstLesson*, mstItem, mstOrder, mstNotice,
// mstRating, mstLifeBuy, mstUser).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		/// <summary>The training center's building type (BuildingType.TrainingCenter).</summary>
		private const int HomeTrainingCenter = 4;

		/// <summary>Lesson id 1 stands for a free slot of a class (the unit picks any lesson for it).</summary>
		private const int HomeFreeLessonId = 1;

		/// <summary>The lesson books that shorten a lesson are mstItem 6, 7, 8 (SkipLessonDialog's itemStartId); int3 is the seconds each cuts.</summary>
		private const int HomeLessonBookFirstId = 6;

		/// <summary>The user level orders open at (OrderListDialog shows a warning below it).</summary>
		private const int HomeOrderOpenLevel = 5;

		/// <summary>The unit's bonus stat each mstLessonData type raises (LessonIcon.LessonSourceText's order).</summary>
		private static readonly string[] HomeLessonStats =
		{
			null, "str", "inte", "agi", "hp", "atk", "matk", "def", "mdef", "cri", "hit", "avd", "vit", "breakthrough", "backAttack", "lifeRecovery",
		};

		partial void RegisterHomeProducts()
		{
			products["StartLesson"] = StartLesson;
			products["SkipLesson"] = SkipLesson;
			products["LoadOrderDto"] = request => new JObject { ["list"] = HomeOrders(UserOf(request)) };
			products["ShortcutOrder"] = ShortcutOrder;
			products["GetOrderReward"] = GetOrderReward;
			products["LoadNotice"] = request => new JObject { ["noticeDtoList"] = HomeNotices(UserOf(request)) };
			products["OpenNotice"] = OpenNotice;
			products["UpdateUserName"] = UpdateUserName;
			products["UpdateUserLanguage"] = UpdateUserLanguage;
			products["BuyLife"] = BuyLife;
			products["LoadMstRating"] = request => new JObject { ["mstRatingDtoList"] = HomeRatings(UserOf(request)) };
			products["GetRatingItem"] = GetRatingItem;
		}

		/// <summary>
		/// int01 tblBuilding id (an idle training center), int02 mstBuildingMenu id (the lesson menu of the unit's class),
		/// int03 tblUnit id, int04 the unit's lesson class, int05 mstLesson id (-1: every lesson of the class still
		/// needed, in one go), int06 1 for a free slot, int07 the free slot's index. Pays the menu's price per lesson,
		/// records each lesson in hstLesson (done: it counts at once, as the client counts it), raises the unit's
		/// stats by the lesson's data and sends the unit to the building for the menu's time.
		/// </summary>
		private JObject StartLesson(Request request)
		{
			JObject user = UserOf(request);
			JObject menu = CityMasterRow("mstBuildingMenu", request.Int(2));
			JObject unit = CityFreeUnits(user, new List<int?> { request.Int(3) }, menu)[0];
			int step = (int)unit["lessonClass"];
			if ((int)menu["buildingType"] != HomeTrainingCenter || (int)menu["buildingLevel"] != step || request.Int(4) != step)
			{
				throw new RefusedException("E501", "not the lesson menu of the unit's class");
			}
			JObject building = CityIdleBuildingFor(user, request.Int(1), menu);
			int lessonId = request.Int(5) ?? 0;
			bool free = request.Int(6) == 1;
			int freeIdx = request.Int(7) ?? 0;
			JArray history = CityTable(user, "hstLesson");
			List<JObject> classLessons = HomeClassLessons(unit);
			List<JObject> taken = new List<JObject>();
			if (lessonId == -1)
			{
				// The bulk lesson: what LessonProductionDialog counts (each lesson of the class as often as it is still needed).
				foreach (JObject lesson in classLessons.Where(l => (int)l["id"] != HomeFreeLessonId && (int)l["needLevel"] <= (int)unit["level"]).Distinct())
				{
					int need = (int)lesson["needCount"] * classLessons.Count(l => l == lesson) - HomeLessonRows(user, unit, step).Count(h => (int)h["freeFlag"] == 0 && (int)h["lessonId"] == (int)lesson["id"]);
					for (int i = 0; i < need; i++) taken.Add(HomeLessonRow(CityNextId(history) + taken.Count, unit, lesson, 0, 0));
				}
				if (taken.Count == 0) throw new RefusedException("E502", "no lesson is left to take");
			}
			else
			{
				JObject lesson = CityMasterRow("mstLesson", lessonId);
				if ((int)lesson["needLevel"] > (int)unit["level"]) throw new RefusedException("E503", "the unit's level is too low");
				List<JObject> done;
				if (free)
				{
					if (freeIdx < 0 || freeIdx >= classLessons.Count(l => (int)l["id"] == HomeFreeLessonId)) throw new RefusedException("E504", "no such free slot");
					done = HomeLessonRows(user, unit, step).Where(h => (int)h["freeFlag"] == 1 && (int)h["idx"] == freeIdx).ToList();
					if (done.Count > 0 && (int)done[0]["lessonId"] != lessonId) throw new RefusedException("E505", "the free slot holds another lesson");
				}
				else
				{
					if (lessonId == HomeFreeLessonId || !classLessons.Any(l => (int)l["id"] == lessonId)) throw new RefusedException("E506", "not a lesson of the unit's class");
					done = HomeLessonRows(user, unit, step).Where(h => (int)h["freeFlag"] == 0 && (int)h["lessonId"] == lessonId).ToList();
				}
				if ((int)lesson["needCount"] > 0 && done.Count >= (int)lesson["needCount"]) throw new RefusedException("E507", "the lesson is done");
				taken.Add(HomeLessonRow(CityNextId(history), unit, lesson, free ? 1 : 0, free ? freeIdx : 0));
			}
			CityPay(user, BuyCoin, (int)menu["price"] * taken.Count, 0, 0);
			foreach (JObject row in taken)
			{
				history.Add(row);
				foreach (JObject data in Master("mstLessonData").Cast<JObject>().Where(d => (int)d["lessonId"] == (int)row["lessonId"]))
				{
					int type = (int)data["type"];
					if (type > 0 && type < HomeLessonStats.Length) unit[HomeLessonStats[type]] = (int)unit[HomeLessonStats[type]] + (int)data["value"];
				}
			}
			unit["buildingId"] = building["id"];
			CityStartMenu(building, menu, 0, 0);
			return new JObject
			{
				["building"] = building.DeepClone(),
				["tblUnitDto"] = unit.DeepClone(),
				["hstLessonList"] = new JArray(taken.Select(r => r.DeepClone())),
			};
		}

		/// <summary>
		/// int01 tblBuilding id (a training center giving a lesson), int02-04 how many of each lesson book (mstItem 6, 7, 8)
		/// to use: takes the books and moves the lesson's start back by the seconds they cut (no further than its end).
		/// Answers the building and the changed item rows (FinishBuildingMenuResult).
		/// </summary>
		private JObject SkipLesson(Request request)
		{
			JObject user = UserOf(request);
			JObject building = CityBuilding(user, request.Int(1));
			if ((int)CityMasterRow("mstBuilding", (int)building["buildingId"])["type"] != HomeTrainingCenter || (int)building["buildingState"] != 2)
			{
				throw new RefusedException("E508", "no lesson to skip");
			}
			JArray itemList = new JArray();
			double cut = 0;
			for (int i = 0; i < 3; i++)
			{
				int count = request.Int(2 + i) ?? 0;
				if (count <= 0) continue;
				JObject book = CityMasterRow("mstItem", HomeLessonBookFirstId + i);
				JObject item = CityTable(user, "tblItem").Cast<JObject>().FirstOrDefault(t => (int)t["mstType"] == 2 && (int)t["mstId"] == (int)book["id"]);
				if (item == null || (int)item["volumeCurrent"] < count) throw new RefusedException("E509", "not enough lesson books");
				item["volumeCurrent"] = (int)item["volumeCurrent"] - count;
				item["volumeMax"] = (int)item["volumeMax"] - count;
				item["updateDatetime"] = Now();
				itemList.Add(item.DeepClone());
				cut += (int)book["int3"] * count;
			}
			if (itemList.Count == 0) throw new RefusedException("E510", "no lesson book used");
			DateTime start = ((DateTime)building["startDatetime"]).AddSeconds(-cut);
			DateTime earliest = Now().AddSeconds(-CityTimerSeconds(user, building));
			building["startDatetime"] = start < earliest ? earliest : start;
			return new JObject { ["user"] = user["tblUser"].DeepClone(), ["building"] = building.DeepClone(), ["itemList"] = itemList };
		}

		/// <summary>The lessons of the unit's class (mstLessonClass rows of its base's pattern and its step; a lesson twice when listed twice).</summary>
		private List<JObject> HomeClassLessons(JObject unit)
		{
			JObject mstUnit = CityMasterRow("mstUnit", (int)unit["unitId"]);
			int pattern = (int)CityMasterRow("mstUnitBase", (int)mstUnit["unitBaseId"])["classPatternId"];
			return Master("mstLessonClass").Cast<JObject>()
				.Where(c => (int)c["pattern"] == pattern && (int)c["step"] == (int)unit["lessonClass"])
				.Select(c => CityMasterRow("mstLesson", (int)c["lessonId"])).ToList();
		}

		private static IEnumerable<JObject> HomeLessonRows(JObject user, JObject unit, int step)
		{
			return CityTable(user, "hstLesson").Cast<JObject>().Where(h => (int)h["unitId"] == (int)unit["id"] && (int)h["lessonStep"] == step);
		}

		private static JObject HomeLessonRow(int id, JObject unit, JObject lesson, int freeFlag, int idx)
		{
			return new JObject
			{
				["id"] = id,
				["lessonId"] = lesson["id"],
				["lessonStep"] = unit["lessonClass"],
				["unitId"] = unit["id"],
				["freeFlag"] = freeFlag,
				["idx"] = idx,
				["finish"] = 1,
			};
		}

		/// <summary>
		/// The user's orders (OrderDto rows): every order of every group whose reward is not yet taken. An order counts what
		/// its condition measures in the user's tables (conditionType 1: buildings of type conditionId, 2: units held,
		/// 3: the user's level), never less than it counted before, up to its needCount. Sets tblUser.orderFlag:
		/// 2 when a group's reward is ready (the header's notice), the list now read.
		/// </summary>
		private JArray HomeOrders(JObject user)
		{
			JObject tblUser = (JObject)user["tblUser"];
			if ((int)tblUser["level"] < HomeOrderOpenLevel) throw new RefusedException("E511", "orders open at level " + HomeOrderOpenLevel);
			JArray rows = CityTable(user, "tblOrder");
			JArray list = new JArray();
			foreach (JObject mst in Master("mstOrder").Cast<JObject>())
			{
				JObject row = rows.Cast<JObject>().FirstOrDefault(r => (int)r["orderId"] == (int)mst["id"]);
				if (row == null)
				{
					row = new JObject { ["tblId"] = rows.Count == 0 ? 1 : rows.Max(r => (int)r["tblId"]) + 1, ["orderId"] = mst["id"], ["count"] = 0, ["get"] = 0 };
					rows.Add(row);
				}
				if ((int)row["get"] == 1) continue;
				int measure = 0;
				switch ((int)mst["conditionType"])
				{
					case 1:
						measure = CityTable(user, "tblBuilding").Count(b => (int)CityMasterRow("mstBuilding", (int)b["buildingId"])["type"] == (int)mst["conditionId"]);
						break;
					case 2:
						measure = CityTable(user, "tblUnit").Count;
						break;
					case 3:
						measure = (int)tblUser["level"];
						break;
				}
				row["count"] = Math.Min((int)mst["needCount"], Math.Max((int)row["count"], measure));
				list.Add(new JObject
				{
					["tblId"] = row["tblId"],
					["groupId"] = mst["groupId"],
					["count"] = row["count"],
					["needCount"] = mst["needCount"],
					["finish"] = (int)row["count"] >= (int)mst["needCount"] ? 1 : 0,
					["get"] = 0,
					["guestUnitId"] = mst["guestUnitId"],
					["imageId"] = mst["imageId"],
					["shortcutDiamond"] = mst["shortcutDiamond"],
					["description"] = mst["description"],
					["reward"] = mst["reward"],
				});
			}
			bool ready = list.GroupBy(o => (int)o["groupId"]).Any(g => g.All(o => (int)o["finish"] == 1));
			tblUser["orderFlag"] = ready ? 2 : 0;
			return list;
		}

		/// <summary>int01 tblId of an unfinished order: pays shortcutDiamond jewels for each count still missing and finishes it.</summary>
		private JObject ShortcutOrder(Request request)
		{
			JObject user = UserOf(request);
			JObject order = HomeOrders(user).Cast<JObject>().FirstOrDefault(o => (int)o["tblId"] == request.Int(1));
			if (order == null || (int)order["finish"] == 1) throw new RefusedException("E512", "no such unfinished order");
			CityPay(user, BuyJewel, ((int)order["needCount"] - (int)order["count"]) * (int)order["shortcutDiamond"], 0, 0);
			CityTable(user, "tblOrder").Cast<JObject>().First(r => (int)r["tblId"] == (int)order["tblId"])["count"] = order["needCount"];
			return new JObject { ["list"] = HomeOrders(user) };
		}

		/// <summary>int01 groupId whose orders are all finished: gives the group's reward ("type_id_volume,...") and closes the group.</summary>
		private JObject GetOrderReward(Request request)
		{
			JObject user = UserOf(request);
			List<JObject> group = HomeOrders(user).Cast<JObject>().Where(o => (int)o["groupId"] == request.Int(1)).ToList();
			if (group.Count == 0 || group.Any(o => (int)o["finish"] != 1)) throw new RefusedException("E513", "the group's orders are not finished");
			ShopGain gain = new ShopGain();
			foreach (string reward in ((string)group[0]["reward"]).Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				int[] parts = reward.Split('_').Select(int.Parse).ToArray();
				ShopGive(user, parts[0], parts[1], parts[2], gain);
			}
			foreach (JObject order in group)
			{
				CityTable(user, "tblOrder").Cast<JObject>().First(r => (int)r["tblId"] == (int)order["tblId"])["get"] = 1;
			}
			return new JObject { ["orderDtoList"] = HomeOrders(user), ["itemAddDataList"] = gain.Adds };
		}

		/// <summary>The notices showing now (mstNotice rows between their start and end), each with the user's read flag (NoticeDto rows).</summary>
		private JArray HomeNotices(JObject user)
		{
			JArray rows = CityTable(user, "tblNotice");
			JArray list = new JArray();
			DateTime now = Now();
			foreach (JObject mst in Master("mstNotice").Cast<JObject>().Where(n => (DateTime)n["startDatetime"] <= now && now <= (DateTime)n["endDatetime"]))
			{
				JObject row = rows.Cast<JObject>().FirstOrDefault(r => (int)r["noticeId"] == (int)mst["id"]);
				if (row == null)
				{
					row = new JObject { ["tblNoticeId"] = rows.Count == 0 ? 1 : rows.Max(r => (int)r["tblNoticeId"]) + 1, ["noticeId"] = mst["id"], ["open"] = 0 };
					rows.Add(row);
				}
				list.Add(new JObject
				{
					["tblNoticeId"] = row["tblNoticeId"],
					["title"] = mst["title"],
					["description"] = mst["description"],
					["open"] = row["open"],
					["mstType"] = mst["mstType"],
					["mstId"] = mst["mstId"],
					["volume"] = mst["volume"],
					["startDatetime"] = mst["startDatetime"],
					["endDatetime"] = mst["endDatetime"],
				});
			}
			return list;
		}

		/// <summary>int01 tblNoticeId: marks the notice read; the first time, gives what it carries (mstType, mstId, volume).</summary>
		private JObject OpenNotice(Request request)
		{
			JObject user = UserOf(request);
			JObject notice = HomeNotices(user).Cast<JObject>().FirstOrDefault(n => (int)n["tblNoticeId"] == request.Int(1));
			if (notice == null) throw new RefusedException("E514", "no such notice");
			if ((int)notice["open"] == 0 && (int)notice["mstType"] > 0 && (int)notice["mstId"] > 0 && (int)notice["volume"] > 0)
			{
				ShopGive(user, (int)notice["mstType"], (int)notice["mstId"], (int)notice["volume"], new ShopGain());
			}
			CityTable(user, "tblNotice").Cast<JObject>().First(r => (int)r["tblNoticeId"] == (int)notice["tblNoticeId"])["open"] = 1;
			return new JObject { ["noticeDtoList"] = HomeNotices(user) };
		}

		/// <summary>string01 the new name; an empty name is refused (the dialog keeps its button off for one).</summary>
		private JObject UpdateUserName(Request request)
		{
			string name = request.String(1);
			if (string.IsNullOrWhiteSpace(name)) throw new RefusedException("E515", "the name is empty");
			((JObject)UserOf(request)["tblUser"])["name"] = name;
			return CityUserMirror(request);
		}

		/// <summary>string01 the language code (LanguageExt.ToName: "jp" or "en").</summary>
		private JObject UpdateUserLanguage(Request request)
		{
			string language = request.String(1);
			if (language != "jp" && language != "en") throw new RefusedException("E516", "unknown language");
			((JObject)UserOf(request)["tblUser"])["language"] = language;
			return CityUserMirror(request);
		}

		/// <summary>
		/// Refills life by the level's full life (mstUser.life) for jewels: the n-th buy of the day costs mstLifeBuy row n
		/// (the client's Define.JEWEL_PER_ADD_LIFE); the count starts again each day; past the last row it is refused.
		/// </summary>
		private JObject BuyLife(Request request)
		{
			JObject tblUser = (JObject)UserOf(request)["tblUser"];
			DateTime now = Now();
			if (tblUser["lifeBuyDatetime"].Type != JTokenType.Date || ((DateTime)tblUser["lifeBuyDatetime"]).Date != now.Date) tblUser["lifeBuyCount"] = 0;
			int count = (int)tblUser["lifeBuyCount"];
			JObject price = Master("mstLifeBuy").Cast<JObject>().FirstOrDefault(p => (int)p["id"] == count + 1);
			if (price == null) throw new RefusedException("E517", "no more life to buy today");
			if ((int)tblUser["jewel"] < (int)price["jewel"]) throw new RefusedException("E412", "not enough jewel");
			tblUser["jewel"] = (int)tblUser["jewel"] - (int)price["jewel"];
			tblUser["life"] = (int)tblUser["life"] + (int)CityUserLevelRow(tblUser)["life"];
			tblUser["lifeBuyCount"] = count + 1;
			tblUser["lifeBuyDatetime"] = now;
			return CityUserMirror(request);
		}

		/// <summary>The review requests (mstRating rows) the user has not answered yet.</summary>
		private JArray HomeRatings(JObject user)
		{
			JArray answered = CityTable(user, "tblRating");
			return new JArray(Master("mstRating").Cast<JObject>().Where(r => !answered.Any(a => (int)a["ratingId"] == (int)r["id"])).Select(r => r.DeepClone()));
		}

		/// <summary>
		/// int01 mstRating id, int02 0 when the user said yes (went to review), 1 when no: notes the answer (it is not asked
		/// again); a yes sends the rating's thank-you item to the present box. Answers the requests left.
		/// </summary>
		private JObject GetRatingItem(Request request)
		{
			JObject user = UserOf(request);
			JObject rating = HomeRatings(user).Cast<JObject>().FirstOrDefault(r => (int)r["id"] == request.Int(1));
			if (rating == null) throw new RefusedException("E518", "no such review request");
			int answer = request.Int(2) ?? 1;
			CityTable(user, "tblRating").Add(new JObject { ["ratingId"] = rating["id"], ["answer"] = answer, ["insertDatetime"] = Now() });
			if (answer == 0 && (int)rating["mstType"] > 0 && (int)rating["mstId"] > 0 && (int)rating["volume"] > 0)
			{
				ShopSendPresent(user, 0, (string)rating["title"], (string)rating["message"], rating["mstType"] + "_" + rating["mstId"] + "_" + rating["volume"]);
			}
			return new JObject { ["mstRatingDtoList"] = HomeRatings(user) };
		}
	}
}
