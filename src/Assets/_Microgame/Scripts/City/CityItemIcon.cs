/*
 * Shows one master entry as an icon, copies its sprite onto the optional check mark and cover
 * images, and reports taps and long presses to registered handlers. SetInfo picks the sprite from
 * the type and id. Pointer down starts a timer that Update advances each frame, and pointer up or
 * exit cancels it. If the pointer stays down for pressTime, the press handler fires once. Showing
 * and hiding act on the parent object, not on this one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CityItemIcon : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
{
	[SerializeField]
	private Image	itemIcon;
	[SerializeField]
	private Image	checkMark;
	[SerializeField]
	private Text	volume;
	[SerializeField]
	private Image	cover;
	[SerializeField]
	private Text	coverText;
	public int		mstType{ get; private set; }
	public int		mstId{ get; private set; }
	Action<CityItemIcon> clickAction;
	Action<CityItemIcon> pressAction;
	/// <summary>
	/// Long-press threshold in seconds. PressIcon measures it with unscaled time, so it holds even
	/// when Time.timeScale changes.
	/// </summary>
	float	pressTime{ get { return 0.75f; } }
	float	pressCount;
	bool	pressFlag;

	void Reset () {
		itemIcon	= transform.FindDeep( "Item", true ).GetComponent<Image>();
		checkMark	= transform.FindDeep( "CheckMark", true ).GetComponent<Image>();
		volume		= transform.FindDeep( "Item/Volume", true ).GetComponent<Text>();
	}

	/// <summary>
	/// Only this overload fills the volume text, using volumeMax.
	/// </summary>
	public void SetInfo ( TblItemDto _tid ) {
		SetInfo( _tid.mstType, _tid.mstId );
		volume.text = _tid.volumeMax.ToString();
	}

	public void SetInfo ( int _mstType, int _mstId ) {
		mstType	= _mstType;
		mstId	= _mstId;
		// A type other than 2, 3, 6 or 8 keeps the previous sprite, which is still copied to the
		// check mark and cover below.
		switch( _mstType ) {
		case 2:
			itemIcon.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/ItemIcon/item_" + _mstId.ToString(), string.Empty );
			break;
		case 3:
			itemIcon.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + _mstId.ToString(), string.Empty );
			break;
		case 6:
			itemIcon.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + _mstId.ToString(), string.Empty );
			break;
		case 8:
			itemIcon.sprite	= Resources.Load<Sprite>( "AssetBundle/Common/Image/Icon/ArmsIcon/arms_" + _mstId.ToString(), string.Empty );
			break;
		}
		if ( checkMark != null ) {
			checkMark.sprite	= itemIcon.sprite;
		}
		if ( cover != null ) {
			cover.sprite		= itemIcon.sprite;
		}
	}

	public void SetCheck ( bool _active ) {
		checkMark.gameObject.SetActive( _active );
	}

	public void SetActive ( bool _active ) {
		// Toggles the parent, so each icon sits under its own container; ActiveSelf reads the same
		// object.
		transform.parent.gameObject.SetActive( _active );
	}

	public bool ActiveSelf () {
		return transform.parent.gameObject.activeSelf;
	}

	public bool ActiveCheck () {
		return checkMark.gameObject.activeSelf;
	}

	public void SetClickAction ( Action<CityItemIcon> _action ) {
		// Removing before adding keeps one subscription per delegate, so registering the same
		// handler twice still runs it once per click.
		clickAction	-= _action;
		clickAction	+= _action;
	}

	public void DeleteClickAction () {
		clickAction	= null;
	}

	public void SetPressAction ( Action<CityItemIcon> _action ) {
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
		pressCount  += Time.unscaledDeltaTime;
		// At 60 fps, about 45 frames pass before pressCount reaches 0.75. EndPress then clears
		// pressFlag, so the handler runs once per press.
		if ( pressCount >= pressTime ) {
			if ( pressAction != null ) {
				pressAction( this );
			}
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
		EndPress();
	}

	public void OnPointerDown ( PointerEventData eventData ) {
		StartPress();
	}

	public void SetCover ( bool _active ) {
		cover.gameObject.SetActive( _active );
	}

	public void SetCoverText ( string _string ) {
		coverText.text = _string;
	}
}
