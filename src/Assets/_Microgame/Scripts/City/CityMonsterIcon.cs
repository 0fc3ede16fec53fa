/*
 * Shows one monster unit as a tappable UI icon. Every SetInfo overload, except SetEnemyInfo, goes
 * through SetInfo(int). That call records unitId, hides the possession, stress and survival
 * panels, and loads the icon and element sprites from master data held by CityDataManager. The
 * richer overloads then turn back on the panels they fill. Pointer events drive two callbacks: a
 * tap callback, and a long-press callback that Update times while the pointer is held down.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CityMonsterIcon : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
{
	[SerializeField]
	private Image	unitIcon;
	[SerializeField]
	private Image	unitElement;
	[SerializeField]
	private GameObject	possession;
	[SerializeField]
	private GameObject	cover;
	[SerializeField]
	private GameObject	checkMark;
	[SerializeField]
	private Text		unitLevel;
	[SerializeField]
	private Text	unitClass;
	[SerializeField]
	private GameObject[]	unitRarity;
	// get survival
	[SerializeField]
	private GameObject	survivalInfo;
	[SerializeField]
	private Image	curHp;
	[SerializeField]
	private Image	curSkill;
	// get city
	[SerializeField]
	private GameObject	stress;
	[SerializeField]
	private Image		stressGauge;
	[SerializeField]
	private Text		stressText;

	[SerializeField]
	private GameObject	elemUp;
	[SerializeField]
	private GameObject	elemDown;
	/// <summary>
	/// Set by SetInfo(int) and SetEnemyInfo. SetElem later uses it to look up the unit record.
	/// </summary>
	public int		unitId{ get; private set; }
	Action<CityMonsterIcon> clickAction;
	Action<CityMonsterIcon> pressAction;
	float	starWidth{ get{ return 150.0f; } }
	/// <summary>
	/// Seconds of unscaled time the pointer must stay down before pressAction fires.
	/// </summary>
	float	pressTime{ get { return 0.75f; } }
	float	pressCount;
	/// <summary>
	/// True from pointer down until pointer up, pointer exit, or the long press firing.
	/// </summary>
	bool	pressFlag;

	/// <summary>
	/// Runs in the editor when the component is added or reset. It fills only these seven
	/// references by child path, so rarity, gauge, stress and element-marker fields must be
	/// assigned by hand.
	/// </summary>
	void Reset () {
		unitIcon		= transform.FindDeep( "Monster", true ).GetComponent<Image>();
		unitElement		= transform.FindDeep( "Monster/Element", true ).GetComponent<Image>();
		possession		= transform.FindDeep( "PossessionInfo", true );
		cover			= transform.FindDeep( "Cover", true );
		checkMark		= transform.FindDeep( "CheckMark", true );
		unitLevel		= transform.FindDeep( "Monster/PossessionInfo/Level", true ).GetComponent<Text>();
		unitClass		= transform.FindDeep( "Monster/PossessionInfo/Class", true ).GetComponent<Text>();
	}

	public void SetInfoSurvival ( TblUnitDto _tud ) {
		SetInfo( _tud );
		if ( survivalInfo != null ) {
			survivalInfo.SetActive( true );
		}
		// Values are treated as percentages: a currentHp of 45 gives a fill of 0.45. Unlike
		// survivalInfo, curHp and curSkill are not null-checked here.
		curHp.fillAmount		= _tud.currentHp / 100.0f;
		curSkill.fillAmount		= _tud.currentSkillGauge / 100.0f;
	}

	public void SetInfo ( TblUnitDto _tud ) {
		// This must come first, because SetInfo(int) hides possession and the optional panels,
		// which the lines below then re-enable.
		SetInfo( _tud.unitId );
		possession.SetActive( true );
		unitLevel.text		= _tud.level.ToString();
		unitClass.text		= _tud.lessonClass.ToString();
		for ( int i = 0; i < unitRarity.Length; i++ ) {
			// Star i is lit when rarity > i. With five stars and rarity 3, indices 0 to 2 show and
			// 3 to 4 hide.
			unitRarity[i].SetActive( _tud.rarity > i );
		}
	}

	public void SetInfo ( TblSurvivalDto _tsd ) {
		SetInfo( _tsd.unitId );
		possession.SetActive( true );
		unitLevel.text		= _tsd.level.ToString();
		unitClass.text		= _tsd.lessonClass.ToString();
		for ( int i = 0; i < unitRarity.Length; i++ ) {
			unitRarity[i].SetActive( _tsd.rarity > i );
		}
		if ( stress != null ) {
			stress.SetActive( false );
		}
		if ( survivalInfo != null ) {
			survivalInfo.SetActive( true );
		}
		curHp.fillAmount		= _tsd.currentHp / 100.0f;
		curSkill.fillAmount		= _tsd.currentSkillGauge / 100.0f;
	}

	public void SetInfoBuildingMenu ( TblUnitDto _tud ) {
		SetInfo( _tud );
		if ( stress != null ) {
			stress.SetActive( true );
		}
		if ( stressGauge != null ) {
			// A stress of 37 gives a fill of 0.37 and the text "37%".
			stressGauge.fillAmount	= ( float )_tud.stress / 100.0f;
		}
		if ( stressText != null ) {
			stressText.text			= _tud.stress.ToString( "0" ) + "%";
		}
	}

	public virtual void SetInfo ( int _unitId, int _level, int _lessonClass, int _rarity ) {
		SetInfo( _unitId );
		possession.SetActive( true );
		unitLevel.text		= _level.ToString();
		unitClass.text		= _lessonClass.ToString();
		for ( int i = 0; i < unitRarity.Length; i++ ) {
			unitRarity[i].SetActive( _rarity > i );
		}
	}

	public void SetLevel ( int _level ) {
		unitLevel.text		= _level.ToString();
	}

	/// <summary>
	/// If the master unit is missing, this returns after updating unitId and hiding the panels. The
	/// previous sprites and element markers stay on screen.
	/// </summary>
	public void SetInfo ( int _unitId ) {
		unitId				= _unitId;
		possession.SetActive( false );
		if ( stress != null ) {
			stress.SetActive( false );
		}
		if ( survivalInfo != null ) {
			survivalInfo.SetActive( false );
		}
		MstUnitDto	mud		= CityDataManager.LoadMstUnitFromId( _unitId );
		if ( mud == null ) {
			return;
		}
		MstUnitBaseDto mubd	= CityDataManager.LoadMstUnitBaseFromId( mud.unitBaseId );
		// The path uses the base id, so units that share a base share one sprite.
		string unitPathHome	= "AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id.ToString();
		Sprite unitIconHome	= Resources.Load<Sprite>( unitPathHome, string.Empty );
		unitIcon.sprite		= unitIconHome;
		unitElement.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element.ToString(), string.Empty );
		ResetElem();
	}

	/// <summary>
	/// Unlike SetInfo(int), this leaves the stress and survival panels as they were. It also writes
	/// the level text even though possession is hidden.
	/// </summary>
	public void SetEnemyInfo ( int _unitId, int _level ) {
		possession.SetActive( false );
		unitId				= _unitId;
		MstEnemyDto med		= CityDataManager.LoadMstEnemyFromId( _unitId );
		if ( med == null ) {
			return;
		}
		MstUnitBaseDto mubd	= CityDataManager.LoadMstUnitBaseFromId( med.unitBaseId );
		ResetElem();
		unitLevel.text      = _level.ToString();
		unitIcon.sprite		= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id.ToString(), string.Empty );
		unitElement.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element.ToString(), string.Empty );
	}

	public void SetCover ( bool _active ) {
		cover.SetActive( _active );
	}

	public void SetCheck ( bool _active ) {
		checkMark.SetActive( _active );
	}

	/// <summary>
	/// Empty hook in this class, open for subclasses to override.
	/// </summary>
	public virtual void SetCheckSupport ( bool _active ) {
		
	}

	public void SetActive ( bool _active ) {
		// Toggles the parent object, so the icon must have a parent, and the whole container shows
		// or hides.
		transform.parent.gameObject.SetActive( _active );
	}

	public bool ActiveSelf () {
		return transform.parent.gameObject.activeSelf;
	}

	public bool ActiveCheck () {
		return checkMark.activeSelf;
	}

	/// <summary>
	/// Returns false if there is no HP image or its fill is zero, so it only means something after
	/// a survival SetInfo.
	/// </summary>
	public bool AliveCheck () {
		return curHp != null && curHp.fillAmount > 0.0f;
	}

	/// <summary>
	/// Always true in this class. Subclasses may override it.
	/// </summary>
	public virtual bool ActiveCheckSupport () {
		return true;
	}

	public void SetClickAction ( Action<CityMonsterIcon> _action ) {
		// Removing before adding keeps at most one copy of the delegate, so calling this again
		// never makes it fire twice.
		clickAction	-= _action;
		clickAction	+= _action;
	}

	public void DeleteClickAction () {
		// Drops every subscriber, not just one.
		clickAction	= null;
	}

	public void SetPressAction ( Action<CityMonsterIcon> _action ) {
		pressAction	-= _action;
		pressAction	+= _action;
	}

	public void DeletePressAction () {
		pressAction	= null;
	}

	void ClickIcon () {
		if ( clickAction != null ) {
			clickAction( this );
		}
	}

	void StartPress () {
		pressCount	= 0.0f;
		pressFlag	= true;
	}

	void EndPress () {
		pressFlag	= false;
	}

	void Update () {
		if ( pressFlag ) {
			PressIcon();
		}
	}

	void PressIcon () {
		// Unscaled time keeps the long press working while Time.timeScale is 0.
		pressCount	+= Time.unscaledDeltaTime;
		if ( pressCount >= pressTime ) {
			if ( pressAction != null ) {
				pressAction( this );
			}
			// Clearing the flag makes the long press fire at most once per pointer down.
			EndPress();
		}
	}

	public void OnPointerClick ( PointerEventData eventData ) {
		ClickIcon();
	}

	public void OnPointerUp ( PointerEventData eventData ) {
		EndPress();
	}

	public void OnPointerExit ( PointerEventData eventData ) {
		// Moving off the icon cancels a long press in progress.
		EndPress();
	}

	public void OnPointerDown ( PointerEventData eventData ) {
		StartPress();
	}

	void ResetElem () {
		if ( elemUp != null ) {
			elemUp.SetActive( false );
		}
		if ( elemDown != null ) {
			elemDown.SetActive( false );
		}
	}

	/// <summary>
	/// Compares the target elements with this unit's own record. A rate below 1 shows the down
	/// marker, above 1 the up marker, and exactly 1 shows neither. If a marker is unassigned or no
	/// record exists, it returns without touching the markers.
	/// </summary>
	public void SetElem ( int[] _targetElem ) {
		if ( elemUp == null || elemDown == null ) {
			return;
		}
		TblUnitDto	tud		= CityDataManager.LoadTblUnitFromUnitId( unitId );
		if ( tud == null ) {
			return;
		}
		float rate			= CityDataManager.CheckElementRate( _targetElem, tud );
		elemDown.SetActive( rate < 1.0f );
		elemUp.SetActive( rate > 1.0f );
	}
}
