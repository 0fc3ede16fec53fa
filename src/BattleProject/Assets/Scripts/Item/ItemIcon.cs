/*
 * Shows one item as an icon: its sprite, a quantity label, an optional element badge, a cover, a
 * check mark and a shard marker. SetInfo stores the item's records and takes the sprite from the
 * owning ItemDialog `bd`, so `bd` must be assigned first. Registered click actions run on a
 * pointer click. Pointer down starts a hold timer that Update advances each frame. The press
 * action fires once after 0.75 seconds unless pointer up or pointer exit ends the hold first.
 * Click() is a separate entry that passes the master record to `bd.ClickIcon`.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//=============================================================================
// [概要]	 大分類：アイコン 中分類：アイテムポップアップのアイテムアイコン
// [機能]
//=============================================================================
public class ItemIcon : MonoBehaviour, IPointerClickHandler,IPointerDownHandler,IPointerExitHandler,IPointerUpHandler
{
	//-------------------------------------------------------------------------
	// SerializeField参照
	//-------------------------------------------------------------------------
	[SerializeField] private Image frame = null;
	[SerializeField] private Image icon = null;
	[SerializeField] private Text volume = null;
	[SerializeField] private Image element = null;
	[SerializeField] private GameObject cover = null;
	[SerializeField] private GameObject checkMark = null;
	[SerializeField] private GameObject shard = null;

	//-------------------------------------------------------------------------
	// 非SerializeField参照
	//-------------------------------------------------------------------------
	[HideInInspector] public MstItemDto mdata;
	[HideInInspector] public TblItemDto tdata;
	[HideInInspector] public ItemDialog bd;

	//-------------------------------------------------------------------------
	// メンバー変数
	//-------------------------------------------------------------------------
	
	//-------------------------------------------------------------------------
	// メンバー関数
	//-------------------------------------------------------------------------

	private float pressTime
	{
		// Hold threshold in seconds, compared with `pressCount`, which grows by unscaled delta
		// time.
		get { return 0.75f; }
	}

	// 情報の設定
	public void SetInfo(TblItemDto _datat, MstItemDto _datam)
	{
		mdata = _datam;
		tdata = _datat;
		
		// Reads `bd`, so calling this before the dialog reference is set throws.
		icon.sprite = bd.GetSprite(_datat);

		// TextUpdate reads `tdata`, so it must come after the assignment above.
		TextUpdate();
		// For mstType 2 the frame is hidden. The element badge appears only when int1 is 3; then
		// int2 is used as a unit id to reach the unit base whose element picks the sprite.
		// `element` is optional and checked for null on every path.
		if( _datat.mstType == 2 )
		{
			frame.enabled = false;
			if( _datam.int1 == 3 && element != null )
			{
				element.gameObject.SetActive( true );
				MstUnitDto unit = CityDataManager.LoadMstUnitFromId( _datam.int2 );
                MstUnitBaseDto unitBase = CityDataManager.LoadMstUnitBaseFromId( unit.unitBaseId );
				element.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + unitBase.element, string.Empty);
			}
			else if( element != null )
			{
				element.gameObject.SetActive( false );
			}
		}
		else
		{
			frame.enabled = true;
			if( element != null )
			{
				element.gameObject.SetActive( false );
			}
		}
	}

	// ストレスを回復するアイテム取得時の情報設定
	public void SetInfoUnitStressDialog(TblItemDto _datat)
	{
		// A missing record shows 0 with the cover on and leaves `tdata` as it was.
		if (_datat == null)
		{
			volume.text = "0";
			SetCover(true);
			return;
		}
		tdata = _datat;

		volume.text = tdata.volumeCurrent.ToString();
		// Zero or negative stock shows the cover; UnitStressRecoverDialog reads this through
		// isCover to enable or disable its toggles.
		SetCover(tdata.volumeCurrent <= 0);
	}

	// 情報の更新
	public void TextUpdate()
	{
		// Types 8 and 6 show volumeMax; every other type shows volumeCurrent.
		if( tdata.mstType == 8 || tdata.mstType == 6 )
		{
			volume.text = tdata.volumeMax.ToString();
		}
		else
		{
			volume.text = tdata.volumeCurrent.ToString();
		}
	}

	// カバー設定
	public void SetCover(bool _active)
	{
		cover.SetActive(_active);
	}

	// カバー中かどうかを獲得
	public bool isCover()
	{
		return cover.activeSelf;
	}

	// チェック
	public void SetCheck(bool _active)
	{
		checkMark.SetActive(_active);
		// Checking dims the icon and badge to gray; unchecking restores white.
		icon.color = _active ? Color.gray : Color.white;
		if( element != null )
		{
			element.color = _active ? Color.gray : Color.white;
		}
	}

	// クリックイベント
	public void Click()
	{
		bd.ClickIcon(mdata);
	}

	// 状態の返却
	public bool ActiveSelf()
	{
		// Reports whether the parent object is active, not this component's object.
		return transform.parent.gameObject.activeSelf;
	}

	// チェックマークの表示状態を返す
	public bool ActiveCheck()
	{
		return checkMark.activeSelf;
	}

	// Action
	// クリックアクション
	private Action<ItemIcon> clickAction;
	// 長押しアクション
	private Action<ItemIcon> pressAction;
	//  長押しカウント
	private float		pressCount;
	//  長押し開始フラグ
	private bool		pressFlag;

	// アクションの設定
	public void SetClickAction(Action<ItemIcon> _action)
	{
		// Removing before adding keeps one copy of a delegate, so registering it twice still
		// invokes it once per click.
		clickAction -= _action;
		clickAction += _action;
	}
	// アクションの消去
	public void DeleteClickAction()
	{
		// Drops every registered click action at once.
		clickAction = null;
	}

	// アクションの設定
	public void SetPressAction(Action<ItemIcon> _action)
	{
		pressAction -= _action;
		pressAction += _action;
	}
	// アクションの消去
	public void DeletePressAction()
	{
		pressAction = null;
	}

	//クリック
	private void ClickIcon()
	{
		if( clickAction != null )
		{
			//  クリックイベント
			clickAction( this );
		}
	}

	void StartPress()
	{
		// Every press restarts the count from zero.
		pressCount = 0.0f;
		pressFlag = true;
	}

	void EndPress()
	{
		pressFlag = false;
	}

	// Update is called once per frame
	void Update()
	{
		if(pressFlag)
		{
			PressIcon();
		}	
	}

	private void PressIcon()
	{
		// Unscaled time keeps the hold working when Time.timeScale is 0; at 60 fps about 45 frames
		// reach 0.75 seconds.
		pressCount += Time.unscaledDeltaTime;

		if( pressCount >= pressTime )
		{
			if( pressAction != null )
			{
				//  クリックイベント
				pressAction( this );
			}
			// Ends the hold after firing, so one press fires the action at most once.
			EndPress();
		}
	}

	// かけら専用
	public void SetShard(bool active)
	{
		shard.SetActive(active);
	}

	#region interface

	// クリック（インスペクターに設定されていない）
	public void OnPointerClick( PointerEventData eventData )
	{
		ClickIcon();
	}

	// マウスボタン押下から開放
	public void OnPointerUp (PointerEventData eventData)
	{
		// Releasing before the threshold cancels the pending press action.
		EndPress();
	}
	// ポインタ離脱
	public void OnPointerExit (PointerEventData eventData)
	{
		// Moving off the icon also cancels the hold.
		EndPress();
	}

	// マウスボタン押下
	public void OnPointerDown (PointerEventData eventData)
	{
		StartPress();
	}
	#endregion
}
