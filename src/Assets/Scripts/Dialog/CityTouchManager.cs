/*
 * Handles mouse or touch input on the city view: it selects buildings, puts a building into move
 * mode, and opens the arena, shard shop and Hor dialogs. Update splits each gesture into press,
 * hold and release branches. These share the building pressed, the layer hit at press, a timer, a
 * drag distance and flags. A drag cancels the gesture, and a long hold starts a move.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CityTouchManager : MonoBehaviour
{
	[SerializeField]
	private BuildingUI bu;
	[SerializeField]
	private AssetBundleAudioController assetBundleAudioController_Object;
	[SerializeField]
	private AssetBundleAudioController assetBundleAudioController_Comfort;
	private GameObject building;
	private float count;
	/// <summary>
	/// Holds the layer of the non-grass object hit at press, or -1 when there is none. Release
	/// opens a dialog only when it hits this same layer.
	/// </summary>
	int layer = -1;
	private bool isStop;
	private Vector2 posOld;
	private float length;
	private bool isMove;
	private float moveCount;
	private bool canMove;
	void Start ()
	{
	}
	
	void Update ()
	{
		// The timer only runs while a building is selected. With none selected, count stays 0 and
		// any release counts as a quick tap.
		if (building != null)
		{
			count += Time.deltaTime;
		}
		if (!bc.isMoveBuilding && Input.GetMouseButtonDown (0))
		{
			count = 0;
			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition );
			Vector2 tempPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			posOld = tempPos;
			length = 0;
			isStop = false;
			if (Physics.Raycast (ray.origin,ray.direction, out hit, 
			                     Mathf.Infinity))
			{
				if (hit.collider.gameObject.layer == LayerMask.NameToLayer ("Grass"))
				{
					BuildingCollider bc = hit.collider.gameObject.GetComponentInChildren<BuildingCollider>();
					// canMove is true only when the press lands on the building already selected
					// by an earlier tap, so a building must be selected before a hold can move it.
					canMove = building == hit.collider.gameObject;
					if (bc != null && !bc.isMoving && !IsUGUIHit(Input.mousePosition))
					{
						moveCount = 0;
						building = hit.collider.gameObject;
					}
				}
				else if (!IsUGUIHit(Input.mousePosition))
				{
					layer = hit.collider.gameObject.layer;
				}
			}
		}
		else if (!isStop && !isMove && bc.moveBuilding == null && Input.GetMouseButton (0))
		{
			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition );
			Vector2 tempPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// posOld is not updated during the hold, so each frame adds the distance from the
			// press point. Staying 1 unit away for 5 frames reaches 5, which stops the gesture and
			// clears the remembered layer.
			length += Vector2.Distance (tempPos, posOld);
			if (length >= 5)
			{
				isStop = true;
				layer = -1;
			}
			if (Physics.Raycast (ray.origin,ray.direction, out hit, 
			                     Mathf.Infinity) && hit.collider.gameObject.layer == LayerMask.NameToLayer ("Grass") && !IsUGUIHit(Input.mousePosition))
			{
				BuildingCollider bc = hit.collider.gameObject.GetComponentInChildren<BuildingCollider>();


				if (building == hit.collider.gameObject && bc != null && !bc.isMoving && !bc.bb.isConstruction && canMove)
				{
					moveCount += Time.deltaTime;
					// Holding on the selected building for over half a second enters move mode,
					// and isMove then skips this branch until release.
					if (moveCount > 0.5f)
					{
						isMove = true;
						hit.collider.gameObject.GetComponentInChildren<BuildingCollider>().SetMove ();
					}
				}
			}
		}
		else if (!isStop && Input.GetMouseButtonUp (0))
		{
			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition );
			if (!IsUGUIHit(Input.mousePosition))
			{
				if (Physics.Raycast (ray.origin,ray.direction, out hit, 
				                     Mathf.Infinity))
				{
					if (hit.collider.gameObject.layer == LayerMask.NameToLayer ("Grass"))
					{
						BuildingCollider bc = hit.collider.gameObject.GetComponentInChildren<BuildingCollider>();
						if (bc != null)
						{
							if (building == hit.collider.gameObject && !bc.isMoving)
							{
								bc.TouchCollider ();
								if (bc.bb is BuildingBed)
								{
									if (assetBundleAudioController_Comfort)
									{
										assetBundleAudioController_Comfort.Play ();
									}
								} else {
								if (assetBundleAudioController_Object)
									{
										assetBundleAudioController_Object.Play ();
									}
								}
							}
						}
						else
						{
							// Only a release under 0.25 s clears the selection in BuildingUI. A
							// 0.3 s hold still forgets the building here without calling
							// TouchBuilding(null).
							if (count < 0.25f)
							{
								bu.TouchBuilding (null);
							}
							building = null;
						}
					}
					else if (hit.collider.gameObject.layer == LayerMask.NameToLayer ("Arena") && hit.collider.gameObject.layer == layer && !TutorialManagerBase.isTutorial)
					{
						// The same guard of a matching press layer and no tutorial applies to each
						// of the three dialogs.
						pd.Open ();
					}
					else if (hit.collider.gameObject.layer == LayerMask.NameToLayer ("ShardShop") && hit.collider.gameObject.layer == layer && !TutorialManagerBase.isTutorial)
					{
						sd.Open ((int)ShopQueryType.Other);
					}
					else if (hit.collider.gameObject.layer == LayerMask.NameToLayer ("Hor") && hit.collider.gameObject.layer == layer && !TutorialManagerBase.isTutorial)
					{
						htd.Open();
					}
					else
					{
						if (count < 0.25f)
						{
							bu.TouchBuilding (null);
						}
						building = null;
					}
				}
				else
				{
					if (count < 0.25f)
					{
						bu.TouchBuilding (null);
					}
					building = null;
				}
				isMove = false;
				moveCount = 0;
			}
			else
			{
				// A release over UI clears the selection and move state whatever the timing.
				bu.TouchBuilding (null);
				building = null;
				isMove = false;
				moveCount = 0;
			}
			layer = -1;
		}
	}
	/// <summary>
	/// Raycasts through the event system at the screen point and reports a UI hit only when two or
	/// more results come back.
	/// </summary>
	bool IsUGUIHit(Vector3 _scrPos){  
		
		//　スクリーン座標をポインターのポジションに設定  
		PointerEventData pointer = new PointerEventData( EventSystem.current );  
		pointer.position = _scrPos;  
		
		//　結果情報用のリスト  
		List<RaycastResult> result = new List<RaycastResult>();  
		
		//　GraphicRaycasterを使用してレイキャストを飛ばす  
		EventSystem.current.RaycastAll( pointer,result );  
		
		//　UIに当たっていたかどうかを返す  
		return result.Count > 1;  
	} 
	[SerializeField]
	private BuildingCreator bc = null;
	[SerializeField]
	private PvpDialog pd = null;
	[SerializeField]
	private ShopDialog sd = null;
	[SerializeField]
	private HorTopDialog htd = null;
}
