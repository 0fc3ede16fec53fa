// The City scene's quest, extra and survival dialogs as the scene holds them: the area map, the stage map and the
// ready dialog (with its reset, skip result and life dialogs), the extra challenges with their ready dialog, the
// survival map, its ready and continue dialogs, and the one deck dialog the ready dialogs open; each linked to the
// others and to the city's shop, item detail, tutorial and Hor top; the city's data manager reopens them on the
// way back from a battle.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>What the buttons of the quest, extra and survival dialogs, the deck dialogs, and the quest and extra battles' results call (see GameHost.Buttons.cs).</summary>
		private static readonly Control[] questControls =
		{
			// Every deck editor of the scene (the quest's, the arena's, the raid's, the test deck's): play, close (saving the
			// deck), the survival continue, the range tabs (all, near, middle, far) and the element filter it sorts by.
			Tap<DeckDialog>("playButton", t => t.ClickPlay),
			Tap<DeckDialog>("closeButton", t => t.Close),
			Tap<DeckDialog>("_survivalRiviveButton", t => InScene<SurvivalContinueDialog>().SetInfo),
			Tap<DeckDialog>("buttonImages", (t, i) => () => t.ClickSortButton(i)),
			Made<DeckDialog>("ElementButton", t => Get<DeckElementDialog>(t, "ded").Open),
			// The filter's buttons: all (0), then each element (1-9).
			Made<DeckElementDialog>("ElementButton", 10, (t, i) => i == 0 ? (() => t.SetAll()) : () => t.ClickButton(i)),
			Tap<DeckElementDialog>("closeButton", t => t.Close),

			// Quest: the stage map's achievements (of its area), difficulty and area arrows; the ready dialog's formation and
			// skip; the reset's and the skip result's OK.
			Tap<QuestStageDialog>("achieveButton", t => InScene<AchieveDialog>().Open),
			Made<QuestStageDialog>("NormalButton", t => () => t.ClickDifficultButton(true)),
			Made<QuestStageDialog>("HardButton", t => () => t.ClickDifficultButton(false)),
			Tap<QuestStageDialog>("arrowButtons", (t, i) => () => t.ClickArrowButton(i == 0 ? -1 : 1)),
			Made<QuestReadyDialog>("FormationButton", t => t.ClickFormationButton),
			Tap<QuestReadyDialog>("skipButton", t => t.ClickSkip),
			Made<QuestResetDialog>("reset/OKButton", t => t.ClickOKButton),
			Tap<SkipResultDialog>("button", t => t.Close),

			// Extra and survival: the ready dialogs' formation, the survival map's shop, the continue's OK.
			Tap<ExtraReadyDialog>("formationButton", t => t.ClickFormationButton),
			Made<SurvivalMapDialog>("ShopButton", t => t.OpenShop),
			Made<SurvivalReadyDialog>("FormationButton", t => t.ClickFormationButton),
			Made<SurvivalContinueDialog>("reset/OKButton", t => t.ClickOKButton),

			// The test screens: the deck test's arrows and its deck's button; the stage select's page arrows, retry and each stage's button.
			Made<TestDeck>("DeckButton", t => t.ClickButton),
			Made<TestDeck>("Arrow", 2, (t, i) => () => t.ClickArrow(i == 0 ? -1 : 1)),
			Made<TestStageSelectDialog>("Arrow", 2, (t, i) => () => t.ClickArrow(i == 0 ? -1 : 1)),
			Tap<TestStageSelectDialog>("retry", t => t.Retry),
			Made<TestStageSelectIcon>("Button", t => t.OnCklick),

			// The quest and extra battles' results: back to the stage (or map) and the units' status, shown with their buttons.
			Made<QuestResultDialog>("buttons/StageButton", t => t.ClickStage),
			Made<QuestResultDialog>("buttons/StatusButton", t => t.ClickStatus),
			Made<ExtraResultDialog>("buttons/StageButton", t => t.ClickStage),
			Made<ExtraResultDialog>("buttons/StatusButton", t => t.ClickStatus),
		};

		/// <summary>Makes the quest, extra and survival dialogs under the canvas and gives them to the city's data manager.</summary>
		private static void QuestDialogs(Transform canvas, CityDataManager cdm)
		{
			// The deck and life dialogs the ready dialogs share (the scene's other decks and life dialogs are their own).
			DeckDialog dd = Create<DeckDialog>(canvas, d =>
			{
				// The shared deck and life dialogs are linked before they join the list, so
				// neither links to itself.
				Join(d, 1, cityObjects.ToArray());
				DeckLayout(d);
			}, 0, false);
			LifeBuyDialog lbd = Create<LifeBuyDialog>(canvas, d => Join(d, 1, cityObjects.ToArray()), 0, false);
			// They join the list only while the quest, extra and survival dialogs are made, so
			// those ready dialogs open these two.
			cityObjects.Add(dd);
			cityObjects.Add(lbd);

			// Quest: area -> stage -> ready, the ready dialog's reset and skip result.
			SkipResultDialog skip = CityDialog<SkipResultDialog>(canvas, d =>
			{
				Fill(d);
				// The skip result's item icons also carry a scale tween.
				Set(d, "iconPrefab", Prefab<ObtainItemIcon>(c => c.gameObject.AddComponent<uTools.uTweenScale>()));
			});
			QuestResetDialog reset = CityDialog<QuestResetDialog>(canvas);
			QuestReadyDialog qrd = CityDialog<QuestReadyDialog>(canvas, d =>
			{
				Set(d, "deckIcons", new CityMonsterIcon[4]);
				Set(d, "rankIcon", new Image[3]);
				Set(d, "elemUps", new GameObject[4]);
				Set(d, "elemDowns", new GameObject[4]);
				Fill(d);
				// The boss icon is moved into its holder after Fill, so it is not left out of the
				// holder when Fill fills arrays.
				Held(d, "bossIcon");
				Set(d, "itemIconPrefab", Prefab<ObtainItemIcon>());
			});
			Replace(reset, "qrd", qrd);
			QuestStageDialog qsd = CityDialog<QuestStageDialog>(canvas, d =>
			{
				// Fifteen stages an area (every third also hard), with their stars, shards and elements by five.
				Set(d, "sbs", new QuestDialogButton[15]);
				Set(d, "bgs", new Image[4]);
				Set(d, "buttonCover", new GameObject[2]);
				Set(d, "arrowButtons", new GameObject[2]);
				Set(d, "sris", new StageRankIcon[5]);
				Set(d, "monsterShards", new Image[5]);
				Set(d, "monsterElements", new Image[5]);
				Fill(d);
				Buttons(d);
			});
			QuestAreaDialog qad = CityDialog<QuestAreaDialog>(canvas, d =>
			{
				// An area button per area of the map.
				Fill(d);
				Buttons(d);
			});
			Replace(qsd, "qad", qad);

			// Extra: the challenges, their ready dialog, the survival map with its ready and continue dialogs.
			ExtraReadyDialog erd = CityDialog<ExtraReadyDialog>(canvas, d =>
			{
				Set(d, "cmi", new CityMonsterIcon[4]);
				Fill(d);
			});
			SurvivalReadyDialog srd = CityDialog<SurvivalReadyDialog>(canvas, d =>
			{
				// The opponent's units.
				Set(d, "cmis", new CityMonsterIcon[4]);
				Fill(d);
			});
			CityDialog<SurvivalContinueDialog>(canvas);
			SurvivalMapDialog smd = CityDialog<SurvivalMapDialog>(canvas, d =>
			{
				// Ten stages a day.
				Set(d, "qdb", new QuestDialogButton[10]);
				Fill(d);
				Buttons(d);
			});
			ExtraDialog ed = CityDialog<ExtraDialog>(canvas, d =>
			{
				Set(d, "iconPrefab", Prefab<ExtraIcon>(icon =>
				{
					Replace(icon, "ed", null);
					Get<Button>(icon, "button").onClick.AddListener(icon.OnClick);
					// The count sits on its badge, which it shows and hides.
					Text count = Get<Text>(icon, "noticeCount");
					// The count moves under a Notice holder, so showing or hiding the badge also
					// shows or hides the count.
					count.transform.SetParent(CityChild(icon.transform, "Notice").transform, false);
				}));
				Set(Get<UINotice>(d, "uiNoticeHor"), "_uiNoticeType", UINoticeType.Hor);
			});
			// They are taken off again, so dialogs made after this, which have their own deck and
			// life dialogs, never link to these.
			cityObjects.Remove(dd);
			cityObjects.Remove(lbd);

			// The item search's way to a quest or to the survival map.
			foreach (SearchItemDialog search in canvas.GetComponentsInChildren<SearchItemDialog>(true))
			{
				// Every item search under the canvas, including those inside other dialogs, is
				// pointed at this scene's area map and extra list.
				Replace(search, "questAreaDialog", qad);
				Replace(search, "extraDialog", ed);
			}

			Set(cdm, "qad", qad);
			Set(cdm, "qsd", qsd);
			Set(cdm, "qrd", qrd);
			Set(cdm, "ed", ed);
			Set(cdm, "erd", erd);
			Set(cdm, "smd", smd);
		}

		/// <summary>
		/// The deck dialog: the list of the user's units and the deck's four places (its icons copied from the monster icon
		/// prefab), the range tabs, the element filter that sorts it back; no sort panel.
		/// </summary>
		private static void DeckLayout(DeckDialog d)
		{
			// The other overload lays out the deck with a monster icon held on a child. The sort
			// panel is then removed and the arrays are filled.
			DeckLayout(d, Prefab<CityMonsterIcon>(null, true));
			// The deck has no sort panel. It is destroyed and the field cleared before Fill, so
			// Fill never walks it.
			UnityEngine.Object.DestroyImmediate(Get<CityMonsterSort>(d, "cityMonsterSort").gameObject);
			Set(d, "cityMonsterSort", null);
			Fill(d);
		}

		/// <summary>A map's buttons call their button script when tapped.</summary>
		private static void Buttons(Component map)
		{
			// Each map button's own Button calls its QuestDialogButton when tapped. This covers
			// the buttons Fill made, which is why it runs after Fill.
			foreach (QuestDialogButton b in map.GetComponentsInChildren<QuestDialogButton>(true)) Get<Button>(b, "button").onClick.AddListener(b.OnClick);
		}

		/// <summary>Puts a part the owner holds (a monster icon, a lock or error text) in a holder of its own (the part shows and hides its parent).</summary>
		private static void Held(Component owner, string field)
		{
			Component part = Get<Component>(owner, field);
			// The part is moved into a new holder named field+"Holder", for example
			// "unlockHolder". Hiding the part's parent then hides only the part.
			part.transform.SetParent(CityChild(owner.transform, field + "Holder").transform, false);
		}
	}
}
