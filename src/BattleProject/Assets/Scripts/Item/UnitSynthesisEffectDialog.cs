/*
 * Plays a unit enhancement effect. SetInfo loads the matching item sprite, places the monster
 * prefab and element icon, and resets six effect arms spaced 60 degrees apart. OpenComplete sets
 * isEffect, after which Update animates. During the first second the arms grow and move out to
 * 150. From 1 to 3 seconds they spin faster and faster while moving back in. After 2.8 seconds a
 * cover fades in, the frame is shown, and the cover fades out, which clears isEffect. Close is
 * ignored while the effect runs, and CloseComplete destroys the placed monster.
 */
using UnityEngine;
using UnityEngine.UI;

//=============================================================================
// [概要]	 大分類 ： ダイアログ
//	中分類：強化演出
//	小分類：
// [機能]
//=============================================================================
public class UnitSynthesisEffectDialog : DialogPosition {

	[SerializeField] private Transform[] effects = null;
	[SerializeField] private Transform[] effectContents = null; 

	[SerializeField] private Image[] icon = null;
	[SerializeField] private GameObject frame= null;
	[SerializeField] private GameObject monsterContent = null;

	[SerializeField] private Image element = null;

 	[SerializeField] private uTools.uTweenAlpha cover = null;

	protected override float backAlpha {
		get { return 1; }
	}

	private float monsterScl
	{
		get{ return 0.88f; }
	}

	/// <summary>
	/// Six arms at i × 60 degrees cover the full circle, so changing this count changes the
	/// spacing.
	/// </summary>
	private int effectNum
	{
		get { return 6; }
	}
	/// <summary>
	/// Added to angleAdd per second, and angle grows by angleAdd each frame, so the spin speeds up.
	/// </summary>
	private float angleAddPower
	{
		get { return 15.0f; }
	}

	//----
	// エディター上での機能
	//----

	protected override void Reset()
	{
		base.Reset();
		//オブジェクトのセット
		effects = new Transform[effectNum];
		effectContents = new Transform[effectNum];
		for( int i = 0; i < effectNum; i ++ )
		{
			// Editor-time lookup by child path; arm i uses "EffectContent" followed by i + 1.
			effectContents[ i ] = gameObject.transform.FindDeep("EffectContent" + (i + 1), true).transform;
			effects[ i ] = gameObject.transform.FindDeep("EffectContent" + (i + 1) + "/Effect", true).transform;
		}

		icon = new Image[2];
		icon[ 0 ] = gameObject.transform.FindDeep("Effects/Icon", true).GetComponent<Image>();
		icon[ 1 ] = gameObject.transform.FindDeep("Dialog/Icon", true).GetComponent<Image>();

		frame = gameObject.transform.FindDeep("Dialog/Frame", true);

		monsterContent = gameObject.transform.FindDeep("Frame/MonsterContent", true);

		cover = gameObject.transform.FindDeep("Dialog/Cover", true).GetComponent<uTools.uTweenAlpha>();
	}

	public void SetInfo( TblUnitDto _tud )
	{
		MstUnitDto _mud = CityDataManager.LoadMstUnitFromId(_tud.unitId);
		MstUnitBaseDto _mubd = CityDataManager.LoadMstUnitBaseFromId(_mud.unitBaseId);
		// The item is looked up by its int fields with 3 and the unit id, and is used below
		// without a null check.
		MstItemDto _mid = CityDataManager.LoadMstItemFromInt(3, _tud.unitId );

		Sprite _sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + _mid.id, string.Empty);
		for( int i = 0, max = icon.Length; i < max; ++i )
		{
			icon[i].sprite = _sprite;
		}
		
		icon[ 1 ].gameObject.SetActive( true );
		frame.SetActive( false );

		GameObject _g = Resources.Load<GameObject>("Prefabs/Monster/Monster" + _mubd.id, string.Empty);
		// With no monster prefab the method returns before Open, so the dialog is not shown.
		if( _g == null )
		{
			return;
		}
		_g = Instantiate( _g );
		_g.name = "Monster" + _mubd.id.ToString();
		_g.transform.SetParent( monsterContent.transform , false);
		_g.transform.SetLocalPosition(Vector3.zero);
		_g.transform.SetLocalScale(monsterScl);
		_g.SetActive( true  );

		element.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + _mubd.element , string.Empty);

		for( int i = 0; i < effectNum; ++i )
		{
			effectContents[i].SetLocalEulerAnglesZ( i * 60.0f );
			effects[i].SetLocalScale( 0.0f );
		}

		// Clears the animation state so each run starts from zero.
		count = 0.0f;
		angle = 0.0f;
		angleAdd = 0.0f;
		cover.gameObject.SetActive( false );

		Open();
	}

	public override void Close()
	{
		// isEffect is set in OpenComplete and cleared when the final cover fade ends.
		if( isEffect )
		{
			return;
		}

		base.Close();

		if( TutorialManagerBase.isTutorial )
		{
			TutorialManagerCity1.SetIndex( TutorialManagerBase.tutorialIdx + 1 );
		}
	}

//エフェクト
	private float  count ;
	private float angle ;
	private float angleAdd ;
	private bool isEffect;

	protected override void OpenComplete()
	{
		isEffect = true;

		base.OpenComplete();
	}

	protected override void CloseComplete()
	{
		base.CloseComplete();

		// Destroys every child, which removes the monster instance created in SetInfo.
		for( int i = ( monsterContent.transform.childCount - 1 ); i >= 0; --i )
		{
			Destroy( monsterContent.transform.GetChild( i ).gameObject );
		}

	}

	private void Update()
	{
		if( !isEffect )
		{
			return;
		}

	 	count += Time.deltaTime;

		// Phase one: scale goes 0 to 1 and height 0 to 150 with OutQuad over the first second.
		if( count <= 1 )
		{
			for( int i = 0; i < effectNum; ++i )
			{
				effects[i].SetLocalScale( Ease.OutQuad( 0 , 1.0f , count ) );
				effects[i].SetLocalPositionY( Ease.OutQuad( 0 , 150.0f , count ) );
			}

		}
		else if( 1 < count && count < 3 )
		{
			if( icon[1].gameObject.activeSelf )
			{
				icon[1].gameObject.SetActive( false );
			}
			
			// At 60 fps angleAdd grows by 0.25 each frame.
			angleAdd += angleAddPower * Time.deltaTime;
			angle += angleAdd;
			for( int i = 0; i < effectNum; ++i )
			{
				effectContents[i].SetLocalEulerAnglesZ( i * 60.0f + angle );
				effects[i].SetLocalPositionY( Ease.Linear( 150.0f , 0 , (count - 1 ) / 2 ) );
			}
		}

		// Starts once, because the cover stays active until the second fade ends; it overlaps the
		// final 0.2 seconds of the spin.
		if( count > 2.8f && !cover.gameObject.activeSelf )
		{
			cover.from = 0;
			cover.to = 1;
			// The fade-in listener shows the frame and swaps in a fade-out whose listener hides
			// the cover and ends the effect.
			cover.onFinished.RemoveAllListeners();
			cover.onFinished.AddListener( () =>
			{
				frame.SetActive( true );
				cover.from = 1;
				cover.to = 0;
				cover.onFinished.RemoveAllListeners();
				cover.onFinished.AddListener( () =>
				{
					cover.gameObject.SetActive( false );
					isEffect = false;
				});
				cover.RePlay( uTools.PlayDirection.Forward );
			});

			cover.gameObject.SetActive( true );
			cover.RePlay( uTools.PlayDirection.Forward );
		}


	}
}
