// The City scene's unit and item dialogs as their prefabs hold them beyond what Create and Fill make: the where-to-get
// search (one for the scene, with its node and symbols), the item box's equip list and shard sale linked back to it, the
// element table's rows, the obtained items' detail, the free lessons' icon; the icons whose lock or error text the icon
// shows and hides through the text's holder; the building timer, which takes no taps; the profile and the test catalog.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>What the buttons of the unit detail, the catalog and its sort panel, the item box and the item detail, the profile and the test catalog call (see GameHost.Buttons.cs).</summary>
		private static readonly Control[] unitControls =
		{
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
			CityDialog<TestAllUnitCatalogTialog>(canvas, d =>
			{
				Set(d, "icon", Create<TestIcon>(CityChild(d.transform, "Content").transform, null, 0, false));
				Set(d, "sprite", UnitBases().Select(u => u.Key).OrderBy(id => id)
					.Select(id => global::Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + id)).ToArray());
			});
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
