// The City scene's unit and item dialogs as their prefabs hold them beyond what Create and Fill make: the where-to-get
// search (one for the scene, with its node and symbols), the item box's equip list and shard sale linked back to it, the
// element table's rows, the obtained items' detail, the free lessons' icon; the icons whose lock or error text the icon
// shows and hides through the text's holder; the building timer, which takes no taps; the profile and the test catalog.
// What their buttons call.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>What the buttons of the unit detail, the catalog and its sort panel, the item box and the item detail, the profile and the test catalog's display call (see GameHost.Buttons.cs).</summary>
		private static readonly Control[] unitControls =
		{
			// The unit's page: level up by one or three, evolution, class up, skill up, the bulk lessons; its five tabs, the
			// arrows to the previous and next unit, the skill and three ability slots, the monster (a tap plays its moves),
			// the stress recovery, the element table and the coins' shop.
			Tap<UnitDetailDialog>("button1", t => () => t.LevelUp(1)),
			Tap<UnitDetailDialog>("button3", t => () => t.LevelUp(3)),
			Tap<UnitDetailDialog>("rarityButton", t => t.ClickEvolution),
			Tap<UnitDetailDialog>("classUpButton", t => t.ClickClassUp),
			Tap<UnitDetailDialog>("skillButton", t => t.ClickSkillButton),
			Tap<UnitDetailDialog>("bulkButton", t => t.ClickBulkLesson),
			Made<UnitDetailDialog>("Tab", Enum.GetValues(typeof(UnitDetailDialog.RightTab)).Length, (t, i) => () => t.SelectTab(i)),
			Made<UnitDetailDialog>("Previous", t => () => t.ClickArrow(-1)),
			Made<UnitDetailDialog>("Next", t => () => t.ClickArrow(1)),
			Made<UnitDetailDialog>("Ability", 4, (t, i) => () => t.ClickAbility(i)),
			Tap<UnitDetailDialog>("monsterContent", t => t.ClickMonster),
			Made<UnitDetailDialog>("StressRecover", t => t.UnitStressRecover),
			Made<UnitDetailDialog>("ElementInfo", t => t.UnitElementInfoDialogOpen),
			Made<UnitDetailDialog>("CoinShop", t => t.OpenCoinShop),
			// The element table's attack and defence views.
			Tap<UnitElementInfoDialog>("buttons", (t, i) => () => t.SelectButton(i)),
			// What the unit's page opens: the evolution's and the weapon's OK, the dojo's tabs (all, then each ability
			// category) and icons (the ability; its picture shows the ability's detail), the lesson categories (1-15), the
			// lesson's yes, the bulk lessons' execute, the lesson icons.
			Made<EvolutionDialog>("OK", t => t.ClickButton),
			Made<DetailArmsDialog>("OK", t => t.ClickButton),
			Made<DojoDialog>("Tab", 4, (t, i) => () => t.ClickTab(i)),
			Tap<DojoIcon>("button", t => t.Click),
			Made<DojoIcon>("Detail", t => t.ClickIcon),
			Made<LessonCategoryDialog>("Category", 15, (t, i) => () => t.ClickButton(i + 1)),
			Made<LessonCheckDialog>("Yes", t => t.ClickYes),
			Tap<LessonProductionDialog>("execute", t => t.ClickButton),
			Tap<LessonIcon>("button", t => t.OnClick),
			Tap<UnitLevelUpDialog>("button1", t => () => t.LevelUp(1)),
			Tap<UnitLevelUpDialog>("button3", t => () => t.LevelUp(3)),
			// The catalog's stress recovery; its sort panel: the sort order, each element (1-9) and all of them, each role,
			// range (1-3) and attack type (1-2).
			Tap<UnitCatalogDialog>("stressRecovorButton", t => t.OpenStressRecoverDialog),
			Change<CityMonsterSort>("dropdown", (t, i) => (UnityAction<int>)(v => t.ChengeSortType())),
			Made<CityMonsterSort>("Element", Elements, (t, i) => () => t.ChengeRefineElemnt(i)),
			Made<CityMonsterSort>("AllElements", t => t.ChengeRefineAllElemnt),
			Made<CityMonsterSort>("Role", 4, (t, i) => () => t.ChengeRefineRole(i)),
			Made<CityMonsterSort>("Range", 3, (t, i) => () => t.ChengeRefineRange(i)),
			Made<CityMonsterSort>("AttackType", 2, (t, i) => () => t.ChengeRefineAttackType(i)),
			// The stress recovery's choice of item.
			Change<UnitStressRecoverDialog>("toggles", (t, i) => (UnityAction<bool>)(on => { if (on) t.SelectToggle(i); })),
			// The item box: its tabs, the selected item's icon (its detail) and its buttons (use and summon the game wires).
			Tap<ItemDialog>("tabButtons", (t, i) => () => t.SelectTab(i)),
			Made<ItemDialog>("LeftItemIcon", t => t.LeftItemIconClick),
			Tap<ItemDialog>("goBlackSmithButton", t => t.GoBlackSmithDialog),
			Tap<ItemDialog>("goDojoButton", t => t.GoDojoDialog),
			Tap<ItemDialog>("goReartyUPButton", t => t.GoUnitDitailDialog),
			Tap<ItemDialog>("goSearchItemButton", t => t.GoSearchItemDialog),
			Tap<ItemDialog>("goStressRecoverDialogButton", t => t.GoUnitStressRecoverDialog),
			Tap<ItemDialog>("goUnitDetailFromShadeButton", t => t.GoUnitDetailFromShade),
			Tap<ItemDialog>("haveAbleAbilityUnitsButton", t => t.SetAbleAbilityUnitListOpen),
			Tap<ItemDialog>("haveWeaponUnitsButton", t => t.EquipUnitListDialogOpen),
			Tap<ItemDialog>("saleButton", t => t.ClickSale),
			Tap<ItemDialog>("synthesisButton", t => t.SynthesisStart),
			// The shard sale: its slider, the arrows taking one off or adding one, its OK.
			Change<ShardSaleDialog>("slider", (t, i) => (UnityAction<float>)(v => t.UpdateSlider())),
			Made<ShardSaleDialog>("Minus", t => () => t.ClickArrow(-1)),
			Made<ShardSaleDialog>("Plus", t => () => t.ClickArrow(1)),
			Made<ShardSaleDialog>("OK", t => t.ClickButton),
			// The item detail's where-to-get search, and the search's places.
			Made<ItemDetailDialog>("Search", t => t.SearchItemDialogOpen),
			Tap<SearchItemDialogNode>("button", t => t.OnClick),
			// The profile's icon choice.
			Made<PersonalUnitIcon>("Button", t => t.Click),
			// The test catalog's display: a button for each motion of the monster shown.
			Made<TestUnitDisplay>("Idle", t => t.Idle),
			Made<TestUnitDisplay>("Walk", t => t.Walk),
			Made<TestUnitDisplay>("Run", t => t.Run),
			Made<TestUnitDisplay>("Fishing", t => t.Fishing),
			Made<TestUnitDisplay>("Attack", t => t.Attack),
			Made<TestUnitDisplay>("Skill", t => t.Skill),
			Made<TestUnitDisplay>("Damage", t => t.Damage),
			Made<TestUnitDisplay>("Win", t => t.Win),
			Made<TestUnitDisplay>("Destroy", t => t.Destroy),
		};

		/// <summary>The number of elements (MstUnitBaseDto.element 1-9): the element table has a row for each.</summary>
		private const int Elements = 9;

		/// <summary>The search's symbols by drop spot (SearchItemDialogNode.SearchItemType 1-10; 0 is no spot).</summary>
		private const int DropSpots = 11;

		/// <summary>Joins the unit and item dialogs that BuildCity made to the scene's own (called once the scene holds them all).</summary>
		private static void UnitsLayout(Transform canvas)
		{
			ItemDialog itemDialog = cityObjects.OfType<ItemDialog>().First();
			UnitDetailDialog udd = cityObjects.OfType<UnitDetailDialog>().First();
			ItemDetailDialog idd = cityObjects.OfType<ItemDetailDialog>().First();

			// One where-to-get search: the item box, the item detail and the unit's page open it; its nodes lead to the
			// quest map, the summon, the extra challenges or (the camera tweening there) a building of the island.
			SearchItemDialog search = CityDialog<SearchItemDialog>(canvas, d =>
			{
				Set(d, "_node", Create<SearchItemDialogNode>(d.transform, null, 0, false));
				Set(d, "SearchItemIconsName", Enumerable.Range(0, DropSpots).Select(spot => spot == 0 ? string.Empty : spot.ToString()).ToArray());
				d.tweenPos = cityObjects.OfType<CityCamera>().First().GetComponent<uTools.uTweenPosition>();
			});
			Replace(itemDialog, "searchItemDialog", search);
			Replace(idd, "searchItemDialog", search);
			Replace(udd, "searchItemDialog", search);

			// The item box's list of the units that hold an item, and its shard sale, both back to the item box.
			EquipUnitListDialog equip = Get<EquipUnitListDialog>(itemDialog, "eqlDialog");
			Replace(equip, "iDialog", itemDialog);
			Replace(equip, "monsterIconPrefab", Prefab<CityMonsterIcon>(null, true));
			Replace(Get<ShardSaleDialog>(itemDialog, "ssd"), "_id", itemDialog);
			// Its buttons to the summon and the forge open the city's.
			BuildingUI bu = cityObjects.OfType<BuildingUI>().First();
			Replace(itemDialog, "summonDialog", Get<SummonDialog>(bu, "std"));
			Replace(itemDialog, "blacksmithDialog", Get<BlacksmithDialog>(bu, "bd"));

			// The unit's element table: a rate for each element.
			UnitElementInfoDialog elements = Get<UnitElementInfoDialog>(udd, "unitElementInfoDialog");
			foreach (Text row in Get<Text[]>(elements, "elementTexts")) Object.DestroyImmediate(row.gameObject);
			Set(elements, "elementTexts", Enumerable.Range(0, Elements).Select(i => CityAdd<Text>(elements.transform, "ElementText" + i)).ToArray());
			Replace(Get<FreeLessonDialog>(udd, "fld"), "iconPrefab", Prefab<LessonIcon>(i => Held(i, "errorText")));
			// The unit's ability slot shows the button that sets an ability or the one that takes it off (or the class it needs).
			GameObject[] abilityMenu = Get<GameObject[]>(udd, "abilityMenu");
			abilityMenu[0].AddComponent<Button>().onClick.AddListener(udd.ClickSetAbility);
			abilityMenu[1].AddComponent<Button>().onClick.AddListener(udd.ClickRemoveAbility);
			// The dojo's check holds its OK (its warning only closes).
			DojoCheckDialog dcd = Get<DojoCheckDialog>(udd, "dcd");
			AddButton(Get<GameObject>(dcd, "check"), "OK").onClick.AddListener(dcd.OnClick);
			// Each sort panel's toggle shows (on) or hides every unit.
			foreach (CityMonsterSort sort in canvas.GetComponentsInChildren<CityMonsterSort>(true))
			{
				Toggle all = CityAdd<Toggle>(sort.transform, "RefineAll");
				all.isOn = true;
				all.onValueChanged.AddListener(sort.RefineAllChenge);
			}

			// An obtained item opens the scene's item detail (the obtained items' dialog is made before it).
			Replace(cityObjects.OfType<ObtainItemDialog>().First(), "idd", idd);

			// The profile (the header's user part opens it), the manager of its settings and its icon choice.
			PersonalDialog profile = CityDialog<PersonalDialog>(canvas, Fill);
			CityAdd<PersonalManager>(canvas, "PersonalManager").personalDialog = profile;
			AddButton(canvas.GetComponentInChildren<CityFrontUIUser>().gameObject, "Profile").onClick.AddListener(profile.Open);
			PersonalUnitIconSelectDialog iconSelect = CityDialog<PersonalUnitIconSelectDialog>(canvas, d => Set(d, "iconPrefab", Prefab<PersonalUnitIcon>()));
			// The profile's buttons: its icon opens the icon choice; the language ones ask to change the language.
			AddButton(profile.gameObject, "Icon").onClick.AddListener(iconSelect.Open);
			AddButton(profile.gameObject, "Japanese").onClick.AddListener(() => profile.ClickLanguege((int)Language.Japanese));
			AddButton(profile.gameObject, "English").onClick.AddListener(() => profile.ClickLanguege((int)Language.English));

			// The test catalog of every monster: an icon (from its template) per unit base, numbered as the monster prefabs.
			TestAllUnitCatalogTialog catalog = CityDialog<TestAllUnitCatalogTialog>(canvas, d =>
			{
				Set(d, "icon", Create<TestIcon>(CityChild(d.transform, "Content").transform, null, 0, false));
				Set(d, "sprite", UnitBases().Select(u => u.Key).OrderBy(id => id)
					.Select(id => global::Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + id)).ToArray());
			});
			// Its display stands beside it (the monster picked stays as the catalog closes), shown with the test screen; a
			// button on it opens the catalog again.
			TestUnitDisplay display = Get<TestUnitDisplay>(catalog, "display");
			display.transform.SetParent(canvas, false);
			display.gameObject.SetActive(false);
			AddButton(display.gameObject, "Catalog").onClick.AddListener(catalog.Open);
		}


		/// <summary>The building timer as its prefab holds it: its gauge and time over the building take no taps.</summary>
		private static void TimerLayout(BuildingTimer timer)
		{
			Wire(timer, 0);
			Get<Image>(timer, "gauge").raycastTarget = false;
			Get<Text>(timer, "timer").raycastTarget = false;
		}
	}
}
