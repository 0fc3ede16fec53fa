// Game server stand-in: the Hor (resource raid) and PvP arena products.
// Hor: the raid rows per reward type (0 coins, 1 food), an opponent searched among the other users with a Hor deck
// or, when there is none, the data file's opponent rows (a new search costs coins), the two Hor decks, a life taken
// per raid, the reward paid on a win (and taken from a defending user), the history of both sides, the defence
// reward of a held raid (taken once), and lives bought for jewels.
// PvP: the user's rank and points, three opponents searched (other users with a PvP deck, then opponent rows; three
// new searches), a match started for a life, then registered with its points, the rank the board's points give and
// the history of both sides; the reward table, the board of the players ranked by points, and lives bought for jewels.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer
	{
		// The client's Define: lives, their recovery time and the jewels a bought life costs (by purchases today).
		private const int HorLifeMax = 3;
		private const int HorLifeSeconds = 10800;
		private const int PvpLifeMax = 5;
		private const int PvpLifeSeconds = 3600;
		private static readonly int[] HorLifeJewels = { 50, 100, 150, 200, 250 };
		private static readonly int[] PvpLifeJewels = { 50, 100, 150, 200, 250 };

		// The client's Define: Hor opens at user level 30; a new search costs 1000 coins more each time, at most 10000.
		private const int HorUnlockLevel = 30;
		private const int HorSearchPriceBase = 1000;
		private const int HorSearchPriceAdd = 1000;
		private const int HorSearchPriceMax = 10000;

		// The client's Define: the decks, the opponents listed and the new searches a list allows.
		private const int PvpDeckId = 2;
		private const int HorStartDeckId = 4;
		private const int HorSupportDeckId = 5;
		private const int PvpEnemyCount = 3;
		private const int PvpSearchMax = 3;

		// Points a PvP match gives when won and takes when lost.
		private const int PvpWinPoint = 20;
		private const int PvpLosePoint = 10;

		partial void RegisterHorPvpProducts()
		{
			products["LoadTblHor"] = request => new JObject { ["list"] = new JArray(HorRows(UserOf(request)).Select(r => r.DeepClone())) };
			products["BuyHorLife"] = request => HorPvpBuyLife(request, "hor", HorLifeMax, HorLifeSeconds, HorLifeJewels, "horUpdateDatetime");
			products["GetHorEnemy"] = GetHorEnemy;
			products["UpdateTblHorDeck"] = UpdateTblHorDeck;
			products["StartHorBattle"] = StartHorBattle;
			products["EndHorBattle"] = EndHorBattle;
			products["LoadHstHor"] = request => new JObject { ["list"] = HorPvpHistory(UserOf(request), "hstHor") };
			products["GetDefenseReward"] = GetDefenseReward;
			products["LoadTblPvpUser"] = request => (JObject)PvpUser(UserOf(request)).DeepClone();
			products["GetTblPvpUserRandom"] = GetTblPvpUserRandom;
			products["LoadHstPvp"] = request => new JObject { ["hstPvpDtoList"] = HorPvpHistory(UserOf(request), "hstPvp") };
			products["LoadMstPvp"] = request => new JObject { ["mstPvpDtoList"] = Master("mstPvp").DeepClone() };
			products["LoadTblPvpBoard"] = LoadTblPvpBoard;
			products["StartPvp"] = StartPvp;
			products["RegisterHstPvp"] = RegisterHstPvp;
			products["BuyPvpLife"] = request => HorPvpBuyLife(request, "pvp", PvpLifeMax, PvpLifeSeconds, PvpLifeJewels, "pvpDatetime");
		}

		/// <summary>Finds the opponent for a raid type (int01; int02 1 = a new search, paid in coins; 0 = the one found before, if any).</summary>
		private JObject GetHorEnemy(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			if (tblUser.Value<int>("level") < HorUnlockLevel) throw new RefusedException("E701", "raids open at level " + HorUnlockLevel);
			int type = request.Int(1) ?? 0;
			JObject hor = HorRow(user, type);
			JObject current = HorEnemy(user, type);
			if (request.Int(2) != 1 && current != null) return new JObject { ["horDeckDto"] = current["horDeckDto"].DeepClone(), ["tblHorDto"] = hor.DeepClone() };
			if (request.Int(2) == 1)
			{
				UnitPay(user, "coin", Math.Min(HorSearchPriceBase + hor.Value<int>("searchCount") * HorSearchPriceAdd, HorSearchPriceMax));
				hor["searchCount"] = hor.Value<int>("searchCount") + 1;
			}

			// Other users with a Hor starting deck first; the data file's opponents when there is none. Not the same one twice running.
			List<JObject> found = users.Where(u => u.Value != user && HorPvpDeck(u.Value, HorStartDeckId) != null)
				.Select(u => HorPvpUserOpponent(u.Key, u.Value, HorStartDeckId, HorSupportDeckId)).ToList();
			if (found.Count == 0) found = Master("mstOpponent").Cast<JObject>().Select(HorPvpDataOpponent).ToList();
			if (found.Count > 1 && current != null) found.RemoveAll(o => o.Value<string>("key") == current.Value<string>("key"));
			JObject enemy = found[random.Next(found.Count)];

			JObject mstHor = HorMaster(type);
			int resource = enemy.Value<int>(type == 0 ? "coin" : "food");
			hor["rewardVolume"] = Math.Max(mstHor.Value<int>("rewardMin"), resource * mstHor.Value<int>("rewardRate") / 100);
			hor["rewardDiamond"] = mstHor.Value<int>("rewardDiamond");
			JObject deck = (JObject)enemy["deck"];
			deck["type"] = type;
			JArray enemies = CityTable(user, "tblHorEnemy");
			if (current != null) enemies.Remove(current);
			enemies.Add(new JObject { ["type"] = type, ["key"] = enemy["key"], ["userId"] = enemy["userId"], ["horDeckDto"] = deck });
			return new JObject { ["horDeckDto"] = deck.DeepClone(), ["tblHorDto"] = hor.DeepClone() };
		}

		/// <summary>Saves both Hor decks: int01-04 the starting units, int05-08 the supporters (tblUnit ids, 0 = empty; a starter is no supporter).</summary>
		private JObject UpdateTblHorDeck(Request request)
		{
			JObject user = UserOf(request);
			List<int> start = Enumerable.Range(1, 4).Select(n => HorPvpOwnUnit(user, request.Int(n))).ToList();
			List<int> support = Enumerable.Range(5, 4).Select(n => HorPvpOwnUnit(user, request.Int(n))).Where(id => id == 0 || !start.Contains(id)).ToList();
			if (new[] { start, support }.Any(d => d.Where(id => id != 0).Distinct().Count() != d.Count(id => id != 0))) throw new RefusedException("E707", "a unit is twice in a deck");
			while (support.Count < 4) support.Add(0);
			return new JObject { ["list"] = new JArray(HorPvpSaveDeck(user, HorStartDeckId, start).DeepClone(), HorPvpSaveDeck(user, HorSupportDeckId, support).DeepClone()) };
		}

		/// <summary>Starts a raid on the opponent found for the type (int01): takes a life; needs a starting unit.</summary>
		private JObject StartHorBattle(Request request)
		{
			JObject user = UserOf(request);
			int type = request.Int(1) ?? 0;
			JObject hor = HorRow(user, type);
			if (HorEnemy(user, type) == null) throw new RefusedException("E702", "no opponent found for this raid");
			if (HorPvpDeck(user, HorStartDeckId) == null) throw new RefusedException("E703", "the starting deck is empty");
			HorPvpTakeLife(user, "hor", HorLifeMax, HorLifeSeconds, "horUpdateDatetime");
			return (JObject)hor.DeepClone();
		}

		/// <summary>
		/// Ends the raid of a type (int02) won or lost (int01 1/0), with both decks' summaries (string01 the user's, string02
		/// the opponent's): a win pays the reward (taken from a defending user as far as it has it) and the jewels; both sides
		/// get a history row, a defender who held gets its defence reward to take; the opponent is used up.
		/// </summary>
		private JObject EndHorBattle(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			bool win = request.Int(1) == 1;
			int type = request.Int(2) ?? 0;
			JObject hor = HorRow(user, type);
			JObject enemy = HorEnemy(user, type);
			if (enemy == null) throw new RefusedException("E702", "no opponent found for this raid");
			JObject deck = (JObject)enemy["horDeckDto"];
			string resource = type == 0 ? "coin" : "food";
			users.TryGetValue(enemy.Value<string>("userId") ?? string.Empty, out JObject defender);
			if (win)
			{
				int volume = hor.Value<int>("rewardVolume");
				if (defender != null) defender["tblUser"][resource] = Math.Max(0, defender["tblUser"].Value<int>(resource) - volume);
				tblUser[resource] = tblUser.Value<int>(resource) + volume;
				tblUser["jewel"] = tblUser.Value<int>("jewel") + hor.Value<int>("rewardDiamond");
			}
			HorPvpAddHistory(user, "hstHor", new JObject
			{
				["enemyIcon"] = deck["iconNum"], ["enemyLevel"] = deck["enemyLevel"], ["enemyName"] = deck["enemyName"], ["user"] = 1, ["userWin"] = win,
				["get"] = 0, ["userDeck"] = request.String(1) ?? string.Empty, ["enemyDeck"] = request.String(2) ?? string.Empty, ["type"] = type,
			});
			if (defender != null)
			{
				HorPvpAddHistory(defender, "hstHor", new JObject
				{
					["enemyIcon"] = tblUser["iconNum"], ["enemyLevel"] = tblUser["level"], ["enemyName"] = tblUser["name"], ["user"] = 0, ["userWin"] = !win,
					["get"] = win ? 0 : 1, ["userDeck"] = request.String(2) ?? string.Empty, ["enemyDeck"] = request.String(1) ?? string.Empty, ["type"] = type,
				});
			}
			((JArray)user["tblHorEnemy"]).Remove(enemy);
			hor["searchCount"] = 0;
			hor["rewardVolume"] = 0;
			hor["rewardDiamond"] = 0;
			return (JObject)hor.DeepClone();
		}

		/// <summary>Gives the defence reward of a held raid (int01 hstHor id) as the raid type's master row says; once.</summary>
		private JObject GetDefenseReward(Request request)
		{
			JObject user = UserOf(request);
			JObject row = CityTable(user, "hstHor").Cast<JObject>().FirstOrDefault(r => r.Value<int>("id") == request.Int(1));
			if (row == null || row.Value<int>("user") != 0) throw new RefusedException("E704", "no such defence");
			if (row.Value<int>("get") != 1) throw new RefusedException("E705", "no defence reward to take");
			JObject mstHor = HorMaster(row.Value<int>("type"));
			row["get"] = 0;
			JArray added = new JArray();
			CityAddItem(user, mstHor.Value<int>("defenseItemType"), mstHor.Value<int>("defenseItemId"), mstHor.Value<int>("defenseItemVolume"), new JArray(), added);
			return new JObject { ["horHistoryDtoList"] = HorPvpHistory(user, "hstHor"), ["itemAddDataList"] = added };
		}

		/// <summary>Lists opponents: int01 0 = the list found before (a new one when there is none), 1 = a new search (three allowed).</summary>
		private JObject GetTblPvpUserRandom(Request request)
		{
			JObject user = UserOf(request);
			JObject search = user["tblPvpSearch"] as JObject;
			if (request.Int(1) == 1 && search != null && search.Value<int>("searchCount") > PvpSearchMax) throw new RefusedException("E711", "no searches left");
			if (request.Int(1) == 1 || search == null)
			{
				List<JObject> found = users.Where(u => u.Value != user && HorPvpDeck(u.Value, PvpDeckId) != null).OrderBy(u => random.Next())
					.Select(u => HorPvpUserOpponent(u.Key, u.Value, PvpDeckId, 0)).ToList();
				found.AddRange(Master("mstOpponent").Cast<JObject>().OrderBy(r => random.Next()).Select(HorPvpDataOpponent));
				found = found.Take(PvpEnemyCount).ToList();
				search = new JObject
				{
					["searchCount"] = (search == null ? 0 : search.Value<int>("searchCount")) + 1,
					["keys"] = new JArray(found.Select(o => o["key"])),
					["userIds"] = new JArray(found.Select(o => o["userId"])),
					["pvpDeckDtoList"] = new JArray(found.Select(PvpDeckDto)),
				};
				user["tblPvpSearch"] = search;
			}
			return new JObject { ["pvpDeckDtoList"] = search["pvpDeckDtoList"].DeepClone(), ["searchCount"] = search["searchCount"] };
		}

		/// <summary>Starts a match with the listed opponent int01 (1-based): takes a life; answers the opponent's items.</summary>
		private JObject StartPvp(Request request)
		{
			JObject user = UserOf(request);
			JObject enemy = PvpListed(user, request.Int(1));
			if (HorPvpDeck(user, PvpDeckId) == null) throw new RefusedException("E713", "the PvP deck is empty");
			HorPvpTakeLife(user, "pvp", PvpLifeMax, PvpLifeSeconds, "pvpDatetime");
			user["tblPvpSearch"]["match"] = request.Int(1);
			return new JObject { ["tblItemDtoList"] = enemy["tblItemDtoList"].DeepClone() };
		}

		/// <summary>
		/// Registers the match started with opponent int01 (int02 its rank, int03 1 = won) with both decks' summaries
		/// (string01 the user's, string02 the opponent's): points won or lost, the rank the board gives, a history row on
		/// both sides; the opponent list is used up.
		/// </summary>
		private JObject RegisterHstPvp(Request request)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			JObject search = user["tblPvpSearch"] as JObject;
			if (search == null || search.Value<int?>("match") != request.Int(1)) throw new RefusedException("E714", "no match started with this opponent");
			JObject enemy = PvpListed(user, request.Int(1));
			bool win = request.Int(3) == 1;
			JObject pvpUser = PvpUser(user);
			int before = pvpUser.Value<int>("point");
			int after = win ? before + PvpWinPoint : Math.Max(0, before - PvpLosePoint);
			List<JObject> board = Master("mstPvpBoard").Cast<JObject>().OrderBy(r => r.Value<int>("rank")).ToList();
			JObject reached = board.First(r => r.Value<int>("point") <= after);
			int rank = reached.Value<int>("rank");
			JObject next = board.LastOrDefault(r => r.Value<int>("rank") < rank);
			pvpUser["point"] = after;
			pvpUser["rank"] = rank;
			HorPvpAddHistory(user, "hstPvp", new JObject
			{
				["win"] = win ? 1 : 0, ["enemyLevel"] = enemy["level"], ["enemyName"] = enemy["name"], ["enemyRank"] = enemy["rank"],
				["playerDeck"] = request.String(1) ?? string.Empty, ["enemyDeck"] = request.String(2) ?? string.Empty,
			});
			int index = request.Int(1).Value - 1;
			if (users.TryGetValue(search["userIds"][index].Value<string>() ?? string.Empty, out JObject defender))
			{
				HorPvpAddHistory(defender, "hstPvp", new JObject
				{
					["win"] = win ? 0 : 1, ["enemyLevel"] = tblUser["level"], ["enemyName"] = tblUser["name"], ["enemyRank"] = rank,
					["playerDeck"] = request.String(2) ?? string.Empty, ["enemyDeck"] = request.String(1) ?? string.Empty,
				});
			}
			user.Remove("tblPvpSearch");
			return new JObject
			{
				["pointBefore"] = before, ["pointAfter"] = after, ["pointRest"] = next == null ? 0 : next.Value<int>("point") - after, ["rank"] = rank,
				["tblUnitList"] = new JArray(), ["tblItemList"] = new JArray(), ["itemAddList"] = new JArray(),
			};
		}

		/// <summary>
		/// The board: every PvP player the server holds (its users and the data file's opponents, whom the search lists as
		/// players) with its rank and points, best points first, as counted now.
		/// </summary>
		private JObject LoadTblPvpBoard(Request request)
		{
			UserOf(request);
			DateTime now = Now();
			IEnumerable<JObject> players = users.Values.Select(PvpUser)
				.Concat(Master("mstOpponent").Cast<JObject>().Select(r => new JObject { ["rank"] = r["rank"], ["point"] = r["point"] }));
			return new JObject
			{
				["tblPvpBoardDtoList"] = new JArray(players.OrderByDescending(p => p.Value<int>("point")).ThenBy(p => p.Value<int>("rank"))
					.Select(p => new JObject { ["rank"] = p["rank"], ["point"] = p["point"], ["updateDatetime"] = now })),
			};
		}

		/// <summary>Fills a mode's lives (hor or pvp) for jewels: the price grows with today's purchases, five a day.</summary>
		private JObject HorPvpBuyLife(Request request, string mode, int max, int seconds, int[] jewels, string updateField)
		{
			JObject user = UserOf(request);
			JObject tblUser = (JObject)user["tblUser"];
			DateTime now = Now();
			if (tblUser.Value<DateTime?>(mode + "LifeBuyDatetime")?.Date != now.Date) tblUser[mode + "LifeBuyCount"] = 0;
			int count = tblUser.Value<int>(mode + "LifeBuyCount");
			if (count >= jewels.Length) throw new RefusedException("E721", "no more lives to buy today");
			if (HorPvpLife(tblUser, mode, max, seconds, updateField) >= max) throw new RefusedException("E722", "the lives are full");
			if (tblUser.Value<int>("jewel") < jewels[count]) throw new RefusedException("E723", "not enough jewel");
			tblUser["jewel"] = tblUser.Value<int>("jewel") - jewels[count];
			tblUser[mode + "Life"] = max;
			tblUser[updateField] = now;
			tblUser[mode + "LifeBuyCount"] = count + 1;
			tblUser[mode + "LifeBuyDatetime"] = now;
			JObject mirror = (JObject)tblUser.DeepClone();
			mirror["generateId"] = request.GenerateId;
			return mirror;
		}

		/// <summary>A mode's lives now: one back per recovery time since the update time, up to the most (the client counts alike).</summary>
		private int HorPvpLife(JObject tblUser, string mode, int max, int seconds, string updateField)
		{
			int life = tblUser.Value<int>(mode + "Life");
			DateTime updated = tblUser.Value<DateTime?>(updateField) ?? Now();
			int back = (int)((Now() - updated).TotalSeconds / seconds);
			if (life < max && back > 0)
			{
				life = Math.Min(max, life + back);
				tblUser[mode + "Life"] = life;
				tblUser[updateField] = life >= max ? Now() : updated.AddSeconds(back * (double)seconds);
			}
			return life;
		}

		private void HorPvpTakeLife(JObject user, string mode, int max, int seconds, string updateField)
		{
			JObject tblUser = (JObject)user["tblUser"];
			int life = HorPvpLife(tblUser, mode, max, seconds, updateField);
			if (life <= 0) throw new RefusedException("E724", "no life left");
			if (life >= max) tblUser[updateField] = Now();
			tblUser[mode + "Life"] = life - 1;
		}

		/// <summary>The user's raid rows, one per type of mstHor, made when first asked for.</summary>
		private JArray HorRows(JObject user)
		{
			JArray rows = CityTable(user, "tblHor");
			foreach (JToken mst in Master("mstHor"))
			{
				if (!rows.Any(r => r.Value<int>("type") == mst.Value<int>("type")))
				{
					rows.Add(new JObject { ["type"] = mst["type"], ["searchCount"] = 0, ["rewardVolume"] = 0, ["rewardDiamond"] = 0 });
				}
			}
			return rows;
		}

		private JObject HorRow(JObject user, int type)
		{
			JObject row = HorRows(user).Cast<JObject>().FirstOrDefault(r => r.Value<int>("type") == type);
			if (row == null) throw new RefusedException("E706", "no such raid type");
			return row;
		}

		private JObject HorMaster(int type)
		{
			return Master("mstHor").Cast<JObject>().First(r => r.Value<int>("type") == type);
		}

		private static JObject HorEnemy(JObject user, int type)
		{
			return CityTable(user, "tblHorEnemy").Cast<JObject>().FirstOrDefault(r => r.Value<int>("type") == type);
		}

		/// <summary>A user's deck row when it holds a unit, else null.</summary>
		private static JObject HorPvpDeck(JObject user, int deckId)
		{
			JObject deck = CityTable(user, "tblDeck").Cast<JObject>().FirstOrDefault(r => r.Value<int>("deckId") == deckId);
			return deck != null && Enumerable.Range(1, 4).Any(n => deck.Value<int>("unitId" + n) != 0) ? deck : null;
		}

		private static JObject HorPvpSaveDeck(JObject user, int deckId, List<int> ids)
		{
			JArray decks = CityTable(user, "tblDeck");
			JObject deck = decks.Cast<JObject>().FirstOrDefault(r => r.Value<int>("deckId") == deckId);
			if (deck == null)
			{
				deck = new JObject { ["deckId"] = deckId };
				decks.Add(deck);
			}
			for (int i = 0; i < 4; i++) deck["unitId" + (i + 1)] = ids[i];
			return deck;
		}

		private static int HorPvpOwnUnit(JObject user, int? id)
		{
			if ((id ?? 0) == 0) return 0;
			return UnitRow(user, id).Value<int>("id");
		}

		/// <summary>Another user as an opponent: name, level, icon, rank, resources, its decks (as a Hor deck) and their units and items.</summary>
		private JObject HorPvpUserOpponent(string generateId, JObject other, int startDeckId, int supportDeckId)
		{
			JObject tblUser = (JObject)other["tblUser"];
			JObject start = (JObject)HorPvpDeck(other, startDeckId).DeepClone();
			JObject support = (JObject)(HorPvpDeck(other, supportDeckId) ?? new JObject { ["deckId"] = supportDeckId, ["unitId1"] = 0, ["unitId2"] = 0, ["unitId3"] = 0, ["unitId4"] = 0 }).DeepClone();
			HashSet<int> ids = new HashSet<int>(Enumerable.Range(1, 4).SelectMany(n => new[] { start.Value<int>("unitId" + n), support.Value<int>("unitId" + n) }).Where(id => id != 0));
			List<JObject> units = UnitRows(other, "tblUnit").Where(u => ids.Contains(u.Value<int>("id"))).ToList();
			HashSet<int> itemIds = new HashSet<int>(units.SelectMany(u => new[] { "armsId", "abilityId1", "abilityId2", "abilityId3" }.Select(f => u.Value<int>(f))).Where(id => id != 0));
			return HorPvpOpponent("user:" + generateId, generateId, tblUser.Value<string>("name"), tblUser.Value<int>("level"), tblUser.Value<int>("iconNum"),
				PvpUser(other).Value<int>("rank"), tblUser.Value<int>("coin"), tblUser.Value<int>("food"), start, support, units,
				UnitRows(other, "tblItem").Where(i => itemIds.Contains(i.Value<int>("id"))));
		}

		/// <summary>A data file opponent row (name, level, iconNum, rank, coin, food, start and support units) as an opponent.</summary>
		private JObject HorPvpDataOpponent(JObject row)
		{
			List<JObject> units = new List<JObject>();
			JObject Deck(string field, int deckId)
			{
				JObject deck = new JObject { ["deckId"] = deckId };
				JArray list = row[field] as JArray ?? new JArray();
				for (int i = 0; i < 4; i++)
				{
					JObject unit = i < list.Count ? (JObject)list[i].DeepClone() : null;
					if (unit != null)
					{
						unit["id"] = units.Count + 1;
						units.Add(unit);
					}
					deck["unitId" + (i + 1)] = unit == null ? 0 : unit.Value<int>("id");
				}
				return deck;
			}
			JObject start = Deck("start", HorStartDeckId);
			JObject support = Deck("support", HorSupportDeckId);
			return HorPvpOpponent("data:" + row["id"], null, row.Value<string>("name"), row.Value<int>("level"), row.Value<int>("iconNum"),
				row.Value<int>("rank"), row.Value<int>("coin"), row.Value<int>("food"), start, support, units, Enumerable.Empty<JObject>());
		}

		private static JObject HorPvpOpponent(string key, string userId, string name, int level, int iconNum, int rank, int coin, int food,
			JObject start, JObject support, IEnumerable<JObject> units, IEnumerable<JObject> items)
		{
			JArray unitList = new JArray(units.Select(u => u.DeepClone()));
			JArray itemList = new JArray(items.Select(i => i.DeepClone()));
			return new JObject
			{
				["key"] = key, ["userId"] = userId, ["name"] = name, ["level"] = level, ["iconNum"] = iconNum, ["rank"] = rank, ["coin"] = coin, ["food"] = food,
				["tblItemDtoList"] = itemList,
				["deck"] = new JObject
				{
					["startDeck"] = start, ["supportDeck"] = support, ["enemyLevel"] = level, ["enemyName"] = name, ["iconNum"] = iconNum,
					["tblUnitDtoList"] = unitList.DeepClone(), ["tblItemDtoList"] = itemList.DeepClone(),
				},
			};
		}

		/// <summary>An opponent as the PvpDeckDto the list shows: its starting deck (the PvP deck of a user) and units.</summary>
		private static JObject PvpDeckDto(JObject enemy)
		{
			JObject start = (JObject)enemy["deck"]["startDeck"].DeepClone();
			start["deckId"] = PvpDeckId;
			JObject dto = new JObject { ["deckId"] = PvpDeckId };
			for (int n = 1; n <= 4; n++) dto["unitId" + n] = start["unitId" + n];
			dto["level"] = enemy["level"];
			dto["name"] = enemy["name"];
			dto["rank"] = enemy["rank"];
			dto["iconNum"] = enemy["iconNum"];
			dto["tblDeckDto"] = start;
			dto["tblUnitDtoList"] = new JArray(enemy["deck"]["tblUnitDtoList"].Where(u => Enumerable.Range(1, 4).Any(n => start.Value<int>("unitId" + n) == u.Value<int>("id"))).Select(u => u.DeepClone()));
			dto["tblItemDtoList"] = enemy["tblItemDtoList"].DeepClone();
			return dto;
		}

		private static JObject PvpListed(JObject user, int? enemyNo)
		{
			JArray list = user["tblPvpSearch"]?["pvpDeckDtoList"] as JArray;
			if (list == null || enemyNo == null || enemyNo < 1 || enemyNo > list.Count) throw new RefusedException("E712", "no such opponent listed");
			return (JObject)list[enemyNo.Value - 1];
		}

		/// <summary>The user's rank and points; a new player starts at the board's lowest rank with no points.</summary>
		private JObject PvpUser(JObject user)
		{
			if (!(user["tblPvpUser"] is JObject pvpUser))
			{
				pvpUser = new JObject { ["rank"] = Master("mstPvpBoard").Max(r => r.Value<int>("rank")), ["point"] = 0 };
				user["tblPvpUser"] = pvpUser;
			}
			return pvpUser;
		}

		private void HorPvpAddHistory(JObject user, string table, JObject row)
		{
			JArray rows = CityTable(user, table);
			row["id"] = CityNextId(rows);
			row["insertDatetime"] = Now();
			rows.Add(row);
		}

		/// <summary>A history table, newest first; each row carries the server time its age is counted from (HstPvpDto.now).</summary>
		private JArray HorPvpHistory(JObject user, string table)
		{
			JArray rows = new JArray(CityTable(user, table).OrderByDescending(r => r.Value<int>("id")).Select(r => r.DeepClone()));
			foreach (JObject row in rows) row["now"] = Now();
			return rows;
		}
	}
}
