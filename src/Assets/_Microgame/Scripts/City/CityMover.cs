/*
 * Drags its object with the pointer by setting its Rigidbody2D velocity, then clamps its local
 * position to the limits. A drag starts on button-down unless the ray hits a Grass object whose
 * child BuildingCollider is itself moving. isStop suspends all of this.
 */
using UnityEngine;

public class CityMover : MonoBehaviour
{
	// 移動中か
	public bool				isMoving = false;
	private Vector2			posOld;
	[SerializeField]
	private Rigidbody2D		rigid;
	// 移動範囲制限
	[SerializeField]
	private float			limitT;
	[SerializeField]
	private float			limitB;
	[SerializeField]
	private float			limitL;
	[SerializeField]
	private float			limitR;
	// 移動停止
	public bool				isStop			= false;

	// Use this for initialization
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
	}
	
	// Update is called once per frame
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		if ( isStop ) {
			return;
		}

		Camera cam		= Camera.main;
		Vector2 mousePos= (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
		if ( Input.GetMouseButtonDown( 0 ) ) {
			Ray l_ray				= cam.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit			= new RaycastHit();
			if ( Physics.Raycast( l_ray.origin, l_ray.direction, out hit, Mathf.Infinity ) ) {
				if ( hit.collider.gameObject.layer == LayerMask.NameToLayer( "Grass" ) ) {
					// 街の地面をタッチ開始しても、BuildingColliderがisMovingならだめ
					BuildingCollider buildingCollider	= hit.collider.gameObject.GetComponentInChildren<BuildingCollider>();
					if ( buildingCollider == null || !buildingCollider.isMoving ) {
						isMoving	= true;
						posOld		= mousePos;
					}
				} else {
					// 街の地面以外
					isMoving 		= true;
					posOld			= mousePos;
				}
			} else {
				isMoving			= true;
				posOld				= mousePos;
			}
		} 

		if ( Input.GetMouseButton( 0 ) && isMoving ) {
			// The velocity covers this frame's pointer move in one frame: 0.1 world units in a
			// 0.02 s frame gives 5 units per second.
			rigid.velocity	= ( mousePos - posOld ) / Time.deltaTime;
		}
		if ( Input.GetMouseButtonUp(0) )
		{
		    // Release clears isMoving but leaves the last velocity on the body.
		    isMoving = false;
		}

		// x is held between limitR (lower) and limitL (upper), and y between limitT and limitB.
		if ( transform.localPosition.x < limitR ) {
			transform.SetLocalPositionX( limitR );
		} else if ( transform.localPosition.x > limitL ) {
			transform.SetLocalPositionX( limitL );
		}
		if ( transform.localPosition.y < limitT ) {
			transform.SetLocalPositionY( limitT );
		} else if ( transform.localPosition.y > limitB ) {
			transform.SetLocalPositionY( limitB );
		}
	
		// Updated every frame so that the next velocity uses only that frame's movement.
		posOld = mousePos;
	}

	/// <summary>
	/// Changes the stop.
	/// </summary>
	public void ChangeStop () {
		isStop			= !isStop;
		// Clearing isMoving means that after resuming, a drag needs a fresh button-down.
		isMoving		= false;
	}
}
