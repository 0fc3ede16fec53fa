// The City scene (the island: buildings laid out by BuildingCreator from the user's tblBuilding, the camera, touch,
// the header, the building menu and the dialogs the city opens) and the prefabs the city loads by Resources.Load
// (buildings by type, their timers and notices, grass, smoke, the objects that fly to the header).
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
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
			return typeof(BuildingObstacle);
		}

		private static void AddCityPrefabs()
		{
			GameObject timer = Engine.AddPrefab("Prefabs/City/BuildingTimer", go => Wire(go.AddComponent<BuildingTimer>(), 0));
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
			for (int grass = 1; grass <= 2; grass++)
			{
				for (int variant = 1; variant <= 3; variant++)
				{
					Engine.AddPrefab("Prefabs/Building/BuildingGrass_" + grass + "_" + variant, go => Wire(go.AddComponent<BuildingGrass>(), 0));
				}
			}
			GameObject unitIcon = Engine.AddPrefab("Prefabs/City/BuildingUnitIcon", go => Wire(go.AddComponent<ObtainItemIcon>(), 0));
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
				Type component = path.IndexOf('_', path.IndexOf("Building_") + 9) < 0 ? BuildingComponent(type) : typeof(BuildingDecoration);
				BuildingBase building = (BuildingBase)go.AddComponent(component);
				if (type == 29 || type == 30) go.AddComponent<BuildingGrass>();
				GameObject colliderObject = new GameObject("Collider") { layer = LayerMask.NameToLayer("Grass") };
				colliderObject.transform.SetParent(go.transform, false);
				colliderObject.AddComponent<BoxCollider>().size = new Vector3(260f, 153f, 10f);
				colliderObject.AddComponent<Rigidbody>();
				colliderObject.AddComponent<BuildingCollider>().bb = building;
				GameObject construction = new GameObject("Construction");
				construction.transform.SetParent(go.transform, false);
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
				selectEffect.SetActive(false);
				Set(building, "selectEffect", selectEffect);
				if (building is BuildingMine || building is BuildingCave)
				{
					GameObject icons = CityChild(go.transform, "Icons");
					CityChild(icons.transform, "Frame");
					Set(building, "iconContent", icons);
					Set(building, "iconPrefab", unitIcon);
				}
				if (building is BuildingHouse) Set(building, "playMonsterConstant", CityChild(go.transform, "PlayMonsters").transform);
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
		/// A prefab holding component T (its empty references filled as Create does), for fields that instantiate icons;
		/// onChild puts it on a child of the prefab's root, as the unit icons are held.
		/// </summary>
		private static GameObject CityIconPrefab<T>(bool onChild = false) where T : Component
		{
			return Engine.AddPrefab("Host/City/" + typeof(T).Name + "/" + Guid.NewGuid().ToString("N"), go =>
			{
				Wire((onChild ? CityChild(go.transform, typeof(T).Name) : go).AddComponent<T>(), 0);
			});
		}

		/// <summary>A dialog as the scene holds it: closed (inactive) under the canvas until something opens it.</summary>
		private static T CityDialog<T>(Transform canvas, Action<T> setup = null) where T : Component
		{
			return Create<T>(canvas, setup, 1, false);
		}

		private static void BuildCity()
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();

			GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraObject.transform.position = new Vector3(0f, 0f, -100f);
			Camera camera = cameraObject.AddComponent<Camera>();
			CityCamera cc = cameraObject.AddComponent<CityCamera>();
			Set(cc, "_camera", camera);
			Set(cc, "_areaLeftUp", new GameObject("AreaLeftUp"));
			Set(cc, "_areaRightDown", new GameObject("AreaRightDown"));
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
			Set(bc, "DialogButton", CityAdd<Button>(canvas, "BuildButton"));
			Text buildingName = CityAdd<Text>(canvas, "BuildingName");
			Set(bc, "buildingName", buildingName);
			GameObject smoke = CityChild(city.transform, "Smoke");
			smoke.SetActive(false);
			Set(bc, "smokePrefab", smoke);

			// The shared dialogs.
			ShopDialog sd = CityDialog<ShopDialog>(canvas);
			ItemDetailDialog idd = CityDialog<ItemDetailDialog>(canvas);
			UnitDetailDialog udd = CityDialog<UnitDetailDialog>(canvas);
			UnitCatalogDialog ucd = CityDialog<UnitCatalogDialog>(canvas, d => Set(d, "udd", udd));
			TutorialDialog td = CityDialog<TutorialDialog>(canvas);
			UnitStressRecoverDialog ur = CityDialog<UnitStressRecoverDialog>(canvas, d => Set(d, "buildingCreator", bc));

			// The building menu under a selected building, and the dialogs its buttons open.
			BuildingUI bu = CityAdd<BuildingUI>(canvas, "BuildingUI");
			Set(bc, "bm", bu);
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
			Set(bu, "flagImage", buttons[0].AddComponent<Image>());
			Set(bu, "saleButtonImage", buttonColors[1]);
			Set(bu, "td", td);
			Set(bu, "ucd", ucd);
			Set(bu, "udd", udd);
			Set(bu, "bld", CityDialog<BuildingLevelUpDialog>(canvas, d => Set(d, "sd", sd)));
			Set(bu, "bsd", CityDialog<BuildingSaleDialog>(canvas, d => Set(d, "sd", sd)));
			Set(bu, "sap", CityDialog<SkipActionDialog>(canvas, d => Set(d, "sd", sd)));
			Set(bu, "fcd", CityDialog<FastConstructDialog>(canvas, d => Set(d, "sd", sd)));
			Set(bu, "sud", CityDialog<SelectUnitDialog>(canvas, d =>
			{
				Set(d, "bu", bu);
				// This scene's unit choice has no sort panel.
				UnityEngine.Object.DestroyImmediate(Get<CityMonsterSort>(d, "cityMonsterSort").gameObject);
				Set(d, "cityMonsterSort", null);
				Set(d, "iconPrefab", CityIconPrefab<CityMonsterIcon>(true));
			}));
			Set(bu, "bmd", CityDialog<BuildingMenuDialog>(canvas, d =>
			{
				Set(d, "bu", bu);
				Set(d, "bc", bc);
				Set(d, "sd", sd);
				Set(d, "iconPrefab", CityIconPrefab<BuildingMenuIcon>());
			}));
			Set(bu, "bd", CityDialog<BlacksmithDialog>(canvas, d =>
			{
				Set(d, "bu", bu);
				Set(d, "bc", bc);
				Set(d, "sd", sd);
				Set(d, "idd", idd);
				Set(d, "iconPrefab", CityIconPrefab<BlacksmithIcon>());
			}));
			Set(bu, "dd", CityDialog<DojoDialog>(canvas));
			Set(bu, "std", CityDialog<SummonDialog>(canvas));
			Set(bu, "oid", CityDialog<ObtainItemDialog>(canvas));
			Set(bu, "slp", CityDialog<SkipLessonDialog>(canvas));

			// The build list (the header's build button opens it).
			CityDialog<BuildingDialog>(canvas, d =>
			{
				d.bc = bc;
				Set(d, "sd", sd);
				Set(d, "iconPrefab", CityIconPrefab<BuildingIcon>());
			});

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
			Set(cdm, "qad", CityDialog<QuestAreaDialog>(canvas));
			Set(cdm, "qsd", CityDialog<QuestStageDialog>(canvas));
			Set(cdm, "qrd", CityDialog<QuestReadyDialog>(canvas));
			Set(cdm, "ed", CityDialog<ExtraDialog>(canvas));
			Set(cdm, "erd", CityDialog<ExtraReadyDialog>(canvas));
			Set(cdm, "smd", CityDialog<SurvivalMapDialog>(canvas));
			Set(cdm, "pd", CityDialog<PvpDialog>(canvas));
			Set(cdm, "rld", CityDialog<RewardLoginDialog>(canvas));
			Set(cdm, "htd", CityDialog<HorTopDialog>(canvas));
		}
	}
}
