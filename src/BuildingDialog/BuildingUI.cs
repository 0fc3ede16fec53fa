/*
 * Shows the floating action bar for a tapped building and routes each button to the matching
 * dialog. TouchBuilding picks the visible buttons from the building's state and master data,
 * selects it into selectBb and replays a short slide-and-fade coroutine. The Touch methods then
 * hand selectBb to a dialog and clear its highlight, so they expect a building to be selected.
 * SelectMenu records the chosen menu entry and building count, which SelectUnit passes on.
 * DoAction or StartAction then run the action through the blacksmith, dojo or building menu
 * dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 建物UIクラス
/// </summary>
public class BuildingUI : MonoBehaviour
{
	/// <summary>
	/// 建物リスト
	/// </summary>
	[SerializeField]
	private BuildingCreator bc;

	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField]
	private GameObject[] buttons;

	/// <summary>
	/// 選択メニュー
	/// </summary>
	private MstBuildingMenuDto selectBm;

	/// <summary>
	/// Dialogs opened by the Touch and action methods below; each receives the selected building or
	/// the chosen units.
	/// </summary>
	[SerializeField]
	private BuildingLevelUpDialog bld;
	[SerializeField]
	private BuildingSaleDialog bsd;
	[SerializeField]
	private SelectUnitDialog sud;
	[SerializeField]
	private SkipActionDialog sap;
	[SerializeField]
	private BuildingMenuDialog bmd;
	[SerializeField]
	private UnitCatalogDialog ucd;
	[SerializeField]
	private UnitDetailDialog udd;
	[SerializeField]
	private BlacksmithDialog bd;
	[SerializeField]
	private DojoDialog dd;
	[SerializeField]
	private SummonDialog std;
	[SerializeField]
	private FastConstructDialog fcd;
	[SerializeField]
	private ObtainItemDialog oid;
	[SerializeField]
	private SkipLessonDialog slp;

	/// <summary>
	/// Building count that SelectMenu stores for the unit selection dialog; it stays 1 unless
	/// SelectMenu is given another count.
	/// </summary>
	private int useBuildingNum = 1;

	/// <summary>
	/// 選択建物プロパティ
	/// </summary>
	public BuildingBase selectBb
	{
		get;
		private set;
	}

	/// <summary>
	/// カウント
	/// </summary>
	private float count;

	/// <summary>
	/// アルファ
	/// </summary>
	private float alpha;

	/// <summary>
	/// 色オブジェクト
	/// </summary>
	[SerializeField]
	private Image[] buttonColors;

	/// <summary>
	/// 建物名
	/// </summary>
	[SerializeField]
	private Text buildingName;

	/// <summary>
	/// 食料パラメータ表示位置
	/// </summary>
	[SerializeField]
	public RectTransform foodRect;

	/// <summary>
	/// 金貨パラメータ表示位置
	/// </summary>
	[SerializeField]
	public RectTransform coinRect;

	/// <summary>
	/// チュートリアルエフェクト
	/// </summary>
	[SerializeField]
	private GameObject[] tutorialEfect;

	/// <summary>
	/// フラグ
	/// </summary>
	[SerializeField]
	private Image flagImage;

	/// <summary>
	/// 売却
	/// </summary>
	[SerializeField]
	private Image saleButtonImage;

	/// <summary>
	/// チュートリアルダイアログ
	/// </summary>
	[SerializeField]
	private TutorialDialog td;


	/// <summary>
	/// スタート時のY
	/// </summary>
	private float startY
	{
		// UpdateAnim slides the bar from this local Y to finishY over timer seconds.
		get
		{
			return -185f;
		}
	}

	/// <summary>
	/// 終了時のY
	/// </summary>
	private float finishY
	{
		get
		{
			return -105f;
		}
	}

	/// <summary>
	/// 時間
	/// </summary>
	private float timer
	{
		get
		{
			return 0.25f;
		}
	}

	/// <summary>
	/// 列挙体
	/// </summary>
	private enum Menu
	{
		/// <summary>
		/// buttons and buttonColors are indexed by these values, so their inspector order must
		/// follow this enum, from LevelUp at 0 to SkipLesson at 5.
		/// </summary>
		LevelUp,			// レベルアップ
		Sale,				// 売却
		Action,				// アクション
		SkipAction,			// アクションスキップ
		SkipBuild,			// スキップ
		SkipLesson,			// レッスンスキップ
	}

	/// <summary>
	/// 建物クリック
	/// </summary>
	public void TouchBuilding( BuildingBase _bb )
	{
		// Tutorial highlight effects are switched on or off on every tap, including a null one.
		for( int i = 0, iMax = tutorialEfect.Length; i < iMax; i++ )
		{
			tutorialEfect[i].SetActive( TutorialManagerBase.isTutorial );
		}

		// nullなら削除
		if( _bb == null )
		{
			// A null tap hides the bar and unhighlights the building, but selectBb keeps its
			// reference. Because the buttons are now hidden, the next tap on a building still
			// rebuilds the bar.
			buildingName.text = string.Empty;
			DeleteButtons();
			if( selectBb != null )
			{
				// 建物選択解除
				selectBb.SetSelect( false );
			}
			return;
		}

		//******************************************************
		// スキップボタンを表示
		//******************************************************
		// 建設中
		if( _bb.isConstruction )
		{
			// The bar is rebuilt only for a different building or when the skip button is not
			// already showing, so repeated taps leave a running bar alone. DeselectBuilding runs
			// before SelectBuilding so the old highlight is cleared first.
			if( _bb != selectBb || !buttons[(int)Menu.SkipBuild].activeSelf )
			{
				// メニュー物削除
				DeleteButtons();

				// ボタン表示
				buttons[(int)Menu.SkipBuild].SetActive( true );

				// 初期値として値を変更
				AlphaButtons();
				// ボタン位置の初期化
				StartAnim();

				// 選択解除
				DeselectBuilding();

				// 選択
				SelectBuilding( _bb );
			}
		}
		//******************************************************
		// アクション中
		//******************************************************
		else if( _bb.isAction )
		{
			if( _bb != selectBb || !buttons[(int)Menu.SkipAction].activeSelf )
			{
				// メニュー物削除
				DeleteButtons();

				// ボタン表示
				buttons[(int)Menu.SkipAction].SetActive( true );
				// Lesson skip is offered alongside action skip only for a training center.
				buttons[(int)Menu.SkipLesson].SetActive( _bb.mst.type == (int)BuildingType.TrainingCenter );

				// 初期値として値を変更
				AlphaButtons();
				// ボタン位置の初期化
				StartAnim();

				// 選択解除
				DeselectBuilding();

				// 選択
				SelectBuilding( _bb );
			}
		}
		//******************************************************
		// 漁場
		//******************************************************
		else if( _bb.mst.type == (int)BuildingType.Fishing )
		{
			// メニュー物削除
			DeleteButtons();
			// Fishing shows no bar and no fade: the building menu dialog opens directly and the
			// fishing tutorial dialog is requested.
			buildingName.text = string.Empty;
			DeselectBuilding();
			SelectBuilding( _bb );
			bmd.SetBuilding( selectBb );
			td.SetInfo( TutorialType.Fishing );
		}
		//******************************************************
		// 既設での建物で分岐
		//******************************************************
		else if( _bb.mst.category != (int)BuildingCategoryType.Normal )
		{
			// Buildings outside the normal category offer only the sale button, rebuilt on every
			// tap even for the same building. Rubble gets a removal sprite instead of the sell
			// sprite.
			for( int i = 0, iMax = buttons.Length; i < iMax; i++ )
			{
				buttons[i].SetActive( false );
			}
			// ボタン表示
			buttons[(int)Menu.Sale].SetActive( true );

			// 初期値として値を変更
			AlphaButtons();
			// ボタン位置の初期化
			StartAnim();

			// 選択解除
			DeselectBuilding();

			// 選択
			SelectBuilding( _bb );

			// カテゴリ別処理
			if( _bb.mst.category == (int)BuildingCategoryType.Rubble )
			{
				saleButtonImage.sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/bt_c_removal_1", string.Empty );
			}
			else
			{
				saleButtonImage.sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/bt_c_sell", string.Empty );
			}
		}
		//******************************************************
		// 建物
		//******************************************************
		else if( _bb != selectBb || !buttons[(int)Menu.Action].activeSelf )
		{
			// 全てのボタンを有効化
			for( int i = 0, iMax = buttons.Length; i < iMax; i++ )
			{
				// All buttons are turned on, then the skip buttons and any ruled out below are
				// turned off. The sell sprite is reset here because a rubble tap may have swapped
				// it.
				buttons[i].SetActive( true );
			}
			saleButtonImage.sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/bt_c_sell", string.Empty );

			// 特定のボタンを無効化
			buttons[(int)Menu.SkipAction].SetActive( false );
			buttons[(int)Menu.SkipBuild].SetActive( false );
			buttons[(int)Menu.SkipLesson].SetActive( false );

			// 初期値として値を変更
			AlphaButtons();
			// ボタン位置の初期化
			StartAnim();

			// 特定の条件でボタン消す
			if( _bb.mst.salePrice <= 0 )
			{
				// Sale is hidden when the sale price is zero or less, and Action is hidden for
				// beds.
				buttons[(int)Menu.Sale].SetActive( false );
			}
			if( _bb.mst.type == (int)BuildingType.Bed )
			{
				buttons[(int)Menu.Action].SetActive( false );
			}
			// Level up is not offered for summon buildings, houses, or a building already at its
			// type's maximum level.
			if( _bb.mst.type == (int)BuildingType.Summon || _bb.mst.type == (int)BuildingType.House || _bb.mst.level >= CityDataManager.BuildingMaxLevel( _bb.mst.type ) )
			{
				buttons[(int)Menu.LevelUp].SetActive( false );
			}
			else
			{
				// レベルアップ必要素材の取得
				MstBuildingDto nextLevelData = CityDataManager.BuildingLevelUp( _bb.mst );
				// needItem stays true when the next level needs no material. A required material
				// counts only if its inventory record exists and holds enough, so needing 5 with 3
				// held gives false.
				bool needItem = true;
				if( nextLevelData.needItemId > 0 )
				{
					TblItemDto tid = CityDataManager.LoadTblItemFromMstTypeAndMstId( (int)ItemType.Material, nextLevelData.needItemId );
					if( tid != null )
					{
						needItem = tid.volumeCurrent >= nextLevelData.needItemCount;
					}
					else
					{
						needItem = false;
					}
				}
				// The flag is green only when coins cover the next level's price, the user level
				// reaches its unlock level and the material check passed; otherwise it is red. The
				// level-up button stays enabled either way.
				bool canDo = CityDataManager.User.coin >= nextLevelData.buyPrice && CityDataManager.User.level >= nextLevelData.unlockUserLevel && needItem;
				flagImage.sprite = ( canDo == false ) ? Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/flag_red", string.Empty ) : Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/flag_green", string.Empty );
			}

			// 特定のボタンのアイコン変更
			switch( (BuildingType)_bb.mst.type )
			{
				case BuildingType.Food:
					// Only the action button's image changes by type; types without a case keep
					// the sprite set last.
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_food", string.Empty );
					break;

				case BuildingType.Bed:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_sleep", string.Empty );
					break;

				case BuildingType.Mine:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_mining", string.Empty );
					break;

				case BuildingType.TrainingCenter:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_training", string.Empty );
					break;

				case BuildingType.Dojo:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_dojo", string.Empty );
					break;

				case BuildingType.Cave:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_cave", string.Empty );
					break;

				case BuildingType.BlackSmith:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_blacksmith", string.Empty );
					break;

				case BuildingType.Wood:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_wood", string.Empty );
					break;

				case BuildingType.Fishing:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_fishing", string.Empty );
					break;

				case BuildingType.Summon:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_gacha", string.Empty );
					break;

				case BuildingType.House:
					buttonColors[(int)Menu.Action].sprite = Resources.Load<Sprite>( "AssetBundle/Common/Image/UI/ActionButton/bt_c_plaza", string.Empty );
					break;
			}

			// 選択解除
			DeselectBuilding();

			// 選択
			SelectBuilding( _bb );
		}
	}

	/// <summary>
	/// 建物選択
	/// </summary>
	/// <param name="_bb">建物データ</param>
	private void SelectBuilding( BuildingBase _bb )
	{
		// The field and the building's own highlight are set together, and DeselectBuilding clears
		// both.
		selectBb = _bb;
		selectBb.SetSelect( true );
	}

	/// <summary>
	/// 建物選択解除
	/// </summary>
	private void DeselectBuilding()
	{
		if( selectBb != null )
		{
			selectBb.SetSelect( false );
		}
		selectBb = null;
	}

	/// <summary>
	/// ボタンアニメーション開始
	/// </summary>
	private void StartAnim()
	{
		// count is shared with UpdateAnim, so resetting it restarts the slide and fade from the
		// start.
		count = 0f;
		StartCoroutine( UpdateAnim() );
	}

	/// <summary>
	/// アニメーション更新
	/// </summary>
	/// <returns>The anim.</returns>
	private IEnumerator UpdateAnim()
	{
		// With timer 0.25 and count 0.125 the bar sits at Y -145 with alpha 0.5. After the loop
		// the end values are set exactly.
		while( count < timer )
		{
			count += Time.deltaTime;
			// Y
			this.transform.SetLocalPositionY( Mathf.Lerp( startY, finishY, count / timer ) );
			// アルファ
			alpha = Mathf.Lerp( 0f, 1f, count / timer );
			for( int i = 0, iMax = buttonColors.Length; i < iMax; i++ )
			{
				buttonColors[i].color = new Color( 1f, 1f, 1f, alpha );
			}
			yield return null;
		}

		// Yの補正
		this.transform.SetLocalPositionY( finishY );
		// アルファの補正
		for( int i = 0, iMax = buttonColors.Length; i < iMax; i++ )
		{
			buttonColors[i].color = new Color( 1f, 1f, 1f, 1f );
		}
	}

	/// <summary>
	/// ボタンのアルファを固定
	/// </summary>
	private void AlphaButtons()
	{
		for( int i = 0, iMax = buttonColors.Length; i < iMax; i++ )
		{
			buttonColors[i].color = Color.clear;
		}
	}

	/// <summary>
	/// ボタン削除
	/// </summary>
	public void DeleteButtons()
	{
		for( int i = 0, iMax = buttons.Length; i < iMax; i++ )
		{
			buttons[i].SetActive( false );
		}
	}

	/// <summary>
	///  スキップボタンを削除
	///  </summary>
	///  <param name="_bb">自身の建物クラス</param>
	public void DeleteSkipButton( BuildingBase _bb )
	{
		// The bar is hidden only when the reporting building is the selected one, so another
		// building's bar is left alone.
		if( selectBb == _bb )
		{
			DeleteButtons();
		}
	}

	/// <summary>
	/// レベルアップダイアログ
	/// </summary>
	public void TouchLevelUp()
	{
		// Level up and sale are blocked during the tutorial. Like the other Touch methods, this
		// clears the bar before opening the dialog and expects selectBb to be set.
		if( TutorialManagerBase.isTutorial )
		{
			return;
		}

		buildingName.text = string.Empty;
		DeleteButtons();
		bld.SetBuilding( selectBb );

		// 選択解除
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// 売却ダイアログ
	/// </summary>
	public void TouchSale()
	{
		if( TutorialManagerBase.isTutorial )
		{
			return;
		}

		buildingName.text = string.Empty;
		DeleteButtons();
		bsd.SetBuilding( selectBb );

		// 選択解除
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// アクションダイアログ
	/// </summary>
	public void TouchAction()
	{
		// Training center, dojo and house open the unit catalog filtered by type. Blacksmith and
		// summon use their own dialogs, and every other type goes to the building menu dialog.
		buildingName.text = string.Empty;
		DeleteButtons();

		// レッスン
		if( selectBb.mst.type == (int)BuildingType.TrainingCenter )
		{
			ucd.Open( BuildingType.TrainingCenter );
		}
		// 鍛冶
		else if( selectBb.mst.type == (int)BuildingType.BlackSmith )
		{
			bd.SetBuilding( selectBb );
		}
		// 道場
		else if( selectBb.mst.type == (int)BuildingType.Dojo )
		{
			ucd.Open( BuildingType.Dojo );
		}
		// ガチャ
		else if( selectBb.mst.type == (int)BuildingType.Summon )
		{
			std.Open();
		}
		// 宿舎
		else if( selectBb.mst.type == (int)BuildingType.House )
		{
			ucd.Open( BuildingType.House );
		}
		else
		{
			bmd.SetBuilding( selectBb );
		}

		// 選択解除
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// 建物をセット
	/// </summary>
	public void SelectMenu( MstBuildingMenuDto _bm, int _buildingNum = 1, BuildingBase bb = null )
	{
		// A non-null bb replaces the selection; otherwise selectBb must already be set.
		useBuildingNum = _buildingNum;
		selectBm = _bm;

		if( bb != null )
		{
			selectBb = bb;
		}

		selectBb.SelectMenu();
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// アクション実行
	/// </summary>
	public void StartAction()
	{
		bmd.Execute( null );
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// ユニット選択ダイアログ
	/// </summary>
	public void SelectUnit()
	{
		sud.SetBuilding( selectBb, selectBm, useBuildingNum );

		// 選択解除
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// アクション実行
	/// </summary>
	/// <param name="unitId">ユニットID</param>
	public void DoAction( int[] unitId )
	{
		// Chosen units are taken out of the house before the action runs. Blacksmith and dojo run
		// through their own dialogs, and every other type through the building menu dialog.
		BuildingHouse.RemoveUnit( unitId );

		// 鍛冶
		if( selectBb.mst.type == (int)BuildingType.BlackSmith )
		{
			bd.Execute( unitId );
		}
		// 道場
		else if( selectBb.mst.type == (int)BuildingType.Dojo )
		{
			dd.Execute( unitId );
		}
		else
		{
			bmd.Execute( unitId );
		}
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// ユニット選択所を閉じる
	/// </summary>
	public void CloseUnitDialog()
	{
		sud.Close();
	}

	/// <summary>
	/// アクションスキップを開く
	/// </summary>
	public void TouchSkipAction()
	{
		buildingName.text = string.Empty;
		sap.SetBuilding( selectBb );
		DeleteButtons();

		// チュートリアル
		if( TutorialManagerBase.isTutorial )
		{
			// In the tutorial, opening action skip also advances the tutorial by one step.
			TutorialManagerCity1.SetIndex( TutorialManagerBase.tutorialIdx + 1 );
		}

		// 選択解除
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// スキップを開く
	/// </summary>
	public void TouchSkipBuild()
	{
		buildingName.text = string.Empty;
		DeleteButtons();
		fcd.SetBuilding( selectBb );

		// 選択解除
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// レッスンスキップ開く
	/// </summary>
	public void TouchSkipLesson()
	{
		buildingName.text = string.Empty;
		DeleteButtons();
		slp.SetBuilding( selectBb );

		// 選択解除
		selectBb.SetSelect( false );
	}

	/// <summary>
	/// アイテム入手ダイアログ
	/// </summary>
	/// <param name="_items">アイテムデータ</param>
	public void OpenObtainItemDialog( ObtainItemDialog.Types type, params ItemAddData[] _items )
	{
		oid.SetInfo( type, _items );
	}

	/// <summary>
	/// ユニット詳細ダイアログ
	/// </summary>
	/// <param name="_tud">ユニットデータ</param>
	public void OpenUnitDetailLesson( TblUnitDto _tud )
	{
		// Lesson and dojo results use different setters on the same dialog, each called before
		// Open.
		udd.SetUnitInLessonComplete( _tud );
		udd.Open();
	}
	public void OpenUnitDetailDojo( TblUnitDto _tud )
	{
		udd.SetUnitInDojo( _tud );
		udd.Open();
	}

	/// <summary>
	/// チュートリアル進行
	/// </summary>
	public void CompletionTutorial()
	{
		// Both overloads do nothing outside the tutorial; this one steps forward by one, the other
		// jumps to a given index.
		if( TutorialManagerBase.isTutorial )
		{
			TutorialManagerCity1.SetIndex( TutorialManagerBase.tutorialIdx + 1 );
		}
	}

	/// <summary>
	/// チュートリアル進行(idx指定)
	/// </summary>
	public void CompletionTutorial( int _idx )
	{
		if( TutorialManagerBase.isTutorial )
		{
			TutorialManagerCity1.SetIndex( _idx );
		}
	}

	/// <summary>
	/// チュートリアルダイアログをセットする
	/// </summary>
	/// <param name="_type">種類</param>
	public void SetTutorialDialog( BuildingType _type )
	{
		List<BuildingBase> lst = bc.LoadBuildingFromType( _type );
		// The tutorial dialog appears only while at most one building of the type exists, so it
		// shows for the first one built. A null list also stops it, and types without a case show
		// nothing.
		if( lst == null || lst.Count > 1 )
		{
			return;
		}

		switch( _type )
		{
			case BuildingType.Bed:
				td.SetInfo( TutorialType.Bed );
				break;
			case BuildingType.BlackSmith:
				td.SetInfo( TutorialType.Blacksmith );
				break;
			case BuildingType.Dojo:
				td.SetInfo( TutorialType.Dojo );
				break;
			case BuildingType.Cave:
				td.SetInfo( TutorialType.Dungeon );
				break;
			case BuildingType.TrainingCenter:
				td.SetInfo( TutorialType.Lesson );
				break;
			case BuildingType.Mine:
				td.SetInfo( TutorialType.Mine );
				break;
			case BuildingType.Wood:
				td.SetInfo( TutorialType.Wood );
				break;
		}
	}
}
