// The City scene (the island: buildings laid out by BuildingCreator from the user's tblBuilding, the camera, touch,
// the header, the building menu, the dialogs the city opens with the layouts their prefabs hold, the home menu, the
// login rewards and the tutorials) and the prefabs the city loads by Resources.Load (buildings by type, their timers
// and notices, grass, smoke, the objects that fly to the header). Fill, Prefab and Node lay out what a prefab holds
// beyond single references.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>What the buttons of the island's buildings: the building menu, the creator, the build list, facility work, lessons and their skips call (see GameHost.Buttons.cs).</summary>
		private static readonly Control[] cityControls =
		{
			// The building menu, in BuildingUI.Menu's order.
			Tap<BuildingUI>("buttons", (t, i) => new UnityAction[] { t.TouchLevelUp, t.TouchSale, t.TouchAction, t.TouchSkipAction, t.TouchSkipBuild, t.TouchSkipLesson }[i]),
			Tap<BuildingCreator>("okButton", t => t.OK),
			Tap<BuildingLevelUpDialog>("okButton", t => t.LevelUp),
			Made<BuildingSaleDialog>("Sale", t => t.Sale),
			Made<FastConstructDialog>("Skip", t => t.DoFast),
			Made<SkipActionDialog>("Skip", t => t.DoSkip),
			Change<BuildingProductionDialog>("slider", (t, i) => (UnityAction<float>)(v => t.UpdateSlider())),
			Made<BuildingProductionDialog>("Minus", t => () => t.ClickArrow(-1)),
			Made<BuildingProductionDialog>("Plus", t => () => t.ClickArrow(1)),
			Made<BuildingProductionDialog>("OK", t => t.ClickButton),
			Tap<SelectUnitDialog>("executeButton", t => t.ClickExecute),
			Tap<SelectUnitDialog>("stressRecovorButton", t => t.OpenStressRecoverDialog),
			Tap<BuildingMenuIcon>("button", t => t.Click),
			// The build list's tabs: buildings, decorations.
			Made<BuildingDialog>("Tab", 2, (t, i) => () => t.ClickCategory(i)),
			Tap<BuildingIcon>("button", t => t.Click),
			Tap<BlacksmithIcon>("button", t => t.Click),
			// The arms' picture opens their detail.
			Made<BlacksmithIcon>("Detail", t => t.ClickIcon),
			Tap<SkipLessonDialog>("lessonButton", t => t.DoSkipLesson),
			Change<SkipLessonDialog>("itemSliders", (t, i) => (UnityAction<float>)(v => t.UpdateSlider(i))),
			// Each lesson book's arrows: Arrow0 fewer of the first, Arrow1 more of it, and so on.
			Made<SkipLessonDialog>("Arrow", 6, (t, i) => () => t.ClickArrow(i)),
		};

		static partial void AddCity()
		{
			AddCityPrefabs();
			SceneContent(Scene.City, BuildCity);
		}

		/// <summary>The component a building type's prefab carries (MstBuildingDto.type; 26-27 grass, 31-34 island extensions).</summary>
		private static Type BuildingComponent(int type)
		{
			switch (type)
			{
				case 1: return typeof(BuildingFood);
				case 2: return typeof(BuildingBed);
				case 3: return typeof(BuildingMine);
				case 4: return typeof(BuildingBase);
				case 5: return typeof(BuildingDojo);
				case 6: return typeof(BuildingCave);
				case 7: return typeof(BuildingBlackSmith);
				case 8: return typeof(BuildingCave);
				case 9: return typeof(BuildingFishing);
				case 10: return typeof(BuildingSummon);
				case 11: return typeof(BuildingHouse);
				case 26:
				case 27: return typeof(BuildingObstacleGrass);
				case 31:
				case 32:
				case 33:
				case 34: return typeof(BuildingObstacleExtension);
			}
			// Every unlisted type gets BuildingObstacle, for example 12-25, 28-30 and 35-42.
			// AddBuildingPrefab then gives those prefabs their obstacle removal.
			return typeof(BuildingObstacle);
		}

		private static void AddCityPrefabs()
		{
			GameObject timer = Engine.AddPrefab("Prefabs/City/BuildingTimer", go => TimerLayout(go.AddComponent<BuildingTimer>()));
			GameObject notice = Engine.AddPrefab("Prefabs/City/Notice", go => Wire(go.AddComponent<WorldToScreenCityObject>(), 0));
			Engine.AddPrefab("Prefabs/City/CompleteNotice", go =>
			{
				go.AddComponent<WorldToScreenCityObject>();
				GameObject button = new GameObject("Button");
				button.transform.SetParent(go.transform, false);
				button.AddComponent<Image>();
				button.AddComponent<Button>();
			});
			Engine.AddPrefab("Prefabs/City/AcquisitionObjectText", go => Wire(go.AddComponent<AcquisitionObject>(), 0));
			Engine.AddPrefab("Prefabs/City/AcquisitionObject", go => Wire(go.AddComponent<AcquisitionObject>(), 0));
			Engine.AddPrefab("Prefabs/City/CityEffectSmoke", go => { });
			Engine.AddPrefab("Prefabs/Monster/PlayMonster", go => go.AddComponent<PlayMonster>());
			// There are two grass kinds with three variants each: BuildingGrass_1_1 to
			// BuildingGrass_2_3, six prefabs in all.
			for (int grass = 1; grass <= 2; grass++)
			{
				for (int variant = 1; variant <= 3; variant++)
				{
					Engine.AddPrefab("Prefabs/Building/BuildingGrass_" + grass + "_" + variant, go => Wire(go.AddComponent<BuildingGrass>(), 0));
				}
			}
			GameObject unitIcon = Engine.AddPrefab("Prefabs/City/BuildingUnitIcon", go => Wire(go.AddComponent<ObtainItemIcon>(), 0));
			// There are 42 types with one plain and five image-level prefabs each, so 42 × 6 = 252
			// paths are registered, whether or not a type uses them.
			for (int type = 1; type <= 42; type++)
			{
				AddBuildingPrefab("Prefabs/Building/Building_" + type, type, timer, notice, unitIcon);
				// Decorations (category 2) have one prefab per image level.
				for (int imageLevel = 1; imageLevel <= 5; imageLevel++)
				{
					AddBuildingPrefab("Prefabs/Building/Building_" + type + "_" + imageLevel, type, timer, notice, unitIcon);
				}
			}
		}

		/// <summary>
		/// A building: its script, a collider on the "Grass" layer that touch and placement hit, the construction timer,
		/// the timer and notice positions and, for facilities that show their workers as icons, the icon row.
		/// </summary>
		private static void AddBuildingPrefab(string path, int type, GameObject timer, GameObject notice, GameObject unitIcon)
		{
			Engine.AddPrefab(path, go =>
			{
				// "Building_" is 9 characters, so the search for another underscore starts after
				// the type number. For example, "Prefabs/Building/Building_12" has none and gets
				// type 12's component, while "Building_12_3" has one and gets BuildingDecoration.
				// The folder "Building/" does not match "Building_".
				Type component = path.IndexOf('_', path.IndexOf("Building_") + 9) < 0 ? BuildingComponent(type) : typeof(BuildingDecoration);
				BuildingBase building = (BuildingBase)go.AddComponent(component);
				// Types 29 and 30 carry BuildingGrass beside their building script, which for them
				// is BuildingObstacle.
				if (type == 29 || type == 30) go.AddComponent<BuildingGrass>();
				// Only the exact default type gets this. Grass (26-27) and extensions (31-34) have
				// their own subclasses and do not.
				if (component == typeof(BuildingObstacle)) ObstacleRemoval((BuildingObstacle)building);
				GameObject colliderObject = new GameObject("Collider") { layer = LayerMask.NameToLayer("Grass") };
				colliderObject.transform.SetParent(go.transform, false);
				colliderObject.AddComponent<BoxCollider>().size = new Vector3(260f, 153f, 10f);
				colliderObject.AddComponent<Rigidbody>();
				colliderObject.AddComponent<BuildingCollider>().bb = building;
				GameObject construction = new GameObject("Construction");
				construction.transform.SetParent(go.transform, false);
				// The construction part starts hidden. The building decides when it shows, through
				// cb.
				construction.SetActive(false);
				ConstructionBuilding cb = construction.AddComponent<ConstructionBuilding>();
				Set(cb, "timer", timer);
				Set(cb, "timerPosition", CityChild(go.transform, "ConstructionTimerPosition"));
				building.cb = cb;
				Set(building, "timer", timer);
				Set(building, "notice", notice);
				Set(building, "timerPosition", CityChild(go.transform, "TimerPosition"));
				Set(building, "noticePosition", CityChild(go.transform, "NoticePosition"));
				GameObject selectEffect = CityChild(go.transform, "SelectEffect");
				// The selection highlight starts hidden, so an unselected copy shows none.
				selectEffect.SetActive(false);
				Set(building, "selectEffect", selectEffect);
				// Only mines and caves get the icon row and the icon prefab. Other buildings keep
				// these fields empty.
				if (building is BuildingMine || building is BuildingCave)
				{
					GameObject icons = CityChild(go.transform, "Icons");
					CityChild(icons.transform, "Frame");
					Set(building, "iconContent", icons);
					Set(building, "iconPrefab", unitIcon);
				}
				if (building is BuildingHouse) Set(building, "playMonsterConstant", CityChild(go.transform, "PlayMonsters").transform);
				// The ruins (the summon) carry the Summon badge: a bonus summon is due.
				if (building is BuildingSummon)
				{
					UINotice badge = CityAdd<UINotice>(go.transform, "SummonNotice");
					Wire(badge, 0);
					Set(badge, "_uiNoticeType", UINoticeType.Summon);
				}
				// BuildingCreator sets a building's data on the copy, then activates it.
				go.SetActive(false);
			});
		}

		private static GameObject CityChild(Transform parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent, false);
			return child;
		}

		private static T CityAdd<T>(Transform parent, string name) where T : Component
		{
			return CityChild(parent, name).AddComponent<T>();
		}

		/// <summary>
		/// A prefab holding component T as its icon or node prefab would (references wired, arrays filled), made once and
		/// copied by the dialog that instantiates it; onChild puts T on a child of the prefab's root, as the unit icons are held.
		/// </summary>
		public static GameObject Prefab<T>(Action<T> setup = null, bool onChild = false) where T : Component
		{
			// A new GUID in each path makes every call a separate prefab. Two calls for the same T
			// with different setups therefore never share one.
			return Engine.AddPrefab("Host/Prefab/" + typeof(T).Name + "/" + Guid.NewGuid().ToString("N"), go =>
			{
				// With onChild the component sits one level down, on a child named after T, and
				// the root stays a bare holder.
				T component = (onChild ? CityChild(go.transform, typeof(T).Name) : go).AddComponent<T>();
				Wire(component, 1);
				Fill(component);
				if (setup != null) setup(component);
				// Wired runs last, after Fill and setup have added every part.
				Wired(go.transform);
			});
		}

		/// <summary>Gives a list (a ContentBase) its node template N, the row it copies; then may lay out the node's own lists.</summary>
		public static Component Node<N>(Component list, Action<N> then = null) where N : NodeBase
		{
			N node = Create<N>(list.transform, null, 1);
			// then runs before Fill. Fill leaves an array alone once its first element is set, so
			// the lists then lays out are kept.
			if (then != null) then(node);
			Fill(node);
			// The node is made under the list itself and becomes the row the list copies.
			Set(list, "_nodeBase", node);
			return list;
		}

		/// <summary>
		/// This is how deep Fill is inside making nested game components. At 2 or more, elements
		/// get a bare component instead of a full Create, which stops prefabs that hold each other
		/// from recursing forever.
		/// </summary>
		private static int filling;

		/// <summary>
		/// Fills what a prefab holds beyond single references: each empty serialized array of objects or components gets a
		/// dozen (or its set length of) elements, the game's own components made as their prefabs would be (each in a holder
		/// object of its own, since icons show and hide their parent); controls get the image they show; an item dialog
		/// without an icon to copy gets one.
		/// </summary>
		public static void Fill(Component root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				// Engine components such as Image or Button are never walked. Only the game's own
				// scripts get their arrays filled.
				if (IsEngineType(c.GetType())) continue;
				// The walk goes up the base types, with DeclaredOnly, so each inherited field is
				// seen exactly once. It stops at MonoBehaviour, so engine fields are never
				// touched.
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Type e = f.FieldType.GetElementType();
						Array a = f.GetValue(c) as Array;
						// A field is skipped if it is not an array, if its first element is
						// already set, or if Unity would not serialize it (neither public nor
						// [SerializeField]).
						if (e == null || (a != null && a.Length > 0 && a.GetValue(0) != null) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
						// Only arrays of GameObject or of components can be filled with new scene
						// objects. Arrays of Sprite, string and so on stay as they are.
						if (e != typeof(GameObject) && !typeof(Component).IsAssignableFrom(e)) continue;
						// An abstract element type is replaced by the first concrete type in its
						// assembly that derives from it. If there is none, e becomes null and the
						// field is skipped.
						if (e.IsAbstract) e = e.Assembly.GetTypes().FirstOrDefault(x => e.IsAssignableFrom(x) && !x.IsAbstract);
						if (e == null) continue;
						// The array keeps its declared element type, so a concrete subclass still
						// fits in it. A length set beforehand, such as new Button[5], is kept;
						// otherwise the array gets 12 elements.
						Array filled = Array.CreateInstance(f.FieldType.GetElementType(), a != null && a.Length > 0 ? a.Length : 12);
						for (int i = 0; i < filled.Length; i++)
						{
							// Each element gets its own holder object named field+index, for
							// example "buttons0". An icon that hides its parent then hides only
							// itself.
							GameObject go = new GameObject(f.Name + i);
							go.transform.SetParent(c.transform, false);
							if (e == typeof(GameObject)) filled.SetValue(go, i);
							else if (IsEngineType(e) || filling >= 2) filled.SetValue(go.AddComponent(e), i);
							else
							{
								filling++;
								try
								{
									// Create is invoked as (parent, no setup, depth 1, true), and
									// the result is filled in turn. This is one level of nesting,
									// limited by filling.
									filled.SetValue(create.MakeGenericMethod(e).Invoke(null, new object[] { go.transform, null, 1, true }), i);
									Fill((Component)filled.GetValue(i));
								}
								finally { filling--; }
							}
						}
						f.SetValue(c, filled);
					}
				}
				// An item dialog gets a fresh icon prefab when it has none, or when its prefab
				// lacks an ObtainItemIcon to copy.
				if (c is ObtainItemDialog obtain && (Get<GameObject>(obtain, "iconPrefab") == null || Get<GameObject>(obtain, "iconPrefab").GetComponent<ObtainItemIcon>() == null))
				{
					Set(obtain, "iconPrefab", Prefab<ObtainItemIcon>());
				}
			}
			foreach (Selectable control in root.GetComponentsInChildren<Selectable>(true))
			{
				// Every Button, Slider and other Selectable gets an Image to show, if it has none,
				// so its transitions have a graphic.
				if (control.image == null) control.image = control.gameObject.AddComponent<Image>();
			}
		}

		/// <summary>
		/// GetMethod(string) finds only public methods. It throws AmbiguousMatchException if
		/// GameHost has more than one public method named Create.
		/// </summary>
		private static readonly MethodInfo create = typeof(GameHost).GetMethod("Create");

		private static bool IsEngineType(Type t)
		{
			// A type without a namespace (null) counts as the game's own. uTools tweens are
			// treated like engine types.
			return t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "uTools");
		}

		/// <summary>
		/// Links each empty serialized reference of c to the given scene object of its type (as the scene file links its
		/// dialogs to each other), then wires the rest as Create does, down to depth.
		/// </summary>
		private static void Join(Component c, int depth, params Component[] scene)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only empty serialized fields are linked, so anything already wired wins over
					// the scene list.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
					// The type must match exactly, not by inheritance. An object never links to
					// itself, and the first match in scene order wins.
					Component linked = scene.FirstOrDefault(o => o != c && o.GetType() == f.FieldType);
					if (linked != null) f.SetValue(c, linked);
				}
			}
			Wire(c, depth);
		}

		/// <summary>The City scene's objects that its dialogs link to, as they are made.</summary>
		private static readonly System.Collections.Generic.List<Component> cityObjects = new System.Collections.Generic.List<Component>();

		/// <summary>
		/// A dialog as the scene holds it: closed (inactive) under the canvas until something opens it, its references
		/// linked to the scene's objects made so far (see Join); setup adds the rest (the layouts the tests and the game
		/// reach fill their arrays with Fill).
		/// </summary>
		private static T CityDialog<T>(Transform canvas, Action<T> setup = null) where T : Component
		{
			T dialog = Create<T>(canvas, d =>
			{
				// The dialog links only to objects made before it. Those made later are set
				// afterwards with Replace, which is why creation order matters.
				Join(d, 1, cityObjects.ToArray());
				if (setup != null) setup(d);
			}, 0, false);
			// The dialog is added after its own setup, so it cannot link to itself, but every
			// later dialog can link to it.
			cityObjects.Add(dialog);
			return dialog;
		}

		private static void BuildCity()
		{
			// The list is static and outlives a build, so it starts empty. Otherwise dialogs from
			// an earlier City would be linked.
			cityObjects.Clear();
			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();

			GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
			// The camera sits at z = -100, in front of the island built at z = 0.
			cameraObject.transform.position = new Vector3(0f, 0f, -100f);
			Camera camera = cameraObject.AddComponent<Camera>();
			CityCamera cc = cameraObject.AddComponent<CityCamera>();
			Set(cc, "_camera", camera);
			Set(cc, "_areaLeftUp", new GameObject("AreaLeftUp"));
			Set(cc, "_areaRightDown", new GameObject("AreaRightDown"));
			// The camera's area is 8000 wide (-4000 to 4000) and 4800 high (2400 to -2400),
			// centred on the origin.
			Get<GameObject>(cc, "_areaLeftUp").transform.position = new Vector3(-4000f, 2400f, 0f);
			Get<GameObject>(cc, "_areaRightDown").transform.position = new Vector3(4000f, -2400f, 0f);
			Set(cc, "_limit", new Vector2(50f, 200f));

			GameObject canvasObject = new GameObject("CityCanvas");
			canvasObject.AddComponent<Canvas>();
			Transform canvas = canvasObject.transform;
			CityAdd<TouchInvalid>(canvas, "TouchInvalid").gameObject.AddComponent<Image>();

			// The island: the creator lays the buildings out under Buildings.
			GameObject city = new GameObject("City");
			GameObject groupBuildings = CityChild(city.transform, "Buildings");
			BuildingCreator bc = CityAdd<BuildingCreator>(city.transform, "BuildingCreator");
			Set(cc, "_bc", bc);
			GameObject movingPad = CityChild(city.transform, "MovingPad");
			movingPad.SetActive(false);
			GameObject grid = CityChild(city.transform, "Grid");
			grid.SetActive(false);
			GameObject createButtons = CityChild(canvas, "CreateButtons");
			createButtons.SetActive(false);
			Set(bc, "scope", CityChild(canvas, "Scope"));
			Set(bc, "city", city);
			Set(bc, "groupBuildings", groupBuildings);
			Set(bc, "movingPad", movingPad);
			Set(bc, "gridObject", grid);
			bc.timerArea = CityChild(canvas, "TimerArea");
			Set(bc, "createButtons", createButtons);
			Set(bc, "cc", cc);
			Set(bc, "okButton", CityAdd<Button>(createButtons.transform, "OK"));
			CityAdd<Button>(createButtons.transform, "Cancel").onClick.AddListener(bc.Cancel);
			Set(bc, "DialogButton", CityAdd<Button>(canvas, "BuildButton"));
			Text buildingName = CityAdd<Text>(canvas, "BuildingName");
			Set(bc, "buildingName", buildingName);
			GameObject smoke = CityChild(city.transform, "Smoke");
			smoke.SetActive(false);
			Set(bc, "smokePrefab", smoke);

			// The shared dialogs.
			BuildingUI bu = CityAdd<BuildingUI>(canvas, "BuildingUI");
			// The creator, camera and menu join the list before any dialog, so every dialog made
			// after this can link to them.
			cityObjects.AddRange(new Component[] { bc, cc, bu });
			ShopDialog sd = CityDialog<ShopDialog>(canvas, ShopLayout);
			ObtainItemDialog oid = CityDialog<ObtainItemDialog>(canvas, Fill);
			ItemDetailDialog idd = CityDialog<ItemDetailDialog>(canvas);
			HomeDialogs(canvas);
			UnitDetailDialog udd = Create<UnitDetailDialog>(canvas, d =>
			{
				// The unit's page and the dialogs it opens (evolution, lessons, dojo, equipment, weapon) linked to it and the city.
				Join(d, 1, bc, bu, sd, idd);
				// Each dialog the unit page holds is linked to the page itself and to the city's
				// creator, menu, shop and item detail.
				foreach (string dialog in new[] { "ed", "lcd", "sud", "dd", "dcd", "lcad", "fld", "eud", "dad", "lpd" }) Join(Get<Component>(d, dialog), 1, d, bc, bu, sd, idd);
				// The element table's two views (attack, defence).
				Set(Get<UnitElementInfoDialog>(d, "unitElementInfoDialog"), "buttons", new Button[2]);
				Fill(d);
				Set(d, "unitIconPrefab", Prefab<CityMonsterIcon>(null, true));
				Set(d, "armsIconPrefab", Prefab<CityItemIcon>());
				Set(d, "lessonIconPrefab", Prefab<LessonIcon>(i => Held(i, "errorText")));
				Set(Get<DojoDialog>(d, "dd"), "iconPrefab", Prefab<DojoIcon>());
				Set(Get<EquipUnitDialog>(d, "eud"), "monsterIconPrefab", Prefab<CityMonsterIcon>(null, true));
				Set(Get<LessonProductionDialog>(d, "lpd"), "iconPrefab", Prefab<Image>());
			}, 0, false);
			// The unit page is made with Create rather than CityDialog, so it is added to the list
			// by hand.
			cityObjects.Add(udd);
			UnitCatalogDialog ucd = CityDialog<UnitCatalogDialog>(canvas, d =>
			{
				Fill(d);
				Set(d, "iconPrefab", Prefab<CityMonsterIcon>(null, true));
				Get<Dropdown>(Get<CityMonsterSort>(d, "cityMonsterSort"), "dropdown").options = Enum.GetNames(typeof(MonsterSortType)).Select(n => new Dropdown.OptionData { text = n }).ToList();
			});
			TutorialDialog td = CityDialog<TutorialDialog>(canvas);
			// The shop was made before the tutorial dialog, so its link is set here rather than by
			// Join.
			Replace(sd, "tutorialDialog", td);
			UnitStressRecoverDialog ur = CityDialog<UnitStressRecoverDialog>(canvas, d =>
			{
				Fill(d);
				Set(d, "iconPrefab", Prefab<CityMonsterIcon>(null, true));
			});
			// The item box (the home menu opens it) shares the stress recovery with the city.
			ItemDialog itemDialog = Create<ItemDialog>(canvas, d =>
			{
				Join(d, 1, cityObjects.ToArray());
				// Its five tabs (ItemDialog.Tabs).
				Set(d, "tabButtons", new Button[5]);
				Fill(d);
				Set(d, "_itemIcon", Prefab<ItemIcon>().GetComponent<ItemIcon>());
			}, 0, false);
			cityObjects.Add(itemDialog);
			Replace(ur, "itemDialog", itemDialog);
			// The unit catalog and item box came after the unit page, so its links to them are set
			// afterwards.
			Replace(udd, "ucd", ucd);
			Replace(udd, "itemDialog", itemDialog);

			// The building menu under a selected building, and the dialogs its buttons open.
			Set(bc, "bm", bu);
			// Six buttons, in the order of buttonNames, the same order cityControls gives
			// BuildingUI's buttons. All start hidden until a building is selected.
			GameObject[] buttons = new GameObject[6];
			Image[] buttonColors = new Image[6];
			string[] buttonNames = { "LevelUp", "Sale", "Action", "SkipAction", "SkipBuild", "SkipLesson" };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i] = CityChild(bu.transform, buttonNames[i]);
				buttonColors[i] = buttons[i].AddComponent<Image>();
				buttons[i].AddComponent<Button>();
				buttons[i].SetActive(false);
			}
			Set(bu, "bc", bc);
			Set(bu, "buttons", buttons);
			Set(bu, "buttonColors", buttonColors);
			Set(bu, "buildingName", buildingName);
			bu.foodRect = CityChild(canvas, "FoodPosition").GetComponent<RectTransform>();
			bu.coinRect = CityChild(canvas, "CoinPosition").GetComponent<RectTransform>();
			Set(bu, "flagImage", CityAdd<Image>(buttons[0].transform, "Flag"));
			Set(bu, "saleButtonImage", buttonColors[1]);
			Set(bu, "td", td);
			Set(bu, "ucd", ucd);
			Set(bu, "udd", udd);
			// (CityDialog links each one's shop, building menu, creator and item detail to the scene's.)
			Set(bu, "bld", CityDialog<BuildingLevelUpDialog>(canvas));
			// The sale dialog's title reads sale or removal.
			Set(bu, "bsd", CityDialog<BuildingSaleDialog>(canvas, d => Set(d, "title", new[] { CityAdd<Text>(d.transform, "Title") })));
			Set(bu, "sap", CityDialog<SkipActionDialog>(canvas));
			Set(bu, "fcd", CityDialog<FastConstructDialog>(canvas));
			Set(bu, "sud", CityDialog<SelectUnitDialog>(canvas, d =>
			{
				// This scene's unit choice has no sort panel.
				UnityEngine.Object.DestroyImmediate(Get<CityMonsterSort>(d, "cityMonsterSort").gameObject);
				Set(d, "cityMonsterSort", null);
				Set(d, "iconPrefab", Prefab<CityMonsterIcon>(null, true));
			}));
			Set(bu, "bmd", CityDialog<BuildingMenuDialog>(canvas, d =>
			{
				Set(d, "iconPrefab", Prefab<BuildingMenuIcon>(i => Held(i, "unlock")));
				// The choice of how many facilities work (one at least) goes back to the menu (or the shop for coins).
				Join(Get<BuildingProductionDialog>(d, "bpd"), 0, d, sd);
				// At least one facility works, so the slider never reaches 0.
				Get<Slider>(Get<BuildingProductionDialog>(d, "bpd"), "slider").minValue = 1;
			}));
			Set(bu, "bd", CityDialog<BlacksmithDialog>(canvas, d => Set(d, "iconPrefab", Prefab<BlacksmithIcon>(i => Held(i, "unlock")))));
			Set(bu, "dd", CityDialog<DojoDialog>(canvas));
			Set(bu, "std", CityDialog<SummonDialog>(canvas, d =>
			{
				SummonAnimation sa = Get<SummonAnimation>(d, "sa");
				Set(sa, "oii", Create<ObtainItemIcon>(sa.transform));
				Set(sa, "sd", d);
				Set(sa, "idd", idd);
				Fill(d);
				SummonReveal(sa);
				Set(Get<CheckSummonBonus>(d, "csb"), "sd", d);
			}));
			// The bonus check runs from the City's start (it sets the summon's bonus and the City's Summon badge), not in the closed dialog.
			Get<CheckSummonBonus>(Get<SummonDialog>(bu, "std"), "csb").transform.SetParent(canvas, false);
			Set(bu, "oid", oid);
			// The lesson skip's three lesson books, each with its count and slider.
			Set(bu, "slp", CityDialog<SkipLessonDialog>(canvas, d =>
			{
				Set(d, "itemVolumes", new Text[3]);
				Set(d, "itemSliders", new Slider[3]);
				Fill(d);
			}));

			// The build list (the header's build button opens it).
			BuildingDialog buildList = CityDialog<BuildingDialog>(canvas, d => Set(d, "iconPrefab", Prefab<BuildingIcon>(i => Held(i, "unlock"))));
			Button buildButton = Get<Button>(bc, "DialogButton");
			buildButton.onClick.AddListener(buildList.Open);
			Create<UINotice>(buildButton.transform, n => Set(n, "_uiNoticeType", UINoticeType.Building), 0);

			// Touch on the island.
			CityTouchManager touch = CityAdd<CityTouchManager>(canvas, "CityTouchManager");
			Set(touch, "bu", bu);
			Set(touch, "bc", bc);
			Set(touch, "sd", sd);

			// The header: name, level, life; jewels, coins, food.
			CityFrontUIUser user = CityAdd<CityFrontUIUser>(canvas, "HeaderUser");
			Set(user, "_name", new[] { CityAdd<Text>(user.transform, "Name") });
			Set(user, "_level", new[] { CityAdd<Text>(user.transform, "Level") });
			Set(user, "_levelMeter", new[] { CityAdd<Image>(user.transform, "LevelMeter") });
			Set(user, "_exp", new[] { CityAdd<Text>(user.transform, "Exp") });
			Set(user, "_life", new[] { CityAdd<Text>(user.transform, "Life") });
			Set(user, "_lifeMeter", new[] { CityAdd<Image>(user.transform, "LifeMeter") });
			CityFrontUIShop shop = CityAdd<CityFrontUIShop>(canvas, "HeaderShop");
			Set(shop, "_jewel", CityAdd<Text>(shop.transform, "Jewel"));
			Set(shop, "_coin", CityAdd<Text>(shop.transform, "Coin"));
			Set(shop, "_food", CityAdd<Text>(shop.transform, "Food"));
			CityFrontUIManager header = CityAdd<CityFrontUIManager>(canvas, "Header");
			Set(header, "cityFrontUI", new CityFrontUIBase[] { user, shop });

			// The city's data and the dialogs it reopens when coming back from a mode.
			GameObject manager = new GameObject("CityDataManager");
			CityDataManager cdm = manager.AddComponent<CityDataManager>();
			Set(cdm, "bc", bc);
			Set(cdm, "cc", cc);
			Set(cdm, "ur", ur);
			Set(cdm, "hm", CityDialog<HelpMessage>(canvas));
			Set(cdm, "ucd", ucd);
			Set(cdm, "udd", udd);
			Set(cdm, "pd", CityDialog<PvpDialog>(canvas, PvpLayout));
			RewardLoginDialog rld = CityDialog<RewardLoginDialog>(canvas, d =>
			{
				Fill(d);
				Node<RewardLoginNode>(Get<RewardLoginContent>(d, "_rewardLoginContent"));
				Node<RewardLoginNode>(Get<RewardLoginContent>(d, "_rewardLoginContentStartDash"));
			});
			Set(cdm, "rld", rld);
			Set(cdm, "htd", CityDialog<HorTopDialog>(canvas, HorTopLayout));
			IslandPlaces(city.transform, touch, Get<PvpDialog>(cdm, "pd"), Get<HorTopDialog>(cdm, "htd"));
			// The quest, extra and survival dialogs (GameHost.Quest.cs; the extra list opens the Hor top).
			QuestDialogs(canvas, cdm);
			TestScreens(canvas);

			// The home menu and what it opens: achievements, the present box (with its badge).
			MenuAnimation ma = CityAdd<MenuAnimation>(canvas, "Menu");
			Wire(ma, 0);
			AchieveDialog ad = CityDialog<AchieveDialog>(canvas, d =>
			{
				Set(d, "_content", Enum.GetValues(typeof(AchieveType)).Cast<AchieveType>().Select(type =>
					(AchieveContent)Node<AchieveNode>(Create<AchieveContent>(d.transform, c => Set(c, "_type", type), 0),
						n => Node<AchieveRewardNode>(Get<AchieveRewardContent>(n, "_achieveRewardContent")))).ToArray());
				Fill(d);
			});
			// A cleared island extension's notice (shown as the sale dialog closes, so beside it) leads to the achievements.
			ExtensionDialog ed = Get<ExtensionDialog>(Get<BuildingSaleDialog>(bu, "bsd"), "ed");
			ed.transform.SetParent(canvas, false);
			ed.gameObject.SetActive(false);
			Set(ed, "ad", ad);
			Get<uTools.uTweenScale>(ed, "button").gameObject.AddComponent<Button>().onClick.AddListener(ed.ClickButton);
			CityDialog<PresentBoxDialog>(canvas, d =>
			{
				Set(d, "_content", new[]
				{
					(PresentBoxContent)Node<PresentBoxNode>(Create<PresentBoxContent>(d.transform, null, 0),
						n => Node<PresentBoxRewardNode>(Get<PresentBoxRewardContent>(n, "_presentBoxRewardContent"))),
				});
				Fill(d);
			});
			Create<PresentUINotice>(ma.transform, null, 0);
			HomeMenu(canvas, ma, cdm);

			// The tutorials: each switches itself off unless the user's tutorialProgress is its part.
			// The camera's move (the first tutorial's, to the farm it explains at step 7) ends on the step that asks for the farm's tap.
			uTools.uTweenPosition cameraMove = cameraObject.AddComponent<uTools.uTweenPosition>();
			cameraMove.enabled = false;
			// When the camera's tween ends, the first tutorial moves on to step 9.
			cameraMove.onFinished.AddListener(() => bu.CompletionTutorial(9));
			NameInputDialog nid = CityDialog<NameInputDialog>(canvas);
			Get<InputField>(nid, "field").onValueChanged.AddListener(text => nid.UpdateText());
			Get<Button>(nid, "button").onClick.AddListener(nid.ClickOK);
			Create<TutorialManagerCity1>(canvas, t =>
			{
				// The first city tutorial's dim back has 5 places; the second's has 1.
				Tutorial(t, cc, bc, 5, CityTutorialTexts);
				Set(t, "nid", nid);
				Set(t, "ma", ma);
			}, 0);
			Create<TutorialManagerCity2>(canvas, t =>
			{
				Tutorial(t, cc, bc, 1, CityTutorial2Texts);
				Set(t, "rld", rld);
			}, 0);

			// The unit and item dialogs' own parts, the profile and the test catalog.
			UnitsLayout(canvas);
			// A dialog that another dialog holds (the unit page's, the item box's, the shop's confirmation...) stays closed until opened.
			foreach (DialogBase held in canvas.GetComponentsInChildren<DialogBase>(true).Where(d => d.transform.parent.GetComponentInParent<DialogBase>() != null)) held.gameObject.SetActive(false);
			Wired(canvas);
			Wired(city.transform);
		}

		/// <summary>The shop as its prefab holds it: one scroll per tab (ShopType = tab + 1), the currency nodes and icons.</summary>
		private static void ShopLayout(ShopDialog sd)
		{
			// There are seven scrolls. Scroll n has ShopType n, so tab 0 is type 1.
			Set(sd, "_shopScroll", Enumerable.Range(1, 7).Select(type => Create<ShopScroll>(sd.transform, s =>
			{
				Set(s, "_shopType", (ShopType)type);
				// The jewel, coin and food tabs name their packs' pictures by sortId (UI/Shop/shop_{type}_{sortId}).
				if (type <= (int)ShopType.Food) Set(s, "_defaultIconName", Enumerable.Range(1, 6).Select(sort => "shop_" + type + "_" + sort).ToArray());
				// The level lock text sits on the cover that hides a locked item.
				ShopIcon icon = Get<ShopIcon>(s, "_shopIcon");
				// The lock text sits inside a Lock cover, so hiding the cover hides the text with
				// it.
				icon.unlock.transform.SetParent(CityChild(icon.transform, "Lock").transform, false);
			})).ToArray());
			Set(sd, "shopBuyTypeIconList", new Sprite[6]);
			Fill(sd);
		}

		/// <summary>
		/// A city tutorial's serialized fields: the camera (which tweens to what it shows), the island, the dim back with its
		/// places, and the prefab of its speaking parts (one TutorialParts per text, in the order its steps show them).
		/// </summary>
		private static void Tutorial(TutorialManagerBase t, CityCamera cc, BuildingCreator bc, int backPlaces, string[][] texts)
		{
			Set(t, "cc", cc);
			Set(t, "bc", bc);
			// A place array with this length, 5 or 1 from the callers, left for the steps to fill.
			Set(t, "backPos", new Vector2[backPlaces]);
			Set(t, "wtso", CityAdd<WorldToScreenObject>(t.transform, "Arrow"));
			Get<GameObject>(t, "back").SetActive(false);
			Get<GameObject>(t, "uiCover").SetActive(false);
			// The phase type is a nested non-public type of TutorialParts, so it is reached only
			// by reflection.
			Type faseType = typeof(TutorialParts).GetNestedType("TutorialFase", BindingFlags.NonPublic);
			Set(t, "tutorialObject", Engine.AddPrefab("Host/City/" + t.GetType().Name + "/Parts", go =>
			{
				foreach (string[] text in texts)
				{
					TutorialParts parts = CityAdd<TutorialParts>(go.transform, "TutorialParts");
					Wire(parts, 1);
					// A tap shows the whole text, the next goes on.
					parts.gameObject.AddComponent<Image>();
					parts.gameObject.AddComponent<Button>().onClick.AddListener(parts.OnClick);
					// Each TutorialParts holds one phase with one text: text[0] in Japanese and
					// text[1] in English.
					Array fase = Array.CreateInstance(faseType, 1);
					object phase = Activator.CreateInstance(faseType);
					faseType.GetField("texts").SetValue(phase, text[0]);
					faseType.GetField("textsEn").SetValue(phase, text[1]);
					fase.SetValue(phase, 0);
					Set(parts, "fase", fase);
					// Each part starts hidden until its step shows it.
					parts.gameObject.SetActive(false);
				}
			}));
		}

		// What the tutorials' parts say (the steps' own descriptions, in Japanese and English).
		private static readonly string[][] CityTutorialTexts =
		{
			new[] { "特設ユニット説明", "About your first monsters." },
			new[] { "隅田川ファームの説明を行います。", "Let me show you the farm." },
			new[] { "画面をタップしてください", "Tap the screen." },
			new[] { "解説", "Look at your island." },
			new[] { "隅田川ファームにタップ", "Tap the farm." },
			new[] { "隅田川ファームにタップしてください", "Please tap the farm." },
			new[] { "横スワイプしてください", "Swipe sideways." },
			new[] { "隅田川ファームの作業が終わりました", "The farm's work is done." },
			new[] { "隅田川ファームの横にあるバーの色が緑から赤に変わったら、アイテムが再び成長可能。", "When the bar beside the farm turns from green to red, it can grow items again." },
			new[] { "達成報酬", "Achievements give rewards." },
			new[] { "かけらを集めて合成", "Collect shards to combine them into a monster." },
			new[] { "遺跡説明", "The ruins: summon monsters here." },
			new[] { "クエストへ", "Off to a quest." },
		};

		private static readonly string[][] CityTutorial2Texts =
		{
			new[] { "遺跡説明", "The ruins give a bonus summon." },
			new[] { "UR被り説明", "A monster you already have comes as its shards." },
			new[] { "HP説明", "Life is used by quests and comes back with time." },
		};
	}
}
