/*
 * Runs one city building through construction, timed menu actions and sale. The server record
 * `Tbl` drives this, and `LoadBuilding` rebuilds visuals from its `buildingState`. Requests to the
 * server go through `Service.Execute` with `isConnecting` as a one-at-a-time guard, and their
 * result callbacks replace `Tbl` and update the scene. While an action runs, `Update` counts down
 * against server time and then swaps the timer for a notice. `TouchBuilding` routes each tap to
 * collect, sell, finish the action or open the building UI, depending on those flags. Subclasses
 * override the virtual hooks.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using uTools;

public class BuildingBase : MonoBehaviour
{
	protected const int acquisitionObjectMaxNum = 20;
	
	[HideInInspector]
	public BuildingCreator bc;
	/// <summary>
	/// Construction progress display for construction and sale countdowns; `OnEnable` links it back
	/// to this building.
	/// </summary>
	public ConstructionBuilding cb;
	[HideInInspector]
	public bool isConstruction = false;
	[HideInInspector]
	public bool finishConstruction = false;
	[HideInInspector]
	public Text buildingName = null;
	[HideInInspector]
	public GameObject smokePrefab;
	[HideInInspector]
	public BuildingUI bu;
	[HideInInspector]
	public GameObject timerArea = null;
	[HideInInspector]
	public BuildingCollider bCollider;
	
	[SerializeField]
	protected GameObject timerPosition;
	[SerializeField]
	protected GameObject timer;
	protected BuildingTimer bt = null;
	[SerializeField]
	protected GameObject noticePosition = null;
	[SerializeField]
	protected GameObject notice;
	
	private GameObject _complete;
	/// <summary>
	/// Loaded from Resources on first use and cached per instance.
	/// </summary>
	private GameObject complete
	{
		get
		{
			if (_complete == null)
			{
				_complete = Resources.Load<GameObject> ("Prefabs/City/CompleteNotice");
            }
			return _complete;
		}
	}

	/// <summary>
	/// The single notice shown over the building; while non-null, `Update` stops counting down and
	/// a tap finishes the action.
	/// </summary>
	protected GameObject uiNotice = null;

	[HideInInspector]
	public bool isAction = false;
	/// <summary>
	/// Server-time moment the current action ends; `buildTimeAll` is its total length in seconds,
	/// used for the timer's fill.
	/// </summary>
	public DateTime buildTime;
	protected float buildTimeAll;
	
	protected MstBuildingMenuDto bm;
	[HideInInspector]
	public MstBuildingDto mst;
	private TblBuildingDto tbl;
    /// <summary>
    /// Every assignment also stores the record in CityDataManager. Changing fields of the returned
    /// object, as `StartAction` does, goes only through the getter and skips that update.
    /// </summary>
    public TblBuildingDto Tbl
	{
		set 
		{ 
			tbl = value;
            CityDataManager.UpdateTblBuilding(tbl);
		}
		get
		{  
			return tbl;
		}
	}
    protected MonsterAnimation[] mas;
	protected float monsterScl = 1.25f;
	[SerializeField]
	private uTweenScale tweenScl;
	[HideInInspector]
	public CityCamera cc;
	[SerializeField]
	private Animation finishAnim = null;
	
	[SerializeField]
	private GameObject selectEffect = null;
	
	private AcquisitionObject _acquisitionObjectText;
	private AcquisitionObject acquisitionObjectText
	{
		get
		{
			if (_acquisitionObjectText == null)
			{
				GameObject text = Resources.Load<GameObject> ("Prefabs/City/AcquisitionObjectText");
				_acquisitionObjectText = text.GetComponent<AcquisitionObject>();
            }
			return _acquisitionObjectText;
		}
	}

	/// <summary>
	/// Blocks a second request while one is pending. Only the result callbacks clear it; the
	/// failure handlers just log.
	/// </summary>
	protected bool isConnecting = false;

	[SerializeField]
	protected AssetBundleAudioController assetBundleAudioControllerSt;
	[SerializeField]
	protected AssetBundleAudioController assetBundleAudioControllerFin;

    protected virtual void OnEnable()
	{
		if(cb != null)
		{
			cb.bb = this;
		}
	}
	
	//建物の建設終了を終了させる //Finishボタンは押下時にディレイを出したくないためこちらで
	public virtual void FinishConstructionFlag()
	{
        // The completion notice's button also calls `TouchBuilding`, so tapping either the
        // building or the notice collects.
        finishConstruction = true;
		bu.CompletionTutorial(9);
		uiNotice = Instantiate (complete);
        uiNotice.GetComponent<WorldToScreenCityObject> ().target = noticePosition.transform;
        uiNotice.GetComponent<WorldToScreenCityObject> ().cc = cc;
        // Takes the first `Button` found, inactive ones included.
        uiNotice.GetComponentsInChildren<Button> (true) [0].onClick.AddListener (TouchBuilding);
		uiNotice.transform.SetParent(timerArea.transform,false);
		uiNotice.SetActive(true);
	}
	
	public virtual void TouchBuilding()
	{
		//チュートリアル中の建物タッチ制限
		if(TutorialManagerBase.isTutorial)
		{
			//村と施設以外はタップ不能
			if (mst.type != (int)BuildingType.VILLAGE && mst.type != (int)BuildingType.FACILITY)
			{
				return;
			}
			//チュートリアル1
			if(TutorialManagerBase.tutorialId == 1)
			{
				//村があれば村と自宅、なければ寝床のみタップ可能
				if((mst.type == (int)BuildingType.VILLAGE && !TutorialManagerBase.IsTuttorialIdx(new int[]{10, 12, 14, 17}))
					|| (mst.type == (int)BuildingType.FACILITY && !TutorialManagerBase.IsTuttorialIdx(new int[]{27})))
				{
					return;
				}
			}
			//チュートリアル3
			else if(TutorialManagerBase.tutorialId == 3)
			{
				//寝床のみタップ可能
				if((mst.type == (int)BuildingType.FACILITY && !TutorialManagerBase.IsTuttorialIdx(new int[]{2}))
				|| mst.type == (int)BuildingType.VILLAGE)
				{
					return;
				}
			}
		}
		//建設が完了していて、ボタンを押せない場合
		if (finishConstruction)
		{
			// State 0 finishes construction through the server; state 3 completes a sale.
			if(Tbl.buildingState == 0)
			{
				CollectConstruction();
            }
			else if(Tbl.buildingState == 3)
			{
				Sale();
			}
		}
		//完了したコンテンツがある場合回収 //スキップ、建設中、釣りは押せない
		else if(isAction && uiNotice != null)
		{
			// Only reached once `Update` or `EndAction` has shown the action's finished notice.
			FinishAction ();
        }
		else
		{
            buildingName.text = mst.name;
            bu.TouchBuilding(this);
			if (tweenScl != null)
			{
				// Pops the building from 0.7 scale back to full size.
				tweenScl.transform.SetLocalScale(0.7f);
				tweenScl.from = tweenScl.transform.localScale;
				tweenScl.to = Vector3.one;
				tweenScl.RePlay();
			}
        }
    }
	
	public virtual void FinishConstruction()
    {
		if (cb != null)
        {
			cb.Finish();
        }
    }
	
	public virtual void CollectConstruction()
	{
		//通信中なら終了
		if(isConnecting)
		{
            return;
        }
		isConnecting = true;
		// Cleared before the request so further taps open the UI instead of sending it again.
		finishConstruction = false;
		Service.Execute<TblBuildingDto> (ServiceAuthor.Cytevel, Cytevel.FinishBuild, new int?[]{Tbl.id}, null, null, true, ResultFinishBuild, () => 
		{
			Debug.Log("Failure");
		});
	}
	
	private void ResultFinishBuild(TblBuildingDto _tbd)
	{
		isConnecting = false;
        // The record is stored before the `cb` check, so it is saved even without a construction
        // display.
        Tbl = _tbd;
        isConstruction = false;
		if (cb == null)
		{
			return;
        }
		cb.Destroy();
		cb.gameObject.SetActive(false);
		
		if(finishAnim != null)
		{
			finishAnim.gameObject.SetActive(true);
			finishAnim.Play("ConstructionEffect");
		}
		// Removes the completion notice created by `FinishConstructionFlag`.
		Destroy(uiNotice);
		uiNotice = null;
		SetSelect (false);
		bu.CompletionTutorial ();
		if(mst.level == 1)
		{
			//建設完了したのが最初の寝床か防衛施設であるなら
			bu.SetTutorialDialog((BuildingType)mst.type);
		}
		// 建設可能数チェック
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
		if(bc)
		{
			bc.FinishCreateBuilding ();	
		}
	}
	
	public void StartConstruction(MstBuildingDto _data)
	{
		//通信中なら終了
		if (isConnecting)
		{
			return;
		}
		// 建設可能数チェック
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
		isConnecting = true;
        // Set before the request so the callback times the countdown with the new level's
        // `buildTime`.
        mst = _data;
		if(bc)
		{
			bc.StartCreateBuilding ();	
		}
		Service.Execute<UserBuildingJo>(ServiceAuthor.Cytevel, Cytevel.LevelUpBuilding, new int?[]{Tbl.id}, null, null, ResultLevelUpBuilding, () => 
		{
			Debug.Log("Failure");
		});
    }
	
    private void ResultLevelUpBuilding(UserBuildingJo _bbr)
    {
        isConnecting = false;
        Tbl = _bbr.building;
		if(_bbr.item != null)
		{
			CityDataManager.UpdateTblItem(_bbr.item);
		}
        isConstruction = true;
        if (cb != null)
        {
            cb.gameObject.SetActive(true);
			// End time is the server start time plus `buildTime` seconds; for example, a 12:00:00
			// start with `buildTime` 600 ends at 12:10:00.
			cb.SetInfo(timerArea, _bbr.building.startDatetime.AddSeconds(mst.buildTime), mst.buildTime, cc);
        }
    }
	
	//建物情報からロードしてくる挙動を切り分け
	public virtual void LoadBuilding()
	{
		// States other than 0, 2 and 3 load nothing.
		if (Tbl.buildingState == 0)
		{
			LoadBuild();
		}
		else if(Tbl.buildingState == 2)
		{
			LoadAction();
		}
		else if(Tbl.buildingState == 3)
		{
			LoadSale();
		}
	}
	
	protected virtual void LoadBuild()
	{
		isConstruction = true;
		if (cb == null)
		{
			return;
        }
		cb.gameObject.SetActive(true);
		cb.SetInfo (timerArea, Tbl.startDatetime.AddSeconds(mst.buildTime), mst.buildTime, cc);
	}
	
	protected virtual void LoadAction()
	{
		bm = CityDataManager.GetMenuFromId(Tbl.buildingMenuId);
		isAction = true;
		// A timer is created only if none exists, so reloading does not stack timers.
		if (bt == null)
		{
			GameObject obj;
			obj = Instantiate (timer);
			bt = obj.GetComponent<BuildingTimer>();
			bt.transform.SetParent(timerArea.transform, false);
			bt.target = timerPosition.transform;
			bt.cc = cc;
        }
		buildTime = Tbl.startDatetime.AddSeconds(bm.time);
		buildTimeAll = bm.time;
		
		TblUnitDto[] tuds = CityDataManager.GetTblUnitDataByBuildingId (Tbl.id);
		// Monsters are created only when units are assigned and none are shown yet.
		if(tuds != null && tuds.Length > 0 && mas == null)
		{
			int[] tuidArray = new int[tuds.Length];
			for(int i=0,max=tuds.Length; i<max; ++i)
			{
				tuidArray[i] = tuds[i].id;
			}
			CreateMonsterPrefab(tuidArray);
        }
	}
	
	protected virtual void LoadSale()
	{
		isConstruction = true;
		if (cb == null)
		{
			return;
        }
		cb.gameObject.SetActive(true);
		// Same as `LoadBuild`, but the countdown uses `saleTime`.
		cb.SetInfo (timerArea, Tbl.startDatetime.AddSeconds(mst.saleTime), mst.saleTime, cc);
	}
	
	public void Sale()
	{
        //通信中なら終了
        if (isConnecting)
        {
            return;
        }
		// 売却期間短縮をチェック
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
        isConnecting = true;
        finishConstruction = false;
        Service.Execute<TblUserDtoMirror>(ServiceAuthor.Cytevel, Cytevel.FinishSaleBuilding, new int?[]{Tbl.id}, null, null, ResultFinishSaleBuilding, () => 
        {
            Debug.Log("Failure");
        });
	}
	
	public virtual void ResultFinishSaleBuilding(TblUserDtoMirror _tud)
	{
        isConnecting = false;
		// 売却期間短縮をチェック
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();
		// The creator is told before the object is destroyed; `Destroy` takes effect at the end of
		// the frame, so the rest of this method still runs.
		bc.SaleBuilding(this);
		buildingName.text = string.Empty;
		// Passing null clears the current UI selection.
		bu.TouchBuilding (null);
		if (uiNotice != null)
		{
			Destroy(uiNotice);
			uiNotice = null;
		}
		if (this.gameObject != null)
		{
			Destroy (this.gameObject);
		}
	}
	
	public virtual void SetMove(BuildingCollider _bc)
	{
		bCollider = _bc;
		bu.DeleteButtons();
		bc.SetMove(this);
	}
	
	public virtual void SelectMenu()
	{
	}
	
	public virtual void StartAction(MstBuildingMenuDto _bm)
	{
		bm = _bm;
		isAction = true;
		GameObject obj;
		obj = Instantiate (timer);
		
		bt = obj.GetComponent<BuildingTimer>();
		bt.transform.SetParent(timerArea.transform, false);
		bt.target = timerPosition.transform;
		bt.cc = cc;
		// The start is taken locally from server time, so the countdown begins without waiting for
		// a reply.
		buildTime = Service.ServerTime.AddSeconds(_bm.time);
		buildTimeAll = _bm.time;
		Tbl.startDatetime = Service.ServerTime;
		Tbl.buildingMenuId = _bm.id;
		if(assetBundleAudioControllerSt)
		{
			assetBundleAudioControllerSt.Play();
		}
	}
	public virtual void EndAction()
	{
		// Same swap from timer to notice that `Update` performs on expiry, without removing the
		// skip button or advancing the tutorial.
		Destroy (bt.gameObject);
		bt = null;
		
		uiNotice = Instantiate (notice);
		uiNotice.GetComponent<WorldToScreenCityObject> ().target = noticePosition.transform;
		uiNotice.GetComponent<WorldToScreenCityObject> ().cc = cc;
		uiNotice.transform.SetParent(timerArea.transform,false);
		uiNotice.SetActive(true);
	}
	
	public virtual void FinishAction()
	{
		// Cleared first so `Update` stops running this action.
		isAction = false;
		Destroy (uiNotice);
		uiNotice = null;
		
		DeleteMonsterPrefab();
		
		if(TutorialManagerBase.isTutorial)
		{
			bu.CompletionTutorial();
		}
		if(assetBundleAudioControllerFin)
		{
			assetBundleAudioControllerFin.Play();
		}
	}
	
	public virtual void ConfirmationWindowYesResult(int type)
	{
		//各種選択ウィンドウを開いた時にYesが選択されたらここが実行される
	}
	
	protected virtual void Update()
	{
		if (isAction)
		{
			// A counted-down action with a notice already showing needs no further timing.
			if (uiNotice == null)
			{
				DateTime nowTime = Service.ServerTime;
				if(buildTime <= nowTime)
				{
					Destroy (bt.gameObject);
					bt = null;
					
					uiNotice = Instantiate (notice);
					uiNotice.GetComponent<WorldToScreenCityObject> ().target = noticePosition.transform;
					uiNotice.GetComponent<WorldToScreenCityObject> ().cc = cc;
					uiNotice.transform.SetParent(timerArea.transform,false);
					uiNotice.SetActive(true);
					bu.DeleteSkipButton(this);
					bu.CompletionTutorial(16);
				}
				else
				{
					// For example, 90 seconds left of 300 calls `SetTime(90, 300)`.
					TimeSpan ts = buildTime - nowTime;
					bt.SetTime((float)ts.TotalSeconds,buildTimeAll);
				}
			}
			//アニメーション更新
			UpdateMonsterAnimation();
		}
	}
	
	public virtual void CreateMonsterPrefab(params int[] _tblUnitIds)
	{
        // No-op when monsters already exist, so repeated loads do not duplicate them.
        if (_tblUnitIds == null || _tblUnitIds.Length == 0 || mas != null)
        {
            return;
        }
        mas = new MonsterAnimation[_tblUnitIds.Length];

        for (int i = 0, max = _tblUnitIds.Length; i < max; ++i)
        {
            int tblUnitId = _tblUnitIds[i];
            TblUnitDto tud = CityDataManager.LoadTblUnitFromId(tblUnitId);
            MstUnitDto mud = CityDataManager.LoadMstUnitFromId(tud.unitId);
            MstUnitBaseDto mub = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
            // Prefab path is built from the unit base id; for example, id 5 loads
            // "Prefabs/Monster/Monster5".
            GameObject g = Instantiate(Resources.Load<GameObject>("Prefabs/Monster/Monster" + mub.id));;
            g.SetActive(true);
            g.transform.SetParent(transform, false);
            // Each monster is offset in z by 0.1: index 0 sits at -1.1 and index 2 at -1.3.
            g.transform.SetLocalPosition(0.0f, 0.0f, -1.1f - i * 0.1f);
			g.transform.SetLocalScale(monsterScl);
            mas[i] = g.AddComponent<MonsterAnimation>();

            // A pooled smoke effect appears at each monster's spot when it spawns.
            g = ObjectPool.instance.GetGameObject(smokePrefab);
        	g.transform.SetParent(transform, false);
        	g.transform.SetLocalPosition(0.0f,0.0f,-1.1f - i * 0.1f);
			g.transform.SetLocalScale(monsterScl);
        }
	}
	
	protected virtual void UpdateMonsterAnimation()
	{
		
	}
	
	protected virtual void DeleteMonsterPrefab()
	{
		if (mas == null)
		{
			return;
		}
		for (int i = 0, max = mas.Length; i < max; ++i)
		{
			// Smoke is placed where each monster stood before that monster is destroyed.
			GameObject g = ObjectPool.instance.GetGameObject(smokePrefab);
	    	g.transform.SetParent(mas[i].gameObject.transform.parent, false);
			g.transform.SetLocalPosition(mas[i].gameObject.transform.localPosition);
			g.transform.SetLocalScale(monsterScl);
			Destroy (mas[i].gameObject);
			mas[i] = null;
        }
		mas = null;
	}
	
	public virtual void ChangeObject()
	{
		//オブジェクト差し替え
	}

	public virtual void SetSelect(bool _select)
	{
		if (selectEffect != null)
		{
			selectEffect.SetActive (_select);
		}
	}

    /// <summary>
    /// Returns 1 − count × value × 0.01; for example, 2 units with an ability value of 10 give 1 −
    /// 0.2 = 0.8. With no units assigned, it returns 1.0.
    /// </summary>
    public double GetAbilityTimeDownRate(int mstAbilityId)
	{
		TblUnitDto[] tuds = CityDataManager.GetTblUnitDataByBuildingId (Tbl.id);
		MstAbilityDto abs = CityDataManager.LoadMstAbilityFromId(mstAbilityId);
		if(tuds == null || tuds.Length <= 0 )
		{
			return 1.0d;
		}
		double bs = CityDataManager.GetHaveAbilityCount (tuds, abs.id) * abs.value * 0.01d;
		return 1.0d - bs;
	}
	
	public void CreateMoveText(string text)
	{
		// Uses the cached text prefab as the pool key.
		GameObject go = acquisitionObjectText.gameObject;
		if (go == null)
		{
			return;
		}
		// Starts 70 screen units above the building's screen position and ends 50 higher.
		Vector3 pos = Camera.main.WorldToScreenPoint(this.gameObject.transform.position);
		Vector3 startPosition = pos + Vector3.up*70;
		Vector3 endPosition = startPosition + Vector3.up*50;
		GameObject acquisitionObject = ObjectPool.instance.GetGameObject(go);
		acquisitionObject.transform.SetParent(timerArea.transform, false);
		acquisitionObject.transform.SetLocalScale(1.0f);
		acquisitionObject.GetComponent<AcquisitionObject>().SetStart(text, startPosition, endPosition, 1.0f);
	}
}
