/*
 * Places, moves, sells and tracks the buildings of a city view on a staggered grid. Init loads the
 * saved buildings into groupBuildings and buildingList. CreateBuilding puts a new prefab on
 * movingPad, and SetMove moves an existing building onto it. While the pad is shown and isBuild is
 * set, Update runs TouchMove, which snaps the pad to the grid during a drag and enables OK only
 * when the pending building's collider reports no collision. OK either sends a moved building's
 * position, or buys a new building and then sends its position; each reply reparents the building,
 * updates CityDataManager and re-sorts draw order by Y.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 建設及び移動
/// </summary>
public class BuildingCreator : MonoBehaviour {
	/// <summary>
	/// Every building loaded by LoadUserBuilding or placed by SetBuildingPosition; all the type
	/// queries filter this list, and SaleBuilding removes from it.
	/// </summary>
	private List<BuildingBase> buildingList = new List<BuildingBase>();

	[SerializeField]
	private GameObject scope;
	[SerializeField]
	private GameObject city;
	[SerializeField]
	private GameObject groupBuildings;

	[SerializeField]
	private GameObject movingPad;
    [SerializeField]
    private GameObject gridObject;

    /// <summary>
    /// Instance being placed by CreateBuilding; while it is non-null a further CreateBuilding call
    /// does nothing, and it is cleared after placement or Cancel.
    /// </summary>
    private GameObject selectBuilding;

    /// <summary>
    /// Set by SetPivotCorrection; when true the pad sits half a cell (130 units) right of the
    /// snapped X.
    /// </summary>
    private bool pivotCorrection;
    /// <summary>
    /// True while a drag is in progress; TouchMove only repositions the pad while it is set, and
    /// every pointer release clears it.
    /// </summary>
    private bool isMoving;
    public bool isMoveBuilding = false;

	/// <summary>
	/// One grid cell is 260 by 153; integer halves are 130 and 76, used for the staggered columns
	/// in TouchMove.
	/// </summary>
	private int gridx{ get {return 260;}}//グリッドの大きさ
	private int gridy{ get {return 153;}}//グリッドの大きさ

	[SerializeField]
	public GameObject	timerArea;

	[SerializeField]
	private GameObject createButtons;
	[SerializeField]
	private CityCamera cc;

	[SerializeField]
	private Button okButton;
    [SerializeField]
    private Button DialogButton;
	[SerializeField]
	private Text buildingName;

	[SerializeField]
	private GameObject smokePrefab;
	[SerializeField]
	private BuildingUI bm;

	//音
	[SerializeField]
	private AssetBundleAudioController	assetBundleAudioControllerSt;
	[SerializeField]
	private AssetBundleAudioController	assetBundleAudioControllerFin;
	[SerializeField]
	private AssetBundleAudioController	assetBundleAudioControllerSale;

	/// <summary>
	/// Existing building being relocated by SetMove; while non-null, OK, Cancel and the collision
	/// checks act on it instead of selectBuilding.
	/// </summary>
	[HideInInspector]
	public BuildingBase moveBuilding;
	private MstBuildingDto createBuilding;
	/// <summary>
	/// Local position before SetMove, restored by Cancel.
	/// </summary>
	private Vector3 posOld;

    /// <summary>
    /// Gates both Update's dragging and OK; set when a session starts and cleared once OK sends its
    /// request or Cancel runs, so repeated OK presses during a request do nothing.
    /// </summary>
    private bool isBuild;

    /// <summary>
    /// Purchase reply kept between ResultBuyBuilding and SetBuildingPosition, then cleared.
    /// </summary>
    private UserBuildingJo bbr;

	/// <summary>
	/// PlayerPrefs key prefix; SetBuildingPosition appends the building type name and stores 0.
	/// </summary>
	private const string Key			= "BuildingIcon.NoticeStatus.Key.";

    int	buildingZ
	{
		get {return 0;}
	}

	int	padZ
	{
		get {return 0;}
	}

	int	grassZ
	{
		get {return 0;}
	}

	//-----------------------------------
	// public method
	//-----------------------------------
	public void Init(TblBuilding _ub){
		LoadUserBuilding(_ub);
	}

    void Update() {
        if(movingPad.activeSelf&&isBuild){
            TouchMove();
		}
	}


	//エレメンタルバトルから街に戻る際の建設イベント
	public void CreateBuilding(MstBuildingDto _data) {
		// Only one new building at a time.
		if (selectBuilding != null) {
			return;
		}
		createBuilding = _data;
		
		SetPivotCorrection(_data.type);
		// Category 2 prefabs are chosen per image level, so type 5 with imageLevel 2 loads
		// "Prefabs/Building/Building_5_2"; other categories load by type only.
		if (_data.category == 2) {
			selectBuilding = MonoBehaviour.Instantiate(
				Resources.Load<GameObject>("Prefabs/Building/Building_" + _data.type.ToString() + "_" + _data.imageLevel.ToString(), string.Empty));
		} else {
			selectBuilding = MonoBehaviour.Instantiate(
				Resources.Load<GameObject>("Prefabs/Building/Building_" + _data.type.ToString(), string.Empty));
		}

		if(TutorialManagerBase.isTutorial){
			//画面をガッチリ移動させる
			cc.gameObject.transform.SetLocalPosition(-10.0f, 55.0f);
		}


		Vector2 localPoint;
		// Projects the scope's world position into groupBuildings' local space, so the new
		// building starts under the scope.
		RectTransformUtility.ScreenPointToLocalPointInRectangle
		(groupBuildings.GetComponent<RectTransform>(), Camera.main.WorldToScreenPoint(scope.transform.position), Camera.main, out localPoint);
		// Snaps down to a multiple of gridx, then adds the city's offset modulo gridx to line up
		// with the city grid: x 700 with city x 100 gives 700 - 180 + 100 = 620. C# % keeps the
		// dividend's sign, so negative values snap toward zero.
		float pox = (int)localPoint.x - (int)localPoint.x % gridx + city.transform.localPosition.x % gridx;
		float poy = (int)localPoint.y - (int)localPoint.y % gridy + city.transform.localPosition.y % gridy;

		movingPad.SetActive(true);

        isBuild = true;

		if(pivotCorrection){
			movingPad.transform.localPosition = new Vector3(pox + gridx / 2, poy, padZ);
		}else{
			movingPad.transform.localPosition = new Vector3(pox, poy, padZ);
		}

		// The building becomes a child of the pad at its origin, so moving the pad moves the
		// building.
		selectBuilding.transform.SetParent(movingPad.transform);
		selectBuilding.transform.SetLocalScale(1.0f);
		selectBuilding.transform.SetLocalPosition(Vector3.zero);
		selectBuilding.SetActive(true);
		selectBuilding.GetComponentInChildren<BuildingBase>().SetSelect(true);
		selectBuilding.GetComponentInChildren<BuildingCollider>().SetKinematic(false);

		createButtons.SetActive(true);
		DialogButton.interactable = false;
        isMoveBuilding = true;
        gridObject.SetActive(true);

		// OK starts enabled only if the pending building's collider reports no collision.
		if(moveBuilding!=null){
			okButton.interactable = !moveBuilding.bCollider.inCollision;
		}else{
			okButton.interactable = !selectBuilding.GetComponentInChildren<BuildingCollider>().inCollision;
		}

		// Paired with CityCamera.Active(this) in OK, Cancel and the pointer release in TouchMove.
		CityCamera.Invalid(this);

	}

	private void SetPivotCorrection(int _type){
		// Reset first so a previous building's value does not carry over; only the listed type ids
		// get the half-cell offset.
		pivotCorrection = false;

		switch (_type) {
		case (int)BuildingType.TreasureHouse://宝庫
		case (int)BuildingType.Bed:
		case 3:
		case (int)BuildingType.TrainingCenter://トレーニングセンター
		case 11:
		case 13:
		case 15:
		case 16:
		case 18:
		case 19:
		case 20:
		case 22:
		case 23:
		case 24:
		case 25:
		case 28:
		case 29:
		case 30:
		case 35:
		case 36:
		case 37:
		case 39:
		case 41:
		case 42:
			pivotCorrection = true;
			break;
		}
	}

	//OKボタン
    public void OK() {
        // OK has two branches: a move sends the pad position directly, while a new building goes
        // through PlaceObject, which buys and then positions it.
        if(isBuild==false){
            return;
        }
		CityCamera.Active(this);

		if(moveBuilding!=null){

			// A colliding move returns without a request, keeping the session open.
			if(moveBuilding.bCollider.inCollision){
				return;
			}

			moveBuilding.SetSelect(false);
			buildingName.text = string.Empty;
			createButtons.SetActive(false);

			LoadingServiceCanvas.Create();

            // Cleared before the request, so further drags and OK presses stop while the server
            // call runs; the reply goes to ResultUpdatePosition.
            isBuild = false;

			//通信して場所を変更する
			Service.Execute<TblBuildingDto>(ServiceAuthor.Cytevel, Cytevel.UpdateBuildingPosition, new int?[]{ moveBuilding.Tbl.id },null
				, new double?[]{movingPad.transform.localPosition.x, movingPad.transform.localPosition.y }
				, true, (TblBuildingDto t) =>{
					ResultUpdatePosition(t);	
				}, () =>{
					Debug.Log("Failure");
				});
		}else{

			if(selectBuilding==null){
				return;
			}

			// The start sound plays before the collision test, so a colliding press plays it but
			// places nothing.
			StartCreateBuilding();

			if(selectBuilding.GetComponentInChildren<BuildingCollider >().inCollision==false){
				PlaceObject();
			}

		}
	}

	/// <summary>
	/// Applies the position returned by the server rather than the pad position, then clears the
	/// move session and restores the dialog button.
	/// </summary>
	private void ResultUpdatePosition(TblBuildingDto _tbd){
		isMoveBuilding = false;

		moveBuilding.bCollider.ResetCollision();
		moveBuilding.transform.SetParent(groupBuildings.transform,true);
		moveBuilding.transform.SetLocalPosition(_tbd.positionX,_tbd.positionY,0);

		moveBuilding = null;

		selectBuilding=null;
		movingPad.SetActive(false);

		createButtons.SetActive(false);
		DialogButton.interactable = true;

		CityDataManager.UpdateTblBuilding (_tbd);

        gridObject.SetActive(false);

        SortByPositionY();

	}

	/// <summary>
	/// Sorts groupBuildings' children by descending world Y and reassigns sibling indices; UGUI
	/// draws later siblings on top, so lower buildings cover higher ones. Y values 300, 100, 200
	/// end in the order 300, 200, 100.
	/// </summary>
	public void SortByPositionY() {
		List<RectTransform> buildingObjects = new List<RectTransform>();
		for(int i=0, max=groupBuildings.transform.childCount; i < max; i++) {
			buildingObjects.Add(groupBuildings.transform.GetChild(i).GetComponent<RectTransform>());
		}

		buildingObjects.Sort((a, b) => {
			return -a.position.y.CompareTo(b.position.y);
		});

		int siblingIndex = 0;
		foreach(var obj in buildingObjects) {
			obj.SetSiblingIndex(siblingIndex++);
		}
	}

	//選択している部分に物を置く
	public void PlaceObject()
	{
        // First of two requests: BuyBuilding here, then UpdateBuildingPosition in
        // ResultBuyBuilding.
        isBuild = false;

		buildingName.text = string.Empty;
		createButtons.SetActive(false);

		LoadingServiceCanvas.Create();
		Service.Execute<UserBuildingJo>(ServiceAuthor.Cytevel, Cytevel.BuyBuilding, new int?[]{ createBuilding.id } ,null,null, true, (UserBuildingJo _bbr)=>{
			ResultBuyBuilding(_bbr);
		},()=>{
			Debug.Log("Failure");
		});

	}

	/// <summary>
	/// The pad position is read when the purchase reply arrives; isBuild is already false by then,
	/// so dragging has stopped.
	/// </summary>
	private void ResultBuyBuilding(UserBuildingJo _bbr) {
        bbr = _bbr;
		//当たり判定がなければ置く
		Service.Execute<TblBuildingDto>(ServiceAuthor.Cytevel, Cytevel.UpdateBuildingPosition
			, new int?[]{ bbr.building.id }
			,null
			, new double?[]{movingPad.transform.localPosition.x, movingPad.transform.localPosition.y }
			, true, (TblBuildingDto t) =>{
				SetBuildingPosition(t);	
			}, () =>{
				Debug.Log("Failure");
			});
	}

	private void SetBuildingPosition(TblBuildingDto _tbd){
		// Hands the new BuildingBase the same shared references LoadUserBuilding gives loaded
		// buildings; category 2 buildings start without construction, all others with it.
		MstBuildingDto mst2 = CityDataManager.LoadMstBuildingFromId (createBuilding.id);

		selectBuilding.transform.position = new Vector3(selectBuilding.transform.position.x,selectBuilding.transform.position.y,selectBuilding.transform.position.z + 5);
		selectBuilding.transform.SetLocalPositionZ(0);
		// For a Smithy this writes 0 under "BuildingIcon.NoticeStatus.Key.Smithy".
		PlayerPrefs.SetInt(Key + ((BuildingType)mst2.type).ToString(), 0);

		selectBuilding.GetComponentInChildren<BuildingCollider>().ResetCollision();
		BuildingBase bb = selectBuilding.GetComponentInChildren<BuildingBase>();
		bb.mst = mst2;
		bb.Tbl = bbr.building;
		bb.buildingName = buildingName;
		bb.smokePrefab = smokePrefab;
		bb.bu = bm;
		bb.timerArea = timerArea;
		bb.bc = this;
		bb.cc = cc;
		bb.isConstruction = (createBuilding.category == 2) ? false : true;
		
		bb.LoadBuilding();
		bb.SetSelect(false);
		buildingList.Add(bb);

		// SetParent keeps the world position, so local Z is reset to 0 again after reparenting.
		selectBuilding.transform.SetParent(groupBuildings.transform,true);
		selectBuilding.transform.SetLocalPositionZ(0);

		selectBuilding=null;
		movingPad.SetActive(false);

		createButtons.SetActive(false);
		DialogButton.interactable = true;
        isMoveBuilding = false;
        bbr = null;
        gridObject.SetActive(false);

        SortByPositionY();

		CityDataManager.UpdateTblBuilding (_tbd);
		// In the tutorial a successful placement advances it one step.
		if(TutorialManagerBase.isTutorial){
			TutorialManagerCity1.SetIndex (TutorialManagerBase.tutorialIdx+1);
		}
	}

	//建物の読み込み
	private void LoadUserBuilding(TblBuilding _ub){
		// Sorts the saved records with TblBuildingDto.Compare before creating them; the final
		// SortByPositionY then sets the draw order.
		_ub.list.Sort (TblBuildingDto.Compare);
		for (int n = 0; n < _ub.list.Count; n++) {
			MstBuildingDto mst2 = CityDataManager.LoadMstBuildingFromId (_ub.list [n].buildingId);

			GameObject go = null;

			try{
				string path = string.Empty;
				if (mst2.category == 2) {
					path = "Prefabs/Building/Building_" + mst2.type.ToString() + "_" + mst2.imageLevel.ToString();
				} else {
					path = "Prefabs/Building/Building_" + mst2.type.ToString();
				}
		
				GameObject obj = Resources.Load<GameObject>(path, string.Empty);
				go = MonoBehaviour.Instantiate(obj);
			}catch(Exception e){
				Debug.Log("WWWWWWWWWWWW e.Message : " + e.Message);
			}
			go.transform.SetParent(groupBuildings.transform);
			go.transform.SetLocalPosition(_ub.list [n].positionX, _ub.list [n].positionY,0);
			go.transform.SetLocalScale(1);

			// Takes the first collider and BuildingBase found, inactive children included.
			go.GetComponentsInChildren<BuildingCollider>(true) [0].ResetCollision();
			BuildingBase bb = go.GetComponentsInChildren<BuildingBase>(true) [0];
			bb.mst = mst2;
			bb.Tbl = _ub.list [n];
			bb.buildingName = buildingName;
			bb.smokePrefab = smokePrefab;
			bb.bu = bm;
			bb.timerArea = timerArea;
			bb.bc = this;
			bb.cc = cc;
			// Loaded buildings are never marked as under construction here, whatever their
			// category.
			bb.isConstruction = false;

			go.SetActive(true);

			bb.LoadBuilding();

			buildingList.Add(bb);
		}

        SortByPositionY();
	}

    /// <summary>
    /// Handles press, hold and release separately in the same frame, so a press that starts a drag
    /// also repositions the pad at once.
    /// </summary>
    private void TouchMove() {

        // A press over UI is ignored; a drag starts only when the ray hits the "Grass" layer on an
        // object whose BuildingCollider has isMoving set.
        if(Input.GetMouseButtonDown(0)&&!IsUGUIHit(Input.mousePosition)){
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.layer == LayerMask.NameToLayer("Grass")) {
                BuildingCollider bc = hit.collider.gameObject.GetComponentInChildren<BuildingCollider>();
                if(bc!=null&&bc.isMoving){
                    isMoving = true;

                    CityCamera.Invalid(this);
                }
            }

        }

		if (Input.GetMouseButton(0)&&isMoving)
		{
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle
            (groupBuildings.GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out localPoint);
            // X snaps to half cells of 130, and odd half-columns shift Y by 76. With the city at
            // the origin, point (400, 200) gives pox 390, column 3 (odd), poy 153 + 76 = 229. The
            // parity uses pox before the city X offset is added.
            float pox = (int)localPoint.x - (int)localPoint.x % (gridx / 2);
            float poy = 0;
            if (((int)pox / (gridx / 2)) % 2 == 0) {
                poy = (int)localPoint.y - (int)localPoint.y % gridy + city.transform.localPosition.y % gridy;
            } else {
                poy = (int)localPoint.y - (int)localPoint.y % gridy + gridy / 2 + city.transform.localPosition.y % gridy;
            }
            pox += city.transform.localPosition.x % gridx;

            if (pivotCorrection) {
                movingPad.transform.SetLocalPosition(pox + gridx / 2, poy, padZ);
            } else {
                movingPad.transform.SetLocalPosition(pox, poy, padZ);
            }

            // OK is re-evaluated every frame of the drag, because the collider state changes as
            // the pad moves.
            if (moveBuilding != null) {
                okButton.interactable = !moveBuilding.bCollider.inCollision;
            } else {
                okButton.interactable = !selectBuilding.GetComponentInChildren<BuildingCollider>().inCollision;
            }
		}

		// Every release clears isMoving and re-enables the camera, even when no drag began.
		if (Input.GetMouseButtonUp(0)) {
			if(moveBuilding!=null){
				okButton.interactable = !moveBuilding.bCollider.inCollision;
			}else{
				okButton.interactable = !selectBuilding.GetComponentInChildren<BuildingCollider>().inCollision;
			}
            isMoving = false;

			CityCamera.Active(this);
		}
	}
	//グリッドを移動させる
	private void Move(int i) {
		// Steps the pad by half a cell diagonally (cases 0 to 3) or a full cell straight (4 to 7),
		// in world coordinates.
		float plusx = (gridx / 2f);
		float plusy = (gridy / 2f);
		switch (i) {
		case 0:
			movingPad.transform.position += new Vector3(-plusx, plusy, 0);
			break;
		case 1:
			movingPad.transform.position += new Vector3(plusx, plusy, 0);
			break;
		case 2:
			movingPad.transform.position += new Vector3(plusx, -plusy, 0);
			break;
		case 3:
			movingPad.transform.position += new Vector3(-plusx, -plusy, 0);
			break;
		case 4:
			movingPad.transform.position += new Vector3(0, plusy * 2, 0);
			break;
		case 5:
			movingPad.transform.position += new Vector3(0, -plusy * 2, 0);
			break;
		case 6:
			movingPad.transform.position += new Vector3(plusx * 2, 0, 0);
			break;
		case 7:
			movingPad.transform.position += new Vector3(-plusx * 2, 0, 0);
			break;
		}
	}

	public void SetMove(BuildingBase _bb){
		// Only one move at a time.
		if(moveBuilding!=null){
			return;
		}
        // isMoving is set here, so the drag continues without the press hit test in TouchMove.
        isMoving = true;
		moveBuilding = _bb;
		posOld=moveBuilding.transform.localPosition;
		movingPad.transform.localPosition = moveBuilding.transform.localPosition;
		// Reparenting keeps the world position, so the building stays where it was, now on the
		// pad.
		moveBuilding.transform.SetParent(movingPad.transform,true);
		moveBuilding.transform.SetLocalPositionZ(0);
		movingPad.SetActive(true);
        isBuild = true;

		createButtons.SetActive(true);
		DialogButton.interactable = false;
		isMoveBuilding = true;

		moveBuilding.SetSelect(true);

		// Set after the pad is placed, so the half-cell offset affects only later drags.
		SetPivotCorrection(_bb.mst.type);

        gridObject.SetActive(true);

        CityCamera.Invalid(this);

		if(moveBuilding!=null){
			okButton.interactable = !moveBuilding.bCollider.inCollision;
		}else{
			okButton.interactable = !selectBuilding.GetComponentInChildren<BuildingCollider>().inCollision;
		}
    }

	//キャンセルボタン
	public void Cancel()
	{
		// Cancel is ignored during the tutorial.
		if(TutorialManagerBase.isTutorial){
			return;
		}
		isBuild = false;
		CityCamera.Active(this);

        gridObject.SetActive(false);
		buildingName.text = string.Empty;

		// A moved building goes back to posOld; a new building's instance is destroyed instead.
		if (moveBuilding!=null) {
			moveBuilding.bCollider.ResetCollision();
			moveBuilding.transform.SetParent(groupBuildings.transform,true);
			moveBuilding.transform.localPosition = posOld;
			moveBuilding.SetSelect(false);
			
			moveBuilding = null;

			selectBuilding=null;
			movingPad.SetActive(false);
			createButtons.SetActive(false);
			DialogButton.interactable = true;
			isMoveBuilding = false;

            SortByPositionY();

		} else {
			if(selectBuilding==null){
				return;
			}
			DestroyObject(selectBuilding);
			selectBuilding=null;
			movingPad.SetActive(false);
			createButtons.SetActive(false);
			DialogButton.interactable = true;
			isMoveBuilding = false;

            SortByPositionY();
        }
	}

	public void SaleBuilding(BuildingBase _bb){
		// Deleted from CityDataManager first. _bb is still in buildingList during the type
		// lookups, so for an ExtensionLv3 or ExtensionLv4 sale the list is never empty and [0] may
		// be _bb itself.
		CityDataManager.DeleteTblBuilding (_bb.Tbl);
		
		//エクステンション2削除時に工房にも反映する
		if(_bb.mst.type==(int)BuildingType.ExtensionLv3){
			(LoadBuildingFromType(BuildingType.ExtensionLv3))[0].ChangeObject();
		}

		//エクステンション3削除時に工房にも反映する
		if(_bb.mst.type==(int)BuildingType.ExtensionLv4){
			(LoadBuildingFromType(BuildingType.ExtensionLv4))[0].ChangeObject();
		}

		// _bb must be in buildingList; IndexOf returns -1 otherwise and RemoveAt throws.
		buildingList.RemoveAt (buildingList.IndexOf (_bb));

		//売却音を鳴らす
		SaleBuilding ();
	}

	//訓練場ビルの取得（売却対策）
	//訓練と能力値強化をすると壁貫き中スロット外のバグが生じるため、売却出来ないように設定
	public List<BuildingBase> LoadLessonBuilding (){
		// Filters TrainingCenter, the same as LoadTrainingCenterBuilding.
		List<BuildingBase> bs = new List<BuildingBase>();
		for(int i=0; i<buildingList.Count; i++) {
			if (buildingList [i].mst.type == (int)BuildingType.TrainingCenter) {
				bs.Add (buildingList [i]);
			}
		}

		return bs;
	}


	/// <summary>
	/// Buildings under construction sort first, then by ascending mst.level; all other pairs
	/// compare equal.
	/// </summary>
	public static int CompareBuilding(BuildingBase a, BuildingBase b){
		//工事中は一番下に表示
		if((a.Tbl.buildingState == (int)BuildingStatus.Construction)&&(b.Tbl.buildingState != (int)BuildingStatus.Construction)) {
			return -1;
		} else if ((a.Tbl.buildingState != (int)BuildingStatus.Construction)&&(b.Tbl.buildingState == (int)BuildingStatus.Construction)) {
			return 1;
		} else {
			if(a.mst.level < b.mst.level){
				return -1;
			}else if(a.mst.level > b.mst.level){
				return 1;
			}
		}
		return 0;
	}


	//修練所ビルの取得（売却対策）
	//訓練を一回でもしていたら売却出来ないのでその対策
	public List<BuildingBase> LoadDojoBuilding (){
		List<BuildingBase> bs = new List<BuildingBase>();
		for(int i=0; i<buildingList.Count; i++) {
			if (buildingList [i].mst.type == (int)BuildingType.Dojo) {
				bs.Add (buildingList [i]);
			}
		}

		return bs;
	}

	//鍛冶屋ビルの取得
	public List<BuildingBase> LoadBlackSmithBuilding (){
		List<BuildingBase> bs = new List<BuildingBase>();
		for(int i=0; i<buildingList.Count; i++) {
			if (buildingList [i].mst.type == (int)BuildingType.Smithy) {
				bs.Add (buildingList [i]);
			}
		}
		
		// Sorted with buildings under construction first, then higher levels first.
		bs.Sort (CompareBuildingBlackSmith);

		return bs;
	}

	//訓練場ビルの取得
	public List<BuildingBase> LoadTrainingCenterBuilding (){
		List<BuildingBase> bs = new List<BuildingBase>();
		for(int i=0; i<buildingList.Count; i++) {
			if (buildingList [i].mst.type == (int)BuildingType.TrainingCenter) {
				bs.Add (buildingList [i]);
			}
		}
		return bs;
	}

	/// <summary>
	/// Like CompareBuilding but by descending level: levels 2 and 5 with neither under construction
	/// give 5, then 2.
	/// </summary>
	public static int CompareBuildingBlackSmith(BuildingBase a, BuildingBase b){
		//工事中は一番下に表示
		if((a.Tbl.buildingState == (int)BuildingStatus.Construction)&&(b.Tbl.buildingState != (int)BuildingStatus.Construction)) {
			return -1;
		} else if ((a.Tbl.buildingState != (int)BuildingStatus.Construction)&&(b.Tbl.buildingState == (int)BuildingStatus.Construction)) {
			return 1;
		} else {
			if(a.mst.level > b.mst.level){
				return -1;
			}else if(a.mst.level < b.mst.level){
				return 1;
			}
		}
		return 0;
	}


	//建物読み込み
	public List<BuildingBase> LoadBuilding (){
		// Returns the live list, so changes by callers affect this creator.
		return buildingList;
	}

	//特定の建物読み込み
	public List<BuildingBase> LoadBuildingFromType (BuildingType _type){
		return LoadBuildingFromType((int)_type);
	}

	//特定の建物読み込み
	public List<BuildingBase> LoadBuildingFromType (int _type){
		// Builds a new list on each call; an unknown type gives an empty list.
		List<BuildingBase> bs = new List<BuildingBase>();
		for(int i =0;i<buildingList.Count;i++){
			if(buildingList[i].mst.type==_type){
				bs.Add(buildingList[i]);
			}
		}
		return bs;
	}

	//特定の建物があるか
	//売却チェック用
	public bool ExistsBuildingFromType(int _type){
		for(int i =0;i<buildingList.Count;i++){
			if(buildingList[i].mst.type==_type){
				return true;
			}
		}
		return false;

	}

	//UGUIでヒットしているオブジェクトがあればtrue
    private bool IsUGUIHit(Vector3 _scrPos)
    {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = _scrPos;

        List<RaycastResult> result = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointer, result);

        // Needs more than one UI hit; a single hit counts as no hit.
        return (result.Count > 1);
    }


	//設置完了時チュートリアルの場合検索一へ遷移する
	public void CompletionBuilding(){
		// Only advances the tutorial step; outside the tutorial it does nothing.
		if(TutorialManagerBase.isTutorial){
			TutorialManagerCity1.SetIndex (TutorialManagerBase.tutorialIdx+1);
		}
	}

	//建設開始
	public void StartCreateBuilding(){
		// An unassigned or destroyed Unity object tests false, so each sound is skipped when its
		// controller is missing.
		if (assetBundleAudioControllerSt) {
			assetBundleAudioControllerSt.Play ();
		}
	}

	//建設終了
	public void FinishCreateBuilding(){
		if(assetBundleAudioControllerFin){
			assetBundleAudioControllerFin.Play();
		}
	}

	//売却
	public void SaleBuilding(){
		if (assetBundleAudioControllerSale) {

			assetBundleAudioControllerSale.Play();
		}
	}
}
