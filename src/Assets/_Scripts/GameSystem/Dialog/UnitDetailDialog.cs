/*
 * Drives a unit detail dialog that shows one owned unit in a left view (model, level, rarity,
 * stress) and in five right tabs for lessons, status, skill and abilities, level-up and arms, and
 * sends the player's upgrade requests to the server. A unit comes in through SetUnit or one of the
 * SetUnitIn... entry points, which pick a tab and call SelectUnit. SelectUnit finds the matching
 * icon, and SetOtherUnit loads the master rows into the shared fields mud, mubd and msd before
 * each SetInfo method redraws its panel from tud. Each action guards itself with isConnecting and
 * calls Service.Execute; its result handler writes the returned rows into CityDataManager, reloads
 * tud and redraws, usually through ClickArrow(0). The lesson, unit and arms icon lists are pooled
 * and reused across openings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using uTools;

/// <summary>
/// Extends DialogScale and overrides its lifecycle hooks (Reset, Initialize, OnEnable,
/// CreatePrefab, Open, OpenComplete, Close). Reset wires most serialized references from child
/// object names, and the rest are set in the inspector.
/// </summary>
public class UnitDetailDialog : DialogScale
{
	#region Member

	/// <summary>
	/// Parent for the instantiated unit models; SetInfoUnitView keeps every model it has created
	/// under it and shows only the selected one.
	/// </summary>
	[SerializeField]
	private GameObject monsterContent;

	[SerializeField]
	private Text unitName;
	[SerializeField]
	private Text unitLevel;
	[SerializeField]
	private Text unitClass;
	[SerializeField]
	private Image unitIcon;
	[SerializeField]
	private Image unitElement;
	[SerializeField]
	private Image unitAttack;
	[SerializeField]
	private Text powerText;
	[SerializeField]
	private Text expText;
	[SerializeField]
	private Text stressText;

	[SerializeField]
	private RectTransform starRect;
	[SerializeField]
	private Image rarityGauge;
	[SerializeField]
	private Text rarityText;
	[SerializeField]
	private Button rarityButton;
	
	/// <summary>
	/// Height of one star in the rarity strip; the "On" rect is sized to starHeight × rarity, so
	/// rarity 3 gives a height of 450.
	/// </summary>
	private float starHeight { get { return 150f; } }

	/// <summary>
	/// Cache of the unit models created so far, looked up by the object name "Monster" + base id,
	/// so switching between units reuses models instead of loading them again.
	/// </summary>
	private List<MonsterAnimation> unitPrefabList = new List<MonsterAnimation>();

	/// <summary>
	/// Model of the unit currently on show; ClickMonster sends its animation triggers here.
	/// </summary>
	private MonsterAnimation monsterAnimation;

	/// <summary>
	/// Triggers that ClickMonster cycles through in this order; a new array is built on every
	/// access, but only its values and Length are read.
	/// </summary>
	private string[] animationTrigger { get { return new string[] { "Run", "Attack", "Skill" }; } }

	/// <summary>
	/// Shown when the rarity-up requirement is met; SetInfoUnitView sets it from isRarityUp at its
	/// end.
	/// </summary>
	[SerializeField]
	private GameObject evolutionEffect;

	[SerializeField]
	private EvolutionDialog ed;

	/// <summary>
	/// Index into animationTrigger for the next tap; reset to 0 whenever the unit view is redrawn.
	/// </summary>
	private int animationIdx;

	/// <summary>
	/// Panels and tab images indexed by RightTab; Reset fills them by enum name, so element i
	/// belongs to RightTab value i.
	/// </summary>
	[SerializeField]
	private GameObject[] rightTabObjects;
	[SerializeField]
	private Image[] rightTabImages;

	/// <summary>
	/// Indexed by LeftTab: element 0 is the unit view and element 1 the level-up unit picker;
	/// SelectTab shows exactly one of them.
	/// </summary>
	[SerializeField]
	private GameObject[] leftTabObjects;

	/// <summary>
	/// Member order fixes the tab indices passed to SelectTab (Lesson 0, Status 1, Skill 2, LevelUp
	/// 3, Arms 4), and the names must match the child objects Reset searches for, so renaming or
	/// reordering members breaks both.
	/// </summary>
	public enum RightTab
	{
		Lesson,
		Status,
		Skill,
		LevelUp,
		Arms,
	}

	/// <summary>
	/// Names are matched under "LeftTab/" by Reset, and values index leftTabObjects.
	/// </summary>
	private enum LeftTab
	{
		UnitView,
		LevelUp,
	}

	/// <summary>
	/// Master rows for the selected unit, all set together in SetOtherUnit: mud is the unit row,
	/// mubd its base row and msd the base's skill. tud is the player's own copy of the unit and is
	/// reloaded from CityDataManager after each server result.
	/// </summary>
	private MstUnitDto mud;
	private MstUnitBaseDto mubd;
	private TblUnitDto tud;
	private MstSkillDto msd;

	[SerializeField]
	private GameObject lessonContent;

	[SerializeField]
	private GameObject lessonIconPrefab;

	/// <summary>
	/// Pool of lesson icons; SetInfoLesson grows it to the lesson count and hides the surplus.
	/// </summary>
	private List<LessonIcon> lIconList = new List<LessonIcon>();

	[SerializeField]
	private Button classUpButton;
	[SerializeField]
	private Text classUpCoin;

	/// <summary>
	/// Lesson chosen in ClickLessonIcon or ClickFreeLessonIcon and sent by StartLesson.
	/// </summary>
	private MstLessonDto selectLesson;

	/// <summary>
	/// Lesson menu for the unit's class, set when a lesson is picked; StartLesson uses its building
	/// level to choose lessonBuilding and sends its id.
	/// </summary>
	private MstBuildingMenuDto mbm;
	/// <summary>
	/// Building the unit is sent to; ResultStartBuildingMenu updates it, starts its action and
	/// tweens toward it.
	/// </summary>
	private BuildingBase lessonBuilding;
	[SerializeField]
	private BuildingCreator bc;

	[SerializeField]
	private BuildingUI bu;

	[SerializeField]
	private uTweenPosition tweenPos;

	[SerializeField]
	private UnitCatalogDialog ucd;

	[SerializeField]
	private LessonCheckDialog lcd;

	/// <summary>
	/// Free-lesson bookkeeping. isFree and freeIdx describe the lesson about to be started.
	/// nextFreeIdx holds the number of filled free slots from the last SetInfoLesson, which is the
	/// slot a newly picked free lesson takes.
	/// </summary>
	private bool isFree;
	private int freeIdx;
	private int nextFreeIdx;

	[SerializeField]
	private StatusUpDialog sud;

	[SerializeField]
	private DojoDialog dd;

	[SerializeField]
	private DojoCheckDialog dcd;

	/// <summary>
	/// Animation queued by SetUnitInLessonComplete and run once from OpenComplete; the action
	/// clears the field itself.
	/// </summary>
	private System.Action lessonEffect;

	[SerializeField]
	private LessonCategoryDialog lcad;
	[SerializeField]
	private FreeLessonDialog fld;

	[SerializeField]
	private GameObject classUpButtonEffect;

	[SerializeField]
	private SearchItemDialog searchItemDialog;

	[SerializeField]
	private UnitElementInfoDialog unitElementInfoDialog;

	[SerializeField]
	private ItemDialog itemDialog;

	[SerializeField]
	private Image stressRecoverImage;

	/// <summary>
	/// Set by StressButtonUpdate; decides whether UnitStressRecover opens the item dialog or the
	/// item search.
	/// </summary>
	private bool haveStressRecoverItem;

	/// <summary>
	/// True when the held unit items reach the need for the next rarity; ClickEvolution opens the
	/// evolution dialog only then.
	/// </summary>
	private bool isRarityUp;

	#endregion

	#region Box Singleton

	/// <summary>
	/// Full status computed in SetInfoStatus and handed to the element info dialog, so it reflects
	/// the unit last drawn.
	/// </summary>
	private MonsterStatus _monsterStatus;
	
	/// <summary>
	/// Text arrays indexed by BaseStatus (increase, base, base bonus) and by DetailStatus (detail,
	/// detail bonus), filled by Reset from those enum names.
	/// </summary>
	[SerializeField]
	private Text[] increaseStatus;
	
	[SerializeField]
	private Text[] baseStatus;

	[SerializeField]
	private Text[] addBaseStatus;


	[SerializeField]
	private Text[] detailStatus;

	[SerializeField]
	private Text[] addStatus;
	
	[SerializeField]
	private Text unitDes;

	[SerializeField]
	private Text skillName;

	[SerializeField]
	private Text skillLv;

	[SerializeField]
	private Text skillText;

	[SerializeField]
	private Text skillPrice;

	[SerializeField]
	private Button skillButton;

	[SerializeField]
	private GameObject skillLevelEffect;
	
	/// <summary>
	/// One entry per ability slot (three); a slot's cover stays on until the unit's class unlocks
	/// that slot.
	/// </summary>
	[SerializeField]
	private GameObject[] abilityCover;

	[SerializeField]
	private Image[] abilityIcon;

	[SerializeField]
	private Text[] abilityName;

	/// <summary>
	/// Menus indexed by AbilityMenu; SetSkill hides all of them and SetAbillity shows one.
	/// </summary>
	[SerializeField]
	private GameObject[] abilityMenu;

	/// <summary>
	/// Highlights for the four entries of the skill panel: 0 is the skill and 1 to 3 are the
	/// ability slots.
	/// </summary>
	[SerializeField]
	private GameObject[] whiteCover;

	/// <summary>
	/// State of a pending dojo request. selectMenu and selectAbility are sent by StartDojo, isSet
	/// picks between setting (true) and removing (false), slotIdx is the zero-based slot on show,
	/// and selectDojo is the building chosen at send time.
	/// </summary>
	private MstBuildingMenuDto selectMenu;

	private TblItemDto selectAbility;

	private List<BuildingBase> dojoList;

	private bool isSet;

	private int slotIdx;

	private BuildingBase selectDojo;

	/// <summary>
	/// Names must match the child objects Reset looks up; values index abilityMenu.
	/// </summary>
	private enum AbilityMenu
	{
		SetAbillity,
		RemoveAbillity,
		NotEnough,
	}

	#endregion

	#region Levelup & ClassUp

	[SerializeField]
	private GameObject unitIconContent;

	[SerializeField]
	private GameObject unitIconPrefab;

	[SerializeField]
	private GameObject unitIconPosition;

	/// <summary>
	/// Pool of unit icons in the level-up picker, filled in CityDataManager.userUnit.list order, so
	/// icon i shows unit i.
	/// </summary>
	private List<CityMonsterIcon> cmiList = new List<CityMonsterIcon>();

	/// <summary>
	/// The single icon built in CreatePrefab that shows the selected unit; its parent object is the
	/// one shown, hidden and moved.
	/// </summary>
	private CityMonsterIcon previewIcon;

	/// <summary>
	/// Icon whose check mark is on, so the next selection can clear it.
	/// </summary>
	private CityMonsterIcon lastSelectIcon;

	[SerializeField]
	private GameObject levelUpEffect;

	/// <summary>
	/// Seconds elapsed in the preview icon's slide; UpdateIconPosition runs until it passes
	/// moveTime (0.5 s).
	/// </summary>
	private float moveCount;
	private float moveTime { get { return 0.5f; } }

	/// <summary>
	/// Indexed by UnitInfo: current values and the values after one level-up.
	/// </summary>
	[SerializeField]
	private Text[] beforeInfo;

	[SerializeField]
	private Text[] afterInfo;

	[SerializeField]
	private Text unitExp;

	/// <summary>
	/// Feed buttons for one level and for three levels; foodValue1 and foodValue3 show their food
	/// cost.
	/// </summary>
	[SerializeField]
	private Button button1;

	[SerializeField]
	private Button button3;

	[SerializeField]
	private Text foodValue1;

	[SerializeField]
	private Text foodValue3;

	[SerializeField]
	private Text possessionFood;

	/// <summary>
	/// Names are child paths under "Before/" and "After/" for Reset; values index beforeInfo and
	/// afterInfo.
	/// </summary>
	private enum UnitInfo
	{
		Level,
		Str,
		Inte,
		Agi,
		Power,
	}

	[SerializeField]
	private GameObject armsIconContent;

	[SerializeField]
	private GameObject armsIconPrefab;

	/// <summary>
	/// Pool of arms icons, in the order of the type-8 items read when the dialog is enabled.
	/// </summary>
	private List<CityItemIcon> ciiList = new List<CityItemIcon>();

	[SerializeField]
	private EquipUnitDialog eud;

	[SerializeField]
	private DetailArmsDialog dad;

	/// <summary>
	/// Item id to equip, with 0 meaning unequip; removeUnitId is the unit to take the item from, 0
	/// when none. DesideArms sends both.
	/// </summary>
	private int selectArmsId;

	private int removeUnitId;

	[SerializeField]
	private GameObject noPossession;

	#endregion

	#region UpdateIcon

	/// <summary>
	/// Set once UpdateLevelUpIcon has filled the unit icons and cleared by Close, so the icons are
	/// refreshed once per opening.
	/// </summary>
	private bool isUpdate;

	/// <summary>
	/// Blocks a second server request while one is pending; each request method sets it, its result
	/// handler clears it, and OpenComplete also clears it.
	/// </summary>
	private bool isConnecting;

	[SerializeField]
	private ShopDialog sd;

	#endregion

	[SerializeField]
	private LessonProductionDialog lpd;

	[SerializeField]
	private Button bulkButton;

	/// <summary>
	/// Coin labels refreshed by CoinTextUpdate; null entries are skipped.
	/// </summary>
	[SerializeField]
	private Text[] coinText;

	#region Override

	/// <summary>
	/// Editor-time wiring that finds every serialized reference by its child object path. Paths
	/// built from enum names (RightTab, LeftTab, BaseStatus, DetailStatus, AbilityMenu, UnitInfo)
	/// tie the hierarchy to those enums, so array element i always matches enum value i.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		rightTabObjects = new GameObject[System.Enum.GetValues(typeof(RightTab)).Length];
		rightTabImages = new Image[System.Enum.GetValues(typeof(RightTab)).Length];
		for (int i = 0, l = System.Enum.GetValues(typeof(RightTab)).Length; i < l; i++)
		{
			rightTabObjects[i] = transform.FindDeep("Dialog/" + System.Enum.GetNames(typeof(RightTab))[i]);
			rightTabImages[i] = transform.FindDeep(System.Enum.GetNames(typeof(RightTab))[i] + "Tab").GetComponent<Image>();
		}

		leftTabObjects = new GameObject[System.Enum.GetValues(typeof(LeftTab)).Length];
		for (int i = 0, l = System.Enum.GetValues(typeof(LeftTab)).Length; i < l; i++)
		{
			leftTabObjects[i] = transform.FindDeep("LeftTab/" + System.Enum.GetNames(typeof(LeftTab))[i]);
		}

		monsterContent = transform.FindDeep("MonsterContent");

		unitName = transform.FindDeep("UnitView/Name").GetComponent<Text>();
		unitLevel = transform.FindDeep("UnitView/Level").GetComponent<Text>();
		unitClass = transform.FindDeep("UnitView/Class").GetComponent<Text>();
		unitElement = transform.FindDeep("UnitView/Element").GetComponent<Image>();
		unitAttack = transform.FindDeep("UnitView/Attack").GetComponent<Image>();
		powerText = transform.FindDeep("StatusFrame/Value/Power").GetComponent<Text>();
		expText = transform.FindDeep("StatusFrame/Value/Exp").GetComponent<Text>();
		stressText = transform.FindDeep("StatusFrame/Value/Stress").GetComponent<Text>();

		starRect = transform.FindDeep("Rarity/Star/On").GetComponent<RectTransform>();
		rarityGauge = transform.FindDeep("Rarity/GaugeBack/Rarity").GetComponent<Image>();
		rarityText = transform.FindDeep("Rarity/GaugeBack/Value").GetComponent<Text>();
		rarityButton = transform.FindDeep("Rarity/Button").GetComponent<Button>();
		
		lessonContent = transform.FindDeep("LessonContent");

		classUpButton = transform.FindDeep("Lesson/Button").GetComponent<Button>();
		classUpCoin = transform.FindDeep("Lesson/Button/Value").GetComponent<Text>();

		increaseStatus = new Text[System.Enum.GetValues(typeof(BaseStatus)).Length];
		for (int i = 0, l = System.Enum.GetValues(typeof(BaseStatus)).Length; i < l; i++)
		{
			increaseStatus[i] = transform.FindDeep("Increase/Value/" + System.Enum.GetNames(typeof(BaseStatus))[i]).GetComponent<Text>();
		}
		baseStatus = new Text[System.Enum.GetValues(typeof(BaseStatus)).Length];
		addBaseStatus = new Text[System.Enum.GetValues(typeof(BaseStatus)).Length];
		for (int i = 0, l = System.Enum.GetValues(typeof(BaseStatus)).Length; i < l; i++)
		{
			baseStatus[i] = transform.FindDeep("Base/Value/" + System.Enum.GetNames(typeof(BaseStatus))[i]).GetComponent<Text>();
			addBaseStatus[i] = transform.FindDeep("Base/Add/" + System.Enum.GetNames(typeof(BaseStatus))[i]).GetComponent<Text>();
		}
		detailStatus = new Text[System.Enum.GetValues(typeof(DetailStatus)).Length];
		addStatus = new Text[System.Enum.GetValues(typeof(DetailStatus)).Length];
		for (int i = 0, l = System.Enum.GetValues(typeof(DetailStatus)).Length; i < l; i++)
		{
			detailStatus[i] = transform.FindDeep("Detail/Value/" + System.Enum.GetNames(typeof(DetailStatus))[i]).GetComponent<Text>();
			addStatus[i] = transform.FindDeep("Detail/Add/" + System.Enum.GetNames(typeof(DetailStatus))[i]).GetComponent<Text>();
		}

		unitDes = transform.FindDeep("Dialog/Status/Description").GetComponent<Text>();
		skillName = transform.FindDeep("Skill/Name").GetComponent<Text>();
		skillLv = transform.FindDeep("Skill/Level").GetComponent<Text>();
		skillText = transform.FindDeep("Content/SkillText").GetComponent<Text>();
		skillPrice = transform.FindDeep("Skill/Button/Price").GetComponent<Text>();
		skillButton = transform.FindDeep("Skill/Button").GetComponent<Button>();
		// The three ability slots are found as Ability1 to Ability3.
		abilityCover = new GameObject[3];
		abilityIcon = new Image[3];
		abilityName = new Text[3];
		for (int i = 0; i < 3; i++)
		{
			abilityCover[i] = transform.FindDeep("Ability" + (i + 1) + "/Cover");
			abilityIcon[i] = transform.FindDeep("Ability" + (i + 1) + "/Icon").GetComponent<Image>();
			abilityName[i] = transform.FindDeep("Ability" + (i + 1) + "/Name").GetComponent<Text>();
		}

		abilityMenu = new GameObject[System.Enum.GetValues(typeof(AbilityMenu)).Length];
		for (int i = 0, l = System.Enum.GetValues(typeof(AbilityMenu)).Length; i < l; i++)
		{
			abilityMenu[i] = transform.FindDeep(System.Enum.GetNames(typeof(AbilityMenu))[i]);
		}

		unitIconContent = transform.FindDeep("MonsterScroll/Content").gameObject;
		unitIconPosition = transform.FindDeep("MonsterIconPosition").gameObject;

		beforeInfo = new Text[System.Enum.GetValues(typeof(UnitInfo)).Length];
		afterInfo = new Text[System.Enum.GetValues(typeof(UnitInfo)).Length];
		for (int i = 0, l = System.Enum.GetValues(typeof(UnitInfo)).Length; i < l; i++)
		{
			beforeInfo[i] = transform.FindDeep("Before/" + System.Enum.GetNames(typeof(UnitInfo))[i]).GetComponent<Text>();
			afterInfo[i] = transform.FindDeep("After/" + System.Enum.GetNames(typeof(UnitInfo))[i]).GetComponent<Text>();
		}
		unitExp = transform.FindDeep("Status/Exp").GetComponent<Text>();
		button1 = transform.FindDeep("LeftTab/LevelUp/Button1").GetComponent<Button>();
		button3 = transform.FindDeep("LeftTab/LevelUp/Button3").GetComponent<Button>();
		foodValue1 = transform.FindDeep("Button1/Value").GetComponent<Text>();
		foodValue3 = transform.FindDeep("Button3/Value").GetComponent<Text>();
		possessionFood = transform.FindDeep("PossessionFood/Frame/Value").GetComponent<Text>();

		armsIconContent = transform.FindDeep("Arms/Mask/Content");

		eud = transform.FindDeep("EquipUnit").GetComponent<EquipUnitDialog>();
		dad = transform.FindDeep("DetailArms").GetComponent<DetailArmsDialog>();

		noPossession = transform.FindDeep("NoPossession");
	}

	/// <summary>
	/// Per-level rows from CityDataManager: index level-1 holds the exp threshold of a unit's
	/// current level and index level that of the next, which the exp texts subtract from tud.exp.
	/// </summary>
	private List<MstUserDto> mstUserDto;
	/// <summary>
	/// Caches the level table and hands CoinTextUpdate to CityDataManager.UpdateUserData.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		mstUserDto = CityDataManager.mstUserDtoList;
		CityDataManager.UpdateUserData(CoinTextUpdate);
	}

	/// <summary>
	/// Rebuilds the arms list each time the dialog becomes active, then fills the level-up unit
	/// icons. SelectUnit and SetUnitInfo also call it directly when a pool is still empty.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		// Scrolls the arms list back to its start.
		armsIconContent.transform.localPosition = Vector3.zero;

		// Items of type 8 are the ones whose mstId is looked up as an arms record below.
		var tblArms = CityDataManager.LoadTblItemFromMstType(8);
		if (tblArms == null || tblArms.Length == 0)
		{
			noPossession.SetActive(true);
		}
		else
		{
			noPossession.SetActive(false);

			for (int i = 0, l = tblArms.Length; i < l; i++)
			{
				// An icon is created only when the pool is shorter than the item list; existing
				// icons are reused.
				if (ciiList.Count <= i)
				{
					GameObject sliObj = Instantiate(armsIconPrefab);
					sliObj.transform.SetParent(armsIconContent.transform, false);
					ciiList.Add(sliObj.GetComponentsInChildren<CityItemIcon>(true)[0]);
				}
				ciiList[i].SetInfo(tblArms[i]);
				ciiList[i].SetClickAction(ClickArmsIcon);

				MstArmsDto mad = CityDataManager.LoadMstArmsFromId(tblArms[i].mstId);
				string lvtext = string.Empty;
				// Cover text gives the unit level the arms need, for example "Need" above "Lv.10"
				// in English, with the Japanese label otherwise.
				if (CityDataManager.Language == Language.English)
				{
					lvtext = "Need";
				}
				else
				{
					lvtext = "必要レベル";
				}
				ciiList[i].SetCoverText(lvtext + "\nLv." + mad.unlockUnitLevel);
			}
			// Icons left over from a longer previous list are hidden.
			for (int i = tblArms.Length, l = ciiList.Count; i < l; i++)
			{
				ciiList[i].SetActive(false);
			}
		}

		UpdateLevelUpIcon();
	}

	/// <summary>
	/// Fills one icon per owned unit in list order and creates icons as needed; because of isUpdate
	/// it runs at most once between Close calls.
	/// </summary>
	private void UpdateLevelUpIcon()
	{
		if (isUpdate)
		{
			return;
		}
		isUpdate = true;

		var unitList = CityDataManager.userUnit.list;

		for (int i = 0, l = unitList.Count; i < l; i++)
		{
			if (i >= cmiList.Count)
			{
				// New icons report taps to the SelectUnit overload that takes an icon.
				GameObject monster = Instantiate(unitIconPrefab);
				monster.SetActive(true);
				monster.transform.SetParent(unitIconContent.transform, false);
				cmiList.Add(monster.GetComponentsInChildren<CityMonsterIcon>(true)[0]);
				cmiList[i].SetClickAction(SelectUnit);
			}
			cmiList[i].SetInfo(unitList[i]);
			cmiList[i].SetCover(false);
		}
	}

	/// <summary>
	/// Creates the single preview icon under unitIconPosition and keeps it hidden until a unit is
	/// selected.
	/// </summary>
	public override void CreatePrefab()
	{
		base.CreatePrefab();

		GameObject monster = Instantiate(unitIconPrefab);
		monster.transform.SetParent(unitIconPosition.transform, false);
		previewIcon = monster.GetComponentsInChildren<CityMonsterIcon>(true)[0];
		previewIcon.SetCover(false);
		monster.SetActive(false);
	}

	/// <summary>
	/// Refreshes the coin labels from the current user on every open.
	/// </summary>
	public override void Open()
	{
		base.Open();
		CoinTextUpdate(CityDataManager.User);
	}

	/// <summary>
	/// Runs a lesson-finish animation queued by SetUnitInLessonComplete only after the open
	/// animation, then releases isConnecting.
	/// </summary>
	protected override void OpenComplete()
	{
		base.OpenComplete();

		if (lessonEffect != null)
		{
			lessonEffect();
		}
		isConnecting = false;
	}

	/// <summary>
	/// Re-sorts the catalog dialog and clears isUpdate, so the next opening reads the unit list
	/// into the icons again.
	/// </summary>
	public override void Close()
	{
		base.Close();
		ucd.Sort();
		isUpdate = false;
	}

	#endregion

	#region Text

	/// <summary>
	/// Entry point that shows the Status tab (index 1) and selects the unit; the SetUnitIn...
	/// methods call it and then switch to their own tab.
	/// </summary>
	public void SetUnit(TblUnitDto _tud)
	{
		SelectTab(1);
		SelectUnit(_tud);
	}

	/// <summary>
	/// Loads the master data for _tud and redraws all panels. mud is taken by position unitId - 1,
	/// so mstUnit.list must hold ids 1, 2, 3... in order. The SetInfo calls must come after mud,
	/// mubd and msd are set, because each of them reads those fields.
	/// </summary>
	public void SetOtherUnit(TblUnitDto _tud)
	{
		this.tud = _tud;
		mud = CityDataManager.mstUnit.list[_tud.unitId - 1];
		mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
		msd = CityDataManager.LoadSkillFromId(mubd.skillId);

		SetInfoUnitView();
		SetInfoLesson();
		SetInfoStatus();
		SetInfoSkill();
		SetInfoArms();
	}

	#region Left

	/// <summary>
	/// Draws the left view: model, name, level, class, icons, power, exp, stress, stars and rarity
	/// gauge.
	/// </summary>
	private void SetInfoUnitView()
	{
		// Runs the stress recovery check before tud.stress is read below.
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
		animationIdx = 0;

		bool isCreate = true;
		// Shows the cached model for this base id at scale 0.88 and shrinks every other cached
		// model to 0, which hides them without destroying them.
		for (int i = 0, l = unitPrefabList.Count; i < l; i++)
		{
			if (unitPrefabList[i].name == "Monster" + mubd.id)
			{
				unitPrefabList[i].transform.SetLocalScale(0.88f);
				monsterAnimation = unitPrefabList[i];
				isCreate = false;
			}
			else
			{
				unitPrefabList[i].transform.SetLocalScale(0);
			}
		}

		// On the first view of this base id, loads its prefab from Resources, names it for the
		// cache lookup above, starts it in Idle and adds it to the cache.
		if(isCreate)
		{
			GameObject monster = Resources.Load<GameObject>("Prefabs/Monster/Monster" + mubd.id);
			if (monster != null)
			{
				monster = GameObject.Instantiate(monster);
				monster.name = "Monster" + mubd.id;
				monster.transform.SetParent(monsterContent.transform, false);
				monster.transform.SetLocalPosition(0, 0);
				monster.transform.SetLocalScale(0.88f);
				monster.SetActive(true);
				monster.AddComponent<AddRaycastTarget>();
				unitPrefabList.Add(monster.GetComponent<MonsterAnimation>());
				unitPrefabList[unitPrefabList.Count - 1].Play("Idle");
				monsterAnimation = unitPrefabList[unitPrefabList.Count - 1];
			}
		}

		unitLevel.text = "Lv." + tud.level;
		unitName.text = mubd.name;
		// Class shows as "+3" for class 3 and is blank at class 0.
		unitClass.text = tud.lessonClass > 0 ? "+" + tud.lessonClass : string.Empty;

		unitIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id);
		unitElement.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element);
		unitAttack.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Arms_" + mubd.attackType);

		powerText.text = CityDataManager.GetMonsterPower(tud).ToString();
		if (mstUserDto == null)
		{
			mstUserDto = CityDataManager.mstUserDtoList;
		}
		// Exp text shows progress within the current level band: with 200 at index level-1 and 350
		// at index level, exp 250 shows "50/150". At the last level of the table there is no next
		// row, so the previous band (indices level-2 and level-1) is shown instead; that branch
		// needs level 2 or more.
		if (tud.level < CityDataManager.mstUserDtoList.Count)
		{
			expText.text = (tud.exp - mstUserDto[tud.level - 1].expUnit) + "/" + (mstUserDto[tud.level].expUnit - mstUserDto[tud.level - 1].expUnit);
		}
		else
		{
			expText.text = (tud.exp - mstUserDto[tud.level - 2].expUnit) + "/" + (mstUserDto[tud.level - 1].expUnit - mstUserDto[tud.level - 2].expUnit);
		}

		string sText = string.Empty;
		// Stress above 100 is wrapped in a rich-text color tag; in both branches the text ends in
		// "/100".
		if (tud.stress > 100)
		{
			sText = "<color=#ff88aaff>" + tud.stress.ToString("0") + "</color>";
		}
		else
		{
			sText = tud.stress.ToString("0");
		}

		stressText.text = sText + "/100";

		starRect.sizeDelta = new Vector2(starRect.sizeDelta.x, starHeight * tud.rarity);

		// Counts the player's copies of this unit's item (the ItemCategory.Unit entry, held as
		// type 2); the count is 0 when none is held.
		var item = CityDataManager.LoadMstItemFromInt((int)ItemCategory.Unit, tud.unitId);
		var hitem = CityDataManager.LoadTblItemFromMstTypeAndMstId(2, item.id);
		int itemNum = 0;
		if (hitem != null)
		{
			itemNum = hitem.volumeCurrent;
		}

		int needItemNum = 0;
		int needCoin = 0;
		// Rarities 1 to 4 read their item need and coin cost from Define.UNIT_RARITY and can still
		// rise. Rarity 5 shows a full 150/150 gauge with the button disabled. Other values leave
		// the gauge as last drawn.
		switch (tud.rarity)
		{
			case 1:
			case 2:
			case 3:
			case 4:
				needItemNum = (int)Define.UNIT_RARITY[tud.rarity].getNeed();
				needCoin = (int)Define.UNIT_RARITY[tud.rarity].getCost();
				SetRarrityInfo(itemNum, needItemNum, needCoin);
				break;
			case 5:
				needItemNum = 150;
				rarityButton.interactable = false;
				rarityGauge.fillAmount = 1;
				rarityText.text = needItemNum + "/" + needItemNum;
				break;
		}

		// The stress button tint and the evolution effect are refreshed last, after SetRarrityInfo
		// has set isRarityUp.
		StressButtonUpdate();
		evolutionEffect.SetActive(isRarityUp);
	}

	/// <summary>
	/// Clamps the held count to the need so the gauge and text stop at full: 30 held against a need
	/// of 20 shows "20/20" with fill 1. Below the need the button stays clickable but is tinted
	/// gray, and ClickEvolution then routes to the item search.
	/// </summary>
	private void SetRarrityInfo(int _itemNum, int _needNum, int _needCoin)
	{
		if (_itemNum >= _needNum)
		{
			_itemNum = _needNum;
		}

		isRarityUp = IsRarrityUp(_itemNum, _needNum);
		rarityButton.image.color = isRarityUp == false ? Color.gray : Color.white;
		rarityButton.interactable = true;

		rarityGauge.fillAmount = _itemNum / (float)_needNum;
		rarityText.text = _itemNum + "/" + _needNum;
	}

	/// <summary>
	/// The need counts as met when the held number is at least the need; the method is public
	/// static, so other code can apply the same test.
	/// </summary>
	public static bool IsRarrityUp(int _itemNum, int _needNum)
	{
		return _itemNum >= _needNum;
	}

	/// <summary>
	/// With the requirement met, opens the evolution dialog for tud; otherwise sends the player to
	/// search for the unit's item.
	/// </summary>
	public void ClickEvolution()
	{
		if (isRarityUp == true)
		{
			ed.SetInfo(tud);
		}
		else
		{
			RinkMonsterShade();
		}
	}

	/// <summary>
	/// Sends the rarity-up request for tud; the rarity button stays disabled until the result
	/// handler enables it again.
	/// </summary>
	public void DoEvolution()
	{
		if (isConnecting == true)
		{
			return;
		}
		isConnecting = true;
		rarityButton.interactable = false;

		Service.Execute<FinishBuildingMenuResult>(
			ServiceAuthor.Cytevel,
			Cytevel.UpdateRarity,
			new int?[] { tud.id },
			null,
			null,
			true,
			ResultUpdateRarity,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	/// <summary>
	/// Writes every returned unit row and item row into CityDataManager before reloading tud, so
	/// the reload sees the new rarity. ClickArrow(0) then redraws the same unit, and the status-up
	/// dialog shows the change.
	/// </summary>
	private void ResultUpdateRarity(FinishBuildingMenuResult _fbmr)
	{
		for (int i = 0, l = _fbmr.unitList.Count; i < l; i++)
		{
			CityDataManager.UpdateTblUnit(_fbmr.unitList[i]);
		}
		tud = CityDataManager.LoadTblUnitFromUnitId(tud.unitId);

		for (int i = 0, l = _fbmr.itemList.Count; i < l; i++)
		{
			CityDataManager.UpdateTblItem(_fbmr.itemList[i]);
		}

		UpdateLevelUpTabIcon();
		ClickArrow(0);
		ed.Close();

		sud.SetRarityUp(tud);

		isConnecting = false;
		rarityButton.interactable = true;
	}

	#endregion

	#region Lesson

	/// <summary>
	/// Builds the lesson list for the unit's class pattern and current class, then sets the
	/// class-up and bulk buttons. Entries with id 1 are free slots, and each one is replaced by the
	/// history record for the next free slot, so freeIdx ends as the number of filled free slots.
	/// CheckLessonError gives each icon a code, and code 0 counts as done.
	/// </summary>
	private void SetInfoLesson()
	{
		// With no prefab assigned there is no lesson panel, and the rest of the method is skipped.
		if(lessonIconPrefab == null)
		{
			return;
		}

		lessonContent.transform.localPosition = Vector3.zero;
		MstLessonDto[] mlda = CityDataManager.LoadMstLessonFromPatternAndStep(mubd.classPatternId, tud.lessonClass);
		var bdl = bc.LoadLessonBuilding();
		var count = 0;
		freeIdx = 0;
		var isNewH = false;
		for (int i = 0, l = mlda.Length; i < l; i++)
		{
			if (lIconList.Count <= i)
			{
				GameObject lessonObj = Instantiate(lessonIconPrefab);
				lessonObj.transform.SetParent(lessonContent.transform, false);
				lIconList.Add(lessonObj.GetComponent<LessonIcon>());
				lIconList[i].udd = this;
				lIconList[i].SetClickAction(ClickLessonIcon);
			}
			lIconList[i].gameObject.SetActive(true);

			int doCount = 0;
			bool fixIdx = false;

			// Regular lessons take their completion count from the history of this unit, lesson
			// and class.
			if (mlda[i].id > 1)
			{
				doCount = CityDataManager.GetHstLessonCountFromUnitIdAndLessonIdAndStep(tud.id, mlda[i].id, tud.lessonClass);
				lIconList[i].SetInfo(mlda[i], tud, doCount, false, 0);
			}
			else
			{
				// For a free slot, fetches the lesson recorded for slot freeIdx. If one is found,
				// the slot shows that lesson with its own count and the next free entry uses the
				// next index; otherwise the slot stays as the id-1 placeholder with count 0.
				var fixmlda = CityDataManager.GetMstLessonFromHst(tud.id, tud.lessonClass, freeIdx);
				fixIdx = true;
				if (fixmlda != null)
				{
					mlda[i] = fixmlda;
					doCount = CityDataManager.GetHstFreeLessonCountFromUnitIdAndLessonIdAndStep(tud.id, mlda[i].id, tud.lessonClass, freeIdx);
					lIconList[i].SetInfo(mlda[i], tud, doCount, true, freeIdx);
					freeIdx++;
				}
				else
				{
					doCount = 0;
					lIconList[i].SetInfo(mlda[i], tud, doCount, false, 0);
				}
			}

			// isNewH is set only by a regular lesson (not one filled into a free slot) that can
			// start now (-1), and count tallies the completed lessons (0).
			var error = CheckLessonError(mlda[i], doCount, bdl);
			lIconList[i].SetDisable(error);
			if (error == -1 && mlda[i].id > 1)
			{
				if (fixIdx == false)
				{
					isNewH = true;
				}
			}
			else if (error == 0)
			{
				count++;
			}
		}

		// Incomplete icons are moved to the front one at a time, so they end up ahead of the
		// completed ones, in reverse of their list order.
		for (int i = 0, l = lIconList.Count; i < l; i++)
		{
			if (lIconList[i] == null || lIconList[i].gameObject.activeSelf == false)
			{
				continue;
			}
			if (lIconList[i].GetComplete() == false)
			{
				lIconList[i].GetComponent<RectTransform>().SetAsFirstSibling();
			}
		}

		// Class-up for class c costs (c+1) × 1000 × (c+1)/2: class 0 costs 500, class 3 costs 8000
		// and class 14 costs 112500. The button is enabled only when every listed lesson returned
		// 0. An unfilled free slot keeps id 1, which CheckLessonError never reports as 0, so it
		// blocks class-up. From class 15 on, class-up is off.
		if(tud.lessonClass < 15)
		{
			int coin = (int)((tud.lessonClass + 1.0f) * 1000 * ((tud.lessonClass + 1.0f) / 2));
			classUpCoin.text = coin.ToString();
			// A shortfall only colors the cost red; the button still works, and ClickClassUp then
			// sends the player to the coin shop.
			if (coin > CityDataManager.User.coin)
			{
				classUpCoin.text = Define.TEXT_RED(classUpCoin.text);
			}

			classUpButton.interactable = count >= mlda.Length;
		}
		else
		{
			classUpCoin.text = "0";
			classUpButton.interactable = false;
		}
		classUpButtonEffect.SetActive(classUpButton.interactable);

		for (int i = mlda.Length, l = lIconList.Count; i < l; i++)
		{
			lIconList[i].gameObject.SetActive(false);
		}

		// Keeps the number of filled free slots, so ClickFreeLessonIcon places the next free
		// lesson after them.
		nextFreeIdx = freeIdx;

		// The bulk lesson is offered only when at least one regular lesson can be started now.
		bulkButton.interactable = isNewH;
	}

	/// <summary>
	/// Computes the same cost as SetInfoLesson; when coins are short it opens the shop instead of
	/// sending the request.
	/// </summary>
	public void ClickClassUp()
	{
		if ((int)((tud.lessonClass + 1.0f) * 1000 * ((tud.lessonClass + 1.0f) / 2)) > CityDataManager.User.coin)
		{
			OpenCoinShop();
			return;
		}

		if (isConnecting == true)
		{
			return;
		}
		isConnecting = true;
		classUpButton.interactable = false;
		classUpButtonEffect.SetActive(classUpButton.interactable);

		Service.Execute<TblUnitDto>(
			ServiceAuthor.Cytevel,
			Cytevel.UpdateClass,
			new int?[] { tud.id },
			null,
			null,
			true,
			ResultUpdateClass,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	/// <summary>
	/// Stores the returned unit, shows the class-up dialog with the reloaded copy, then redraws
	/// through ClickArrow(0).
	/// </summary>
	private void ResultUpdateClass(TblUnitDto _tud)
	{
		isConnecting = false;
		CityDataManager.UpdateTblUnit(_tud);
		tud = CityDataManager.LoadTblUnitFromUnitId(_tud.unitId);
		sud.SetClassUp(tud);
		ClickArrow(0);
	}

	/// <summary>
	/// Returns one code per lesson, checked in this order: 0 when the lesson's count is reached (id
	/// above 1 only), 1 when tud.buildingId is not 0, 5 when stress is 100 or more, 2 when no given
	/// building has state 1, 3 when none of those meets the building level of the class's lesson
	/// menu, 4 when the lesson needs a higher unit level, and -1 when it can start. Completion
	/// comes first, so finished lessons read 0 even while the unit is busy.
	/// </summary>
	private int CheckLessonError(MstLessonDto _mld, int _doCount, List<BuildingBase> _bbs)
	{
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
		if (_mld != null && _mld.needCount <= _doCount && _mld.id > 1)
		{
			return 0;
		}
		if (tud.buildingId != 0)
		{
			return 1;
		}
		if (tud.stress >= 100)
		{
			return 5;
		}
		// Copies the state-1 buildings into a new list, so the removals below leave the caller's
		// list untouched.
		List<BuildingBase> bbs = new List<BuildingBase>();
		for (int i = 0, l = _bbs.Count; i < l; i++)
		{
			if (_bbs[i].Tbl.buildingState == 1)
			{
				bbs.Add(_bbs[i]);
			}
		}
		if (bbs.Count <= 0)
		{
			return 2;
		}
		var mbm = CityDataManager.GetLessonMenuFromStep(tud.lessonClass);
		// Walks backwards so that RemoveAt does not skip the element after each removed one.
		for (int i = bbs.Count - 1; i >= 0; i--)
		{
			if (bbs[i].mst.level < mbm.buildingLevel)
			{
				bbs.RemoveAt(i);
			}
		}
		if (bbs.Count <= 0)
		{
			return 3;
		}
		if (_mld != null && _mld.needLevel > tud.level)
		{
			return 4;
		}

		return -1;
	}

	#endregion

	#region Status

	/// <summary>
	/// Fills the Status tab from tud and the master rows mud and mubd, and caches the full status
	/// for UnitElementInfoDialogOpen.
	/// </summary>
	private void SetInfoStatus()
	{
		var ms = CityDataManager.GetMonsterAllStatus(tud, 0, null, null);
		_monsterStatus = ms;
		float addCorrectionStr = 0;
		float addCorrectionInte = 0;
		float addCorrectionAgi = 0;
		// Per-level growth rises with rarity above the base rare: growth + (rarity - rare) ×
		// growth / d, where d is 2, 3 or 4 for rare 1, 2 or 3. For example, growth 4 with rare 1
		// and rarity 3 gives 4 + 2 × 4 / 2 = 8.0. Any other rare leaves the growth at 0.
		switch (mubd.rare)
		{
			case 1:
				addCorrectionStr = mud.addStrLevel + (tud.rarity - mubd.rare) * (float)mud.addStrLevel / 2.0f;
				addCorrectionInte = mud.addInteLevel + (tud.rarity - mubd.rare) * (float)mud.addInteLevel / 2.0f;
				addCorrectionAgi = mud.addAgiLevel + (tud.rarity - mubd.rare) * (float)mud.addAgiLevel / 2.0f;
				break;
			case 2:
				addCorrectionStr = mud.addStrLevel + (tud.rarity - mubd.rare) * (float)mud.addStrLevel / 3.0f;
				addCorrectionInte = mud.addInteLevel + (tud.rarity - mubd.rare) * (float)mud.addInteLevel / 3.0f;
				addCorrectionAgi = mud.addAgiLevel + (tud.rarity - mubd.rare) * (float)mud.addAgiLevel / 3.0f;
				break;
			case 3:
				addCorrectionStr = mud.addStrLevel + (tud.rarity - mubd.rare) * (float)mud.addStrLevel / 4.0f;
				addCorrectionInte = mud.addInteLevel + (tud.rarity - mubd.rare) * (float)mud.addInteLevel / 4.0f;
				addCorrectionAgi = mud.addAgiLevel + (tud.rarity - mubd.rare) * (float)mud.addAgiLevel / 4.0f;
				break;
		}

		increaseStatus[0].text = addCorrectionStr.ToString("F1");
		increaseStatus[1].text = addCorrectionInte.ToString("F1");
		increaseStatus[2].text = addCorrectionAgi.ToString("F1");
	
		int correctionStr = mud.str;
		int correctionInte = mud.inte;
		int correctionAgi = mud.agi;
		// Each class step from 2 upward adds (int)(i × 5 / 3) to every base stat: steps 2, 3 and 4
		// add 3, 5 and 6, so class 4 adds 14 in total, and classes below 2 add nothing.
		for (int i = 2, l = tud.lessonClass; i <= l; i++)
		{
			correctionStr +=  (int)(i * 5 / 3.0f);
			correctionInte += (int)(i * 5 / 3.0f);
			correctionAgi +=  (int)(i * 5 / 3.0f);
		}

		// Base stat = class-corrected value + growth × (level - 1), truncated; for example 20 +
		// 8.0 × 4 at level 5 gives 52. The unit's own str, inte and agi bonuses are shown
		// separately as "+n".
		int str = (int)(correctionStr + addCorrectionStr * (tud.level - 1));
		int inte = (int)(correctionInte + addCorrectionInte * (tud.level - 1));
		int agi = (int)(correctionAgi + addCorrectionAgi * (tud.level - 1));
		baseStatus[0].text = str.ToString();
		baseStatus[1].text = inte.ToString();
		baseStatus[2].text = agi.ToString();
		addBaseStatus[0].text = tud.str != 0 ? "+" + tud.str : string.Empty;
		addBaseStatus[1].text = tud.inte != 0 ? "+" + tud.inte : string.Empty;
		addBaseStatus[2].text = tud.agi != 0 ? "+" + tud.agi : string.Empty;
	
		detailStatus[(int)DetailStatus.Hp].text = ms.Hp.ToString();
		detailStatus[(int)DetailStatus.Atk].text = ms.Atk.ToString();
		detailStatus[(int)DetailStatus.Matk].text = ms.Matk.ToString();
		detailStatus[(int)DetailStatus.Def].text = ms.Def.ToString();
		detailStatus[(int)DetailStatus.Mdef].text = ms.Mdef.ToString();
		detailStatus[(int)DetailStatus.Cri].text = ms.Cri.ToString();
		detailStatus[(int)DetailStatus.Hit].text = ms.Hit.ToString();
		detailStatus[(int)DetailStatus.Avd].text = ms.Avd.ToString();
		detailStatus[(int)DetailStatus.Vit].text = ms.Vit.ToString();
		detailStatus[(int)DetailStatus.Brt].text = ms.BreakThrough.ToString();
		detailStatus[(int)DetailStatus.Bat].text = ms.BackAttack.ToString();
		detailStatus[(int)DetailStatus.Lrc].text = ms.LifeRecovery.ToString();

		// Bonus column: the status produced by the unit's bonus str, inte and agi, with 250 taken
		// off its HP, plus the unit's flat bonuses. Raw indices 0 to 11 follow the DetailStatus
		// order Hp to Lrc.
		MonsterStatus _ms = CityDataManager.GetMonsterStatus(tud.str, tud.inte, tud.agi);
		int[] addStatusValue = new int[12];
		_ms.Hp = _ms.Hp - 250;
		addStatusValue[0] = _ms.Hp + tud.hp;
		addStatusValue[1] = _ms.Atk + tud.atk;
		addStatusValue[2] = _ms.Matk + tud.matk;
		addStatusValue[3] = _ms.Def + tud.def;
		addStatusValue[4] = _ms.Mdef + tud.mdef;
		addStatusValue[5] =  _ms.Cri + tud.cri;
		addStatusValue[6] = tud.hit;
		addStatusValue[7] = tud.avd;
		addStatusValue[8] = tud.vit;
		addStatusValue[9] = tud.breakthrough;
		addStatusValue[10] = tud.backAttack;
		addStatusValue[11] = tud.lifeRecovery;

		// An equipped item of type 8 adds its arms values. Hp to Mdef grow by a percentage of
		// bonus plus full stat: bonus 50, HP 1000 and arms hp 10 give 50 + 1050 × 10 / 100 = 155.
		// The remaining stats add flat values.
		var arms = CityDataManager.LoadTblItemFromId(tud.armsId);
		if (arms != null && arms.mstType == 8)
		{
			var mad = CityDataManager.LoadMstArmsFromId(arms.mstId);
			addStatusValue[0] = (int)(addStatusValue[0] + ((float)addStatusValue[0] + ms.Hp) * mad.hp / 100.0f);
			addStatusValue[1] = (int)(addStatusValue[1] + ((float)addStatusValue[1] + ms.Atk) * mad.atk / 100.0f);
			addStatusValue[2] = (int)(addStatusValue[2] + ((float)addStatusValue[2] + ms.Matk) * mad.matk / 100.0f);
			addStatusValue[3] = (int)(addStatusValue[3] + ((float)addStatusValue[3] + ms.Def) * mad.def / 100.0f);
			addStatusValue[4] = (int)(addStatusValue[4] + ((float)addStatusValue[4] + ms.Mdef) * mad.mdef / 100.0f);
			addStatusValue[5] += mad.cri;
			addStatusValue[6] += mad.hit;
			addStatusValue[7] += mad.avd;
			addStatusValue[8] += mad.vit;
			addStatusValue[9] += mad.breakthrough;
			addStatusValue[10] += mad.backAttack;
			addStatusValue[11] += mad.lifeRecovery;
		}

		// Zero bonuses are left blank; other bonuses show as "+n".
		addStatus[0].text = addStatusValue[0] != 0 ? "+" + addStatusValue[0] : string.Empty;
		addStatus[1].text = addStatusValue[1] != 0 ? "+" + addStatusValue[1] : string.Empty;
		addStatus[2].text = addStatusValue[2] != 0 ? "+" + addStatusValue[2] : string.Empty;
		addStatus[3].text = addStatusValue[3] != 0 ? "+" + addStatusValue[3] : string.Empty;
		addStatus[4].text = addStatusValue[4] != 0 ? "+" + addStatusValue[4] : string.Empty;
		addStatus[5].text = addStatusValue[5] != 0 ? "+" + addStatusValue[5] : string.Empty;
		addStatus[5].text = addStatusValue[5] != 0 ? "+" + addStatusValue[5] : string.Empty;
		addStatus[6].text = addStatusValue[6] != 0 ? "+" + addStatusValue[6] : string.Empty;
		addStatus[7].text = addStatusValue[7] != 0 ? "+" + addStatusValue[7] : string.Empty;
		addStatus[8].text = addStatusValue[8] != 0 ? "+" + addStatusValue[8] : string.Empty;
		addStatus[9].text = addStatusValue[9] != 0 ? "+" + addStatusValue[9] : string.Empty;
		addStatus[10].text = addStatusValue[10] != 0 ? "+" + addStatusValue[10] : string.Empty;
		addStatus[11].text = addStatusValue[11] != 0 ? "+" + addStatusValue[11] : string.Empty;

		unitDes.text = mubd.description;
		// The English description uses a smaller font (15 instead of 17).
		if(CityDataManager.Language == Language.English)
		{
			unitDes.fontSize = 15;
		}
		else
		{
			unitDes.fontSize = 17;
		}
	}

	#endregion

	#region Skill

	/// <summary>
	/// Fills the Skill tab: the skill header and price first, then the three ability slots, which
	/// unlock at classes 3, 7 and 11.
	/// </summary>
	private void SetInfoSkill()
	{
		//Skill
		for (int i = 0; i < 4; i++)
		{
			whiteCover[i].SetActive(i == 0);
		}

		skillLv.text = "Lv." + tud.skillLevel;
		skillName.text = msd.name;
		// A skill level-up costs 1000 coins per current level, for example 3000 at level 3, and is
		// allowed only while the skill level is below the unit level.
		skillPrice.text = (tud.skillLevel * 1000).ToString();
		if (tud.skillLevel * 1000 > CityDataManager.User.coin)
		{
			skillPrice.text = Define.TEXT_RED(skillPrice.text);
		}
		skillButton.interactable = tud.skillLevel < tud.level;
		// Starts on the skill entry, and SetSkill writes the skill text.
		ClickAbility(0);

		// Every slot starts covered, blank and with a transparent icon; each slot the class
		// unlocks then uncovers itself below.
		for (int i = 0; i < 3; i++)
		{
			abilityCover[i].gameObject.SetActive(true);
			abilityName[i].text = string.Empty;
			abilityIcon[i].color = Color.clear;
		}

		TblItemDto tiDto = null;
		MstAbilityDto mad = null;

		if (tud.lessonClass >= 3)
		{
			abilityName[0].text = string.Empty;
			abilityCover[0].gameObject.SetActive(false);
			// An ability shows only when the slot's item exists and has type 6; any other id
			// leaves the slot empty but uncovered.
			if (tud.abilityId1 != 0)
			{
				tiDto = CityDataManager.LoadTblItemFromId(tud.abilityId1);
				if (tiDto != null && tiDto.mstType == 6)
				{
					mad = CityDataManager.LoadMstAbilityFromId(tiDto.mstId);
					abilityName[0].text = mad.name;
					abilityIcon[0].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + mad.id);
					abilityIcon[0].color = Color.white;
				}
			}
		}
		else
		{
			if (CityDataManager.Language == Language.English)
			{
				abilityName[0].text = "Released in Class 3";
			}
			else
			{
				abilityName[0].text = "クラス3で解放";
			}
		}

		if (tud.lessonClass >= 7)
		{
			abilityName[1].text = string.Empty;
			abilityCover[1].gameObject.SetActive(false);
			if (tud.abilityId2 != 0)
			{
				tiDto = CityDataManager.LoadTblItemFromId(tud.abilityId2);
				if (tiDto != null && tiDto.mstType == 6)
				{
					mad = CityDataManager.LoadMstAbilityFromId(tiDto.mstId);
					abilityName[1].text = mad.name;
					abilityIcon[1].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + mad.id);
					abilityIcon[1].color = Color.white;
				}
			}
		}
		else
		{
			if (CityDataManager.Language == Language.English)
			{
				abilityName[1].text = "Released in Class 7";
			}
			else
			{
				abilityName[1].text = "クラス7で解放";
			}
		}

		if (tud.lessonClass >= 11)
		{
			abilityName[2].text = string.Empty;
			abilityCover[2].gameObject.SetActive(false);
			if (tud.abilityId3 != 0)
			{
				tiDto = CityDataManager.LoadTblItemFromId(tud.abilityId3);
				if (tiDto != null && tiDto.mstType == 6)
				{
					mad = CityDataManager.LoadMstAbilityFromId(tiDto.mstId);
					abilityName[2].text = mad.name;
					abilityIcon[2].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + mad.id);
					abilityIcon[2].color = Color.white;
				}	
			}
		}
		else
		{
			if (CityDataManager.Language == Language.English)
			{
				abilityName[2].text = "Released in Class 11";
			}
			else
			{
				abilityName[2].text = "クラス11で解放";
			}
		}

		// Without any academy building, all three slot labels are replaced by the no-academy text,
		// whatever the class.
		var bbs = bc.LoadDojoBuilding();
		if (bbs == null || bbs.Count == 0)
		{
			for (int i = 0; i < 3; i++)
			{
				if (CityDataManager.Language == Language.English)
				{
					abilityName[i].text = "There is no Academy";
				}
				else
				{
					abilityName[i].text = "アカデミーがありません";
				}
			}
		}
	}

	/// <summary>
	/// Label for a SkillSource value in the current language; values not listed give an empty
	/// string.
	/// </summary>
	private string SkillSourceText(int _source)
	{
		switch (_source)
		{
			case (int)SkillSource.HP:
				if(CityDataManager.Language == Language.English)
				{
					return "HP";
				}
				else
				{
					return "ヒットポイント";
				}
			case (int)SkillSource.ATK:
				if (CityDataManager.Language == Language.English)
				{
					return "ATK";
				}
				else
				{
					return "物理攻撃力";
				}
			case (int)SkillSource.MATK:
				if (CityDataManager.Language == Language.English)
				{
					return "Magic ATK";
				}
				else
				{
					return "魔法攻撃力";
				}
			case (int)SkillSource.DEF:
				if (CityDataManager.Language == Language.English)
				{
					return "DEF";
				}
				else
				{
					return "物理防御力";
				}
			case (int)SkillSource.MDEF:
				if (CityDataManager.Language == Language.English)
				{
					return "Magic DEF";
				}
				else
				{
					return "魔法防御力";
				}
			case (int)SkillSource.CRI:
				if (CityDataManager.Language == Language.English)
				{
					return "Critical";
				}
				else
				{
					return "クリティカル";
				}
			case (int)SkillSource.SPEED:
				if (CityDataManager.Language == Language.English)
				{
					return "Speed";
				}
				else
				{
					return "スピード";
				}
			case (int)SkillSource.HIT:
				if (CityDataManager.Language == Language.English)
				{
					return "Hit";
				}
				else
				{
					return "命中率";
				}
			case (int)SkillSource.AVD:
				if (CityDataManager.Language == Language.English)
				{
					return "Avoid";
				}
				else
				{
					return "回避";
				}
			case (int)SkillSource.VIT:
				if (CityDataManager.Language == Language.English)
				{
					return "Vitality";
				}
				else
				{
					return "免疫";
				}
			case (int)SkillSource.INTERVAL:
				if (CityDataManager.Language == Language.English)
				{
					return "Span";
				}
				else
				{
					return "攻撃間隔";
				}
			case (int)SkillSource.RANGE:
				if (CityDataManager.Language == Language.English)
				{
					return "Range";
				}
				else
				{
					return "射程";
				}
			case (int)SkillSource.BREAKTHROUGH:
				if (CityDataManager.Language == Language.English)
				{
					return "DEF through";
				}
				else
				{
					return "防御貫通";
				}
			case (int)SkillSource.BACKATTACK:
				if (CityDataManager.Language == Language.English)
				{
					return "Back ATK";
				}
				else
				{
					return "バックアタック";
				}
			case (int)SkillSource.AP:
				if (CityDataManager.Language == Language.English)
				{
					return "ATK Power";
				}
				else
				{
					return "攻撃力";
				}
			case (int)SkillSource.DP:
				if (CityDataManager.Language == Language.English)
				{
					return "DEF Power";
				}
				else
				{
					return "防御力";
				}
		}
		return string.Empty;

	}

	/// <summary>
	/// Uses the same cost rule as SetInfoSkill: when coins are short it opens the shop, otherwise
	/// it sends the skill level-up for tud.
	/// </summary>
	public void ClickSkillButton()
	{
		if (tud.skillLevel * 1000 > CityDataManager.User.coin)
		{
			OpenCoinShop();
			return;
		}

		if (isConnecting == true)
		{
			return;
		}
		isConnecting = true;
		skillButton.interactable = false;

		Service.Execute<TblUnitDto>(
			ServiceAuthor.Cytevel,
			Cytevel.SkillLevelUp,
			new int?[] { tud.id },
			null,
			null,
			true,
			ResultSkillLevelUp,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	/// <summary>
	/// Redraws through ClickArrow(0) before restarting the effect, because ClickArrow turns
	/// skillLevelEffect off; the off/on pair reactivates the effect even when it was still on.
	/// </summary>
	private void ResultSkillLevelUp(TblUnitDto _tud)
	{
		isConnecting = false;
		CityDataManager.UpdateTblUnit(_tud);
		tud = CityDataManager.LoadTblUnitFromUnitId(_tud.unitId);
		ClickArrow(0);
		skillLevelEffect.SetActive(false);
		skillLevelEffect.SetActive(true);
	}

	#endregion

	#region Arms

	/// <summary>
	/// Checks the icon of the unit's equipped item and covers icons whose unlock level is above the
	/// unit's level. Each icon's table item is found again by its type and master id.
	/// </summary>
	private void SetInfoArms()
	{
		var id = tud.armsId;
		for (int i = 0, l = ciiList.Count; i < l; i++)
		{
			var tItem = CityDataManager.LoadTblItemFromMstTypeAndMstId(ciiList[i].mstType, ciiList[i].mstId);
			ciiList[i].SetCheck(id == tItem.id);
			var mad = CityDataManager.LoadMstArmsFromId(tItem.mstId);
			ciiList[i].SetCover(mad.unlockUnitLevel > tud.level);
		}
	}

	#endregion

	#region Button

	#region RightTab

	/// <summary>
	/// Entry point from a building: remembers the selected building, loads the unit (which opens
	/// Status), then switches to the Lesson tab.
	/// </summary>
	public void SetUnitInLesson(TblUnitDto _tud)
	{
		lessonBuilding = bu.selectBb;
		SetUnit(_tud);
		SelectTab(0);
	}

	/// <summary>
	/// Same as SetUnitInLesson but ends on the LevelUp tab (3), which also shows the unit picker on
	/// the left.
	/// </summary>
	public void SetUnitInLevelUp(TblUnitDto _tud)
	{
		lessonBuilding = bu.selectBb;
		SetUnit(_tud);
		SelectTab(3);
	}

	/// <summary>
	/// Shows the lesson tab after a lesson ends and queues the finish animation for the lesson last
	/// recorded in history. The count comes from the regular or the free history depending on
	/// freeFlag, and reaching needCount plays Complete instead of Finish.
	/// </summary>
	public void SetUnitInLessonComplete(TblUnitDto _tud)
	{
		SetUnitInLesson(_tud);

		var hLesson = CityDataManager.LoadLastHstLessonFromUnitId(_tud.id);
		int count = 0;
		bool isFree = false;
		if (hLesson.freeFlag == 0)
		{
			count = CityDataManager.GetHstLessonCountFromUnitIdAndLessonIdAndStep(_tud.id, hLesson.lessonId, _tud.lessonClass);
		}
		else
		{
			isFree = true;
			count = CityDataManager.GetHstFreeLessonCountFromUnitIdAndLessonIdAndStep(_tud.id, hLesson.lessonId, _tud.lessonClass, hLesson.idx);
		}
		for (int i = 0, l = lIconList.Count; i < l; i++)
		{
			// A match needs the same lesson id, free flag and free slot index as the history
			// record.
			if (lIconList[i].gameObject.activeSelf == true && lIconList[i].mld.id == hLesson.lessonId && lIconList[i].isFree == isFree && lIconList[i].freeIdx == hLesson.idx)
			{
				lIconList[i].PlayAnimation("None");
				if (lIconList[i].mld.needCount <= count)
				{
					// break keeps i at the matched icon, and the queued action reads that i when
					// OpenComplete runs it.
					lessonEffect = () => { lIconList[i].PlayAnimation("Complete"); lessonEffect = null; };
				}
				else
				{
					lessonEffect = () => { lIconList[i].PlayAnimation("Finish"); lessonEffect = null; };
				}
				break;
			}
			// Icons checked before the match that are already complete play Finish2 at once.
			if (lIconList[i].mld.needCount > 0 && lIconList[i].mld.needCount <= lIconList[i].count)
			{
				lIconList[i].PlayAnimation("Finish2");
			}
		}
	}

	/// <summary>
	/// Opens the Skill tab (2), and ClickAbility(1) shows the first ability slot.
	/// </summary>
	public void SetUnitInDojo(TblUnitDto _tud)
	{
		lessonBuilding = bu.selectBb;
		SetUnit(_tud);
		SelectTab(2);
		ClickAbility(1);
	}

	/// <summary>
	/// Swaps the tab sprites, shows only panel _idx, and shows the unit picker on the left only for
	/// the LevelUp tab (3).
	/// </summary>
	public void SelectTab(int _idx)
	{
		for (int i = 0, l = System.Enum.GetValues(typeof(RightTab)).Length; i < l; i++)
		{
			rightTabImages[i].sprite = _idx != i ? Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3_2") : Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3");
			rightTabObjects[i].SetActive(_idx == i);
		}

		leftTabObjects[0].SetActive(_idx != (int)RightTab.LevelUp);
		leftTabObjects[1].SetActive(_idx == (int)RightTab.LevelUp);

		if(_idx == (int)RightTab.Arms)
		{
			armsIconContent.transform.localPosition = Vector3.zero;
		}

		CoinTextUpdate(CityDataManager.User);
	}

	/// <summary>
	/// Moves the selection through the owned-unit list and wraps around: with 10 units, -1 from
	/// index 0 gives (0 - 1 + 10) % 10 = 9. An _add of 0 redraws the current unit, which is how the
	/// result handlers refresh. Both effects are switched off first.
	/// </summary>
	public void ClickArrow(int _add)
	{
		var unitList = CityDataManager.userUnit.list;
		var idx = unitList.IndexOf(tud);
		idx = (idx + _add + unitList.Count) % unitList.Count;
		levelUpEffect.SetActive(false);
		skillLevelEffect.SetActive(false);
		SelectUnit(unitList[idx]);
	}

	/// <summary>
	/// An id-1 icon is an empty free slot: it opens the category dialog and marks the next start as
	/// free, and the lesson is picked later through ClickFreeLessonIcon. Other icons go straight to
	/// the check dialog with their own free flag and slot.
	/// </summary>
	public void ClickLessonIcon(MstLessonDto _mld, bool _isFree, Sprite _sp, int _freeIdx)
	{
		if (_mld.id == 1)
		{
			lcad.Open();
			isFree = true;
			return;
		}

		isFree = _isFree;
		freeIdx = _freeIdx;

		selectLesson = _mld;
		mbm = CityDataManager.GetLessonMenuFromStep(tud.lessonClass);
		lcd.SetInfo(mbm, selectLesson, _sp);
	}

	/// <summary>
	/// Free lessons chosen through the category flow go into slot nextFreeIdx, after the filled
	/// slots, not into the index passed in.
	/// </summary>
	public void ClickFreeLessonIcon(MstLessonDto _mld, bool _isFree, Sprite _sp, int _freeIdx)
	{
		isFree = _isFree;
		freeIdx = nextFreeIdx;

		selectLesson = _mld;
		mbm = CityDataManager.GetLessonMenuFromStep(tud.lessonClass);
		lcd.SetInfo(mbm, selectLesson, _sp);
	}

	public void ClickCategory(int _category)
	{
		fld.SetInfo(tud, _category);
	}

	/// <summary>
	/// Picks the building, shows the loading canvas and sends the building id, menu id, unit id,
	/// class, lesson id, free flag (1 for free, 0 otherwise) and slot index.
	/// </summary>
	public void StartLesson()
	{
		if (isConnecting == true)
		{
			return;
		}
		lessonBuilding = GetLessonBuiding(mbm);
		LoadingServiceCanvas.Create();
		isConnecting = true;
		Service.Execute<ResultStartLesson>(
			ServiceAuthor.Cytevel,
			Cytevel.StartLesson,
			new int?[] { 
				lessonBuilding.Tbl.id,
				mbm.id,
				tud.id,
				tud.lessonClass,
				selectLesson.id,
				isFree == false ? 0 : 1,
				freeIdx
			},
			null,
			null,
			true,
			ResultStartBuildingMenu,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	/// <summary>
	/// Sorts the lesson buildings with BuildingCreator.CompareBuilding and returns the first one
	/// with state 1 whose level reaches the menu's building level, or null when none does.
	/// </summary>
	private BuildingBase GetLessonBuiding(MstBuildingMenuDto _mbm)
	{
		var bs = bc.LoadLessonBuilding();
		bs.Sort(BuildingCreator.CompareBuilding);
		for (int i = 0, l = bs.Count; i < l; i++)
		{
			if (bs[i].Tbl.buildingState == 1)
			{
				if (bs[i].mst.level >= _mbm.buildingLevel)
				{
					return bs[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Shared result of StartLesson and StartBulkLesson. Stores the unit, calls
	/// BuildingHouse.RemoveUnit for it, updates the building row and lesson history, and starts the
	/// building's action with the unit's model. Then it closes this dialog and its helpers and
	/// tweens from the dialog toward the building.
	/// </summary>
	private void ResultStartBuildingMenu(ResultStartLesson _bbd)
	{
		CityDataManager.UpdateTblUnit(_bbd.tblUnitDto);
		BuildingHouse.RemoveUnit(new int[] { _bbd.tblUnitDto.id });
		lessonBuilding.Tbl = _bbd.building;
		isConnecting = false;

		CityDataManager.UpdateHstLesson(_bbd.hstLessonList);
		lessonBuilding.StartAction(mbm);
		lessonBuilding.CreateMonsterPrefab(new int[] { tud.id });

		ucd.Close();
		lcd.Close();
		lcad.Close();
		fld.Close();
		lpd.Close();
		Close();

		tweenPos.from = tweenPos.transform.position;
		tweenPos.to = lessonBuilding.transform.position;
		tweenPos.RePlay(PlayDirection.Forward);
	}

	/// <summary>
	/// Like ResultStartBuildingMenu, but records lesson history only and does not touch the unit or
	/// building rows before starting the building's action.
	/// </summary>
	private void ResultRegisterHstLesson(HstLesson _hl)
	{
		isConnecting = false;
		CityDataManager.UpdateHstLesson(_hl);
		lessonBuilding.StartAction(mbm);
		lessonBuilding.CreateMonsterPrefab(new int[] { tud.id });

		ucd.Close();
		lcd.Close();
		lcad.Close();
		fld.Close();
		Close();

		tweenPos.from = tweenPos.transform.position;
		tweenPos.to = lessonBuilding.transform.position;
		tweenPos.RePlay(PlayDirection.Forward);
	}
	#endregion

	#region LeftTab

	/// <summary>
	/// Clears the selection: hides the preview, unchecks the last icon and shows placeholders in
	/// the level-up figures.
	/// </summary>
	private void ClickSelectIcon(CityMonsterIcon _cmi)
	{
		previewIcon.transform.parent.gameObject.SetActive(false);
		lastSelectIcon.SetCheck(false);
		SetUnitStatus(null);
	}

	/// <summary>
	/// Selection from the picker; icons whose ActiveCheck returns true are ignored. The preview
	/// starts at the tapped icon and slides to its home position over moveTime, then all panels and
	/// the level-up figures are redrawn for that unit.
	/// </summary>
	private void SelectUnit(CityMonsterIcon _cmi)
	{
		if (_cmi.ActiveCheck() == true)
		{
			return;
		}


		if (lastSelectIcon != null)
		{
			lastSelectIcon.SetCheck(false);
		}
		lastSelectIcon = _cmi;
		_cmi.SetCheck(true);

		var tud = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
		previewIcon.SetInfo(tud);
		previewIcon.transform.parent.gameObject.SetActive(true);
		previewIcon.transform.parent.position = _cmi.transform.position;
		// moveCount is reset before the coroutine starts, because the coroutine reads it each
		// frame.
		moveCount = 0;
		StartCoroutine(UpdateIconPosition());

		SetOtherUnit(tud);
		SetUnitStatus(tud);
	}

	/// <summary>
	/// Selection by unit data. Fills the icon pool if needed, then finds the icon with the same
	/// unitId. With the level-up picker visible it goes through the animated overload; otherwise it
	/// checks the icon and places the preview at its home position without animation. Icons before
	/// the match are unchecked, and if none matches nothing is redrawn.
	/// </summary>
	private void SelectUnit(TblUnitDto _tud)
	{
		if (cmiList.Count == 0)
		{
			OnEnable();
		}
		UpdateLevelUpIcon();

		for (int i = 0, l = cmiList.Count; i < l; i++)
		{
			if (cmiList[i].unitId == _tud.unitId)
			{
				if (leftTabObjects[1].activeSelf == true)
				{
					SelectUnit(cmiList[i]);
				}
				else
				{
					if (lastSelectIcon != null)
					{
						lastSelectIcon.SetCheck(false);
					}
					lastSelectIcon = cmiList[i];
					cmiList[i].SetCheck(true);
					previewIcon.transform.parent.gameObject.SetActive(true);
					previewIcon.SetInfo(_tud);
					previewIcon.transform.parent.SetLocalPosition(Vector2.zero);

					SetOtherUnit(_tud);
					SetUnitStatus(_tud);
				}
				break;
			}
			else
			{
				cmiList[i].SetCheck(false);
			}
		}
	}

	/// <summary>
	/// Shows _tud in the preview and in the level-up figures, checks its icon and opens the dialog;
	/// unlike SelectUnit it does not redraw the right-hand panels.
	/// </summary>
	public void SetUnitInfo(TblUnitDto _tud)
	{
		if (previewIcon == null)
		{
			OnEnable();
		}

		previewIcon.SetInfo(_tud);
		previewIcon.transform.parent.SetLocalPosition(Vector3.zero);
		previewIcon.transform.parent.gameObject.SetActive(true);
		SetUnitStatus(_tud);

		if (lastSelectIcon != null)
		{
			lastSelectIcon.SetCheck(false);
		}

		for (int i = 0, l = cmiList.Count; i < l; i++)
		{
			if (cmiList[i].unitId == _tud.unitId)
			{
				lastSelectIcon = cmiList[i];
				lastSelectIcon.SetCheck(true);
				break;
			}
		}

		Open();
	}

	/// <summary>
	/// Fills the level-up panel with current and next-level figures and the food costs; a null unit
	/// shows placeholders and disables both feed buttons.
	/// </summary>
	private void SetUnitStatus(TblUnitDto _tud)
	{
		possessionFood.text = CityDataManager.User.food.ToString();

		if (_tud == null)
		{
			for (int i = 0, l = System.Enum.GetValues(typeof(UnitInfo)).Length; i < l; i++)
			{
				beforeInfo[i].text = "--";
				afterInfo[i].text = "--";
			}
			unitExp.text = "---";
			foodValue1.text = 0.ToString();
			foodValue3.text = 0.ToString();
			button1.interactable = false;
			button3.interactable = false;
			return;
		}

		// Stats use the same growth and class formulas as SetInfoStatus, but here the unit's own
		// str, inte and agi bonuses are added in.
		MonsterStatus msBefore = CityDataManager.GetMonsterStatusWithLesson(_tud, 0, 0, 0);
		float addCorrectionStr = 0;
		float addCorrectionInte = 0;
		float addCorrectionAgi = 0;
		switch (mubd.rare)
		{
			case 1:
				addCorrectionStr = mud.addStrLevel + (_tud.rarity - mubd.rare) * (float)mud.addStrLevel / 2.0f;
				addCorrectionInte = mud.addInteLevel + (_tud.rarity - mubd.rare) * (float)mud.addInteLevel / 2.0f;
				addCorrectionAgi = mud.addAgiLevel + (_tud.rarity - mubd.rare) * (float)mud.addAgiLevel / 2.0f;
				break;
			case 2:
				addCorrectionStr = mud.addStrLevel + (_tud.rarity - mubd.rare) * (float)mud.addStrLevel / 3.0f;
				addCorrectionInte = mud.addInteLevel + (_tud.rarity - mubd.rare) * (float)mud.addInteLevel / 3.0f;
				addCorrectionAgi = mud.addAgiLevel + (_tud.rarity - mubd.rare) * (float)mud.addAgiLevel / 3.0f;
				break;
			case 3:
				addCorrectionStr = mud.addStrLevel + (_tud.rarity - mubd.rare) * (float)mud.addStrLevel / 4.0f;
				addCorrectionInte = mud.addInteLevel + (_tud.rarity - mubd.rare) * (float)mud.addInteLevel / 4.0f;
				addCorrectionAgi = mud.addAgiLevel + (_tud.rarity - mubd.rare) * (float)mud.addAgiLevel / 4.0f;
				break;
		}
		
		int correctionStr = mud.str;
		int correctionInte = mud.inte;
		int correctionAgi = mud.agi;
		for (int i = 2, l = _tud.lessonClass; i <= l; i++)
		{
			correctionStr += (int)(i * 5 / 3.0f);
			correctionInte += (int)(i * 5 / 3.0f);
			correctionAgi += (int)(i * 5 / 3.0f);
		}

		int str = (int)(correctionStr + addCorrectionStr * (_tud.level - 1));
		str += _tud.str;
		int inte = (int)(correctionInte + addCorrectionInte * (_tud.level - 1));
		inte += _tud.inte;
		int agi = (int)(correctionAgi + addCorrectionAgi * (_tud.level - 1));
		agi += _tud.agi;
		beforeInfo[(int)UnitInfo.Level].text = _tud.level.ToString();
		beforeInfo[(int)UnitInfo.Str].text = str.ToString();
		beforeInfo[(int)UnitInfo.Inte].text = inte.ToString();
		beforeInfo[(int)UnitInfo.Agi].text = agi.ToString();

		// Power = round(Hp/5 + Atk/4 + Matk/4 + Def/2 + Mdef/2 + Cri + Hit + Avd + Vit +
		// BreakThrough + BackAttack + 3 × skill level). For example, Hp 1000 and Atk 100 with
		// everything else 0 and skill level 2 give 200 + 25 + 6 = 231.
		beforeInfo[(int)UnitInfo.Power].text = (Mathf.RoundToInt(msBefore.Hp / 5.0f +  msBefore.Atk / 4.0f + msBefore.Matk / 4.0f + msBefore.Def / 2.0f + msBefore.Mdef / 2.0f + msBefore.Cri * 1.0f + msBefore.Hit * 1.0f + msBefore.Avd * 1.0f + msBefore.Vit * 1.0f + msBefore.BreakThrough * 1.0f + msBefore.BackAttack * 1.0f + _tud.skillLevel * 3.0f)).ToString();

		int afterLevel = _tud.level;
		MonsterStatus msAfter;
		// The next level is previewed only while the unit is below both the table's last level and
		// the user's level; otherwise the after column repeats the current figures.
		if (_tud.level < CityDataManager.mstUserDtoList.Count && _tud.level < CityDataManager.User.level)
		{
			msAfter = CityDataManager.GetMonsterStatusWithLesson(_tud, 1, 0, 0);
			afterLevel += 1;
		}
		else
		{
			msAfter = msBefore;
		}
		str = (int)(correctionStr + addCorrectionStr * (afterLevel - 1));
		str += _tud.str;
		inte = (int)(correctionInte + addCorrectionInte * (afterLevel - 1));
		inte += _tud.inte;
		agi = (int)(correctionAgi + addCorrectionAgi * (afterLevel - 1));
		agi += _tud.agi;
		afterInfo[(int)UnitInfo.Level].text = afterLevel.ToString();
		afterInfo[(int)UnitInfo.Str].text = str.ToString();
		afterInfo[(int)UnitInfo.Inte].text = inte.ToString();
		afterInfo[(int)UnitInfo.Agi].text = agi.ToString();
		afterInfo[(int)UnitInfo.Power].text = (Mathf.RoundToInt(msAfter.Hp / 5.0f + msAfter.Atk / 4.0f + msAfter.Matk / 4.0f + msAfter.Def / 2.0f + msAfter.Mdef / 2.0f + msAfter.Cri * 1.0f + msAfter.Hit * 1.0f + msAfter.Avd * 1.0f + msAfter.Vit * 1.0f + msAfter.BreakThrough * 1.0f + msAfter.BackAttack * 1.0f + _tud.skillLevel * 3.0f)).ToString();

		// Same exp band as SetInfoUnitView, except that a unit already at the user's level (when
		// the user's level is above 1) shows the previous band.
		if(_tud.level < CityDataManager.mstUserDtoList.Count)
		{
			if(_tud.level < CityDataManager.User.level || CityDataManager.User.level == 1)
			{
				unitExp.text = (_tud.exp - mstUserDto[_tud.level - 1].expUnit) + "/" + (mstUserDto[_tud.level].expUnit - mstUserDto[_tud.level - 1].expUnit);
			}
			else
			{
				unitExp.text = (_tud.exp - mstUserDto[_tud.level - 2].expUnit) + "/" + (mstUserDto[_tud.level - 1].expUnit - mstUserDto[_tud.level - 2].expUnit);
			}		
		}
		else
		{
			unitExp.text = (_tud.exp - mstUserDto[_tud.level - 2].expUnit) + "/" + (mstUserDto[_tud.level - 1].expUnit - mstUserDto[_tud.level - 2].expUnit);
		}


		int exp = _tud.exp;
		int eat1 = 0;
		// Food for one level is the next threshold minus the current exp; for example, threshold
		// 350 and exp 250 cost 100. The button works only if the user holds that much food.
		if (_tud.level < CityDataManager.mstUserDtoList.Count && _tud.level < CityDataManager.User.level)
		{
			eat1 = mstUserDto[_tud.level].expUnit - exp;
			button1.interactable = eat1 <= CityDataManager.User.food;
			// Buttons with two children swap which child shows: the first when feeding is
			// possible, the second when it is capped.
			if (button1.transform.childCount == 2)
			{
				button1.transform.GetChild(0).gameObject.SetActive(true);
				button1.transform.GetChild(1).gameObject.SetActive(false);
			}
		}
		else
		{
			button1.interactable = false;
			if (button1.transform.childCount == 2)
			{
				button1.transform.GetChild(0).gameObject.SetActive(false);
				button1.transform.GetChild(1).gameObject.SetActive(true);
			}
		}

		foodValue1.text = eat1.ToString();
		int eat3 = 0;
		// Three levels need level + 2 to be below both limits, and the cost uses the threshold two
		// rows ahead: level 5 reads mstUserDto[7], the start of level 8.
		if (_tud.level + 2 < CityDataManager.mstUserDtoList.Count && _tud.level + 2 < CityDataManager.User.level)
		{
			eat3 = mstUserDto[_tud.level + 2].expUnit - exp;
			button3.interactable = eat3 <= CityDataManager.User.food;
			if (button3.transform.childCount == 2)
			{
				button3.transform.GetChild(0).gameObject.SetActive(true);
				button3.transform.GetChild(1).gameObject.SetActive(false);
			}
		}
		else
		{
			button3.interactable = false;
			if (button3.transform.childCount == 2)
			{
				button3.transform.GetChild(0).gameObject.SetActive(false);
				button3.transform.GetChild(1).gameObject.SetActive(true);
			}
		}
		foodValue3.text = eat3.ToString();
	}

	/// <summary>
	/// Each frame lerps the preview's parent toward its local origin by moveCount / moveTime of the
	/// remaining distance, so the movement eases out and stops once 0.5 s have passed.
	/// </summary>
	private IEnumerator UpdateIconPosition()
	{
		while (moveTime > moveCount)
		{
			moveCount += Time.deltaTime;

			previewIcon.transform.parent.localPosition = Vector3.Lerp(previewIcon.transform.parent.localPosition, Vector3.zero, moveCount / moveTime);
			yield return null;
		}
	}

	#endregion

	#region LevelUp

	/// <summary>
	/// Sends tud.id and the number of levels to add; both feed buttons stay disabled until
	/// SetUnitStatus redraws them in the result.
	/// </summary>
	public void LevelUp(int _add)
	{
		if (isConnecting)
		{
			return;
		}
		isConnecting = true;
		button1.interactable = false;
		button3.interactable = false;

		Service.Execute<TblUnitDto>(
			ServiceAuthor.Cytevel,
			Cytevel.UnitLevelUp,
			new int?[] { tud.id, _add },
			null,
			null,
			true,
			ResultUnitLevelUp,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	/// <summary>
	/// Stores the unit, then refreshes the picker icons, the preview, the level-up figures and all
	/// panels before restarting the level-up effect.
	/// </summary>
	private void ResultUnitLevelUp(TblUnitDto _tud)
	{
		isConnecting = false;
		CityDataManager.UpdateTblUnit(_tud);
		tud = CityDataManager.LoadTblUnitFromUnitId(tud.unitId);
		UpdateLevelUpTabIcon();
		previewIcon.SetInfo(tud);
		SetUnitStatus(tud);
		SetOtherUnit(tud);
		levelUpEffect.SetActive(false);
		levelUpEffect.SetActive(true);
	}

	/// <summary>
	/// Refreshes icon i from unit i; it relies on cmiList holding at least as many icons as there
	/// are owned units, which UpdateLevelUpIcon provides.
	/// </summary>
	private void UpdateLevelUpTabIcon()
	{
		var unitList = CityDataManager.userUnit.list;
		for (int i = 0, l = unitList.Count; i < l; i++)
		{
			cmiList[i].SetInfo(unitList[i]);
			cmiList[i].SetCover(false);
		}
	}
	#endregion

	#region ArmsTab

	/// <summary>
	/// Tapping the equipped item prepares an unequip (id 0). When a free copy is held
	/// (volumeCurrent above 0), the detail dialog opens to equip it. With no free copy, the
	/// equip-unit dialog opens so the player picks which unit to take it from, and that choice
	/// comes back through SelectRemoveUnit.
	/// </summary>
	private void ClickArmsIcon(CityItemIcon _cii)
	{
		var tItem = CityDataManager.LoadTblItemFromMstTypeAndMstId(_cii.mstType, _cii.mstId);
		selectArmsId = tItem.id;
		if (selectArmsId == tud.armsId)
		{
			selectArmsId = 0;
			removeUnitId = 0;
			dad.SetInfo(tud, selectArmsId);
		}
		else if (tItem.volumeCurrent > 0)
		{
			removeUnitId = 0;
			dad.SetInfo(tud, selectArmsId);
		}
		else
		{
			eud.SetInfo(selectArmsId);
		}
	}

	public void SelectRemoveUnit(int _removeUnitId)
	{
		removeUnitId = _removeUnitId;
		dad.SetInfo(tud, selectArmsId);
	}

	/// <summary>
	/// Sends the unit id and arms id, and adds the unit to take the arms from only when one was
	/// chosen.
	/// </summary>
	public void DesideArms()
	{
		if (isConnecting == true)
		{
			return;
		}
		isConnecting = true;

		int?[] ints = null;
		if (removeUnitId == 0)
		{
			ints = new int?[] { tud.id, selectArmsId };
		}
		else
		{
			ints = new int?[] { tud.id, selectArmsId, removeUnitId };
		}
		Service.Execute<FinishBuildingMenuResult>(
			ServiceAuthor.Cytevel,
			Cytevel.UpdateArms,
			ints,
			null,
			null,
			true,
			ResultUpdateArms,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	/// <summary>
	/// Stores the returned units and items, redraws the unit and closes both arms dialogs.
	/// </summary>
	private void ResultUpdateArms(FinishBuildingMenuResult _fbmr)
	{
		isConnecting = false;
		for (int i = 0, l = _fbmr.unitList.Count; i < l; i++)
		{
			CityDataManager.UpdateTblUnit(_fbmr.unitList[i]);
		}
		tud = CityDataManager.LoadTblUnitFromUnitId(tud.unitId);

		for (int i = 0, l = _fbmr.itemList.Count; i < l; i++)
		{
			CityDataManager.UpdateTblItem(_fbmr.itemList[i]);
		}

		ClickArrow(0);
		eud.Close();
		dad.Close();
	}
	#endregion

	#region StatusTab

	/// <summary>
	/// Highlights entry _idx: 0 shows the skill, and 1 to 3 show the matching ability slot.
	/// </summary>
	public void ClickAbility(int _idx)
	{
		for (int i = 0; i < 4; i++)
		{
			whiteCover[i].SetActive(i == _idx);
		}
		if (_idx == 0)
		{
			SetSkill();
		}
		else
		{
			SetAbillity(_idx);
		}
	}

	/// <summary>
	/// Checks, in order, stress of 100 or more (warning 2), a unit already in a building (warning
	/// 3), and whether the first dojo after sorting has state 1. Only when all pass does it open
	/// the dojo dialog; otherwise it shows warning 1.
	/// </summary>
	public void ClickSetAbility()
	{
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
		dojoList = bc.LoadDojoBuilding();
		dojoList.Sort(BuildingCreator.CompareBuilding);
		if (tud.stress >= 100)
		{
			dcd.SetWarning(2);
		}
		else if (tud.buildingId != 0)
		{
			dcd.SetWarning(3);
		}
		else if (dojoList != null && dojoList.Count > 0 && dojoList[0].Tbl.buildingState == 1)
		{
			dd.SetInfo(dojoList, tud);
		}
		else
		{
			dcd.SetWarning(1);
		}
	}

	/// <summary>
	/// Prepares removal of the ability in slot slotIdx: isSet false makes StartDojo send 2, and the
	/// menu comes from the ability's master row. It runs the same checks as ClickSetAbility before
	/// the confirmation dialog. An empty slot does nothing.
	/// </summary>
	public void ClickRemoveAbility()
	{
		TblItemDto tiDto = null;
		if (tud.abilityId[slotIdx] != 0)
		{
			tiDto = CityDataManager.LoadTblItemFromId(tud.abilityId[slotIdx]);
			if (tiDto != null && tiDto.mstType == 6)
			{
				isSet = false;
				selectAbility = tiDto;
				var mad = CityDataManager.LoadMstAbilityFromId(tiDto.mstId);
				selectMenu = CityDataManager.GetBuildingMenuFromAbilityDto(mad);
				dojoList = bc.LoadDojoBuilding();
				dojoList.Sort(BuildingCreator.CompareBuilding);
				if (tud.stress >= 100)
				{
					dcd.SetWarning(2);
				}
				else if (tud.buildingId != 0)
				{
					dcd.SetWarning(3);
				}
				else if (dojoList != null && dojoList.Count > 0 && dojoList[0].Tbl.buildingState == 1)
				{
					dcd.SetCheck(tud, tiDto, selectMenu, false);
				}
				else
				{
					dcd.SetWarning(1);
				}

			}
			return;
		}
	}

	/// <summary>
	/// Names match Reset's child paths, and values index the base stat texts.
	/// </summary>
	private enum BaseStatus
	{
		Str,
		Inte,
		Agi,
	}

	/// <summary>
	/// Order Hp to Lrc matches the raw indices of addStatusValue in SetInfoStatus; the names are
	/// child paths for Reset.
	/// </summary>
	private enum DetailStatus
	{
		Hp,
		Atk,
		Matk,
		Def,
		Mdef,
		Cri,
		Hit,
		Avd,
		Vit,
		Brt,
		Bat,
		Lrc,
	}

	/// <summary>
	/// Writes the skill text: activation value and source, description, the effects already gained,
	/// and the next effect with the class that unlocks it.
	/// </summary>
	private void SetSkill()
	{
		var ss = CityDataManager.GetSkillStatus(mubd.skillId, tud.skillLevel, tud.lessonClass);
		skillPrice.text = (tud.skillLevel * 1000).ToString();
		if (tud.skillLevel * 1000 > CityDataManager.User.coin)
		{
			skillPrice.text = Define.TEXT_RED(skillPrice.text);
		}
		skillButton.interactable = tud.skillLevel < tud.level;
		MstSkillEffectDto ef = null;
		// The number of gained effects picks the next one: none gives effectId1 at class 4, one
		// gives effectId2 at class 8, and two give effectId3 at class 12. With three or more there
		// is no next-effect line.
		if (ss.Effect == null || ss.Effect.Length == 0)
		{
			ef = CityDataManager.LoadSkillEffectFromId(msd.effectId1);
		}
		else if (ss.Effect.Length == 1)
		{
			ef = CityDataManager.LoadSkillEffectFromId(msd.effectId2);
		}
		else if (ss.Effect.Length == 2)
		{
			ef = CityDataManager.LoadSkillEffectFromId(msd.effectId3);
		}
		if(CityDataManager.Language == Language.English)
		{
			skillText.fontSize = 12;
			// "0.#" keeps one decimal only when needed: 12.5 shows as 12.5 and 12 as 12.
			skillText.text =  "Activated at <color=#77ff88ff>" + ss.Value.ToString("0.#") + "%</color> " + SkillSourceText(ss.Source) + "\n" + msd.description;
		}
		else
		{
			skillText.fontSize = 14;
			skillText.text = SkillSourceText(ss.Source) + "の<color=#77ff88ff>" + ss.Value.ToString("0.#") + "%</color>で発動\n" + msd.description;
		}

		string effectText = string.Empty;
		if (ss.Effect != null && ss.Effect.Length > 0)
		{
			effectText += "<color=#77ff88ff>";
			for (int i = 0, l = ss.Effect.Length; i < l; i++)
			{
				effectText += "\n+" + ss.Effect[i].name;
			}
			effectText += "</color>";
		}

		if (ef != null)
		{
			effectText += "\n\n";
			int classStep = 0;
			if (ss.Effect == null || ss.Effect.Length == 0)
			{
				classStep = 4;
			}
			else if (ss.Effect.Length == 1)
			{
				classStep = 8;
			}
			else if (ss.Effect.Length == 2)
			{
				classStep = 12;
			}
			if (CityDataManager.Language == Language.English)
			{
				effectText += "◆Released in Class " + classStep + "\n" + ef.name;
			}
			else
			{
				effectText += "◆クラス" + classStep + "で解放\n" + ef.name;
			}
		}
		skillText.text += effectText;

		skillButton.gameObject.SetActive(true);
		for (int i = 0, l = abilityMenu.Length; i < l; i++)
		{
			abilityMenu[i].SetActive(false);
		}
	}

	/// <summary>
	/// Takes the 1-based entry index and stores it as the zero-based slotIdx. A filled slot shows
	/// its description, with literal "\n" sequences turned into line breaks, and the remove menu.
	/// An empty slot shows the set menu if the class unlocks it, otherwise the not-enough menu.
	/// </summary>
	private void SetAbillity(int _slotIdx)
	{
		skillButton.gameObject.SetActive(false);
		_slotIdx = _slotIdx - 1;
		slotIdx = _slotIdx;
		for (int i = 0, l = abilityMenu.Length; i < l; i++)
		{
			abilityMenu[i].SetActive(false);
		}
		TblItemDto tiDto = null;
		MstAbilityDto mad = null;
		if (tud.abilityId[_slotIdx] != 0)
		{
			tiDto = CityDataManager.LoadTblItemFromId(tud.abilityId[_slotIdx]);
			if (tiDto != null && tiDto.mstType == 6)
			{
				mad = CityDataManager.LoadMstAbilityFromId(tiDto.mstId);
				skillText.text = mad.description.Replace("\\n", "\n");
				abilityMenu[(int)AbilityMenu.RemoveAbillity].SetActive(true);
			}
		}
		else
		{
			if(CityDataManager.Language == Language.English)
			{
				skillText.text = "Ability has not been set";
			}
			else
			{
				skillText.text = "アビリティが設定されていません";
			}
			
			// Class 7 unlocks slots 0 and 1, so slot 2 at class 7 shows NotEnough.
			if (tud.lessonClass >= 3 && _slotIdx <= 0 || (tud.lessonClass >= 7 && _slotIdx <= 1 || (tud.lessonClass >= 11 && _slotIdx <= 2)))
			{
				abilityMenu[(int)AbilityMenu.SetAbillity].SetActive(true);
			}
			else
			{
				abilityMenu[(int)AbilityMenu.NotEnough].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Called with the ability picked in the dojo dialog. If any sorted dojo reaches the menu's
	/// level and has state 1, it marks the request as a set and asks for confirmation; otherwise it
	/// shows warning 1.
	/// </summary>
	public void SelectAbility(MstBuildingMenuDto _menu, TblItemDto _ability)
	{
		selectMenu = _menu;
		selectAbility = _ability;
		dojoList = bc.LoadDojoBuilding();
		dojoList.Sort(BuildingCreator.CompareBuilding);
		for (int i = 0, l = dojoList.Count; i < l; i++)
		{
			if (dojoList[i].mst.level >= _menu.buildingLevel)
			{
				if (dojoList[i].Tbl.buildingState == 1)
				{
					isSet = true;
					dcd.SetCheck(tud, _ability, selectMenu, true);
					return;
				}
			}
		}
		dcd.SetWarning(1);
	}

	/// <summary>
	/// Repeats the dojo search at send time, so the request names a building that qualifies now.
	/// Sends the dojo id, menu id, unit id, ability item id, and 1 to set or 2 to remove. With no
	/// dojo it releases isConnecting and shows a warning instead.
	/// </summary>
	public void StartDojo()
	{
		if (isConnecting == true)
		{
			return;
		}
		isConnecting = true;
		
		dojoList = bc.LoadDojoBuilding();
		dojoList.Sort(BuildingCreator.CompareBuilding);
		selectDojo = null;
		for (int i = 0, l = dojoList.Count; i < l; i++)
		{
			if (dojoList[i].mst.level >= selectMenu.buildingLevel)
			{
				if (dojoList[i].Tbl.buildingState == 1)
				{
					selectDojo = dojoList[i];
					break;
				}
			}
		}
		if (selectDojo == null)
		{
			isConnecting = false;
			dcd.SetWarning(1);
			return;
		}
		Service.Execute<FinishBuildingMenuResult>(
			ServiceAuthor.Cytevel,
			Cytevel.StartBuildingMenu,
			new int?[] { selectDojo.Tbl.id, selectMenu.id, tud.id, selectAbility.id, isSet == false ? 2 : 1 },
			null,
			null,
			true,
			ResultStartDojo,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	/// <summary>
	/// Stores the units and items, updates the dojo's row and starts its action, and moves the
	/// first returned unit's model from its house to the dojo. Then it closes the dialogs and
	/// tweens toward the dojo.
	/// </summary>
	private void ResultStartDojo(FinishBuildingMenuResult _fbmr)
	{
		isConnecting = false;
		for (int i = 0, l = _fbmr.unitList.Count; i < l; i++)
		{
			CityDataManager.UpdateTblUnit(_fbmr.unitList[i]);
		}
		tud = CityDataManager.LoadTblUnitFromUnitId(tud.unitId);

		for (int i = 0, l = _fbmr.itemList.Count; i < l; i++)
		{
			CityDataManager.UpdateTblItem(_fbmr.itemList[i]);
		}

		selectDojo.Tbl = _fbmr.building;
		
		selectDojo.StartAction(selectMenu);

		BuildingHouse.RemoveUnit(new int[] { _fbmr.unitList[0].id });
		selectDojo.CreateMonsterPrefab(new int[] { _fbmr.unitList[0].id });

		dd.Close();
		dcd.Close();

		ucd.Close();
		Close();

		tweenPos.from = tweenPos.transform.position;
		tweenPos.to = selectDojo.transform.position;
		tweenPos.RePlay(PlayDirection.Forward);
	}
	#endregion

	#endregion

	/// <summary>
	/// Plays the next trigger only while the model is idle, cycling Run, Attack, Skill; the Run
	/// step also sets the Idle trigger with argument 2.
	/// </summary>
	public void ClickMonster()
	{
		if (monsterAnimation.IsState("Idle") == false)
		{
			return;
		}

		if (animationIdx == 0)
		{
			monsterAnimation.SetTriggerInDialog(animationTrigger[animationIdx]);
			monsterAnimation.SetTrigger("Idle", 2);
		}
		else
		{
			monsterAnimation.SetTriggerInDialog(animationTrigger[animationIdx]);
		}

		animationIdx = (animationIdx + 1) % animationTrigger.Length;
	}

	/// <summary>
	/// Outside the tutorial, opens the item search for this unit's item and closes the catalog and
	/// this dialog. It does nothing if either dialog is missing or no item master is found.
	/// </summary>
	public void RinkMonsterShade()
	{
		if (TutorialManagerBase.isTutorial)
		{
			return;
		}

		if (tud == null || searchItemDialog == null)
		{
			return;
		}

		var mst = CityDataManager.LoadMstItemFromInt((int)ItemCategory.Unit, tud.unitId);
		if (mst != null)
		{
			searchItemDialog.ItemSearch(mst);
			searchItemDialog.Open();
			if (ucd)
			{
				ucd.Close();
			}
			Close();
		}
	}

	/// <summary>
	/// With a recovery item held, opens the item dialog on item 9 if the user holds it, otherwise
	/// on item 10, then opens its stress recovery dialog with StressButtonUpdate attached to its
	/// close event. Without one, it opens the item search for item master 9. Both paths close the
	/// catalog and this dialog; tutorial mode or missing dialogs make it do nothing.
	/// </summary>
	public void UnitStressRecover()
	{
		if (TutorialManagerBase.isTutorial)
		{
			return;
		}

		if (tud == null || searchItemDialog == null || itemDialog == null)
		{
			return;
		}
		if (haveStressRecoverItem)
		{
			itemDialog.unitStressRecoverDialog.closeEvent.RemoveListener(() => { StressButtonUpdate(); });
			itemDialog.unitStressRecoverDialog.closeEvent.AddListener(() => { StressButtonUpdate(); });

			itemDialog.Open();
			if (CityDataManager.LoadTblItemFromMstTypeAndMstId(2, 9) != null)
			{
				itemDialog.SelectItem(9);
			}
			else
			{
				itemDialog.SelectItem(10);
			}
			itemDialog.unitStressRecoverDialog.Open();
			if (ucd)
			{
				ucd.Close();
			}
			Close();
		}
		else
		{
			var mst = CityDataManager.LoadMstItemFromId(9);
			if (mst != null)
			{
				searchItemDialog.ItemSearch(mst);
				searchItemDialog.Open();
				if (ucd)
				{
					ucd.Close();
				}
				Close();
			}
		}
	}

	/// <summary>
	/// Scans every held item and stops at the first one the item dialog accepts as a stress
	/// recovery item; the button image turns gray when none is found. Nothing changes when
	/// itemDialog is not set.
	/// </summary>
	public void StressButtonUpdate()
	{
		if (itemDialog)
		{
			bool check = false;
			for (int i = 0, l = CityDataManager.tblItem.list.Count; i < l; i++)
			{
				if (itemDialog.HaveStressRecoverItem(CityDataManager.tblItem.list[i]))
				{
					check = true;
					break;
				}
			}
			haveStressRecoverItem = check;
			if (stressRecoverImage)
			{
				stressRecoverImage.color = haveStressRecoverItem == false ? Color.gray : Color.white;
			}
		}
	}

	/// <summary>
	/// Passes the status cached by the last SetInfoStatus, so it matches the unit currently shown.
	/// </summary>
	public void UnitElementInfoDialogOpen()
	{
		if (TutorialManagerBase.isTutorial)
		{
			return;
		}
		if (unitElementInfoDialog == null || mubd == null)
		{
			return;
		}
		unitElementInfoDialog.SetInfo(_monsterStatus, mubd, tud, bc);
		unitElementInfoDialog.SelectButton(0);
		unitElementInfoDialog.Open();
	}

	/// <summary>
	/// When the shop closes, SetUnit redraws the unit so prices are colored against the new coin
	/// total, and the close action removes itself.
	/// </summary>
	public void OpenCoinShop()
	{
		sd.SetCloseAction(() => 
		{
			SetUnit(tud);
			sd.RemoveCloseAction(); 
		});
		sd.Open((int)ShopDialog.ShopMenu.Coin);
	}

	/// <summary>
	/// Opens the bulk lesson production dialog for the current unit and its base row.
	/// </summary>
	public void ClickBulkLesson()
	{
		lpd.SetInfo(tud, mubd);
	}

	/// <summary>
	/// Sends a lesson start for the menu chosen in the production dialog, with lesson id -1, free
	/// flag 0 and slot 0. The result goes through ResultStartBuildingMenu like a single lesson.
	/// </summary>
	public void StartBulkLesson(MstBuildingMenuDto _mbm)
	{
		mbm = _mbm;

		if (isConnecting == true)
		{
			return;
		}
		lessonBuilding = GetLessonBuiding(mbm);
		isConnecting = true;
		LoadingServiceCanvas.Create();

		Service.Execute<ResultStartLesson>(
			ServiceAuthor.Cytevel,
			Cytevel.StartLesson,
			new int?[] { 
				lessonBuilding.Tbl.id,
				mbm.id,
				tud.id,
				tud.lessonClass,
				-1,
				0,
				0
			},
			null,
			null,
			true,
			ResultStartBuildingMenu,
			() =>
			{
				Debug.Log("Failure");

			});
	}

	#endregion
	#region Common

	/// <summary>
	/// The parameter is the user row, not a unit, and it hides the tud field inside this method.
	/// </summary>
	private void CoinTextUpdate(TblUserDto tud)
	{
		if(coinText == null)
		{
			return;			
		}
		for (int i = 0, l = coinText.Length; i < l; i++)
		{
			if(coinText[i] != null)
			{
				coinText[i].text = tud.coin.ToString();
			}
		}
	}

	#endregion
}
