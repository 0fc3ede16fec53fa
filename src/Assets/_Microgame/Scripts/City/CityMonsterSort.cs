/*
 * Holds the monster list's sort order and its element, role and range filters, saves each choice
 * in PlayerPrefs, and notifies a listener whenever a choice changes. OnEnable reloads every saved
 * choice, so each Open shows the last state. Each Chenge method flips one choice, updates its
 * button image, saves and calls ValueChenge. Sort and Refine apply the current settings to a
 * caller's unit list and icons. Each button image shows while its filter is off, the inverse of
 * its flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CityMonsterSort : DialogScale
{
	/// <summary>
	/// Filter keys add the array index to this prefix: the third role is saved as
	/// "CityMonsterSort:FilterRole.2".
	/// </summary>
	private const string keyBase			= "CityMonsterSort:";
	private const string sortTypeKey		= keyBase + "SortType";
	private const string filterElementKey	= keyBase + "FilterElement.";
	private const string filterRoleKey		= keyBase + "FilterRole.";
	private const string filterRangeKey		= keyBase + "FilterRange.";
	private const string filterAttackTypeKey= keyBase + "AttackType.";

	public MonsterSortType	monsterSortType;
	[SerializeField]
	private Dropdown		dropdown;
	[SerializeField]
	private Image			elementAllButton;
	[SerializeField]
	private Image[]			elementButtons;
	[SerializeField]
	private Image[]			roleButtons;
	[SerializeField]
	private Image[]			rangeButton;

	// True なら表示
	public bool[]	monsterRefineElement	= new bool[9];
	public bool[]	monsterRefineRole		= new bool[4];
	public bool[]	monsterRefineRange		= new bool[3];
	public Action	onValueChengeAction;
	/// <summary>
	/// Indexed by classPatternId - 1 and giving an index into monsterRefineRole. For example,
	/// classPatternId 7 reads entry 6, whose value is 2, so the third role flag decides. Sixteen
	/// entries allow classPatternId 1 to 16.
	/// </summary>
	int[] monsterRoleFormClassPattenId	= new int[]{ 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 1, 1, 2, 2, 2, 2 };

	public void SetOnValueChengeAction ( Action action ) {
		onValueChengeAction -= action;
		onValueChengeAction += action;
	}

	public override void Initialize () {
		base.Initialize();
		if ( dropdown ) {
			var options	= dropdown.options;
			// Rewrites the first four option labels in place, so the dropdown must already have at
			// least four options.
			if ( CityDataManager.Language == Language.English ) {
				options[0].text = "LEVEL";
				options[1].text = "RARE";
				options[2].text = "TOTAL POWER";
				options[3].text = "STRESS";
			} else {
				options[0].text = "レベル";
				options[1].text = "レア";
				options[2].text = "トータルパワー";
				options[3].text = "ストレス";
			}
			dropdown.options	= options;
		}
	}

	protected override void OnEnable () {
		base.OnEnable();
		dropdown.Select();
		monsterSortType							= ( MonsterSortType )PlayerPrefs.GetInt( sortTypeKey , 0 );
		dropdown.value							= ( int )monsterSortType;
		for ( int i = 0, max = monsterRefineElement.Length; i < max; i++ ) {
			// A missing key defaults to 1, so every filter starts as shown.
			monsterRefineElement[i]				= PlayerPrefs.GetInt( filterElementKey + i.ToString(), 1 ) == 1;
			elementButtons[i].gameObject.SetActive( !monsterRefineElement[i] );
		}
		// The all-elements image is visible only when all nine element flags are true.
		elementAllButton.gameObject.SetActive( boolCount( monsterRefineElement ) == monsterRefineElement.Length );
		for ( int i = 0, max = monsterRefineRole.Length; i < max; i++ ) {
			monsterRefineRole[i]				= PlayerPrefs.GetInt( filterRoleKey + i.ToString(), 1 ) == 1;
			roleButtons[i].gameObject.SetActive( !monsterRefineRole[i] );
		}
		for ( int i = 0, max = monsterRefineRange.Length; i < max; i++ ) {
			monsterRefineRange[i]				= PlayerPrefs.GetInt( filterRangeKey + i.ToString(), 1 ) == 1;
			rangeButton[i].gameObject.SetActive( !monsterRefineRange[i] );
		}
		ValueChenge();
	}

	/// <summary>
	/// Each icon's parent is first shown, then hidden by the first filter that rejects it; later
	/// checks run only while it is still active. Element, classPatternId and range are 1-based, so
	/// element 3 reads monsterRefineElement[2].
	/// </summary>
	public void Refine ( CityMonsterIcon[] icons ) {
		foreach( CityMonsterIcon icon in icons ) {
			MstUnitDto mud			= CityDataManager.LoadMstUnitFromId( icon.unitId );
			if ( mud == null ) {
				return;
			}
			MstUnitBaseDto mubd		= CityDataManager.LoadMstUnitBaseFromId( mud.unitBaseId );
			icon.transform.parent.gameObject.SetActive( true );
			icon.transform.parent.gameObject.SetActive( monsterRefineElement[mubd.element - 1] );
			if ( icon.transform.parent.gameObject.activeSelf ) {
				icon.transform.parent.gameObject.SetActive( monsterRefineRole[monsterRoleFormClassPattenId[mubd.classPatternId - 1]] );
			}
			if ( icon.transform.parent.gameObject.activeSelf ) {
				icon.transform.parent.gameObject.SetActive( monsterRefineRange[mubd.range - 1] );
			}
		}
	}

	/// <summary>
	/// A sort type that matches none of the four branches leaves the list as it was.
	/// </summary>
	public void Sort ( List<TblUnitDto> tud ) {
		if ( monsterSortType == MonsterSortType.level ) {
			tud.Sort( CompareLevel );
		} else if ( monsterSortType == MonsterSortType.rare ) {
			tud.Sort( CompareRare );
		} else if ( monsterSortType == MonsterSortType.total_power ) {
			tud.Sort( CompareTotalPower );
		} else if ( monsterSortType == MonsterSortType.stress ) {
			tud.Sort( CompareStress );
		}
	}

	/// <summary>
	/// Higher ids come first. Each comparer falls back to this so that ties get a fixed order,
	/// because List.Sort is not stable.
	/// </summary>
	int CompareID ( TblUnitDto a, TblUnitDto b ) {
		return b.id - a.id;
	}

	int CompareLevel ( TblUnitDto a, TblUnitDto b ) {
		// Subtracting a from b puts higher levels first. With a at level 10 and b at level 8, c is
		// -2, so a sorts ahead of b.
		int c			= b.level - a.level;
		if ( c == 0 ) {
			return CompareID( a, b );
		} else {
			return c;
		}
	}

	int CompareRare ( TblUnitDto a, TblUnitDto b ) {
		int c			= b.rarity - a.rarity;
		if ( c == 0 ) {
			return CompareID( a, b );
		} else {
			return c;
		}
	}

	int CompareTotalPower ( TblUnitDto a, TblUnitDto b ) {
		int c			= CityDataManager.GetMonsterPower( b ) - CityDataManager.GetMonsterPower( a );
		if ( c == 0 ) {
			return CompareID( a, b );
		} else {
			return c;
		}
	}

	int CompareStress ( TblUnitDto a, TblUnitDto b ) {
		// Unlike the other comparers, this puts lower stress first. The double difference is
		// reduced to its sign, so a gap smaller than one still orders the pair.
		double c		= a.stress - b.stress;
		if ( c == 0 ) {
			return CompareID( a, b );
		} else {
			return c > 0 ? 1 : -1;
		}
	}

	public void ValueChenge () {
		if ( onValueChengeAction != null ) {
		    onValueChengeAction();
		}
	}

	public void ChengeSortType () {
		// The dropdown index is cast straight to MonsterSortType, so the option order must match
		// the enum values.
		monsterSortType							= ( MonsterSortType )dropdown.value;
		ValueChenge();
		PlayerPrefs.SetInt( sortTypeKey, ( int )monsterSortType );
		PlayerPrefs.Save();
	}

	public void ChengeRefineElemnt ( int index ) {
		monsterRefineElement[index]				= !monsterRefineElement[index];
		elementButtons[index].gameObject.SetActive( !monsterRefineElement[index] );
		ValueChenge();
		PlayerPrefs.SetInt( filterElementKey + index.ToString(), monsterRefineElement[index] ? 1 : 0 );
		PlayerPrefs.Save();
		// Recomputed after the flip so the all-elements image tracks whether all nine flags are
		// on.
		elementAllButton.gameObject.SetActive( boolCount( monsterRefineElement ) == monsterRefineElement.Length );
	}

	public void ChengeRefineAllElemnt () {
		// If every element is on, all turn off; otherwise, even when only one is off, all turn on.
		// The all-elements image's new state then decides the value saved for every key.
		int bc	= boolCount( monsterRefineElement );
		if ( bc == monsterRefineElement.Length ) {
			monsterRefineElement			= SetAll( monsterRefineElement, elementButtons, false );
			elementAllButton.gameObject.SetActive( false );
		} else {
			monsterRefineElement			= SetAll( monsterRefineElement, elementButtons, true );
			elementAllButton.gameObject.SetActive( true );
		}
		for ( int i = 0, max = monsterRefineElement.Length; i < max; i++ ) {
			PlayerPrefs.SetInt( filterElementKey + i.ToString(), elementAllButton.gameObject.activeSelf ? 1 : 0 );
		}
		PlayerPrefs.Save();
		ValueChenge();
	}

	public void ChengeRefineRole ( int index ) {
		monsterRefineRole[index]				= !monsterRefineRole[index];
		roleButtons[index].gameObject.SetActive( !monsterRefineRole[index] );
		PlayerPrefs.SetInt( filterRoleKey + index.ToString(), monsterRefineRole[index] ? 1 : 0 );
		PlayerPrefs.Save();
		ValueChenge();
	}

	public void ChengeRefineRange ( int index ) {
		monsterRefineRange[index]				= !monsterRefineRange[index];
		rangeButton[index].gameObject.SetActive( !monsterRefineRange[index] );
		PlayerPrefs.SetInt( filterRangeKey + index.ToString(), monsterRefineRange[index] ? 1 : 0 );
		PlayerPrefs.Save();
		ValueChenge();
	}

	public void ChengeRefineAttackType ( int index ) {
	}

	/// <summary>
	/// Sets all three filter groups at once and notifies the listener, but writes nothing to
	/// PlayerPrefs, so the next OnEnable restores the saved values.
	/// </summary>
	public void RefineAllChenge ( bool value ) {
		monsterRefineElement				= SetAll( monsterRefineElement, elementButtons, value );
		monsterRefineRole					= SetAll( monsterRefineRole, roleButtons, value );
		monsterRefineRange					= SetAll( monsterRefineRange, rangeButton, value );
		ValueChenge();
	}

	/// <summary>
	/// Writes in place and returns the same array. Images past the array's end or null images are
	/// skipped.
	/// </summary>
	bool[] SetAll ( bool[] array, Image[] images, bool value ) {
		for ( int i = 0, max = array.Length; i < max; i++ ) {
			array[i]						= value;
			if ( i < images.Length && images[i] ) {
				images[i].gameObject.SetActive( !array[i] );
			}
		}
		return array;
	}

	int boolCount ( bool[] array ) {
		int res								= 0;
		for ( int i = 0, max = array.Length; i < max; i++ ) {
			if ( array[i] ) {
				res++;
			}
		}
		return res;
	}

	/// <summary>
	/// Only toggles activity, so reopening runs OnEnable and reloads the saved settings.
	/// </summary>
	public override void Close () {
		base.gameObject.SetActive( false );
	}

	public override void Open () {
		base.gameObject.SetActive( true );
	}
}
