// Hor and PvP in the City scene: the raid's top dialog and the arena's dialog as their prefabs hold them (the dialogs
// they open down to the deck editor with its icon prefab and places, the lists' row templates, the monster icons each
// in a holder), the island's places a tap opens them by (the arena, the raid's gate, the shard shop: each a collider
// on its own layer, which CityTouchManager reads) and the test screens kept in the scene (stage select, deck).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>What the buttons of Hor and PvP: their dialogs, rows, decks, and their battles' results call (see GameHost.Buttons.cs).</summary>
		private static readonly Control[] horPvpControls =
		{
			// The raid's top: a rob button per raid (0 coins, 1 food) on its panel for level 30 and up, the history, the life buy.
			Made<HorTopDialog>("normal/RobButton", 2, (t, i) => () => t.ClickRobButton(i)),
			Made<HorTopDialog>("HistoryButton", t => t.ClickHistoryButton),
			Tap<HorTopDialog>("lifeBuyButton", t => Get<HorLifeBuyDialog>(t, "hld").SetInfo),
			Made<HorSearchDialog>("UpdateButton", t => t.ClickUpdate),
			Made<HorSearchDialog>("BattleButton", t => t.ClickBattle),
			Made<HorReadyDialog>("FormationButton", t => t.ClickFormationButton),
			Made<HorDeckDialog>("StartButton", t => () => t.ClickDeckButton(true)),
			Made<HorDeckDialog>("SupportButton", t => () => t.ClickDeckButton(false)),
			// The OK on the panel shown while a buy is left today.
			Made<HorLifeBuyDialog>("reset/OKButton", t => t.ClickOKButton),
			// A history row: its get button (the rewardButton shown while the defence reward waits) takes it; its status button.
			Tap<HstHorNode>("_getButton", t => t.OnClick),
			Made<HstHorNode>("StatusButton", t => t.ClickStatusButton),
			// The arena: its life buy, the windows its top opens once the user is loaded, the search's update, the reward
			// window's tabs (each shown while the other list is), the ready window's deck (whose play starts the match).
			Tap<PvpDialog>("_pvpLifeButton", t => t.OpenPvpLifeBuyDialog),
			Made<PvpDialog>("activeObject/SearchButton", t => t.OpenSearchWindow),
			Made<PvpDialog>("activeObject/HistoryButton", t => t.OpenHistoryWindow),
			Made<PvpDialog>("activeObject/RewardButton", t => () => t.OpenRewardWindow(0)),
			Made<PvpDialog>("activeObject/BoardButton", t => t.OpenBoardWindow),
			Tap<PvpDialog>("_searchCountButton", t => t.UpdateSearchWindow),
			Tap<PvpDialog>("_tabDailyActive", t => () => t.OpenRewardWindow(0)),
			Tap<PvpDialog>("_tabWeeklyActive", t => () => t.OpenRewardWindow(1)),
			Made<PvpDialog>("readyDialog/DeckButton", t => t.OpenDeckDialog),
			// The rows: an opponent opens the ready window, a past match its status.
			Tap<PvpEnemyNode>("_getButton", t => t.Click),
			Tap<HstPvpNode>("_getButton", t => t.OpenPvpStatusWindow),
			Made<PvpLifeBuyDialog>("reset/OKButton", t => t.ClickOKButton),
			// The battles' results, on the buttons they show last: back to the City, each side's status.
			Made<PvpResultDialog>("buttons/StageButton", t => t.ClickStage),
			Made<PvpResultDialog>("buttons/StatusButton", t => t.OpenPvpStatusWindow),
			Made<HorResultDialog>("buttons/BackButton", t => t.ClickBackButton),
			Made<HorResultDialog>("buttons/StatusButton", t => t.ClickStatusButton),
		};

		/// <summary>
		/// The raid's top and what it opens: the search (the enemy's start and support decks), the ready dialog (both
		/// sides' decks), the Hor deck (its icons with the support mark, the covers over the support places a low level
		/// cannot use), the life buy, the history with its rows and the status dialog they open.
		/// </summary>
		private static void HorTopLayout(HorTopDialog d)
		{
			Deep(d, 5, cityObjects.ToArray());
			HorSearchDialog hsd = Get<HorSearchDialog>(d, "hsd");
			Decks(hsd, "enemyStart", "enemySupport");
			HorReadyDialog hrd = Get<HorReadyDialog>(hsd, "hrd");
			Decks(hrd, "userStart", "userSupport", "enemyStart", "enemySupport");
			HorDeckDialog hdd = Get<HorDeckDialog>(hrd, "hdd");
			DeckLayout(hdd, Prefab<HorDeckIcon>(null, true));
			Set(hdd, "positionCovers", Enumerable.Range(3, 2).Select(i => CityChild(hdd.transform, "PositionCover" + i)).ToArray());
			HorHistoryDialog hhd = Get<HorHistoryDialog>(d, "hhd");
			// A row's reward button is its get button.
			Row<HstHorNode>(Get<HstHorContent>(hhd, "hhc"), hhd, n => Replace(n, "rewardButton", Get<Button>(n, "_getButton").gameObject));
			StatusDialog(Get<HorStatusDialog>(hhd, "hsd"), "userPrefab", "enemyPrefab");
			Fill(d);
		}

		/// <summary>
		/// The arena: its deck on the top and ready windows (and the opponent's), the windows (search, history, rewards,
		/// board, ready) each holding its list with the list's row, the status dialog a history row opens, the life buy
		/// (linked to the scene's shop) and the deck editor.
		/// </summary>
		private static void PvpLayout(PvpDialog d)
		{
			Deep(d, 5, cityObjects.ToArray());
			Decks(d, "_topDeckIcons", "_readyDeckIcons", "_readyDeckEnemyIcons");
			Set(d, "_pvpRankImageList", new List<Image> { CityAdd<Image>(d.transform, "Rank") });
			PvpStatusDialog status = Create<PvpStatusDialog>(d.transform, PvpStatusRows, 0, false);
			Window(d, "_serachDialog", Row<PvpEnemyNode>(Get<PvpEnemyContent>(d, "_pvpEnemyContent"), d, n => Decks(n, "_cityMonsterIconList")));
			Window(d, "_historyDialog", Row<HstPvpNode>(Get<HstPvpContent>(d, "_hstPvpContent"), status, n => Set(n, "_cityMonsterIcon", Held<CityMonsterIcon>(n.transform, "Icon"))));
			Window(d, "_rewardDialog", Row<MstPvpNode>(Get<MstPvpContent>(d, "_mstPvpContent"), null, n =>
			{
				Set(n, "_rewardIcons", Enumerable.Range(0, 3).Select(i => CityAdd<Image>(n.transform, "RewardIcon" + i)).ToArray());
				Set(n, "_rewardTexts", Enumerable.Range(0, 3).Select(i => CityAdd<Text>(n.transform, "RewardText" + i)).ToArray());
			}));
			Window(d, "_boardDialog", Row<PvpBoardNode>(Get<PvpBoardContent>(d, "_pvpBoardContent"), null));
			// The search's update button (with its count) and the reward list's tabs are in their windows.
			Window(d, "_serachDialog", Get<Button>(d, "_searchCountButton"));
			Get<Text>(d, "_searchCountText").transform.SetParent(Get<Button>(d, "_searchCountButton").transform, false);
			Window(d, "_rewardDialog", Get<GameObject>(d, "_tabDailyActive").transform);
			Window(d, "_rewardDialog", Get<GameObject>(d, "_tabWeeklyActive").transform);
			DeckLayout(Get<DeckDialog>(d, "_deckDialog"), Prefab<CityMonsterIcon>(null, true));
			Fill(d);
		}

		/// <summary>The status dialog's rows, four a side: each unit's icon (in a holder), its damage and meter.</summary>
		private static void PvpStatusRows(PvpStatusDialog s)
		{
			foreach (string side in new[] { "_playerUnitList", "_enemyUnitList" })
			{
				Set(s, side, Enumerable.Range(0, 4).Select(i => new PvpStatusDialog.UnitStatus
				{
					activeObject = CityChild(s.transform, side + i),
					cityMonsterIcon = Held<CityMonsterIcon>(s.transform, side + "Icon" + i),
					damage = CityAdd<Text>(s.transform, side + "Damage" + i),
					meter = CityAdd<Image>(s.transform, side + "Meter" + i),
				}).ToList());
			}
			Fill(s);
		}

		/// <summary>The deck editor: the icon it copies for the list and the deck, the deck's four places, its element filter linked back, its info text's frame.</summary>
		private static void DeckLayout(DeckDialog dd, GameObject iconPrefab)
		{
			Set(dd, "monsterIconPrefab", iconPrefab);
			Set(dd, "iconPositions", Enumerable.Range(1, 4).Select(i => CityChild(dd.transform, "IconPosition" + i)).ToArray());
			// The range tabs: all, near, middle, far.
			Set(dd, "buttonImages", new Image[4]);
			Set(Get<DeckElementDialog>(dd, "ded"), "dd", dd);
			// The info text shows and hides its frame, not the deck.
			if (Get<Text>(dd, "infoText").transform.parent == dd.transform) Held(dd, "infoText");
			// The sort panel the deck opens with: its dropdown's choices (level, rare, total power, stress).
			CityMonsterSort sort = Get<CityMonsterSort>(dd, "cityMonsterSort");
			if (sort != null) Get<Dropdown>(sort, "dropdown").options = Enum.GetNames(typeof(MonsterSortType)).Select(n => new Dropdown.OptionData { text = n }).ToList();
		}

		/// <summary>
		/// The island's places: the arena (PvP), the raid's gate (Hor) and the shard shop, each a box on the layer of its
		/// name beside the buildings' ground, which CityTouchManager opens pd, htd and the shop's last tab by.
		/// </summary>
		private static void IslandPlaces(Transform city, CityTouchManager touch, PvpDialog pd, HorTopDialog htd)
		{
			Set(touch, "pd", pd);
			Set(touch, "htd", htd);
			foreach (KeyValuePair<string, Vector3> place in new Dictionary<string, Vector3>
			{
				{ "Arena", new Vector3(-1800f, 900f, 0f) },
				{ "Hor", new Vector3(1800f, 900f, 0f) },
				{ "ShardShop", new Vector3(0f, -1400f, 0f) },
			})
			{
				GameObject go = new GameObject(place.Key) { layer = LayerMask.NameToLayer(place.Key) };
				go.transform.SetParent(city, false);
				go.transform.localPosition = place.Value;
				go.AddComponent<BoxCollider>().size = new Vector3(400f, 300f, 10f);
			}
		}

		/// <summary>The test screens kept in the City scene, closed: the stage select with its ten quest buttons, the deck test with its own deck editor.</summary>
		private static void TestScreens(Transform canvas)
		{
			CityDialog<TestStageSelectDialog>(canvas, d =>
			{
				Set(d, "iconPrefab", Enumerable.Range(0, 10).Select(i => Create<TestStageSelectIcon>(d.transform, null, 0)).ToArray());
				Fill(d);
			});
			Create<TestDeck>(canvas, t =>
			{
				DeckDialog dd = Get<DeckDialog>(t, "dd");
				Deep(dd, 3, cityObjects.ToArray());
				dd.gameObject.SetActive(false);
				DeckLayout(dd, Prefab<CityMonsterIcon>(null, true));
				Fill(dd);
			}, 1, false);
		}

		/// <summary>
		/// Opens a test screen of the City as the editor plays one (the start command's --test): stage (the stage select),
		/// catalog (the all-unit catalog over its display) or deck (the deck test, whose Start counts the decks). The decks
		/// are loaded first, as the dialogs that lead to a deck or a battle load them.
		/// </summary>
		public static void OpenTestScreen(string screen)
		{
			Transform canvas = GameObject.Find("CityCanvas").transform;
			Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.LoadTblDeck, null, null, null, true, decks =>
			{
				CityDataManager.tblDeck = decks;
				if (screen == "stage") canvas.GetComponentInChildren<TestStageSelectDialog>(true).Open();
				if (screen == "deck") canvas.GetComponentInChildren<TestDeck>(true).gameObject.SetActive(true);
				if (screen != "catalog") return;
				canvas.GetComponentInChildren<TestUnitDisplay>(true).gameObject.SetActive(true);
				canvas.GetComponentInChildren<TestAllUnitCatalogTialog>(true).Open();
			}, null);
		}

		/// <summary>Deck icon rows of four, each icon in a holder (CityMonsterIcon.SetActive shows or hides its parent).</summary>
		private static void Decks(Component owner, params string[] fields)
		{
			foreach (string field in fields)
			{
				Set(owner, field, HeldChildren<CityMonsterIcon>(owner.transform, field.TrimStart('_'), 4));
			}
		}

		private static T Held<T>(Transform parent, string name) where T : Component
		{
			T icon = CityAdd<T>(CityChild(parent, name).transform, "Icon");
			Wire(icon, 0);
			return icon;
		}

		/// <summary>Puts a list under the window that shows it.</summary>
		private static void Window(Component dialog, string window, Component list)
		{
			list.transform.SetParent(Get<Component>(dialog, window).transform, false);
		}

		/// <summary>Gives a list its row template N, linked to the dialog that holds the list (holder); then may lay out the row.</summary>
		private static Component Row<N>(Component list, Component holder, Action<N> then = null) where N : NodeBase
		{
			N node = Create<N>(list.transform, n =>
			{
				Deep(n, 1, cityObjects.ToArray(), holder);
				if (then != null) then(n);
				Fill(n);
			}, 0);
			Set(list, "_nodeBase", node);
			return list;
		}

		/// <summary>
		/// Links each empty serialized reference of c to the holder of its type (the prefab's own dialogs) or else the
		/// scene's object of its type (see Join), makes the rest as Wire does, and goes on down, to depth, into the game's
		/// own parts that c holds (its dialogs closed).
		/// </summary>
		private static void Deep(Component c, int depth, Component[] scene, params Component[] holders)
		{
			holders = holders.Where(h => h != null).ToArray();
			List<Component> parts = new List<Component>();
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !typeof(Component).IsAssignableFrom(f.FieldType) || IsEngineType(f.FieldType)) continue;
					if (f.GetValue(c) == null) f.SetValue(c, holders.FirstOrDefault(h => h != c && f.FieldType.IsInstanceOfType(h)));
				}
			}
			Join(c, 0, scene);
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !typeof(Component).IsAssignableFrom(f.FieldType) || IsEngineType(f.FieldType)) continue;
					if (depth <= 0) continue;
					if (f.GetValue(c) == null && !f.FieldType.IsAbstract) f.SetValue(c, Child(c, f.Name).AddComponent(f.FieldType));
					Component part = (Component)f.GetValue(c);
					if (part != null && part != c && Holds(c.transform, part.transform)) parts.Add(part);
				}
			}
			foreach (Component part in parts.Distinct())
			{
				// A dialog the prefab holds stays closed until it is opened.
				if (part is DialogBase) part.gameObject.SetActive(false);
				Deep(part, depth - 1, scene, holders.Concat(new[] { c }).ToArray());
			}
		}

		private static bool Holds(Transform holder, Transform t)
		{
			for (; t != null; t = t.parent) if (t == holder) return true;
			return false;
		}
	}
}
