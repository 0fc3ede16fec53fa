// Game server stand-in: the battle modes' products (quest, extra challenges, survival) and the decks. A quest is
// started for its life (refused for too little life or past its daily limit) and remembered until it is cleared or
// failed; a clear records its stars and today's count and gives the quest's rewards (its mstRewardPercent group:
// each row with its `percent` chance and `volume`; its mstRewardWeightData draw), the user's and the deck's exp; a
// skip does the same for a three-star quest; the daily limit is reset for jewels. An extra challenge ends with its
// points turned into coins or food; a survival stage gets its opponent and a continue revives the fallen units.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		// The client's Define: jewels per daily-limit reset (by resets today), per survival continue; life recovery seconds.
		private static readonly int[] QuestResetJewels = { 100, 150, 200 };
		private const int QuestContinueJewels = 150;
		private const int QuestLifeSeconds = 180;

		// Deck ids (Define.QUEST_DECK, SURVIVAL_DECK); mstArea.type of the extra challenges (1 coin, 2 fruit).
		private const int QuestDeck = 1;
		private const int QuestSurvivalDeck = 3;
		private const int QuestAreaCoin = 1;
		private const int QuestAreaFood = 2;
		private const int QuestSurvivalArea = 23;

		// An extra challenge's bonuses: 10 % of the points, and 5 % of them for each monster still standing.
		private const int QuestPointBonusPercent = 10;
		private const int QuestSurviveBonusPercent = 5;

		// A unit's survival HP when whole (TblUnitDto.currentHp is a percentage).
		private const int QuestFullHp = 100;

		partial void RegisterQuestProducts()
		{
			products["QuestStart"] = QuestStart;
			products["QuestEnd"] = QuestEnd;
			products["QuestFailure"] = QuestFailure;
			products["QuestSkip"] = QuestSkip;
			products["ResetQuest"] = ResetQuest;
			products["ExtraEnd"] = ExtraEnd;
			products["CreateTblSurvival"] = CreateTblSurvival;
			products["BuySurvivalContinue"] = BuySurvivalContinue;
			products["LoadTblDeck"] = request => new JObject { ["list"] = CityTable(UserOf(request), "tblDeck").DeepClone() };
			products["UpdateTblDeck"] = UpdateTblDeck;
		}

		/// <summary>
		/// Starts quest int01 (Abe from the quest, Belravel from the extra and survival dialogs; int02 the power, then the
		/// units): takes its life and remembers the quest; answers the quest's master row (MstQuestDto).
		/// </summary>
		private JObject QuestStart(Request request)
		{
			JObject user = UserOf(request);
			JObject quest = CityMasterRow("mstQuest", request.Int(1));
			JObject row = QuestRow(user, (int)quest["id"], false);
			QuestCheckLimit(quest, row);
			if ((int)quest["difficulty"] == 3 && !QuestDeckUnits(user, QuestSurvivalDeck).Any()) throw new RefusedException("E803", "the survival deck is empty");
			QuestTakeLife(user, (int)quest["needLife"]);
			user["questPlay"] = new JObject { ["questId"] = quest["id"], ["startDatetime"] = Now() };
			return (JObject)quest.DeepClone();
		}

		/// <summary>
		/// Clears the quest started (int01 its id, int02 the stars, int03 the time left): records the stars and today's
		/// count, gives the rewards and exp; answers ResultQuestEnd.
		/// </summary>
		private JObject QuestEnd(Request request)
		{
			JObject user = UserOf(request);
			JObject quest = QuestPlaying(user);
			if ((int)quest["id"] != request.Int(1)) throw new RefusedException("E804", "this quest was not started");
			user.Remove("questPlay");
			JObject row = QuestRow(user, (int)quest["id"], true);
			row["rank"] = Math.Max((int)row["rank"], Math.Min(3, Math.Max(1, request.Int(2) ?? 0)));
			return QuestClear(user, quest, row);
		}

		/// <summary>Ends the quest started as lost (its life stays spent); answers the user.</summary>
		private JObject QuestFailure(Request request)
		{
			JObject user = UserOf(request);
			QuestPlaying(user);
			user.Remove("questPlay");
			return QuestUserMirror(request);
		}

		/// <summary>Clears quest int01 without a battle: only once it has three stars; takes its life and counts as a clear.</summary>
		private JObject QuestSkip(Request request)
		{
			JObject user = UserOf(request);
			JObject quest = CityMasterRow("mstQuest", request.Int(1));
			JObject row = QuestRow(user, (int)quest["id"], false);
			if (row == null || (int)row["rank"] < 3) throw new RefusedException("E805", "only a three-star quest can be skipped");
			QuestCheckLimit(quest, row);
			QuestTakeLife(user, (int)quest["needLife"]);
			return QuestClear(user, quest, row);
		}

		/// <summary>Resets today's count of quest int01 for jewels (JEWEL_PER_RESET_QUEST by resets today), up to its dayResetLimit.</summary>
		private JObject ResetQuest(Request request)
		{
			JObject user = UserOf(request);
			JObject quest = CityMasterRow("mstQuest", request.Int(1));
			JObject row = QuestRow(user, (int)quest["id"], false);
			if (row == null) throw new RefusedException("E806", "the quest was not played");
			int resets = (int)row["resetCount"];
			if (resets >= (int)quest["dayResetLimit"]) throw new RefusedException("E807", "no more resets today");
			UnitPay(user, "jewel", QuestResetJewels[Math.Min(resets, QuestResetJewels.Length - 1)]);
			row["dailyCount"] = 0;
			row["resetCount"] = resets + 1;
			row["updateDatetime"] = Now();
			return (JObject)row.DeepClone();
		}

		/// <summary>
		/// Ends the extra challenge started (int01 its points, int02 the monsters standing): the points and their bonuses
		/// are given as coins (coin challenge) or food (fruit challenge), with the quest's rewards and exp; answers ResultExtraEnd.
		/// </summary>
		private JObject ExtraEnd(Request request)
		{
			JObject user = UserOf(request);
			JObject quest = QuestPlaying(user);
			int type = (int)CityMasterRow("mstArea", (int)quest["areaId"])["type"];
			if (type != QuestAreaCoin && type != QuestAreaFood) throw new RefusedException("E808", "no extra challenge was started");
			user.Remove("questPlay");
			int point = Math.Max(0, request.Int(1) ?? 0);
			int pointBonus = point * QuestPointBonusPercent / 100;
			int surviveBonus = point * Math.Max(0, request.Int(2) ?? 0) * QuestSurviveBonusPercent / 100;
			JObject row = QuestRow(user, (int)quest["id"], true);
			row["rank"] = Math.Max((int)row["rank"], 1);
			JObject tblUser = (JObject)user["tblUser"];
			string money = type == QuestAreaCoin ? "coin" : "food";
			tblUser[money] = (int)tblUser[money] + point + pointBonus + surviveBonus;
			JObject result = QuestClear(user, quest, row);
			result.Remove("itemAddList");
			result["pointBonus"] = pointBonus;
			result["surviveBonus"] = surviveBonus;
			result["getVolume"] = point + pointBonus + surviveBonus;
			return result;
		}

		/// <summary>
		/// The opponent of survival stage int01 (ReultCreateTblSurvival): today's, or a new one from the mstOpponent row of
		/// the stage, its starting units whole.
		/// </summary>
		private JObject CreateTblSurvival(Request request)
		{
			JObject user = UserOf(request);
			int stageNo = request.Int(1) ?? 0;
			if (!Master("mstQuest").Any(q => (int)q["areaId"] == QuestSurvivalArea && (int)q["no"] == stageNo && (int)q["difficulty"] == 3)) throw new RefusedException("E809", "no such survival stage");
			JArray stages = CityTable(user, "tblSurvival");
			JObject stage = stages.Cast<JObject>().FirstOrDefault(s => (int)s["stageNo"] == stageNo && ((DateTime)s["createDatetime"]).Date == Now().Date);
			if (stage == null)
			{
				JArray opponents = Master("mstOpponent");
				JObject opponent = (JObject)opponents[(stageNo - 1) % opponents.Count];
				JArray list = new JArray();
				foreach (JObject unit in opponent["start"].Cast<JObject>())
				{
					JObject row = new JObject { ["stageNo"] = stageNo, ["vsUserLevel"] = opponent["level"], ["armsId"] = 0, ["currentHp"] = QuestFullHp, ["currentSkillGauge"] = 0 };
					foreach (string field in new[] { "unitId", "level", "rarity", "lessonClass", "skillLevel" }) row[field] = unit[field];
					list.Add(row);
				}
				stages.Where(s => (int)s["stageNo"] == stageNo).ToList().ForEach(s => s.Remove());
				stage = new JObject { ["stageNo"] = stageNo, ["createDatetime"] = Now(), ["vsUserName"] = opponent["name"], ["vsUserIcon"] = opponent["iconNum"], ["list"] = list };
				stages.Add(stage);
			}
			return new JObject { ["vsUserName"] = stage["vsUserName"], ["vsUserIcon"] = stage["vsUserIcon"], ["list"] = stage["list"].DeepClone() };
		}

		/// <summary>Once a day, for jewels: the units fallen in today's survival stand again whole; answers the user.</summary>
		private JObject BuySurvivalContinue(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			DateTime now = Now();
			if (tblUser["survivalContinueDatetime"].Type == JTokenType.Date && ((DateTime)tblUser["survivalContinueDatetime"]).Date == now.Date) throw new RefusedException("E810", "a continue was bought today");
			List<JObject> fallen = CityTable(user, "tblUnit").Cast<JObject>()
				.Where(u => (int)u["currentHp"] <= 0 && u["survivalDatetime"]?.Type == JTokenType.Date && ((DateTime)u["survivalDatetime"]).Date == now.Date).ToList();
			if (fallen.Count == 0) throw new RefusedException("E811", "no unit has fallen today");
			UnitPay(user, "jewel", QuestContinueJewels);
			foreach (JObject unit in fallen)
			{
				unit["currentHp"] = QuestFullHp;
				unit["currentSkillGauge"] = 0;
			}
			tblUser["survivalContinueDatetime"] = now;
			return QuestUserMirror(request);
		}

		/// <summary>Sets deck int01 to the user's units int02..int05 (tblUnit ids, 0 for none); answers the deck.</summary>
		private JObject UpdateTblDeck(Request request)
		{
			JObject user = UserOf(request);
			int deckId = request.Int(1) ?? 0;
			List<int> ids = Enumerable.Range(2, 4).Select(n => request.Int(n) ?? 0).ToList();
			foreach (int id in ids.Where(id => id != 0)) UnitRow(user, id);
			if (ids.Where(id => id != 0).Distinct().Count() != ids.Count(id => id != 0)) throw new RefusedException("E812", "a unit is twice in the deck");
			JArray decks = CityTable(user, "tblDeck");
			JObject deck = decks.Cast<JObject>().FirstOrDefault(d => (int)d["deckId"] == deckId);
			if (deck == null)
			{
				deck = new JObject { ["deckId"] = deckId };
				decks.Add(deck);
			}
			for (int i = 0; i < 4; i++) deck["unitId" + (i + 1)] = ids[i];
			return (JObject)deck.DeepClone();
		}

		// ---- Rules ----

		/// <summary>The master row of the quest the user started; refused when none was.</summary>
		private JObject QuestPlaying(JObject user)
		{
			if (!(user["questPlay"] is JObject play)) throw new RefusedException("E801", "no quest was started");
			return CityMasterRow("mstQuest", (int)play["questId"]);
		}

		/// <summary>A quest done once only is refused once cleared; a quest with a daily limit once today's count reaches it.</summary>
		private static void QuestCheckLimit(JObject quest, JObject row)
		{
			if (row == null) return;
			if ((int)quest["totalLimit"] == 1 && (int)row["rank"] > 0) throw new RefusedException("E802", "the quest can be cleared once only");
			if ((int)quest["totalLimit"] == 0 && (int)quest["dayLimit"] > 0 && (int)row["dailyCount"] >= (int)quest["dayLimit"]) throw new RefusedException("E802", "the quest's daily limit is reached");
		}

		/// <summary>The user's tblQuest row of a quest, its counts of a past day set back to 0; made (rank 0) when asked to.</summary>
		private JObject QuestRow(JObject user, int questId, bool make)
		{
			JArray rows = CityTable(user, "tblQuest");
			JObject row = rows.Cast<JObject>().FirstOrDefault(r => (int)r["questId"] == questId);
			if (row == null && make)
			{
				row = new JObject { ["questId"] = questId, ["rank"] = 0, ["dailyCount"] = 0, ["resetCount"] = 0, ["updateDatetime"] = Now() };
				rows.Add(row);
			}
			if (row != null && ((DateTime)row["updateDatetime"]).Date != Now().Date)
			{
				row["dailyCount"] = 0;
				row["resetCount"] = 0;
			}
			return row;
		}

		/// <summary>
		/// Counts a clear today and gives the quest's rewards, the user's exp and the deck's units' exp;
		/// answers ResultQuestEnd (the quest's row, the units and items changed, what was given).
		/// </summary>
		private JObject QuestClear(JObject user, JObject quest, JObject row)
		{
			row["dailyCount"] = (int)row["dailyCount"] + 1;
			row["updateDatetime"] = Now();
			ShopGain gain = new ShopGain();
			// Food first: the skip result reads food only from the first gain.
			foreach (JObject reward in Master("mstRewardPercent").Cast<JObject>().Where(r => (int)r["group"] == (int)quest["rewardPercentGroup"]).OrderBy(r => (int)r["type"] == 2 && (int)r["typeId"] == 2 ? 0 : 1))
			{
				if (random.Next(100) < ((int?)reward["percent"] ?? 100)) ShopGive(user, (int)reward["type"], (int)reward["typeId"], (int?)reward["volume"] ?? 1, gain);
			}
			List<JObject> draws = (Master("mstRewardWeightData") ?? new JArray()).Cast<JObject>().Where(r => (int)r["rewardWeightId"] == (int)quest["rewardWeightId"]).ToList();
			if ((int)quest["rewardWeightId"] != 0 && draws.Count > 0)
			{
				int pick = random.Next(draws.Sum(r => (int)r["weight"]));
				JObject drawn = draws.First(r => (pick -= (int)r["weight"]) < 0);
				ShopGive(user, (int)drawn["type"], (int)drawn["typeId"], (int)drawn["volume"], gain);
			}
			QuestAddUserExp(user, (int)quest["userExp"]);
			JArray unitList = new JArray();
			int cap = (int)user["tblUser"]["level"];
			foreach (JObject unit in QuestDeckUnits(user, QuestDeck))
			{
				unit["exp"] = (int)unit["exp"] + (int)quest["unitExp"];
				unit["level"] = Math.Max((int)unit["level"], Master("mstUser").Cast<JObject>().Where(l => (int)l["id"] <= cap && (int)l["expUnit"] <= (int)unit["exp"]).Select(l => (int)l["id"]).DefaultIfEmpty(1).Max());
				unitList.Add(unit.DeepClone());
			}
			foreach (JObject unit in gain.Units) unitList.Add(unit);
			return new JObject { ["tblQuestDto"] = row.DeepClone(), ["unitList"] = unitList, ["tblItemList"] = gain.Items, ["itemAddList"] = gain.Adds };
		}

		/// <summary>Adds exp to the user; a level reached (mstUser exp) fills life up to the new level's most.</summary>
		private void QuestAddUserExp(JObject user, int exp)
		{
			JObject tblUser = (JObject)user["tblUser"];
			tblUser["exp"] = (int)tblUser["exp"] + exp;
			int level = Master("mstUser").Cast<JObject>().Where(l => (int)l["exp"] <= (int)tblUser["exp"]).Select(l => (int)l["id"]).DefaultIfEmpty(1).Max();
			if (level <= (int)tblUser["level"]) return;
			tblUser["level"] = level;
			tblUser["life"] = Math.Max(QuestLife(tblUser), (int)CityUserLevelRow(tblUser)["life"]);
			tblUser["lifeUpdateDatetime"] = Now();
		}

		/// <summary>The user's life now: one back per LIFE_RECOVERY_TIME since lifeUpdateDatetime, up to the level's most (as the header counts).</summary>
		private int QuestLife(JObject tblUser)
		{
			int life = (int)tblUser["life"];
			int max = (int)CityUserLevelRow(tblUser)["life"];
			if (life >= max || tblUser["lifeUpdateDatetime"]?.Type != JTokenType.Date) return life;
			DateTime updated = (DateTime)tblUser["lifeUpdateDatetime"];
			int back = (int)((Now() - updated).TotalSeconds / QuestLifeSeconds);
			if (back <= 0) return life;
			life = Math.Min(max, life + back);
			tblUser["life"] = life;
			tblUser["lifeUpdateDatetime"] = life >= max ? Now() : updated.AddSeconds(back * (double)QuestLifeSeconds);
			return life;
		}

		/// <summary>Takes life; too little is refused. Life taken from full starts the recovery clock.</summary>
		private void QuestTakeLife(JObject user, int need)
		{
			JObject tblUser = (JObject)user["tblUser"];
			int life = QuestLife(tblUser);
			if (life < need) throw new RefusedException("E800", "not enough life");
			if (life >= (int)CityUserLevelRow(tblUser)["life"]) tblUser["lifeUpdateDatetime"] = Now();
			tblUser["life"] = life - need;
		}

		/// <summary>The user's tblUnit rows in a deck.</summary>
		private static IEnumerable<JObject> QuestDeckUnits(JObject user, int deckId)
		{
			JObject deck = CityTable(user, "tblDeck").Cast<JObject>().FirstOrDefault(d => (int)d["deckId"] == deckId);
			if (deck == null) return Enumerable.Empty<JObject>();
			List<int> ids = Enumerable.Range(1, 4).Select(n => (int?)deck["unitId" + n] ?? 0).Where(id => id != 0).ToList();
			return CityTable(user, "tblUnit").Cast<JObject>().Where(u => ids.Contains((int)u["id"])).ToList();
		}

		private static JObject QuestUserMirror(Request request)
		{
			JObject mirror = (JObject)request.User["tblUser"].DeepClone();
			mirror["generateId"] = request.GenerateId;
			return mirror;
		}
	}
}
