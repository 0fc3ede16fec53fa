/*
 * Zooms the main camera by changing its orthographic size from a two-finger pinch or the J and L
 * keys, at zoom units per second. zoomMax is the smallest size and zoomMin the largest. Pinching
 * in or holding J raises the size toward zoomMin, and spreading the fingers or holding L lowers it
 * toward zoomMax, clamped at each limit.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public float zoom;
	public float zoomMax;
	public float zoomMin;

	private float currentFingerDistance;
	private float previousFingerDistance;

	void Start()
	{
	}

	void Update()
	{
		TouchMoveZoom();
	}

	/// <summary>
	/// マウスドラッグによるズーム
	/// </summary>
	private void TouchMoveZoom()
	{
		Camera cam = Camera.main;
		float orthographic = cam.orthographicSize;
		// 指２つ
		if( Input.touchCount > 1 )
		{
			if( Input.GetTouch( 0 ).phase == TouchPhase.Moved && Input.GetTouch( 1 ).phase == TouchPhase.Moved )
			{
				Vector2 finger1 = Input.GetTouch( 0 ).position;
				Vector2 finger2 = Input.GetTouch( 1 ).position;

				// previousFingerDistance starts at 0 and carries over from the last frame in which
				// both fingers moved. A pinch frame returns early, so the keys are ignored. With
				// zoom 10 and a 0.02 s frame, the size moves by 0.2.
				currentFingerDistance = Vector2.Distance( finger1, finger2 );
				if( currentFingerDistance < previousFingerDistance )
				{
					if( orthographic < zoomMin )
					{
						cam.orthographicSize += zoom * Time.deltaTime;
						if( cam.orthographicSize > zoomMin )
						{
							cam.orthographicSize = zoomMin;
						}
					}
				}
				else if( currentFingerDistance > previousFingerDistance )
				{
					if( orthographic > zoomMax )
					{
						cam.orthographicSize -= zoom * Time.deltaTime;
						if( cam.orthographicSize < zoomMax )
						{
							cam.orthographicSize = zoomMax;
						}
					}
				}

				previousFingerDistance = currentFingerDistance;
				return;
			}
		}

		if( Input.GetKey( KeyCode.J ) == true )
		{
			if( orthographic < zoomMin )
			{
				cam.orthographicSize += zoom * Time.deltaTime;
				if( cam.orthographicSize > zoomMin )
				{
					cam.orthographicSize = zoomMin;
				}
			}
		}
		else if( Input.GetKey( KeyCode.L ) == true )
		{
			if( orthographic > zoomMax )
			{
				cam.orthographicSize -= zoom * Time.deltaTime;
				if( cam.orthographicSize < zoomMax )
				{
					cam.orthographicSize = zoomMax;
				}
			}
		}
	}
}
