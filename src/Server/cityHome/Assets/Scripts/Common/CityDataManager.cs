/*
 * Keeps the game's master tables and the player's own records in static fields, and offers
 * lookups, stat formulas and in-place updates over them. The scene instance opens a dialog on
 * load, schedules local notifications on pause and plays sounds when currency drops. The static
 * tables and User must be filled before Awake runs, because Awake reads User, tblBuilding, the
 * deck and the quest data right away. New user data arrives through ServiceResultSuccess, which
 * Awake registers with Service; assigning User then calls every handler added through
 * UpdateUserData. Most lookups scan their list front to back and return the first match or null.
 * The Update methods replace a record with the same key or append it, and several of them turn on
 * a UINotice badge when they append.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CityDataManager : MonoBehaviour {
	#region Notification
	/// <summary>
	/// PlayerPrefs key holding 1 when notifications are on and 0 when off; it is read and written
	/// only through the Notification property.
	/// </summary>
	private const string NotificationKey = "CityDataManager.Notification";
	/// <summary>
	/// Cast to int, these values become notification ids: SetBuildingNotification passes Bulding,
	/// and SetLifeNotification passes the literal 0, which equals Life.
	/// </summary>
	public enum NotificationType {
		Life,
		Bulding,
	}
	/// <summary>
	/// 30 * 60 = 1800 seconds; SetBuildingNotification schedules nothing when the soonest
	/// completion is less than this far away.
	/// </summary>
	private const float BuildingNotificationMinTime = 30f * 60f;	// 建造物の通知時間

	public static bool Notification {
		// A missing key yields the default 1, so notifications count as on until the player turns
		// them off.
		get { return PlayerPrefs.GetInt(NotificationKey, 1) == 1; }
		set {
			PlayerPrefs.SetInt(NotificationKey, value ? 1 : 0);
			// Saved at once so the setting reaches disk without waiting for a normal quit.
			PlayerPrefs.Save();
		}
	}
	#endregion

	static private TblUserDto _user;
	/// <summary>
	/// Setting User passes the new value to every handler registered through UpdateUserData, even
	/// when it is the same object or null; the setter is private, so outside code goes through
	/// UpdateTblUser or ServiceResultSuccess.
	/// </summary>
	public static TblUserDto User {
		get { return _user; }
		private set {
			_user = value;
			if(_updateUserData != null) _updateUserData(_user);
		}
	}

	/// <summary>
	/// Indexed by level - 1 in CurrentMstUserDto and SetLifeNotification, so entry k must describe
	/// user level k + 1; MaxLevel reads the largest id here as the level cap.
	/// </summary>
	public static List<MstUserDto> mstUserDtoList;
	public static MstBuilding mstBuilding;
	public static MstBuildingMenu mstBuildingMenu;
	public static TblBuilding tblBuilding;
	public static MstBed mstBed;
	public static TblUnit userUnit;
	public static MstWood mstWood;
	public static MstUnit mstUnit;
	public static MstLesson mstLesson;
	public static MstLessonData mstLessonData;
	public static MstLessonClass mstLessonClass;
	public static HstLesson hstLesson;
	public static MstArms mstArms;
	public static MstItem mstItem;
	public static UserItem tblItem;
	public static MstAbility mstAbility;
	public static MstRewardWeight mstRewardWeight;
	public static MstRewardWeightPickUp mstRewardWeightPickUp;
	public static MstQuest mstQuest;
	public static MstRewardPercent mstRewardPercent;
	public static MstSkill mstSkill;
	public static MstSkillEffect mstSkillEffect;
	public static MstUnitBase mstUnitBase;
	public static MstQuestData mstQuestData;
	public static MstQuestEnemy mstQuestEnemy;
	public static MstEnemy mstEnemy;
	public static MstElement mstElement;
	public static MstElementData mstElementData;
	public static ShopDto shopDto;
	public static TblDeck tblDeck;
	public static TblQuest tblQuest;
	public static MstArea mstArea;
	public static TblHor tblHor;

	/// <summary>
	/// Scene references set in the Inspector; Awake calls several of them without a null check, so
	/// cc and whichever dialog the current open value picks must be assigned.
	/// </summary>
	[SerializeField] BuildingCreator bc;
	[SerializeField] QuestAreaDialog qad;
	[SerializeField] QuestStageDialog qsd;
	[SerializeField] QuestReadyDialog qrd;
	[SerializeField] ExtraDialog ed;
	[SerializeField] ExtraReadyDialog erd;
	[SerializeField] SurvivalMapDialog smd;
	[SerializeField] CityCamera cc;
	[SerializeField] PvpDialog pd;
	[SerializeField] UnitStressRecoverDialog ur;
	[SerializeField] HelpMessage hm;
	[SerializeField] UnitCatalogDialog ucd;
	[SerializeField] UnitDetailDialog udd;
	[SerializeField] RewardLoginDialog rld;
	[SerializeField] HorTopDialog htd;

	/// <summary>
	/// Static handles to ur and hm, filled in Awake so static code can reach the scene objects;
	/// UpdateTblUnit calls unitStressRecoverDialog and needs Awake to have run first.
	/// </summary>
	public static UnitStressRecoverDialog unitStressRecoverDialog;
	public static HelpMessage helpMessage;

	/// <summary>
	/// Which dialog Awake opens when the city scene loads.
	/// </summary>
	public enum Open {
		None,
		QuestRetry,
		QuestHome,
		ExtraStage,
		SurvivalStage,
		Pvp,
		LevelUp,
		Lesson,
		Skill,
		Hor,
	}

	/// <summary>
	/// Set by other code before the scene is loaded; Awake reads it but never resets it to None, so
	/// the same dialog opens again on the next load unless something changes it.
	/// </summary>
	public static Open open;

	void Awake () {
		// Resets the global time scale to 1 so the city runs at normal speed even if the previous
		// scene slowed or paused time.
		Time.timeScale = 1;
		// From here on, successful service results refresh User and the achievement and order
		// badges.
		Service.RegisterResultSuccess(ServiceResultSuccess);
		unitStressRecoverDialog = ur;
		helpMessage = hm;

		// Reads User.level, so User must already be set when the scene starts.
		CheckSurvivalNotice();
		if(bc) {
			bc.Init(tblBuilding);
		}

		cc.SetStartZoom();

		// チュートリアル中はダイアログを開かない
		if(User.tutorialProgress < 11) return;

		// Reached only when the tutorial progress is 11 or more; during the tutorial Awake returns
		// before this point, so no dialog, login reward check, currency or life handler, or
		// version check happens.
		switch(open) {
		case Open.QuestRetry:
			qad.Open();
			// The second argument is true only for difficulty 1; QuestRetry goes one step further
			// than QuestHome by also filling the ready dialog with the quest number.
			qsd.SetInfo(QuestManager.questDto.areaId, QuestManager.questDto.difficulty == 1 ? true :  false);
			qrd.SetInfo(QuestManager.questDto.areaId, QuestManager.questDto.no, QuestManager.questDto.difficulty == 1 ? true :  false);
			break;
		case Open.QuestHome:
			qad.Open();
			qsd.SetInfo(QuestManager.questDto.areaId, QuestManager.questDto.difficulty == 1 ? true :  false);
			break;
		case Open.ExtraStage:
			ed.Open();
			erd.SetInfo(LoadMstAreaFromId(ExtraManager.questDto.areaId));
			break;
		case Open.SurvivalStage:
			ed.Open();
			smd.SetInfo();
			break;
		case Open.Pvp:
			if(pd != null) pd.OpenScaleOne();
			break;
		case Open.LevelUp:
			ucd.OpenFromUI();
			// LevelUp, Lesson and Skill all open the detail view on the first unit (unitId1) of
			// the QUEST_DECK deck, so that deck must exist and its first slot must hold a unit the
			// player owns.
			udd.SetUnitInLevelUp(LoadTblUnitFromId(LoadTblDeckFromDeckId(Define.QUEST_DECK).unitId1));
			udd.Open();
			break;
		case Open.Lesson:
			ucd.OpenFromUI();
			udd.SetUnitInLesson(LoadTblUnitFromId(LoadTblDeckFromDeckId(Define.QUEST_DECK).unitId1));
			udd.Open();
			break;
		case Open.Skill:
			ucd.OpenFromUI();
			udd.SetUnitInDojo(LoadTblUnitFromId(LoadTblDeckFromDeckId(Define.QUEST_DECK).unitId1));
			udd.Open();
			break;
		case Open.Hor:
			htd.Open();
			break;
		default:
			break;
		}

		// ログインでもらえるアイテム報酬一覧画面
		if(rld != null) rld.CheckOpen();

		// Subscribes this instance's currency-sound and life-change handlers so every later User
		// assignment drives them; the first assignment after this only records the starting
		// values.
		UpdateUserData(SpendJewelOrCoinSECall);
		UpdateUserData(ChengeUserLifeCall);

		// Runs last, once User is known, because it reads User.level to decide on the order badge.
		CheckVersion();
	}

	/// <summary>
	/// Sets the Extra badge: off below user level 20; otherwise on unless the last of the player's
	/// area 23 records that was updated on today's server date with dailyCount above 0 belongs to a
	/// quest whose no is not 0. Example: such a record for a quest with no 3 turns the badge off;
	/// with no such record no stays 0 and the badge goes on.
	/// </summary>
	private void CheckSurvivalNotice() {
		// ユーザーレベル20未満なら通知しない
		if(User.level < 20) {
			UINotice.SetNotice(UINoticeType.Extra, false);
			return;
		}

		var now = Service.ServerTime;
		TblQuestDto dto = null;
		var dtoList = LoadTblQuestFromAreaId(23);
		if(dtoList != null) {
			for(int i = 0, iMax = dtoList.Length; i < iMax; i++) {
				var time = dtoList[i].updateDatetime;
				// Compares the calendar date field by field, so a record from 23:59 the day before
				// is skipped even if it is only minutes old.
				if(time.Day != now.Day || time.Month != now.Month || time.Year != now.Year) {
					continue;
				}
				if(dtoList[i].dailyCount > 0) {
					// No break: when several of today's records qualify, the last one in list
					// order decides.
					dto = dtoList[i];
				}
			}
		}

		var no = 0;		// 挑戦済み・または最初の階層
		if(dto != null) {
			var mstQuest = LoadMstQuestFromId(dto.questId);
			no = mstQuest.no;
		}
		UINotice.SetNotice(UINoticeType.Extra, no == 0);
	}

	#region Load

	public static MstBuildingDto LoadMstBuildingFromId(int _id) {
		var buildingList = mstBuilding.list;
		for(int i = 0, iMax = buildingList.Count; i < iMax; i++ ) {
			if(buildingList[i].id == _id) {
				return buildingList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the level 1 row of a building type, the starting row for a new building; null if the
	/// type has no level 1 row.
	/// </summary>
	public static MstBuildingDto BuildingLevel1(int _type) {
		var buildingList = mstBuilding.list;
		for (var i = 0; i < buildingList.Count; i++)
		{
			if (buildingList[i].type == _type && buildingList[i].level == 1) {
				return buildingList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the row of the same type one level above _data, or null when _data is already the
	/// top level in the table.
	/// </summary>
	public static MstBuildingDto BuildingLevelUp(MstBuildingDto _data)
	{
		var buildingList = mstBuilding.list;
		for (var i = 0; i < buildingList.Count; i++)
		{
			if (buildingList[i].type == _data.type && buildingList[i].level == _data.level + 1) {
				return buildingList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Highest level of the type whose unlockUserLevel is within MaxLevel(); rows that unlock above
	/// the cap are ignored. Example: levels 1 to 5 unlocking at 1, 5, 10, 20 and 99 with a cap of
	/// 50 give 4. Returns 0 when the type has no usable row.
	/// </summary>
	public static int BuildingMaxLevel(int _type)
	{
		var buildingList = mstBuilding.list;
		int output = 0;
		for (var i = 0; i < buildingList.Count; i++)
		{
			// MaxLevel() is evaluated again for each matching row, a full scan of mstUserDtoList
			// every time.
			if (buildingList[i].type == _type && buildingList[i].level > output && buildingList[i].unlockUserLevel <= MaxLevel()) {
				output =  buildingList[i].level;
			}
		}
		return output;
	}

	/// <summary>
	/// All menu rows of the building type in table order; an empty array, not null, when none
	/// match.
	/// </summary>
	public static MstBuildingMenuDto[] GetMenuFromType(int _buildingType) {
		var buildingMenuList = mstBuildingMenu.list;
		var menuList = new List<MstBuildingMenuDto>();
		for(var i = 0; i < buildingMenuList.Count; i++) {
			if(buildingMenuList[i].buildingType == _buildingType) {
				menuList.Add(buildingMenuList[i]);
			}
		}
		return menuList.ToArray();
	}

	public static MstBuildingMenuDto GetMenuFromId(int _id) {
		var buildingMenuList = mstBuildingMenu.list;
		for(var i = 0; i < buildingMenuList.Count; i++) {
			if(buildingMenuList[i].id == _id ) {
				return buildingMenuList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Lesson menus are the rows with buildingType 4, keyed by a buildingLevel equal to the lesson
	/// step.
	/// </summary>
	public static MstBuildingMenuDto GetLessonMenuFromStep(int _step) {
		var buildingMenuList = mstBuildingMenu.list;
		for (var i = 0; i < buildingMenuList.Count; i++) {
			if (buildingMenuList[i].buildingType == 4 && buildingMenuList[i].buildingLevel == _step) {
				return buildingMenuList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same pattern with buildingType 7, keyed by the arms rarity (rare).
	/// </summary>
	public static MstBuildingMenuDto GetLessonMenuFromArmsDto(MstArmsDto _arms) {
		var buildingMenuList = mstBuildingMenu.list;
		for (var i = 0; i < buildingMenuList.Count; i++) {
			if (buildingMenuList[i].buildingType == 7 && buildingMenuList[i].buildingLevel == _arms.rare) {
				return buildingMenuList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same pattern with buildingType 5, keyed by the ability rarity.
	/// </summary>
	public static MstBuildingMenuDto GetBuildingMenuFromAbilityDto(MstAbilityDto _ability) {
		var buildingMenuList = mstBuildingMenu.list;
		for (var i = 0; i < buildingMenuList.Count; i++) {
			if (buildingMenuList[i].buildingType == 5 && buildingMenuList[i].buildingLevel == _ability.rare) {
				return buildingMenuList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns menus whose reward comes from any listed percent group or any listed weight id; a
	/// row matching both lists is still added once. Both lists must be non-null.
	/// </summary>
	public static MstBuildingMenuDto[] LoadMstBuildingMenuFromSearchItem(List<int> _percent, List<int> _weight) {
		var buildingMenuList = mstBuildingMenu.list;
		List<MstBuildingMenuDto> list = new List<MstBuildingMenuDto>();
		for(int i = 0, iMax = buildingMenuList.Count; i < iMax; i++) {
			if(_percent.IndexOf(buildingMenuList[i].rewardPercentGroup) >= 0 ||
			   _weight.IndexOf(buildingMenuList[i].rewardWeightId) >= 0) {
				list.Add(buildingMenuList[i]);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Builds a unit's full battle status: master base stats grown by level, rarity and lesson
	/// class, plus the record's flat bonuses, equipped abilities and weapon. _addLevel previews
	/// extra levels, _armsId evaluates another weapon item in place of the equipped one, and
	/// _tidList replaces the player's item list for item lookups.
	/// </summary>
	public static MonsterStatus GetMonsterAllStatus(TblUnitDto _tud, int _addLevel = 0, int? _armsId = null, List<TblItemDto> _tidList = null) {
		var unitList = mstUnit.list;
		MstUnitDto unit = null;
		int i;
		int iMax;
		// No break, so if several master rows share the id the last one is used.
		for(i = 0, iMax = unitList.Count; i < iMax; i++ ) {
			if(unitList[i].id == _tud.unitId) {
				unit = unitList[i];
			}
		}
		var unitBase = LoadMstUnitBaseFromId(unit.unitBaseId);

		MonsterStatus output = new MonsterStatus();
		// Per-level growth is scaled by rarity: add + (rarity - baseRare) * add / (baseRare + 1).
		// Example: addStrLevel 3, base rare 2 and rarity 4 give 3 + 2 * 3 / 3 = 5 per level.
		float rare = unitBase.rare + 1.0f;
		float addStr = (unit.addStrLevel + (_tud.rarity - unitBase.rare) * unit.addStrLevel / rare);
		float addInte = (unit.addInteLevel + (_tud.rarity - unitBase.rare) * unit.addInteLevel / rare);
		float addAgi = (unit.addAgiLevel + (_tud.rarity - unitBase.rare) * unit.addAgiLevel / rare);
		int str = unit.str;
		int inte = unit.inte;
		int agi = unit.agi;
		// Lesson class bonus: each class from 2 up to lessonClass adds i * 5 / 3 with integer
		// division to all three stats. Example: class 4 adds 3 + 5 + 6 = 14; class 1 or 0 adds
		// nothing.
		for(i = 2, iMax = _tud.lessonClass; i <= iMax; i++ ) {
			str += i * 5 / 3;
			inte += i * 5 / 3;
			agi += i * 5 / 3;
		}
		// Level 1 gets no growth; at level 10 with growth 5 the stat gains 45, then the record's
		// own str is added on top.
		float statsStr = str + addStr * (_tud.level + _addLevel - 1) + _tud.str;
		float statsInte = inte + addInte * (_tud.level + _addLevel - 1) + _tud.inte;
		float statsAgi = agi + addAgi * (_tud.level + _addLevel - 1) + _tud.agi;

		output.Id = unit.id;
		output.Name = unitBase.name;
		output.Rare = unitBase.rare;
		output.AttackType = unitBase.attackType;
		// Same derived-stat formulas as GetMonsterStatus(float, float, float), each followed by
		// the record's flat bonus for that stat.
		output.Hp = Mathf.RoundToInt(250 + statsStr * 16) + _tud.hp;
		output.Atk = Mathf.RoundToInt((statsStr * 2) + (statsAgi / 2)) + _tud.atk;
		output.Matk = Mathf.RoundToInt((statsInte * 3)) + _tud.matk;
		output.Def = Mathf.RoundToInt(statsStr / 4f + statsAgi / 8f) + _tud.def;
		output.Mdef = Mathf.RoundToInt(statsInte / 4f) + _tud.mdef;
		output.Cri = Mathf.RoundToInt((statsAgi / 3)) + _tud.cri;
		output.Spd = unit.spd + _tud.spd;
		output.Hit = unit.hit + _tud.hit;
		output.Avd = unit.avd + _tud.avd;
		output.Vit = unit.vit + _tud.vit;
		output.Span = unit.span + _tud.span;
		output.Range = unitBase.range + _tud.range;
		output.BreakThrough = unit.breakthrough + _tud.breakthrough;
		output.BackAttack = unit.backAttack + _tud.backAttack;
		output.LifeRecovery = unit.lifeRecovery + _tud.lifeRecovery;
		output.SkillId = unitBase.skillId;
		// Reused below, first for ability items and then for the weapon item.
		TblItemDto item = null;

		// オプション要素リスト
		var element = new List<int>();
		// The unit's own element always comes first; CheckElementRate gives index 0 the full table
		// rate and treats later entries as extras.
		element.Add(unitBase.element);

		List<MstAbilityDto> ability = new List<MstAbilityDto>();
		// Each non-zero slot holds a user item id; only items with mstType 6 whose ability has
		// abilitySpotId 1 count, and ability ids 1 to 9 become extra elements rather than
		// abilities.
		for(var j = 0; j < _tud.abilityId.Length; j++) {
			if(_tud.abilityId[j] > 0) {
				item = LoadTblItemFromId(_tud.abilityId[j], _tidList);
				if(item != null && item.mstType == 6) {
					var aDto = LoadMstAbilityFromId(item.mstId);
					if(aDto.abilitySpotId == 1) {
						// 属性強化アビなら、要素リストへ加える（通常アビなら、アビリストへ）
						if(1 <= aDto.id && aDto.id <= 9) {
							element.Add(aDto.id);
						} else {
							ability.Add(aDto);
						}
					}
				}
			}
		}
		output.Element = element.ToArray();
		// Abillity is null rather than an empty array when nothing qualifies, so callers must
		// check for null.
		if(ability.Count > 0) {
			output.Abillity = ability.ToArray();
		} else {
			output.Abillity = null;
		}

		if (_armsId == null) {
			item = LoadTblItemFromId(_tud.armsId, _tidList);
		} else {
			item = LoadTblItemFromId(_armsId.Value, _tidList);
		}

		//武器補正値計算
		if(item != null && item.mstType == 8) {
			MstArmsDto arms = LoadMstArmsFromId(item.mstId);
			output.Hp += (int)((float)output.Hp * arms.hp / 100);
			output.Atk += (int)((float)output.Atk * arms.atk / 100);
			output.Matk += (int)((float)output.Matk * arms.matk / 100);
			output.Def += (int)((float)output.Def * arms.def / 100);
			output.Mdef += (int)((float)output.Mdef * arms.mdef / 100);
			output.Cri += arms.cri;
			output.Spd += arms.spd;
			output.Hit += arms.hit;
			output.Avd += arms.avd;
			output.Vit += arms.vit;
			output.Span += arms.span;
			output.Range += arms.range;
			output.BreakThrough += arms.breakthrough;
			output.BackAttack += arms.backAttack;
			output.LifeRecovery += arms.lifeRecovery;
		}

		// Set after the weapon bonus, so the maximum includes it.
		output.HpMax = output.Hp;

		return output;
	}

	/// <summary>
	/// Same formula for a survival record. Here abilityId holds ability master ids directly and
	/// armsId is a weapon master id, so no player item lookups happen, and a weapon id not in the
	/// table adds nothing.
	/// </summary>
	public static MonsterStatus GetMonsterAllStatus(TblSurvivalDto _tsd, int _addLevel = 0) {
		var unitList = mstUnit.list;
		MstUnitDto unit = null;
		int i;
		int iMax;
		for(i = 0, iMax = unitList.Count; i < iMax; i++ ) {
			if(unitList[i].id == _tsd.unitId) {
				unit = unitList[i];
			}
		}
		var unitBase = LoadMstUnitBaseFromId(unit.unitBaseId);

		MonsterStatus output = new MonsterStatus();
		float rare = unitBase.rare + 1.0f;
		float addStr = (unit.addStrLevel + (_tsd.rarity - unitBase.rare) * unit.addStrLevel / rare);
		float addInte = (unit.addInteLevel + (_tsd.rarity - unitBase.rare) * unit.addInteLevel / rare);
		float addAgi = (unit.addAgiLevel + (_tsd.rarity - unitBase.rare) * unit.addAgiLevel / rare);
		int str = unit.str;
		int inte = unit.inte;
		int agi = unit.agi;
		for(i = 2, iMax = _tsd.lessonClass; i <= iMax; i++ ) {
			str += i * 5 / 3;
			inte += i * 5 / 3;
			agi += i * 5 / 3;
		}
		float statsStr = str + addStr * (_tsd.level + _addLevel - 1) + _tsd.str;
		float statsInte = inte + addInte * (_tsd.level + _addLevel - 1) + _tsd.inte;
		float statsAgi = agi + addAgi * (_tsd.level + _addLevel - 1) + _tsd.agi;

		output.Id = unit.id;
		output.Name = unitBase.name;
		output.Rare = unitBase.rare;
		output.AttackType = unitBase.attackType;
		output.Hp = Mathf.RoundToInt(250 + statsStr * 16) + _tsd.hp;
		output.Atk = Mathf.RoundToInt((statsStr * 2) + (statsAgi / 2)) + _tsd.atk;
		output.Matk = Mathf.RoundToInt((statsInte * 3)) + _tsd.matk;
		output.Def = Mathf.RoundToInt(statsStr / 4f + statsAgi / 8f) + _tsd.def;
		output.Mdef = Mathf.RoundToInt(statsInte / 4f) + _tsd.mdef;
		output.Cri = Mathf.RoundToInt((statsAgi / 3)) + _tsd.cri;
		output.Spd = unit.spd + _tsd.spd;
		output.Hit = unit.hit + _tsd.hit;
		output.Avd = unit.avd + _tsd.avd;
		output.Vit = unit.vit + _tsd.vit;
		output.Span = unit.span + _tsd.span;
		output.Range = unitBase.range + _tsd.range;
		output.BreakThrough = unit.breakthrough + _tsd.breakthrough;
		output.BackAttack = unit.backAttack + _tsd.backAttack;
		output.LifeRecovery = unit.lifeRecovery + _tsd.lifeRecovery;
		output.SkillId = unitBase.skillId;

		// オプション要素リスト
		var element = new List<int>();
		element.Add(unitBase.element);

		List<MstAbilityDto> ability = new List<MstAbilityDto>();
		for(i = 0; i < _tsd.abilityId.Length; i++) {
			if(_tsd.abilityId[i] > 0) {
				var aDto = LoadMstAbilityFromId(_tsd.abilityId[i]);
				if(aDto.abilitySpotId == 1) {
					// 属性強化アビなら、要素リストへ加える（通常アビなら、アビリストへ）
					if(1 <= aDto.id && aDto.id <= 9) {
						element.Add(aDto.id);
					} else {
						ability.Add(aDto);
					}
				}
			}
		}
		output.Element = element.ToArray();
		if(ability.Count > 0) {
			output.Abillity = ability.ToArray();
		} else {
			output.Abillity = null;
		}

		MstArmsDto arms = null;

		arms = LoadMstArmsFromId(_tsd.armsId);

		//武器補正値計算
		if(arms != null) {
			output.Hp += (int)((float)output.Hp * arms.hp / 100);
			output.Atk += (int)((float)output.Atk * arms.atk / 100);
			output.Matk += (int)((float)output.Matk * arms.matk / 100);
			output.Def += (int)((float)output.Def * arms.def / 100);
			output.Mdef += (int)((float)output.Mdef * arms.mdef / 100);
			output.Cri += arms.cri;
			output.Spd += arms.spd;
			output.Hit += arms.hit;
			output.Avd += arms.avd;
			output.Vit += arms.vit;
			output.Span += arms.span;
			output.Range += arms.range;
			output.BreakThrough += arms.breakthrough;
			output.BackAttack += arms.backAttack;
			output.LifeRecovery += arms.lifeRecovery;
		}

		output.HpMax = output.Hp;

		return output;
	}

	/// <summary>
	/// Status for lesson and growth previews: master stats with _addLevel, _addClass and _addRarity
	/// applied, plus the record's flat bonuses, but no equipped abilities or weapon, and Element
	/// and Abillity left null.
	/// </summary>
	public static MonsterStatus GetMonsterStatusWithLesson(TblUnitDto _tud, int _addLevel = 0, int _addClass = 0, int _addRarity = 0) {
		var unitList = mstUnit.list;
		MstUnitDto unit = null;
		int i;
		int iMax;
		for(i = 0, iMax = unitList.Count; i < iMax; i++ ) {
			if(unitList[i].id == _tud.unitId) {
				unit = unitList[i];
				// Stops at the first matching master row, unlike GetMonsterAllStatus, which keeps
				// the last.
				break;
			}
		}

		var unitBase = LoadMstUnitBaseFromId(unit.unitBaseId);
		MonsterStatus output;
		int level = _tud.level + _addLevel;
		int typelessonClass = _tud.lessonClass + _addClass;
		int rarity = _tud.rarity + _addRarity;
		float rare = unitBase.rare + 1.0f;
		float addStr = (unit.addStrLevel + (rarity - unitBase.rare) * unit.addStrLevel / rare);
		float addInte = (unit.addInteLevel + (rarity - unitBase.rare) * unit.addInteLevel / rare);
		float addAgi = (unit.addAgiLevel + (rarity - unitBase.rare) * unit.addAgiLevel / rare);
		int str = unit.str;
		int inte = unit.inte;
		int agi = unit.agi;
		for(i = 2, iMax = typelessonClass; i <= iMax; i++ ) {
			str += i * 5 / 3;
			inte += i * 5 / 3;
			agi += i * 5 / 3;
		}
		float statsStr = str + addStr * (level - 1) + _tud.str;
		float statsInte = inte + addInte * (level - 1) + _tud.inte;
		float statsAgi = agi + addAgi * (level - 1) + _tud.agi;

		// GetMonsterStatus sets HpMax equal to Hp here, before _tud.hp is added below, so HpMax
		// does not include that bonus.
		output = GetMonsterStatus(statsStr, statsInte, statsAgi);
		output.Id = unit.id;
		output.Name = unitBase.name;
		output.Rare = unitBase.rare;
		output.AttackType = unitBase.attackType;
		output.Spd = unit.spd;
		output.Hit = unit.hit;
		output.Avd = unit.avd;
		output.Vit = unit.vit;
		output.Span = unit.span;
		output.Range = unitBase.range;
		output.BreakThrough = unit.breakthrough;
		output.BackAttack = unit.backAttack;
		output.LifeRecovery = unit.lifeRecovery;
		output.SkillId = unitBase.skillId;
		output.Abillity = null;
		output.Element = null;

		// アビリティ分加算ステータスを補正
		output.Hp += _tud.hp;
		output.Atk += _tud.atk;
		output.Matk += _tud.matk;
		output.Def += _tud.def;
		output.Mdef += _tud.mdef;
		output.Cri += _tud.cri;
		output.Spd += _tud.spd;
		output.Hit += _tud.hit;
		output.Avd += _tud.avd;
		output.Vit += _tud.vit;
		output.Span += _tud.span;
		output.Range += _tud.range;
		output.BreakThrough += _tud.breakthrough;
		output.BackAttack += _tud.backAttack;
		output.LifeRecovery += _tud.lifeRecovery;

		return output;
	}

	/// <summary>
	/// Survival counterpart of the lesson preview; it reads level, class and rarity straight from
	/// _tsd.
	/// </summary>
	public static MonsterStatus GetMonsterStatusWithLesson(TblSurvivalDto _tsd, int _addLevel = 0, int _addClass = 0, int _addRarity = 0) {
		var unitList = mstUnit.list;
		MstUnitDto unit = null;
		int i;
		int iMax;
		for(i = 0, iMax = unitList.Count; i < iMax; i++ ) {
			if(unitList[i].id == _tsd.unitId) {
				unit = unitList[i];
				break;
			}
		}

		var unitBase = LoadMstUnitBaseFromId(unit.unitBaseId);
		MonsterStatus output;
		float rare = unitBase.rare + 1.0f;
		float addStr = (unit.addStrLevel + (_tsd.rarity - unitBase.rare) * unit.addStrLevel / rare);
		float addInte = (unit.addInteLevel + (_tsd.rarity - unitBase.rare) * unit.addInteLevel / rare);
		float addAgi = (unit.addAgiLevel + (_tsd.rarity - unitBase.rare) * unit.addAgiLevel / rare);
		int str = unit.str;
		int inte = unit.inte;
		int agi = unit.agi;
		for(i = 2, iMax = _tsd.lessonClass; i <= iMax; i++ ) {
			str += i * 5 / 3;
			inte += i * 5 / 3;
			agi += i * 5 / 3;
		}
		float statsStr = str + addStr * (_tsd.level - 1) + _tsd.str;
		float statsInte = inte + addInte * (_tsd.level - 1) + _tsd.inte;
		float statsAgi = agi + addAgi * (_tsd.level - 1) + _tsd.agi;

		output = GetMonsterStatus(statsStr, statsInte, statsAgi);
		output.Id = unit.id;
		output.Name = unitBase.name;
		output.Rare = unitBase.rare;
		output.AttackType = unitBase.attackType;
		output.Spd = unit.spd;
		output.Hit = unit.hit;
		output.Avd = unit.avd;
		output.Vit = unit.vit;
		output.Span = unit.span;
		output.Range = unitBase.range;
		output.BreakThrough = unit.breakthrough;
		output.BackAttack = unit.backAttack;
		output.LifeRecovery = unit.lifeRecovery;
		output.SkillId = unitBase.skillId;
		output.Abillity = null;
		output.Element = null;

		// アビリティ分加算ステータスを補正
		output.Hp += _tsd.hp;
		output.Atk += _tsd.atk;
		output.Matk += _tsd.matk;
		output.Def += _tsd.def;
		output.Mdef += _tsd.mdef;
		output.Cri += _tsd.cri;
		output.Spd += _tsd.spd;
		output.Hit += _tsd.hit;
		output.Avd += _tsd.avd;
		output.Vit += _tsd.vit;
		output.Span += _tsd.span;
		output.Range += _tsd.range;
		output.BreakThrough += _tsd.breakthrough;
		output.BackAttack += _tsd.backAttack;
		output.LifeRecovery += _tsd.lifeRecovery;

		return output;
	}

	/// <summary>
	/// Passes the values in the order rarity, lessonClass, level, which differs from this method's
	/// own parameter order.
	/// </summary>
	public static MonsterStatus GetMonsterStatus(TblUnitDto _tud, int _addLevel = 0, int _addClass = 0, int _addRarity = 0) {
		return GetMonsterStatus(_tud.unitId, _tud.rarity + _addRarity, _tud.lessonClass + _addClass, _tud.level + _addLevel );
	}

	public static MonsterStatus GetMonsterStatus(TblSurvivalDto _tsd, int _addLevel = 0, int _addClass = 0, int _addRarity = 0) {
		return GetMonsterStatus(_tsd.unitId, _tsd.rarity + _addRarity, _tsd.lessonClass + _addClass, _tsd.level + _addLevel);
	}

	/// <summary>
	/// Bare master status for a unit id at the given rarity, class and level, with no per-record
	/// bonuses, abilities or weapon; both wrappers above end here.
	/// </summary>
	public static MonsterStatus GetMonsterStatus(int _unitId, int _rarity, int _lessonClass, int _level) {
		var unitList = mstUnit.list;
		MstUnitDto unit = null;
		for(int i = 0, iMax = unitList.Count; i < iMax; i++ ) {
			if(unitList[i].id == _unitId) {
				unit = unitList[i];
				break;
			}
		}

		var unitBase = LoadMstUnitBaseFromId(unit.unitBaseId);
		MonsterStatus output;
		float rare = unitBase.rare + 1.0f;
		float addStr = (unit.addStrLevel + (_rarity - unitBase.rare) * unit.addStrLevel / rare);
		float addInte = (unit.addInteLevel + (_rarity - unitBase.rare) * unit.addInteLevel / rare);
		float addAgi = (unit.addAgiLevel + (_rarity - unitBase.rare) * unit.addAgiLevel / rare);
		int str = unit.str;
		int inte = unit.inte;
		int agi = unit.agi;
		for(var i = 2; i <= _lessonClass; i++ ) {
			str += i * 5 / 3;
			inte += i * 5 / 3;
			agi += i * 5 / 3;
		}
		// Nothing is added after growth, so two owned units with the same unit id, rarity, class
		// and level give identical results here.
		float statsStr = str + addStr * (_level - 1);
		float statsInte = inte + addInte * (_level - 1);
		float statsAgi = agi + addAgi * (_level - 1);

		output = GetMonsterStatus(statsStr, statsInte, statsAgi);
		output.Id = unit.id;
		output.Name = unitBase.name;
		output.Rare = unitBase.rare;
		output.AttackType = unitBase.attackType;
		output.Spd = unit.spd;
		output.Hit = unit.hit;
		output.Avd = unit.avd;
		output.Vit = unit.vit;
		output.Span = unit.span;
		output.Range = unitBase.range;
		output.BreakThrough = unit.breakthrough;
		output.BackAttack = unit.backAttack;
		output.LifeRecovery = unit.lifeRecovery;
		output.SkillId = unitBase.skillId;
		output.Abillity = null;
		output.Element = null;
		return output;
	}




	/// <summary>
	/// アビ込ステータスに変換
	/// </summary>
	/// <returns>The monster status.</returns>
	/// <param name="_str">Strength.</param>
	/// <param name="_inte">Inte.</param>
	/// <param name="_agi">Agility.</param>
	public static MonsterStatus GetMonsterStatus(float _str, float _inte, float _agi) {
		// Derived stats: Hp = 250 + 16 str, Atk = 2 str + agi / 2, Matk = 3 inte, Def = str / 4 +
		// agi / 8, Mdef = inte / 4, Cri = agi / 3, each rounded with Mathf.RoundToInt. Example:
		// str 20, inte 12 and agi 16 give Hp 570, Atk 48, Matk 36, Def 7, Mdef 3 and Cri 5. Every
		// other field is zeroed for the caller to fill in.
		MonsterStatus output = new MonsterStatus();
		output.Id = 0;
		output.Name = string.Empty;
		output.Rare = 0;
		output.AttackType = 0;
		output.Hp = Mathf.RoundToInt(250 + _str * 16);
		output.HpMax = output.Hp;
		output.Atk = Mathf.RoundToInt((_str * 2) + (_agi / 2));
		output.Matk = Mathf.RoundToInt((_inte * 3));
		output.Def = Mathf.RoundToInt(_str / 4f + _agi / 8f);
		output.Mdef = Mathf.RoundToInt(_inte / 4f);
		output.Cri = Mathf.RoundToInt((_agi / 3));
		output.Spd = 0;
		output.Hit = 0;
		output.Avd = 0;
		output.Vit = 0;
		output.Span = 0;
		output.Range = 0;
		output.BreakThrough = 0;
		output.BackAttack = 0;
		output.LifeRecovery = 0;
		output.SkillId = 0;
		output.Abillity = null;
		output.Element = null;
		return output;
	}

	/// <summary>
	/// 敵データから能力値を生成
	/// </summary>
	/// <returns>The enemy status.</returns>
	/// <param name="_enemyId">敵ID</param>
	/// <param name="_level">敵レベル</param>
	/// <param name="_rarity">敵レアリティ</param>
	/// <param name="_class">敵授業段階</param>
	public static MonsterStatus GetEnemyStatus(int _enemyId, int _level, int _rarity, int _class) {
		// Builds an enemy's status with the unit formula, but the lesson bonuses come from the
		// lesson master, not from a player record: each lesson of the unit base's class pattern
		// for steps below _class whose needLevel is within _level contributes its data rows.
		var enemyList = mstEnemy.list;
		MstEnemyDto enemy = null;
		int i;
		int iMax;
		for(i = 0, iMax = enemyList.Count; i < iMax; i++ ) {
			if(enemyList[i].id == _enemyId) {
				// No break, so the last row with the id is used.
				enemy = enemyList[i];
			}
		}
		var unitBase = LoadMstUnitBaseFromId(enemy.unitBaseId);

		// ステータスを算出
		MonsterStatus output;
		float rare = unitBase.rare + 1.0f;
		float addStr = (enemy.addStrLevel + (_rarity - unitBase.rare) * enemy.addStrLevel / rare);
		float addInte = (enemy.addInteLevel + (_rarity - unitBase.rare) * enemy.addInteLevel / rare);
		float addAgi = (enemy.addAgiLevel + (_rarity - unitBase.rare) * enemy.addAgiLevel / rare);
		int str = enemy.str;
		int inte = enemy.inte;
		int agi = enemy.agi;
		for(i = 2, iMax = _class; i <= iMax; i++ ) {
			str += i * 5 / 3;
			inte += i * 5 / 3;
			agi += i * 5 / 3;
		}

		// 授業ステータスを取得
		var lessonStr = 0;
		var lessonInte = 0;
		var lessonAgi = 0;
		var lessonHp = 0;
		var lessonAtk = 0;
		var lessonMatk = 0;
		var lessonDef = 0;
		var lessonMdef = 0;
		var lessonCri = 0;
		var lessonHit = 0;
		var lessonAvd = 0;
		var lessonVit = 0;
		var lessonBreakThrough = 0;
		var lessonBackAttack = 0;
		var lessonLifeRecovery = 0;
		// Steps run from 1 to _class - 1, so class 1 adds no lessons and class 3 adds steps 1 and
		// 2.
		for(i = 1, iMax = _class; i < iMax; i++) {
			var ary = LoadMstLessonFromPatternAndStep(unitBase.classPatternId, i);
			for(var j = 0; j < ary.Length; j++) {
				// Lessons the enemy's level has not reached are skipped.
				if(ary[j].needLevel > _level) continue;
				var mldList = LoadMstLessonDataFromLessonId(ary[j].id);
				for(var k = 0; k < mldList.Count; k++) {
					// Type codes 1 to 3 feed the primary stats before conversion, codes 4 to 15
					// add to derived stats afterward, and any other code is ignored.
					switch(mldList[k].type) {
						case 1: 	lessonStr += mldList[k].value; break;
						case 2: 	lessonInte += mldList[k].value; break;
						case 3: 	lessonAgi += mldList[k].value; break;
						case 4: 	lessonHp += mldList[k].value; break;
						case 5: 	lessonAtk += mldList[k].value; break;
						case 6: 	lessonMatk += mldList[k].value; break;
						case 7: 	lessonDef += mldList[k].value; break;
						case 8: 	lessonMdef += mldList[k].value; break;
						case 9: 	lessonCri += mldList[k].value; break;
						case 10: 	lessonHit += mldList[k].value; break;
						case 11: 	lessonAvd += mldList[k].value; break;
						case 12: 	lessonVit += mldList[k].value; break;
						case 13: 	lessonBreakThrough += mldList[k].value; break;
						case 14: 	lessonBackAttack += mldList[k].value; break;
						case 15: 	lessonLifeRecovery += mldList[k].value; break;
					}
				}
			}
		}

		// 算出
		float statsStr = str + addStr * (_level - 1) + lessonStr;
		float statsInte = inte + addInte * (_level - 1) + lessonInte;
		float statsAgi = agi + addAgi * (_level - 1) + lessonAgi;
		// Lesson str, inte and agi were folded in before this conversion, so one lesson str point
		// is worth 16 Hp, 2 Atk and a quarter of Def.
		output = GetMonsterStatus(statsStr, statsInte, statsAgi);
		output.Id = enemy.id;
		output.Name = unitBase.name;
		output.Rare = unitBase.rare;
		output.AttackType = unitBase.attackType;
		output.Spd = enemy.spd;
		output.Hp += lessonHp;				// 各ステータスに加算
		// HpMax is set again after the lesson Hp is added, so the maximum includes it.
		output.HpMax = output.Hp;
		output.Atk += lessonAtk;
		output.Matk += lessonMatk;
		output.Def += lessonDef;
		output.Mdef += lessonMdef;
		output.Cri += lessonCri;
		output.Hit = enemy.hit + lessonHit;
		output.Avd = enemy.avd + lessonAvd;
		output.Vit = enemy.vit + lessonVit;
		output.Span = enemy.span;
		output.Range = unitBase.range;
		output.BreakThrough = enemy.breakthrough + lessonBreakThrough;
		output.BackAttack = enemy.backAttack + lessonBackAttack;
		output.LifeRecovery = enemy.lifeRecovery + lessonLifeRecovery;
		output.SkillId = unitBase.skillId;
		output.Abillity = null;
		// Only the base element; enemies get no extra elements.
		output.Element = new int[]{unitBase.element};
		return output;
	}

	public static int GetMonsterPowerFromUnitId(int _unitId) {
		// Uses the first owned unit with this master id and returns 0 when the player owns none.
		var tud = LoadTblUnitFromUnitId(_unitId);
		if(tud == null) {
			return 0;
		} else {
			return GetMonsterPower(tud);
		}
	}

	public static int GetMonsterPowerFromTblId(int _tblUnitId) {
		// Id 0 stands for an empty slot and scores 0 without a lookup.
		if(_tblUnitId == 0) {
			return 0;
		} else {
			var tud = LoadTblUnitFromId(_tblUnitId);
			if(tud == null) {
				return 0;
			} else {
				return GetMonsterPower(tud);
			}
		}
	}

	/// <summary>
	/// ユニットのフル強化時の戦闘力
	/// </summary>
	/// <returns>戦闘力</returns>
	/// <param name="_tud">_tud.</param>
	public static int GetMonsterPower(TblUnitDto _tud) {
		// Power comes from the lesson preview status, so weapons and equipped abilities do not
		// count. Weights: Hp/5, Atk/4, Matk/4, Def/2, Mdef/2, and Cri, Hit, Avd, Vit, BreakThrough
		// and BackAttack at full value, plus 3 per skill level; Spd, Span, Range and LifeRecovery
		// add nothing. Example: Hp 570 and Atk 48 alone give 114 + 12 = 126.
		var mst = GetMonsterStatusWithLesson(_tud, 0, 0, 0);
		var power = (mst.Hp / 5f) + (mst.Atk / 4f) + (mst.Matk / 4f) + (mst.Def / 2f) + (mst.Mdef / 2f) + (mst.Cri / 1f) + (mst.Hit / 1f) + (mst.Avd / 1f) + (mst.Vit / 1f) + (mst.BreakThrough / 1f) + (mst.BackAttack / 1f) + _tud.skillLevel * 3;

		return Mathf.RoundToInt(power);
	}

	public static int GetMonsterPower(TblSurvivalDto _tsd) {
		// Same weights for a survival record.
		var mst = GetMonsterStatusWithLesson(_tsd, 0, 0, 0);
		var power = (mst.Hp / 5f) + (mst.Atk / 4f) + (mst.Matk / 4f) + (mst.Def / 2f) + (mst.Mdef / 2f) + (mst.Cri / 1f) + (mst.Hit / 1f) + (mst.Avd / 1f) + (mst.Vit / 1f) + (mst.BreakThrough / 1f) + (mst.BackAttack / 1f) + _tsd.skillLevel * 3;

		return Mathf.RoundToInt(power);
	}

	/// <summary>
	/// Counts the ability slots across all given units that hold a user item whose ability master
	/// id is mstAbilityId; a unit with the ability in two slots counts twice, and null units or a
	/// null array count 0.
	/// </summary>
	public static int GetHaveAbilityCount(TblUnitDto[] tudList, int mstAbilityId) {
		if(tudList == null) return 0;

		int count = 0;
		for(int i = 0, iMax = tudList.Length; i < iMax; i++) {
			if(tudList[i] == null) continue;

			count += GetHaveAbility(tudList[i].abilityId1, mstAbilityId);
			count += GetHaveAbility(tudList[i].abilityId2, mstAbilityId);
			count += GetHaveAbility(tudList[i].abilityId3, mstAbilityId);
		}

		return count;
	}

	public static int GetHaveAbility(int unitAbilityId, int mstAbilityId) {
		// Slot values are user item ids; an empty or unknown slot finds no item and counts 0.
		var tid = CityDataManager.LoadTblItemFromId(unitAbilityId);
		if(tid != null && tid.mstType == 6 && tid.mstId == mstAbilityId) {
			return 1;
		}
		return 0;
	}

	public static MstLessonDto LoadMstLessonFromId(int _id) {
		var lessonList = mstLesson.list;
		for(int i=0; i<lessonList.Count; i++) {
			if(lessonList[i].id == _id) {
				return lessonList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// One entry per requested id in the same order, with null where an id is not in the table.
	/// </summary>
	public static List<MstLessonDto> LoadMstLessonFromId(params int[] _id) {
		List<MstLessonDto> output = new List<MstLessonDto>();
		for(int i=0; i<_id.Length; i++) {
			output.Add(LoadMstLessonFromId(_id[i]));
		}
		return output;
	}

	public static MstLessonClassDto[] LoadMstLessonClassFromPatternAndStep(int _pattern, int _step) {
		var lessonClassList = mstLessonClass.list;
		List<MstLessonClassDto> list = new List<MstLessonClassDto>();
		for(int i = 0; i < lessonClassList.Count; i++) {
			if(lessonClassList[i].pattern == _pattern && lessonClassList[i].step == _step) {
				list.Add(lessonClassList[i]);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// The result runs parallel to the lesson class rows for the pattern and step; a lesson id
	/// missing from the table leaves a null entry.
	/// </summary>
	public static MstLessonDto[] LoadMstLessonFromPatternAndStep(int _pattern, int _step) {
		var mstLessonClassList = LoadMstLessonClassFromPatternAndStep(_pattern, _step);
		var mstLessonList = new MstLessonDto[mstLessonClassList.Length];
		for(int i=0; i<mstLessonClassList.Length; i++) {
			mstLessonList[i] = LoadMstLessonFromId(mstLessonClassList[i].lessonId);
		}
		return mstLessonList;
	}

	/// <summary>
	/// Lists the lessons of a data category for selection: every lesson unlocked at _needLevel plus
	/// the three locked lessons with the lowest needLevel, ordered by the data sort. Example:
	/// needLevels 1, 5, 10, 15, 20 and 25 with _needLevel 5 keep 1 and 5 plus 10, 15 and 20; 25 is
	/// dropped.
	/// </summary>
	public static MstLessonDto[] LoadMstLessonFromNeedLevelAndCategory(int _needLevel, int _category) {
		var mstLessonDataList = LoadMstLessonDataFromType(_category);
		mstLessonDataList.Sort(CompareLessonData);
		List<MstLessonDto> mstLesson = new List<MstLessonDto>();
		for(int i = 0, iMax = mstLessonDataList.Count; i < iMax; i++) {
			mstLesson.Add(LoadMstLessonFromId(mstLessonDataList[i].lessonId));
		}
		// Highest needLevel first, so the backward walk below meets the lowest levels first.
		mstLesson.Sort(CompareLessonLevelReverse);
		int count = 3;
		// Walking backward means removing index i never shifts the entries still to visit.
		for(int i = mstLesson.Count-1; i >= 0; i--) {
			if(mstLesson[i].needLevel > _needLevel) {
				count--;
				if(count < 0) {
					mstLesson.RemoveAt(i);
				}
			}
		}
		MstLessonDto[] output = new MstLessonDto[mstLesson.Count];
		int index = 0;
		// Rebuilds the value-based order from the sorted data list; each data row takes the first
		// kept lesson with its id.
		for(int i = 0, iMax = mstLessonDataList.Count; i < iMax; i++) {
			for(int j = 0, jMax = mstLesson.Count; j < jMax; j++) {
				if(mstLessonDataList[i].lessonId == mstLesson[j].id) {
					output[index] = mstLesson[j];
					index++;
					break;
				}
			}
		}
		return output;
	}

	// 種類昇順・値降順ソート
	private static int CompareLessonData(MstLessonDataDto a, MstLessonDataDto b) {
		// Ties on type and value fall back to lessonId, which keeps the order fixed even though
		// List.Sort is not a stable sort.
		if (a.type < b.type) return -1;
		else if (a.type > b.type) return 1;
		else if (a.value > b.value) return -1;
		else if (a.value < b.value) return 1;
		else if (a.lessonId < b.lessonId) return -1;
		else if (a.lessonId > b.lessonId) return 1;
		else return 0;
	}

	// 必要レベル優先(大きい方)ソート
	private static int CompareLessonLevelReverse(MstLessonDto a, MstLessonDto b) {
		// The id tie break keeps lessons with equal needLevel in a fixed order.
		if (a.needLevel > b.needLevel) return -1;
		else if (a.needLevel < b.needLevel) return 1;
		else if (a.id > b.id) return -1;
		else if (a.id < b.id) return 1;
		else return 0;
	}

	public static MstLessonDataDto LoadMstLessonDataFromId(int _id) {
		var mstLessonDataList = mstLessonData.list;
		for(int i=0; i<mstLessonDataList.Count; i++) {
			if(mstLessonDataList[i].id == _id) {
				return mstLessonDataList[i];
			}
		}
		return null;
	}

	public static List<MstLessonDataDto> LoadMstLessonDataFromLessonId(int _lessonId) {
		var mstLessonDataList = mstLessonData.list;
		List<MstLessonDataDto> output = new List<MstLessonDataDto>();
		for(int i = 0, iMax = mstLessonDataList.Count; i < iMax; i++) {
			if(mstLessonDataList[i].lessonId == _lessonId) {
				output.Add(mstLessonDataList[i]);
			}
		}
		return output;
	}

	public static List<MstLessonDataDto> LoadMstLessonDataFromType(int _type) {
		var mstLessonDataList = mstLessonData.list;
		List<MstLessonDataDto> output = new List<MstLessonDataDto>();
		for(int i = 0, iMax = mstLessonDataList.Count; i < iMax; i++) {
			if(mstLessonDataList[i].type == _type) {
				output.Add(mstLessonDataList[i]);
			}
		}
		return output;
	}

	/// <summary>
	/// First item whose int1 and int2 both match; GetMstItemDescription treats int2 as a unit id
	/// when int1 is 3.
	/// </summary>
	public static MstItemDto LoadMstItemFromInt(int _int1, int _int2) {
		var mstItemList = mstItem.list;
		for(int i = 0, iMax = mstItemList.Count; i < iMax; i++ ) {
			if(mstItemList[i].int1 == _int1 && mstItemList[i].int2 == _int2) {
				return mstItemList[i];
			}
		}
		return null;
	}

	public static MstItemDto LoadMstItemFromId(int _itemId) {
		var mstItemList = mstItem.list;
		for(int i = 0, iMax = mstItemList.Count; i < iMax; i++ ) {
			if(mstItemList[i].id == _itemId) {
				return mstItemList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// For items with int1 3, replaces the text token in the description with the count needed for
	/// the unit's next rarity; other items return their description unchanged.
	/// </summary>
	public static string GetMstItemDescription(MstItemDto mid, TblItemDto tid, TblUnitDto tud = null) {
		if(mid.int1 == 3) {
			// レアリティアップ情報
			var text = "nnnn";
			// A missing tid or tud is looked up from the item: tid by mstType int1 and mstId int2,
			// tud as the first owned unit with unit id int2.
			if(tid == null) tid = LoadTblItemFromMstTypeAndMstId(mid.int1, mid.int2);
			if(tud == null) tud = LoadTblUnitFromUnitId(mid.int2);
			if(tud != null && tid != null) {
				// The count comes from the UNIT_RARITY entry at the unit's current rarity; a
				// rarity of 0 or one at or past the end of that table takes the max-rarity text
				// instead.
				if(tud.rarity >= 1 && tud.rarity < Define.UNIT_RARITY.Length) {
					var nd = Define.UNIT_RARITY[tud.rarity].getNeed().Value;
					if(Language == Language.Japanese) {
						string output = LoadMstItemFromId(tid.mstId).description;
						// In Japanese, when the description lacks the token, every single n
						// character is replaced instead, and then one fixed phrase is swapped for
						// another.
						if(output.Contains(text)) output = output.Replace(text, nd.ToString());
						else output = output.Replace("n", nd.ToString());
						return output.Replace("獲得", "レアリティアップ");
					} else {
						string output = LoadMstItemFromId(tid.mstId).description;
						return output.Replace(text, nd.ToString());
					}
				} else {
					if(Language == Language.Japanese) return "これ以上レアリティアップできません";
					else return "Max Rarity";
				}
			} else {
				// Without an owned unit or a matching user item, the token is filled with the
				// item's own int3.
				return mid.description.Replace(text, mid.int3.ToString());
			}
		} else {
			return mid.description;
		}
	}

	public static MstArmsDto LoadMstArmsFromId(int _id) {
		var mstArmsList = mstArms.list;
		for(int i = 0, iMax = mstArmsList.Count; i < iMax; i++ ) {
			if(mstArmsList[i].id == _id) {
				return mstArmsList[i];
			}
		}
		return null;
	}

	public static MstRewardWeightDto LoadMstRewardWeightFromId(int _id) {
		var mstRewardWeightList = mstRewardWeight.list;
		for(int i = 0, iMax = mstRewardWeightList.Count; i < iMax; i++ ) {
			if(mstRewardWeightList[i].id == _id) {
				return mstRewardWeightList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Formats the end time of the first pickup whose period contains the server time (both ends
	/// inclusive) as year/MM/DD hour:minute, with a suffix added for Japanese; empty when none is
	/// running.
	/// </summary>
	public static string GetEventPeriodText() {
		// ピックアップなし
		if(mstRewardWeightPickUp == null || mstRewardWeightPickUp.list == null || mstRewardWeightPickUp.list.Count == 0) {
			return string.Empty;
		}

		var mstRewardWeightPickUpList = mstRewardWeightPickUp.list;
		for(int i = 0, iMax = mstRewardWeightPickUpList.Count; i < iMax; i++ ) {
			// 現在中のイベントをピックアップ
			if(mstRewardWeightPickUpList[i].startDatetime <= Service.ServerTime && mstRewardWeightPickUpList[i].endDatetime >= Service.ServerTime ) {
				// 英語/日本語判定
				if(Language == Language.English) {
					// Hour and minute are not zero-padded, so an end at 09:05 prints as 9:5.
					return mstRewardWeightPickUpList[i].endDatetime.Year + "/" + mstRewardWeightPickUpList[i].endDatetime.Month.ToString("D2") + "/" + mstRewardWeightPickUpList[i].endDatetime.Day.ToString("D2") + " " + mstRewardWeightPickUpList[i].endDatetime.Hour + ":" + mstRewardWeightPickUpList[i].endDatetime.Minute;

				} else {
					return mstRewardWeightPickUpList[i].endDatetime.Year + "/" + mstRewardWeightPickUpList[i].endDatetime.Month.ToString("D2") + "/" + mstRewardWeightPickUpList[i].endDatetime.Day.ToString("D2") + " " + mstRewardWeightPickUpList[i].endDatetime.Hour + ":" + mstRewardWeightPickUpList[i].endDatetime.Minute + " まで";

				} 
			}
		}

		// ピックアップはあるが非開催時
		return string.Empty;
	}

	/// <summary>
	/// Same search as GetEventPeriodText but returns the end time; with no running pickup it
	/// returns the device's DateTime.Now, although whether a pickup is running is judged against
	/// Service.ServerTime.
	/// </summary>
	public static DateTime GetEventPeriodDatetime() {
		// ピックアップなし
		if(mstRewardWeightPickUp == null || mstRewardWeightPickUp.list == null || mstRewardWeightPickUp.list.Count == 0) {
			return DateTime.Now;
		}

		var mstRewardWeightPickUpList = mstRewardWeightPickUp.list;
		for(int i = 0, iMax = mstRewardWeightPickUpList.Count; i < iMax; i++ ) {
			// 現在中のイベントをピックアップ
			if(mstRewardWeightPickUpList[i].startDatetime <= Service.ServerTime && mstRewardWeightPickUpList[i].endDatetime >= Service.ServerTime ) {
				return mstRewardWeightPickUpList[i].endDatetime;
			}
		}

		// ピックアップはあるが非開催時
		return DateTime.Now;
	}

	/// <summary>
	/// 現在中のピックアップ情報を取得
	/// </summary>
	/// <returns>The master reward weight pick up from current date time.</returns>
	public static List<MstRewardWeightPickUpDto> LoadMstRewardWeightPickUpFromCurrentDateTime() {
		// Returns every running pickup with mstType 3, or an empty list, never null, when there is
		// no pickup table or nothing qualifies.
		List<MstRewardWeightPickUpDto> output = new List<MstRewardWeightPickUpDto>();

		// ピックアップなし
		if(mstRewardWeightPickUp == null || mstRewardWeightPickUp.list == null || mstRewardWeightPickUp.list.Count == 0) {
			return output;
		}

		var mstRewardWeightPickUpList = mstRewardWeightPickUp.list;
		for(int i = 0, iMax = mstRewardWeightPickUpList.Count; i < iMax; i++ ) {
			// 現在中のイベントをピックアップ
			if(mstRewardWeightPickUpList[i].startDatetime <= Service.ServerTime && mstRewardWeightPickUpList[i].endDatetime >= Service.ServerTime ) {
				// ユニットのみ対象
				if(mstRewardWeightPickUpList[i].mstType == 3) {
					output.Add(mstRewardWeightPickUpList[i]);
				}
			}
		}

		return output;
	}


	/// <summary>
	/// First running pickup of mstType 3 for the given master id, or null.
	/// </summary>
	public static MstRewardWeightPickUpDto LoadMstRewardWeightPickUpFromMstIdAndCurrentDateTime(int _mstId) {
		// ピックアップなし
		if(mstRewardWeightPickUp == null || mstRewardWeightPickUp.list == null || mstRewardWeightPickUp.list.Count == 0) {
			return null;
		}

		var mstRewardWeightPickUpList = mstRewardWeightPickUp.list;
		for(int i = 0, iMax = mstRewardWeightPickUpList.Count; i < iMax; i++ ) {
			// 現在中のイベントをピックアップ
			if(mstRewardWeightPickUpList[i].startDatetime <= Service.ServerTime && mstRewardWeightPickUpList[i].endDatetime >= Service.ServerTime ) {
				// ユニットのみ対象
				if(mstRewardWeightPickUpList[i].mstType == 3 && mstRewardWeightPickUpList[i].mstId == _mstId) {
					return mstRewardWeightPickUpList[i];
				}
			}
		}

		// ピックアップなし
		return null;
	}

	public static MstUnitDto LoadMstUnitFromId(int _id) {
		// Unlike most lookups here, this one tolerates an unloaded unit table and returns null.
		if(mstUnit == null || mstUnit.list == null) return null;

		var mstUnitList = mstUnit.list;
		for(int i = 0, iMax = mstUnitList.Count; i < iMax; i++ ) {
			if(mstUnitList[i].id == _id) {
				return mstUnitList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// First unit row with the base id; when several units share a base only the first in table
	/// order is returned.
	/// </summary>
	public static MstUnitDto LoadMstUnitFromBaseId(int _baseId) {
		if(mstUnit == null || mstUnit.list == null) return null;

		var mstUnitList = mstUnit.list;
		for(int i = 0, iMax = mstUnitList.Count; i < iMax; i++ ) {
			if(mstUnitList[i].unitBaseId == _baseId) {
				return mstUnitList[i];
			}
		}
		return null;
	}

	public static MstRewardPercentDto LoadMstRewardPercentFromId(int _id) {
		var mstRewardPercentList = mstRewardPercent.list;
		for(int i = 0, iMax = mstRewardPercentList.Count; i < iMax; i++ ) {
			if(mstRewardPercentList[i].id == _id) {
				return mstRewardPercentList[i];
			}
		}
		return null;
	}

	public static MstRewardPercentDto[] LoadMstRewardPercentFromGroup(int _group) {
		var mstRewardPercentList = mstRewardPercent.list;
		List<MstRewardPercentDto> list = new List<MstRewardPercentDto>();
		for(int i = 0, iMax = mstRewardPercentList.Count; i < iMax; i++ ) {
			if(mstRewardPercentList[i].group == _group) {
				list.Add(mstRewardPercentList[i]);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Rows matching both type and typeId, in table order; an empty array when none match.
	/// </summary>
	public static MstRewardPercentDto[] LoadMstRewardPercentFromTypeAndTypeId(int _type, int _typeId) {
		var mstRewardPercentList = mstRewardPercent.list;
		List<MstRewardPercentDto> list = new List<MstRewardPercentDto>();
		for(int i = 0, iMax = mstRewardPercentList.Count; i < iMax; i++ ) {
			if(mstRewardPercentList[i].type == _type && mstRewardPercentList[i].typeId == _typeId) {
				list.Add(mstRewardPercentList[i]);
			}
		}
		return list.ToArray();
	}

	public static MstQuestDto LoadMstQuestFromId(int _id) {
		var questList = mstQuest.list;
		for(var i = 0; i < questList.Count; i++) {
			if(questList[i].id == _id) {
				return questList[i];
			}
		}
		return null;
	}

	public static MstQuestDto[] LoadMstQuestFromRewardPercentGroup(int _rewardPercentGroup) {
		var questList = mstQuest.list;
		List<MstQuestDto> list = new List<MstQuestDto>();
		for(var i = 0; i < questList.Count; i++) {
			if(questList[i].rewardPercentGroup == _rewardPercentGroup) {
				list.Add(questList[i]);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Same matching rule as LoadMstBuildingMenuFromSearchItem, applied to quests.
	/// </summary>
	public static MstQuestDto[] LoadMstQuestFromSearchItem(List<int> _percent, List<int> _weight) {
		var questList = mstQuest.list;
		List<MstQuestDto> list = new List<MstQuestDto>();
		for(int i = 0, iMax = questList.Count; i < iMax; i++) {
			if(_percent.IndexOf(questList[i].rewardPercentGroup) >= 0 ||
			   _weight.IndexOf(questList[i].rewardWeightId) >= 0) {
				list.Add(questList[i]);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// LoadLastQuest maps _isNormal true to difficulty 1 and false to 2 when it searches with these
	/// same fields.
	/// </summary>
	public static MstQuestDto LoadMstQuestFromAreaIdAndNoAndDifficult(int _areaId, int _no, int _difficult) {
		var questList = mstQuest.list;
		for(var i = 0; i < questList.Count; i++) {
			if(questList[i].areaId == _areaId && questList[i].no == _no
			   && questList[i].difficulty == _difficult) {
				return questList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Builds a skill's status at a given level and class. Value grows linearly as value + (level -
	/// 1) * valueAdd; for example value 100, valueAdd 5 and level 3 give 110.
	/// </summary>
	public static SkillStatus GetSkillStatus(int _skillId, int _skillLevel, int _class) {
		var skillList = mstSkill.list;
		MstSkillDto skill = null;
		for(var i = 0; i < skillList.Count; i++) {
			if(skillList[i].id == _skillId) {
				skill = skillList[i];
				break;
			}
		}

		// Declared without new and filled field by field, so every field, Effect included, must be
		// assigned before the value is returned.
		SkillStatus output;
		output.Id = skill.id;
		output.AttackType = skill.attackType;
		output.SkillType = skill.skillType;
		output.RangeType = skill.rangeType;
		output.Range = skill.range;
		output.Speed = skill.speed;
		output.SourceType = skill.sourceType;
		output.Source = skill.source;
		output.Weight = CityDataManager.StringToIntArray(skill.weight);
		output.Value = skill.value + (_skillLevel - 1) * skill.valueAdd;
		output.Time = skill.time;
		output.Effect = null;
		// Effects unlock by class: 4 to 7 give one, 8 to 11 two, and 12 and up all three; below 4
		// Effect stays null. An effect id not in the table leaves a null entry.
		if(_class >= 12) {
			output.Effect = new MstSkillEffectDto[3];
			output.Effect[0] = LoadSkillEffectFromId(skill.effectId1);
			output.Effect[1] = LoadSkillEffectFromId(skill.effectId2);
			output.Effect[2] = LoadSkillEffectFromId(skill.effectId3);
		} else if(_class >= 8) {
			output.Effect = new MstSkillEffectDto[2];
			output.Effect[0] = LoadSkillEffectFromId(skill.effectId1);
			output.Effect[1] = LoadSkillEffectFromId(skill.effectId2);
		} else if(_class >= 4) {
			output.Effect = new MstSkillEffectDto[1];
			output.Effect[0] = LoadSkillEffectFromId(skill.effectId1);
		}
		return output;
	}

	/// <summary>
	/// Splits on the separator and parses each piece; null or empty input returns null, and a
	/// non-numeric piece, such as the empty one in "1,,2", makes int.Parse throw.
	/// </summary>
	public static int[] StringToIntArray(string _str, char _separator = ',') {
		if(_str == null || _str == string.Empty) {
			return null;
		}

		var strAry = _str.Split(_separator);
		var output = new int[strAry.Length];
		for (var i = 0; i < strAry.Length; i++) {
			output[i] = int.Parse(strAry[i]);
		}
		return output;
	}

	public static MstSkillDto LoadSkillFromId(int _id) {
		var skillList = mstSkill.list;
		for(var i = 0; i < skillList.Count; i++) {
			if(skillList[i].id == _id) {
				return skillList[i];
			}
		}
		return null;
	}

	public static MstSkillEffectDto LoadSkillEffectFromId(int _id) {
		var effectList = mstSkillEffect.list;
		for (var i = 0; i < effectList.Count; i++) {
			if(effectList[i].id == _id) {
				return effectList[i];
			}
		}
		return null;
	}

	public static MstUnitBaseDto LoadMstUnitBaseFromId(int _id) {
		var unitBaseList = mstUnitBase.list;
		for(var i = 0; i < unitBaseList.Count; i++) {
			if(unitBaseList[i].id == _id) {
				return unitBaseList[i];
			}
		}
		return null;
	}

	public static MstQuestDataDto[] LoadMstQuestDataFromGroupId(int _groupId) {
		var questData = mstQuestData.list;
		List<MstQuestDataDto> questDataList = new List<MstQuestDataDto>();
		for(var i = 0; i < questData.Count; i++) {
			if(questData[i].groupId == _groupId) {
				questDataList.Add(questData[i]);
			}
		}
		return questDataList.ToArray();
	}

	public static List<MstQuestEnemyDto> LoadMstQuestEnemyFromQuestId(int _questId) {
		var questEnemy = mstQuestEnemy.list;
		List<MstQuestEnemyDto> questEnemyList = new List<MstQuestEnemyDto>();
		for(var i = 0; i < questEnemy.Count; i++) {
			if(questEnemy[i].questId == _questId) {
				questEnemyList.Add(questEnemy[i]);
			}
		}
		return questEnemyList;
	}

	public static MstQuestEnemyDto LoadMstQuestEnemyBossFromQuestId(int _questId) {
		var questEnemy = mstQuestEnemy.list;
		for(var i = 0; i < questEnemy.Count; i++) {
			if(questEnemy[i].questId == _questId && questEnemy[i].bossFlag == 1) {
				return questEnemy[i];
			}
		}
		return null;
	}

	public static MstEnemyDto LoadMstEnemyFromId(int _id) {
		var enemyList = mstEnemy.list;
		for(int i = 0, iMax = enemyList.Count; i < iMax; i++ ) {
			if(enemyList[i].id == _id) {
				return enemyList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Combined element multiplier: each defense element is paired with each attack element and the
	/// rates are multiplied. Only the pair of first entries uses the table rate as it stands; any
	/// other pair counts as 1.1 if favourable, 0.9 if not, and 1 if neutral. Example: a base pair
	/// of 1.5 and one extra pair of 2.0 give 1.5 * 1.1 = 1.65.
	/// </summary>
	public static float CheckElementRate(int[] _defense, int[] _attack) {
		var output = 1f;
		for(int i = 0, iMax = _defense.Length; i < iMax; i++) {
			for(int j = 0, jMax = _attack.Length; j < jMax; j++) {
				var ratio = CheckElementRate(_defense[i], _attack[j]);
				if((i > 0 || j > 0 ) && ratio > 1) ratio = 1.1f;
				else if((i > 0 || j > 0 ) && ratio < 1) ratio = 0.9f;
				output *= ratio;
			}
		}
		return output;
	}

	/// <summary>
	/// Table rate for this attack element against this target element; 1 when the pair has no row.
	/// </summary>
	public static float CheckElementRate(int _defense, int _attack) {
		var mstElementDataList = mstElementData.list;
		for(int i = 0, iMax = mstElementDataList.Count; i < iMax; i++) {
			if(mstElementDataList[i].attack == _attack && mstElementDataList[i].target == _defense) {
				return (float)mstElementDataList[i].rate;
			}
		}
		return 1f;
	}

	public static float CheckElementRate(int[] _defense, TblUnitDto _attack) {
		// The attacker's elements include extras from equipped ability items, taken from its full
		// status.
		var attack = GetMonsterAllStatus(_attack);
		return CheckElementRate(_defense, attack.Element);
	}

	public static MstAbilityDto LoadMstAbilityFromId(int _id) {
		var mstAbilityList = mstAbility.list;
		for(int i = 0, iMax = mstAbilityList.Count; i < iMax; i++ ) {
			if(mstAbilityList[i].id == _id) {
				return mstAbilityList[i];
			}
		}
		return null;
	}

	public static MstAreaDto LoadMstAreaFromId(int _id) {
		var mstAreaList = mstArea.list;
		for(int i = 0; i < mstAreaList.Count; i++ ) {
			if(mstAreaList[i].id == _id) {
				return mstAreaList[i];
			}
		}
		return null;
	}

	public static List<MstAreaDto> LoadMstAreaFromType(int _type) {
		var mstAreaList = mstArea.list;
		List<MstAreaDto> output = new List<MstAreaDto>();
		for(int i = 0; i < mstAreaList.Count; i++ ) {
			if(mstAreaList[i].type == _type) {
				output.Add(mstAreaList[i]);
			}
		}
		return output;
	}

	/// <summary>
	/// Every area whose type is not 0; LoadLastQuest and LoadNewestNormal use only type 0 areas.
	/// </summary>
	public static List<MstAreaDto> LoadExtraArea() {
		var mstAreaList = mstArea.list;
		List<MstAreaDto> output = new List<MstAreaDto>();
		for(int i = 0; i < mstAreaList.Count; i++ ) {
			if(mstAreaList[i].type != 0) {
				output.Add(mstAreaList[i]);
			}
		}
		return output;
	}

	/// <summary>
	/// Treats the largest id in mstUserDtoList as the level cap; 0 when the list is empty.
	/// </summary>
	public static int MaxLevel() {
		var mudList = mstUserDtoList;
		int lv = 0;
		for(int i = 0, iMax = mudList.Count; i < iMax; i++ ) {
			if(lv < mudList[i].id) {
				lv = mudList[i].id;
			}
		}
		return lv;
	}

	public static TblUnitDto LoadTblUnitFromId(int _id) {
		// Returns null when the unit table is not loaded.
		if(userUnit == null || userUnit.list == null) return null;

		var userUnitList = userUnit.list;
		for(int i = 0, iMax = userUnitList.Count; i < iMax; i++ ) {
			if(userUnitList[i].id == _id) {
				return userUnitList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// マスタユニットIDからTbl情報を1つ取得する（同一マスタユニットを複数所持していても1つだけ取得する）
	/// </summary>
	/// <returns>The tbl unit from unit identifier.</returns>
	/// <param name="_unitId">Unit identifier.</param>
	public static TblUnitDto LoadTblUnitFromUnitId(int _unitId) {
		var userUnitList = userUnit.list;
		for(int i = 0, iMax = userUnitList.Count; i < iMax; i++ ) {
			if(userUnitList[i].unitId == _unitId) {
				return userUnitList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// マスタユニットIDのユニットを所持しているか
	/// </summary>
	/// <returns>所持していればtrue</returns>
	/// <param name="_unitId">Unit identifier.</param>
	public static bool IsPossesionTblUnitFromUnitId(int _unitId) {
		var userUnitList = userUnit.list;
		for(int i = 0, iMax = userUnitList.Count; i < iMax; i++ ) {
			if(userUnitList[i].unitId == _unitId) {
				return true;
			}
		}
		return false;
	}

	public static void UpdateTblUnit(TblUnitDto _tud) {
		// Requires Awake to have set unitStressRecoverDialog; the check runs before the record is
		// stored.
		unitStressRecoverDialog.UnitStressRecoverCheck();
		var userUnitList = userUnit.list;
		for(int i = 0, iMax = userUnitList.Count; i < iMax; i++ ) {
			if(userUnitList[i].id == _tud.id) {
				userUnitList[i] = _tud;
				return;
			}
		}
		// Reached only for an id the player does not own yet; the unit badge is turned on and the
		// new unit appended.
		UINotice.SetNotice(UINoticeType.Unit, true);
		userUnit.list.Add(_tud);
	}

	public static TblUnitDto[] GetTblUnitDataByBuildingId(int _buildingId) {
		var userUnitList = userUnit.list;
		List<TblUnitDto> output = new List<TblUnitDto>();
		for(int i = 0, iMax = userUnitList.Count; i < iMax; i++ ) {
			if(userUnitList[i].buildingId == _buildingId) {
				output.Add(userUnitList[i]);
			}
		}
		return output.ToArray();
	}

	public static TblUnitDto[] LoadTblUnitByArmsId(int _tblArmsId) {
		var userUnitList = userUnit.list;
		List<TblUnitDto> tudList = new List<TblUnitDto>();
		for(int i = 0, iMax = userUnitList.Count; i < iMax; i++ ) {
			if(userUnitList[i].armsId == _tblArmsId) {
				tudList.Add(userUnitList[i]);
			}
		}
		return tudList.ToArray();
	}

	/// <summary>
	/// A unit is listed once even if the item id sits in both its arms slot and an ability slot.
	/// </summary>
	public static TblUnitDto[] LoadTblUnitByEquipedItem(int _tblItemId) {
		var userUnitList = userUnit.list;
		List<TblUnitDto> tudList = new List<TblUnitDto>();
		for(int i = 0, iMax = userUnitList.Count; i < iMax; i++ ) {
			if(userUnitList[i].armsId == _tblItemId) {
				tudList.Add(userUnitList[i]);
			} else {
				for(int j = 0, jMax = userUnitList[i].abilityId.Length; j < jMax; j++) {
					if(userUnitList[i].abilityId[j] == _tblItemId) {
						tudList.Add(userUnitList[i]);
						break;
					}
				}
			}
		}
		return tudList.ToArray();
	}

	public static void AddTblUnit(TblUnitDto[] _unit) {
		// Appends without checking for ids already present.
		UINotice.SetNotice(UINoticeType.Unit, true);
		userUnit.list.AddRange(_unit);
	}

	public static void UnitStressRecoverCheck() {

	}

	public static TblItemDto LoadTblItemFromId(int _id, List<TblItemDto> _tidList = null) {
		// _tidList lets callers search a prepared item list in place of the player's SortList.
		var tblItemList = (_tidList == null) ? tblItem.SortList : _tidList;
		for(int i = 0, iMax = tblItemList.Count; i < iMax; i++ ) {
			if(tblItemList[i].id == _id) {
				return tblItemList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Items whose id is in _id, in SortList order rather than the order of _id; ids of 0 or below
	/// are not counted as wanted, and unknown ids are simply absent from the result.
	/// </summary>
	public static List<TblItemDto> LoadMultiTblItemFromId(params int[] _id) {
		// 有効なIDの数
		int activeIdMax = 0;
		for(int i = 0, iMax = _id.Length; i < iMax; i++) {
			if(_id[i] > 0) activeIdMax++;
		}

		var tblItemList = tblItem.SortList;
		List<TblItemDto> output = new List<TblItemDto>();
		for(int i = 0, iMax = tblItemList.Count; i < iMax; i++) {
			for(int j = 0, jMax = _id.Length; j < jMax; j++) {
				if(tblItemList[i].id == _id[j]) {
					output.Add(tblItemList[i]);
					if(output.Count >= activeIdMax) break;
				}
			}
		}

		return output;
	}

	public static TblItemDto LoadTblItemFromMstTypeAndMstId(int _mstType, int _mstId) {
		var userItemList = tblItem.SortList;
		for(int i = 0, iMax = userItemList.Count; i < iMax; i++ ) {
			if(userItemList[i].mstType == _mstType && userItemList[i].mstId == _mstId) {
				return userItemList[i];
			}
		}
		return null;
	}

	public static TblItemDto[] LoadTblItemFromMstType(int _mstType) {
		var userItemList = tblItem.SortList;
		List<TblItemDto> output = new List<TblItemDto>();
		for(int i = 0, iMax = userItemList.Count; i < iMax; i++ ) {
			if(userItemList[i].mstType == _mstType) {
				output.Add(userItemList[i]);
			}
		}
		return output.ToArray();
	}

	public static void UpdateTblItem(List<TblItemDto> list) {
		UpdateTblItem(list.ToArray());
	}

	/// <summary>
	/// A null array or null entries are skipped.
	/// </summary>
	public static void UpdateTblItem(params TblItemDto[] list) {
		if(list == null) return;

		for(int i = 0, iMax = list.Length; i < iMax; i++) {
			if(list[i] == null) continue;

			UpdateTblItem(list[i]);
		}
	}

	/// <summary>
	/// Replaces the item with the same id, or appends it and turns on the item badge.
	/// </summary>
	public static void UpdateTblItem(TblItemDto _tid) {
		for(int i = 0, iMax = tblItem.SortList.Count; i < iMax; i++ ) {
			if(tblItem.SortList[i].id == _tid.id) {
				tblItem.SortList[i] = _tid;
				return;
			}
		}
		UINotice.SetNotice(UINoticeType.Item, true);
		tblItem.SortList.Add(_tid);
	}

	public static TblDeckDto LoadTblDeckFromDeckId(int _deckId) {
		var tdList = tblDeck.list;
		for(int i = 0, iMax = tdList.Count; i < iMax; i++ ) {
			if(tdList[i].deckId == _deckId) {
				return tdList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Upsert by deckId; unlike the unit and item updates, it sets no badge.
	/// </summary>
	public static void UpdateTblDeck(TblDeckDto _tdd) {
		var tdList = tblDeck.list;
		for(int i = 0, iMax = tdList.Count; i < iMax; i++ ) {
			if(tdList[i].deckId == _tdd.deckId) {
				tdList[i] = _tdd;
				return;
			}
		}
		tblDeck.list.Add(_tdd);
	}

	/// <summary>
	/// Highest-id quest of the given difficulty (1 when _isNormal, otherwise 2) among quests in
	/// type 0 areas; null if none exist.
	/// </summary>
	public static MstQuestDto LoadLastQuest(bool _isNormal) {
		var typeUnit = 1;
		if(_isNormal == false) typeUnit = 2;
		var mstQuestList = mstQuest.list;
		MstQuestDto maxQuest = null;
		for(var i = 0; i < mstQuestList.Count; i++) {
			var mstArea = LoadMstAreaFromId(mstQuestList[i].areaId);
			if(mstArea.type == 0 && mstQuestList[i].difficulty == typeUnit) {
				if(null == maxQuest || maxQuest.id < mstQuestList[i].id) {
					maxQuest = mstQuestList[i];
				}
			}
		}
		return maxQuest;
	}

	/// <summary>
	/// Returns the quest whose id is one above the highest cleared (rank above 0) normal quest in
	/// type 0 areas, capped at the last normal quest. Example: cleared up to id 37 gives 38, none
	/// cleared gives id 1, and with the last quest cleared the result stays on the last quest.
	/// </summary>
	public static MstQuestDto LoadNewestNormal() {
		var maxQuestId = 0;
		var tqdList = tblQuest.list;
		for(int i = 0, iMax = tqdList.Count; i < iMax; i++) {
			if(tqdList[i].rank > 0) {
				var mqd = LoadMstQuestFromId(tqdList[i].questId);
				var mstArea = LoadMstAreaFromId(mqd.areaId);
				if(mstArea.type == 0 && mqd.difficulty == 1 && maxQuestId < mqd.id) {
					maxQuestId = mqd.id;
				}
			}
		}
		maxQuestId++;
		// 最終クエストを超えないようにする
		var lastQest = LoadLastQuest(true);
		// The cap keeps the id + 1 step from pointing past the final normal quest.
		if(maxQuestId > lastQest.id) {
			maxQuestId = lastQest.id;
		}
		return LoadMstQuestFromId(maxQuestId);
	} 

	/// <summary>
	/// Finds the hard quest to play next. Area numbers 1, 2 and so on are tried as area ids: area n
	/// opens when its normal quest no 15 is cleared and, for n above 1, hard quest no 5 of area n -
	/// 1 is cleared. The last open area yields its first hard quest from 1 to 5 not yet cleared, or
	/// quest no 5; null when area 1 is not open.
	/// </summary>
	public static MstQuestDto LoadNewestHard() {
		var mstAreaList = LoadMstAreaFromType(0);
		MstQuestDto maxQuest = null;
		var areaCount = 0;
		var lastQest = LoadLastQuest(true);
		for(int i = 0, iMax = mstAreaList.Count; i < iMax; i++) {
			areaCount++;
			// The loop also stops once the area number passes the area of the last normal quest,
			// however many type 0 areas exist.
			if(areaCount > lastQest.areaId) {
				areaCount = lastQest.areaId;
				break;
			}
			MstQuestDto nq = null;
			MstQuestDto ntq = null;
			nq = LoadMstQuestFromAreaIdAndNoAndDifficult(areaCount, 15, 1);
			if(areaCount > 1) {
				ntq = LoadMstQuestFromAreaIdAndNoAndDifficult(areaCount - 1, 5, 2);
			} else {
				// Area 1 has no earlier hard quest, so the second check reuses the normal quest.
				ntq = nq;
			}
			var tsd = LoadTblQuestFromQuestId(nq.id);
			if(tsd == null || tsd.rank == 0) {
				break;
			}
			tsd = LoadTblQuestFromQuestId( ntq.id);
			if(tsd == null || tsd.rank == 0) {
				break;
			}
			maxQuest = LoadMstQuestFromAreaIdAndNoAndDifficult(areaCount, 1, 2);
		}

		if(maxQuest == null) {
			return null;
		}

		MstQuestDto nQest = null;
		for(var i = 1; i <= 5; i++) {
			nQest = LoadMstQuestFromAreaIdAndNoAndDifficult(maxQuest.areaId, i, 2);
			var tsd = LoadTblQuestFromQuestId(nQest.id);
			// i == 5 returns quest no 5 even when it is cleared, so a fully cleared area still
			// yields a quest.
			if(tsd == null || tsd.rank == 0 || i == 5) {
				return nQest;
			}
		}
		return null;
	}

	public static TblQuestDto LoadTblQuestFromQuestId(int _questId) {
		var tqdList = tblQuest.list;
		for(int i = 0, iMax = tqdList.Count; i < iMax; i++ ) {
			if(tqdList[i].questId == _questId) {
				return tqdList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Upsert by questId.
	/// </summary>
	public static void UpdateTblQuest(TblQuestDto _tqd) {
		var tqdList = tblQuest.list;
		for(int i = 0, iMax = tqdList.Count; i < iMax; i++ ) {
			if(tqdList[i].questId == _tqd.questId) {
				tqdList[i] = _tqd;
				return;
			}
		}
		tblQuest.list.Add(_tqd);
	}

	/// <summary>
	/// Star total for an area: the rank of each player record for a normal quest whose no is a
	/// multiple of 3 and for every hard quest. Example: normal no 3 at rank 2, normal no 4 at rank
	/// 3 and hard no 1 at rank 1 give 3.
	/// </summary>
	public static int GetStarNumFromAreaId(int _areaId) {
		var tqdList = tblQuest.list;
		var output = 0;
		for(int i = 0, iMax = tqdList.Count; i < iMax; i++) {
			var mqd = LoadMstQuestFromId(tqdList[i].questId);
			if(mqd.areaId == _areaId) {
				if(((mqd.difficulty == 1 && mqd.no % 3 == 0) || mqd.difficulty == 2)) {
					output += tqdList[i].rank;
				}
			}
		}
		return output;
	}

	/// <summary>
	/// Player records whose quest belongs to the area, in record order; each record costs one quest
	/// table scan.
	/// </summary>
	public static TblQuestDto[] LoadTblQuestFromAreaId(int _areaId) {
		var tqdList = tblQuest.list;
		List<TblQuestDto> arryList = new List<TblQuestDto>();
		for(int i = 0, iMax = tqdList.Count; i < iMax; i++) {
			var mqd = LoadMstQuestFromId(tqdList[i].questId);
			if(mqd.areaId == _areaId) {
				arryList.Add(tqdList[i]);
			}
		}
		return arryList.ToArray();
	}

	public static void UpdateTblBuilding(TblBuildingDto _tbd) {
		var buildingList = tblBuilding.list;
		for(int i = 0; i < buildingList.Count; i++) {
			if(buildingList[i].id == _tbd.id) {
				buildingList[i] = _tbd;
				return;
			}
		}
		tblBuilding.list.Add(_tbd);
	}

	/// <summary>
	/// Matches with the DTO type's Equals rather than by id, which for a class without an override
	/// is reference identity, so a separate copy with the same id need not be found.
	/// </summary>
	public static void DeleteTblBuilding(TblBuildingDto _tbd) {
		if(tblBuilding.list.IndexOf(_tbd) < 0) {
			return;
		}
		tblBuilding.list.Remove(_tbd);
	}

	public static bool ExistsTblBuildingFromType(BuildingType _type) {
		return ExistsTblBuildingFromType((int)_type);
	}

	/// <summary>
	/// True if any owned building's master row has the type.
	/// </summary>
	public static bool ExistsTblBuildingFromType(int _type) {
		var tbdList = tblBuilding.list;
		for(var i = 0; i < tbdList.Count; i++) {
			var mbd = LoadMstBuildingFromId(tbdList[i].buildingId);
			if(mbd.type == _type) {
				return true;
			}
		}
		return false;
	}

	public static TblHorDto LoadTblHorFromType(int _type) {
		for(int i = 0, iMax = tblHor.list.Count; i < iMax; i++) {
			if(tblHor.list[i].type == _type) {
				return tblHor.list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces every entry whose type matches one of _thd; a type not already in tblHor.list is
	/// not added, unlike the other Update methods.
	/// </summary>
	public static void UpdateTblHor(params TblHorDto[] _thd) {
		for(int i = 0, iMax = tblHor.list.Count; i < iMax; i++) {
			for(int j = 0, jMax = _thd.Length; j < jMax; j++) {
				if(tblHor.list[i].type == _thd[j].type) {
					tblHor.list[i] = _thd[j];
				}
			}
		}
	}

	/// <summary>
	/// Counts finished (finish 1), non-free (freeFlag 0) history rows for the unit, lesson and
	/// step; 0 when there is no history list.
	/// </summary>
	public static int GetHstLessonCountFromUnitIdAndLessonIdAndStep(int _unitId, int _lessonId, int _lessonStep) {
		var hstLessonList = hstLesson.list;
		var output = 0;

		if(hstLessonList == null) {
			return output;
		}

		for(int i = 0, iMax = hstLessonList.Count; i < iMax; i++) {
			if(hstLessonList[i].unitId == _unitId && hstLessonList[i].lessonId == _lessonId
			   && hstLessonList[i].lessonStep == _lessonStep && hstLessonList[i].finish == 1 && hstLessonList[i].freeFlag == 0) {
				output++;
			}
		}
		return output;
	}

	/// <summary>
	/// Same count for free rows (freeFlag 1), narrowed further by idx.
	/// </summary>
	public static int GetHstFreeLessonCountFromUnitIdAndLessonIdAndStep(int _unitId, int _lessonId, int _lessonStep, int _idx) {
		var hstLessonList = hstLesson.list;
		var output = 0;

		if(hstLessonList == null) {
			return output;
		}

		for(int i = 0, iMax = hstLessonList.Count; i < iMax; i++) {
			if(hstLessonList[i].unitId == _unitId && hstLessonList[i].lessonId == _lessonId
			   && hstLessonList[i].lessonStep == _lessonStep && hstLessonList[i].finish == 1
			   && hstLessonList[i].idx == _idx && hstLessonList[i].freeFlag == 1) {
				output++;
			}
		}
		return output;
	}

	/// <summary>
	/// Takes the unit's history row with the highest id and counts finished free rows that share
	/// its lessonId, lessonStep and idx; that newest row need not be finished or free itself.
	/// Returns 0 when the unit has no history.
	/// </summary>
	public static int GetLastHstFreeLessonCountFromTblUnitId(int _unitId) {
		var hstLessonList = hstLesson.list;
		HstLessonDto resultHstLesson = null;
		var output = 0;

		if(hstLessonList == null) {
			return output;
		}

		for(int i = 0, iMax = hstLessonList.Count; i < iMax; i++) {
			if(hstLessonList[i].unitId == _unitId) {
				if(resultHstLesson == null || resultHstLesson.id < hstLessonList[i].id) {
					resultHstLesson = hstLessonList[i];
				}
			}
		}

		if(resultHstLesson == null) return 0;

		for(int i = 0, iMax = hstLessonList.Count; i < iMax; i++) {
			if(hstLessonList[i].unitId == _unitId
			   && hstLessonList[i].lessonId == resultHstLesson.lessonId
			   && hstLessonList[i].lessonStep == resultHstLesson.lessonStep
			   && hstLessonList[i].finish == 1
			   && hstLessonList[i].idx == resultHstLesson.idx
			   && hstLessonList[i].freeFlag == 1) {
				output++;
			}
		}
		return output;
	}

	/// <summary>
	/// First free row for the unit, step and idx, finished or not, mapped to its lesson.
	/// </summary>
	public static MstLessonDto GetMstLessonFromHst(int _unitId, int _lessonStep, int _idx) {
		var hstLessonList = hstLesson.list;
		if(hstLessonList == null) {
			return null;
		}

		for(int i = 0, iMax = hstLessonList.Count; i < iMax; i++) {
			if(hstLessonList[i].unitId == _unitId && hstLessonList[i].lessonStep == _lessonStep
				&& hstLessonList[i].freeFlag == 1 && hstLessonList[i].idx == _idx) {
				return LoadMstLessonFromId(hstLessonList[i].lessonId);
			}
		}
		return null;
	}

	public static void UpdateHstLesson(HstLesson _hi) {
		// Replaces the whole history object, unlike the list overload below, which merges rows by
		// id.
		hstLesson = _hi;
	}

	public static void UpdateHstLesson(List<HstLessonDto> _hi) {
		for(int i = 0, iMax = _hi.Count; i < iMax; i++) {
			UpdateHstLesson(_hi[i]);
		}
	}

	public static void UpdateHstLesson(HstLessonDto _hld) {
		for(int i = 0, iMax = hstLesson.list.Count; i < iMax; i++) {
			if(hstLesson.list[i].id == _hld.id) {
				hstLesson.list[i] = _hld;
				return;
			}
		}
		hstLesson.list.Add(_hld);
	}

	/// <summary>
	/// Scans from the end, so this is the last row in list order, not necessarily the highest id as
	/// in GetLastHstFreeLessonCountFromTblUnitId.
	/// </summary>
	public static HstLessonDto LoadLastHstLessonFromUnitId(int _unitId) {
		var hstLessonList = hstLesson.list;
		for(int i = hstLessonList.Count -1; i >= 0; i--) {
			if(hstLessonList[i].unitId == _unitId) {
				return hstLessonList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// ユニットIDとステップ番号からHST授業データを取得してくる
	/// </summary>
	/// <returns>The hst lesson from unit identifier and lesson step.</returns>
	/// <param name="_unitId">Unit identifier.</param>
	/// <param name="_lessonStep">Lesson step.</param>
	public static List<HstLessonDto> LoadHstLessonFromUnitIdAndLessonStep(int _unitId, int _lessonStep) {
		// Non-free rows only, newest first because the scan runs backward.
		var hstLessonList = hstLesson.list;
		List<HstLessonDto> output = new List<HstLessonDto>();
		for(int i = hstLessonList.Count -1; i >= 0; i--) {
			if(hstLessonList[i].unitId == _unitId && hstLessonList[i].lessonStep == _lessonStep && hstLessonList[i].freeFlag == 0) {
				output.Add(hstLessonList[i]);
			}
		}
		return output;
	}

	/// <summary>
	/// ユニットIDから未完了のHST授業データを取得してくる
	/// </summary>
	/// <returns>The unfinished hst lesson from unit identifier.</returns>
	/// <param name="_unitId">Unit identifier.</param>
	public static List<HstLessonDto> LoadUnfinishedHstLessonFromUnitId(int _unitId) {
		// Rows with finish 0, newest first.
		var hstLessonList = hstLesson.list;
		List<HstLessonDto> output = new List<HstLessonDto>();
		for(int i = hstLessonList.Count -1; i >= 0; i--) {
			if(hstLessonList[i].unitId == _unitId && hstLessonList[i].finish == 0) {
				output.Add(hstLessonList[i]);
			}
		}
		return output;
	}

	#endregion

	#region User MST Helper

	public static MstUserDto CurrentMstUserDto {
		get {
			// User.level must lie between 1 and the list count, or the index throws.
			var index = User.level - 1;
			return mstUserDtoList[index];
		}
	}

	public static int CurrentExp {
		get {
			return User.exp;
		}
	}

	// 次のレベルが無い場合は現在レベルの経験値
	public static int NextExp {
		// Example: at level 10 this reads entry 10, which is the row for level 11.
		get {
			var index = User.level;
			return mstUserDtoList.Count > index ? mstUserDtoList[index].exp : CurrentMstUserDto.exp;
		}
	}

	public static int LastExp {
		get {
			return CurrentMstUserDto.exp;
		}
	}

	/// <summary>
	/// Progress within the current level, from 0 to 1. Example: last 100, next 250 and exp 175 give
	/// 75 / 150 = 0.5; at the top level next equals last and the rate is 0.
	/// </summary>
	public static float ExpRate {
		get {
			var next = NextExp - LastExp;
			var cur = CurrentExp - LastExp;
			if(next == 0 || cur == 0) return 0;
			return cur / (float)next;
		}
	}

	public static float LifeRate {
		// Not clamped, so a life above the master maximum gives a value over 1.
		get { return User.life / (float)CurrentMstUserDto.life; }
	}
	#endregion

	#region Language
	public static Language Language {
		get {
			// A non-empty user language maps to English only when it equals English's name, and
			// any other value means Japanese; _language applies only when there is no user or no
			// language.
			if(User != null && !string.IsNullOrEmpty(User.language)) {
				var language = Language.Japanese;
				if(User.language == LanguageExt.ToName(Language.English)) language = Language.English;
				return language;
			} else {
				return _language;
			}
		}
	}
	/// <summary>
	/// Public fallback used until user data with a language arrives.
	/// </summary>
	public static Language _language = Language.Japanese;
	#endregion

	static public void UpdateUserData(Action<TblUserDto> update) {
		// -= removes an equal delegate; for instance methods equality needs the same target object
		// and method, so only that exact pairing counts as a duplicate.
		_updateUserData -= update; // 重複防止
		_updateUserData += update;
	}

	/// <summary>
	/// Multicast list of handlers called from the User setter; ClearUpdateUserData empties it.
	/// </summary>
	static private Action<TblUserDto> _updateUserData;

	#region Update

	static public void UpdateTblUser(TblUserDto tud) {
		User = tud;
	}

	static public void UpdateTblUser(TblUserDtoMirror tud) {
		// Stores the mirror's Origin, so subscribers receive the wrapped record.
		User = tud.Origin;
	}

	static public void ClearUpdateUserData() {
		// Drops every handler, including those Awake added for sounds and life changes.
		_updateUserData = null;
	}

	#endregion
	public static void ServiceResultSuccess(CommonJoExtentions commonJoExtentions) {
		// Registered in Awake; a result without user data leaves User and the badges as they are.
		if (commonJoExtentions == null) return;

		if (commonJoExtentions.tblUserDto != null) {
			// Handlers run here, before the badges below are updated.
			User = commonJoExtentions.tblUserDto;

			UINotice.SetNotice(UINoticeType.Achieve, User.achieveFlag == 1);
			// The order badge turns on at orderFlag 2 or above, the achievement badge only at
			// exactly 1.
			UINotice.SetNotice(UINoticeType.Order, User.orderFlag >= 2);
		}
	}

	// 未使用アセットを解放
	void OnDisable() {
		// UnloadUnusedAssets starts an asynchronous unload and returns at once; a managed
		// collection is then forced straight after it.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}


	void OnApplicationPause(bool pause) {
		// Schedules only when going to the background with notifications on; coming back to the
		// foreground does nothing here.
		if(!pause || !Notification) return;

		// 通知登録
		SetLifeNotification();
		SetBuildingNotification();
	}

	// ライフ全回復の通知
	static string LifeNotificationTitle {
		get { return Language == Language.English ? "Stamina all recovered!" : "ライフが満タンだよ！"; }
	}
	static string LifeNotificationText {
		get { return Language == Language.English ? "Let's play!" : "今すぐログインしよう！"; }
	}
	/// <summary>
	/// Base time for the life countdown. It is taken from User only while it still holds the
	/// default value, so later pauses keep counting from that first base unless other code assigns
	/// it.
	/// </summary>
	public System.DateTime lifeUpdateDatetime = new System.DateTime();
	/// <summary>
	/// Schedules the full-life notification: seconds left in the current recovery tick plus one
	/// full tick per missing life point. Example: with a 300 s tick, 420 s since the base and life
	/// 7 of 10, the position is 120 s into the tick, so 180 + 3 * 300 = 1080 s, sent as 1,080,000
	/// ms.
	/// </summary>
	void SetLifeNotification() {
		if(User == null) return;

		var baseTime = User.lifeUpdateDatetime;
		var nowTime = Service.ServerTime;
		if(lifeUpdateDatetime == default(System.DateTime)) lifeUpdateDatetime = baseTime;
		// Elapsed time since the base; below it is folded into the current tick with %, except
		// that a span of exactly one tick is left as is and so leaves 0 s in the tick.
		var span = nowTime - lifeUpdateDatetime;
		var total = span.TotalSeconds;
		// range LIFE_RECOVERY_TIME.
		if(total > Define.LIFE_RECOVERY_TIME) total %= Define.LIFE_RECOVERY_TIME;
		// プレイヤーのマスタライフ
		var playerLevel = User.level - 1;
		// Nothing is scheduled when the player's level has no master row.
		if(mstUserDtoList == null || mstUserDtoList.Count <= playerLevel) return;
		var mstLifeTotal = mstUserDtoList[playerLevel].life;
		// ライフが上限の場合、回復中でないので無視
		var curLifeTimeSpan = mstLifeTotal > User.life
			? TimeSpan.FromSeconds(Define.LIFE_RECOVERY_TIME).Subtract(TimeSpan.FromSeconds(total))
				: TimeSpan.FromSeconds(0);
		// At full life both parts are zero, so notify stays 0 and nothing is scheduled.
		var needLifeTotalSec = mstLifeTotal > User.life
			? (mstLifeTotal - User.life) * Define.LIFE_RECOVERY_TIME : 0;
		var needLifeTimeSpan = curLifeTimeSpan.Add(TimeSpan.FromSeconds(needLifeTotalSec));
		var notify = (int)needLifeTimeSpan.TotalSeconds;
		// The delay is passed in milliseconds.
		if(notify > 0)
			JALNEDOR.Notification.Execute(
				new NotificationParameter(0, LifeNotificationTitle, LifeNotificationTitle, LifeNotificationText, notify * 1000), true);
	}

	// 建造物の通知
	static string BuildingNotificationTitle {
		get { return Language == Language.English ? "I facility was completed!" : "完成したよ！"; }
	}
	static string BuildingNotificationText {
		get { return Language == Language.English ? "Let's play!" : "今すぐ収穫しよう！"; }
	}
	/// <summary>
	/// Schedules one notification for the building job that finishes soonest. State 0 jobs end at
	/// start plus the building's buildTime, state 2 jobs at start plus the menu's time; other
	/// states and rows whose master is missing are ignored.
	/// </summary>
	void SetBuildingNotification() {
		if(tblBuilding == null || tblBuilding.list == null || tblBuilding.list.Count <= 0) return;

		// 最短終了時間が閾値未満なら登録しない
		var minTime = 0f;
		var time = 0f;
		var completeTime = new DateTime();
		var now = Service.ServerTime;
		for(int i = 0, iMax = tblBuilding.list.Count; i < iMax; i++) {
			if(tblBuilding.list[i] == null) continue;

			// 建造中・生産中なら
			if(tblBuilding.list[i].buildingState == 0 ||
			   tblBuilding.list[i].buildingState == 2) {
				// 完了日時
				if(tblBuilding.list[i].buildingState == 0) {
					var building = LoadMstBuildingFromId(tblBuilding.list[i].buildingId);
					if(building == null) continue;
					completeTime = tblBuilding.list[i].startDatetime.AddSeconds(building.buildTime);
				} else if(tblBuilding.list[i].buildingState == 2) {
					var buildingMenu = GetMenuFromId(tblBuilding.list[i].buildingMenuId);
					if(buildingMenu == null) continue;
					completeTime = tblBuilding.list[i].startDatetime.AddSeconds(buildingMenu.time);
				}
				// 完了までの差分
				time = (float)(completeTime - now).TotalSeconds;
				// Only jobs still in the future compete; minTime 0 means none has been found yet.
				if(time > 0f) {
					// 未設定か、最短終了時間以下なら設定
					if(minTime == 0 || minTime > time) {
						minTime = time;
					}
				}
			}
		}

		// 建造物の最短終了時間が閾値以上の場合のみ、通知を設定
		if(minTime > 0 && minTime >= BuildingNotificationMinTime) {
			// Only the soonest job decides: with jobs due in 1200 s and 4000 s, 1200 is below 1800
			// and nothing is scheduled.
			JALNEDOR.Notification.Execute(new NotificationParameter((int)NotificationType.Bulding, BuildingNotificationTitle, BuildingNotificationTitle, BuildingNotificationText, (int)minTime * 1000), true);
		}
	}

	/// <summary>
	/// Optional; a missing controller only skips that sound.
	/// </summary>
	[SerializeField] AssetBundleAudioController assetBundleAudioController_Coin;
	[SerializeField] AssetBundleAudioController assetBundleAudioController_Jewel;
	int? lastUserCoin;
	int? lastUserJewel;

	/// <summary>
	/// Plays the coin or jewel sound when the new value is below the last one seen; increases only
	/// move the baseline, and the first call records the baseline without a sound.
	/// </summary>
	private void SpendJewelOrCoinSECall(TblUserDto tud) {
		if (this.lastUserCoin == null) {
			this.lastUserCoin = tud.coin;
		} else if (this.lastUserCoin != tud.coin || this.lastUserCoin == null) {
			if (this.lastUserCoin != null && tud.coin < (int)this.lastUserCoin) {
				if (assetBundleAudioController_Coin) assetBundleAudioController_Coin.Play();
				Debug.Log("coin" + tud.coin );
			}
			this.lastUserCoin = tud.coin;
		}

		//↑のと同じにする
		if (this.lastUserJewel == null) {
			this.lastUserJewel = tud.jewel;
		} else if (this.lastUserJewel != tud.jewel || this.lastUserJewel == null) {
			if (this.lastUserJewel != null && tud.jewel < (int)this.lastUserJewel) {
				if (assetBundleAudioController_Jewel) assetBundleAudioController_Jewel.Play();
				Debug.Log("jewel" + tud.jewel );
			}
			this.lastUserJewel = tud.jewel;
		}

	}

	int? lastUserLife;
	public static Action userLifeChengeAction;
	/// <summary>
	/// Invokes userLifeChengeAction whenever life differs from the last value, up or down; the
	/// first call only records the value.
	/// </summary>
	public void ChengeUserLifeCall(TblUserDto tud) {
		if (this.lastUserLife == null) {
			this.lastUserLife = tud.life;
		} else if (this.lastUserLife != tud.life || this.lastUserLife == null) {
			if (userLifeChengeAction != null) {
				userLifeChengeAction.Invoke();
			}
			this.lastUserLife = tud.life;
		}
		
	}

	public static List<MstMainDto> MstMainDtoList;

	/// <summary>
	/// Serializes a deck as comma-separated entries joined by underscores: base unit id, then
	/// level, rarity and lesson class from the owned or survival record when one exists, then the
	/// damage total. Example: "12_30_4_5_1500,7_0", where the second monster has neither record.
	/// Null slots are skipped without leaving a gap.
	/// </summary>
	public static string GetDeckInfoString(MonsterBase[] _monster) {
		string output = string.Empty;
		for(var i = 0; i < _monster.Length; i++) {
			if(_monster[i] == null) continue;

			if(!string.IsNullOrEmpty(output)) {
				output += ",";
			}
			output += _monster[i].mstUnitBase.id.ToString();
			if(_monster[i].tblUnit != null) {
				output += "_" + _monster[i].tblUnit.level.ToString();
				output += "_" + _monster[i].tblUnit.rarity.ToString();
				output += "_" + _monster[i].tblUnit.lessonClass.ToString();
			} else if(_monster[i].tblSurvival != null) {
				output += "_" + _monster[i].tblSurvival.level.ToString();
				output += "_" + _monster[i].tblSurvival.rarity.ToString();
				output += "_" + _monster[i].tblSurvival.lessonClass.ToString();
			}
			output += "_" + _monster[i].DamageAggregate.ToString();
		}
		return output;
	}

	private void CheckVersion() {
		// On a first run nothing is saved yet, so the comparison against the current version
		// returns -1 and the current version is stored.
		var version_before = PlayerPrefs.GetString("ApplicationVersion", string.Empty);
		var version_now = Application.version;

	  if (CompareVersion(version_before, version_now) < 0)
	  {
	    PlayerPrefs.SetString("ApplicationVersion", Application.version);
			PlayerPrefs.Save();

			// Turns on the OrderOpen badge once, on the first launch after an update from a
			// version before 1.4.9, or on a first run since the saved value is empty, when the
			// user is level 5 or higher.
			if (CompareVersion(version_before, "1.4.9") < 0 && User.level >= 5)
			{
				UINotice.SetNotice(UINoticeType.OrderOpen, true);
			}
	  }
	}

  /// <summary>
  /// バージョン比較
  /// </summary>
  /// <param name="base">0.0.0形式の文字列</param>
  /// <param name="compare">0.0.0形式の文字列</param>
  /// <returns>
  /// ・basse==compareなら0
  /// ・base>compareなら 1(2バージョン目より新しい)
  /// ・base<compareなら-1(2バージョン目より古い)
  /// ・ドット区切りでない形式、ハイフンベータなど数値のパースに失敗するものはすべて -1
  /// </returns>
  int CompareVersion(string @base, string compare)
  {
    // Parts compare as integers, so 1.10.0 counts as newer than 1.9.3; with equal common parts the
    // longer string wins, so 1.2.0 against 1.2 returns 1.
    try
    {
      if (string.IsNullOrEmpty(@base) && !string.IsNullOrEmpty(@compare)) return -1;
      if (!string.IsNullOrEmpty(@base)&& string.IsNullOrEmpty(@compare)) return 1;
      if (string.IsNullOrEmpty(@base)&& string.IsNullOrEmpty(@compare)) return 0;

      var baseVersions = @base.Split(new[]{'.'});
      var compareVersions = @compare.Split(new[]{'.'});

      var baseVersionsCount = baseVersions.Length;
      var compareVersionsCount = compareVersions.Length;

      // 要素数の共通部分を比較
      for (int i = 0, n = (baseVersionsCount <= compareVersionsCount) ? baseVersionsCount : compareVersionsCount; i < n; i++)
      {
        var baseVersion = int.Parse(baseVersions[i]);
        var compareVersion = int.Parse(compareVersions[i]);

        if (baseVersion > compareVersion) return 1;
        if (baseVersion < compareVersion) return -1;
      }

      // 共通部分は同じで、要素数が多ければ1、要素数が少なければ-1
      if (baseVersionsCount > compareVersionsCount) return 1;
      if (baseVersionsCount < compareVersionsCount) return -1;

      // 要素数が同じなら
      return 0;
    }
    catch
    {
      return -1;
    }
  }
}
