/*
 * Drives an orthographic city camera with two-finger pinch zoom, drag and flick panning with
 * decaying inertia, and an opening zoom onto the first house. Update runs the opening zoom while
 * it is set. Otherwise it runs pinch and pan, but only when no registered blocker is active.
 * LateUpdate then pushes the view back inside the rectangle marked by two scene objects. Other
 * components block and release input through the static Invalid and Active methods, which share
 * one list across every instance. Callers start the opening zoom with SetStartZoom and are told it
 * ended through finishZoom.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CityCamera : MonoBehaviour
{
	[SerializeField] private Camera _camera;
	/// <summary>
	/// The orthographic size recorded when a pinch begins; pinch deltas are applied relative to it.
	/// </summary>
	[SerializeField] private float _size = 1f;
	/// <summary>
	/// The minimum (x) and maximum (y) orthographic size allowed by pinch zoom.
	/// </summary>
	[SerializeField] private Vector2 _limit = new Vector2(0f, 100f);
	/// <summary>
	/// The blocker count taken before pruning in the last IsActive check; Flick reads it.
	/// </summary>
	private static int _overlapCount;

	/// <summary> 2点間の距離の過去値 </summary>
	private float lastDistance;

	private Vector3 plazaPosition = Vector3.zero;
	/// <summary> 1フレーム前のマウスのスクリーン座標 </summary>
	private Vector3 _lastMousePosition;

	/// <summary> 流す際の慣性 </summary>
	private Vector3 _inertia;

	/// <summary> フリック時の移動にかける割合 </summary>
	[SerializeField] private float _flickSpeed;

	/// <summary>　慣性のドラッグ　</summary>
	[SerializeField] private float _linerDrag;

	[SerializeField] private GameObject _areaLeftUp;
	[SerializeField] private GameObject _areaRightDown;

    /// <summary>
    /// Static, so blockers registered by any component affect all cameras.
    /// </summary>
    private static List<MonoBehaviour> _overlap = new List<MonoBehaviour>();

    private Action startZoom;
    [SerializeField] BuildingCreator _bc;
    [SerializeField] Vector2 _startZoomRate = new Vector2(175f, 75f);
    [SerializeField] float _startZoomTime = 1f;
    float startZoomCount = 0f;

	private bool isTouch = false;

    /// <summary>
    /// The opening zoom takes precedence; pinch and pan wait until it clears startZoom.
    /// </summary>
    void Update()
    {
        if (startZoom != null) { startZoom(); }
        else if (IsActive)
        {
            Resize();
            Flick();
        }
    }

    /// <summary>
    /// Bounds are clamped after all movement in the frame has been applied.
    /// </summary>
    private void LateUpdate()
    {
        AdjustPosition();
    }

    /// <summary>
    /// Scans from the end so that removing destroyed or inactive blockers does not skip entries,
    /// and returns false on the first live one.
    /// </summary>
    public static bool IsActive
    {
        get
        {
            _overlapCount = _overlap.Count;
            for (int i = _overlapCount - 1; i >= 0; i--)
            {
                MonoBehaviour monoBehaviour = _overlap[i];
                if (monoBehaviour == null || !monoBehaviour.gameObject.activeSelf)
                {
                    _overlap.RemoveAt(i);
                    continue;
                }

                if (monoBehaviour.gameObject.activeSelf)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Registers a blocker once; null and duplicates are ignored.
    /// </summary>
    public static void Invalid(MonoBehaviour monoBehaviour)
    {
        if (monoBehaviour == null)
        {
            return;
        }

        for (int i = 0, iLen = _overlap.Count; i < iLen; i++)
        {
            if (_overlap[i] == monoBehaviour)
            {
                return;
            }
        }

        _overlap.Add(monoBehaviour);
    }

    /// <summary>
    /// Replaces the list, which releases every blocker at once.
    /// </summary>
    public static void Active()
    {
        _overlap = new List<MonoBehaviour>();
    }

    /// <summary>
    /// Removes every matching entry.
    /// </summary>
    public static void Active(MonoBehaviour monoBehaviour)
    {
        for (int i = _overlap.Count - 1; i >= 0; i--)
        {
            if (_overlap[i] == monoBehaviour)
            {
                _overlap.RemoveAt(i);
            }
        }
    }

    private void Resize()
    {
        float now = 0f;
        UnityEngine.Touch[] touches = Input.touches;
        if (touches == null || touches.Length < 2) { return; }
        UnityEngine.Touch touch0 = touches[0];
        UnityEngine.Touch touch1 = touches[1];
        if (touch0.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Ended) { return; }
        Vector3[] touchVector =
        {
            _camera.ScreenToViewportPoint(touch0.position),
            _camera.ScreenToViewportPoint(touch1.position)
        };
        // ２点間のベクトルの距離を取る
        float dist = Mathf.Abs(Vector3.Distance(touchVector[0], touchVector[1]));

        // On the first frame of a pinch, this stores the base size and distance, so later frames
        // scale from that frame and not from the previous one.
        if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
        {
            _size = _camera.orthographicSize;
            lastDistance = dist;
            return;
        }

        // 引っ張った距離で倍率変更
        now = (dist - lastDistance) * 150f;
        _camera.orthographicSize = _size - now;
        if (_limit.x > _camera.orthographicSize)
        {
            _camera.orthographicSize = _limit.x;
        }
        if (_limit.y < _camera.orthographicSize)
        {
            _camera.orthographicSize = _limit.y;
        }
    }

    private void Flick()
    {
		Vector3 mousePosition = Vector3.zero;

		// A positive count from the last IsActive pruning skips panning for this frame and resets
		// the last position.
		if (_overlapCount > 0)
		{
			_lastMousePosition = mousePosition;
			return;
		}

		UnityEngine.Touch[] touches = Input.touches;
		if (touches.Length > 0)
		{
			mousePosition = touches[0].position;
			// With two or more touches the pinch owns the gesture, so inertia is cleared and the
			// last position is moved to the finger still down, which avoids a jump when one finger
			// lifts.
			if (touches.Length > 1)
			{
				_inertia = Vector3.zero;
				if (touches[0].phase == UnityEngine.TouchPhase.Ended)
				{
					_lastMousePosition = touches[1].position;
				}
				else
				if (touches[1].phase == UnityEngine.TouchPhase.Ended)
				{
					_lastMousePosition = touches[0].position;
				}
				else
				{
					_lastMousePosition = mousePosition;
				}
				
				return;
			}
		}

        //移動するべき量を算出する
        Vector3 currentMouseWorldPos = _camera.ScreenToWorldPoint(mousePosition);
        Vector3 lastMouseworldPos = _camera.ScreenToWorldPoint(_lastMousePosition);
        Vector3 vector = currentMouseWorldPos - lastMouseworldPos;

        float deltaTime = Time.deltaTime;

        // マウスダウン時は、1フレーム前のマウス位置を記録しておく
        if (Input.GetMouseButtonDown(0))
        {
            _lastMousePosition = mousePosition;
        }
        // マウスアップの場合は、離した瞬間の移動速度を求めて、慣性を生む
        else if (Input.GetMouseButtonUp(0))
        {
            // The release velocity per second is scaled by _flickSpeed.
            _inertia = vector / deltaTime * _flickSpeed;
        }
        // ドラッグ中はマウスの移動量だけカメラを動かす
        else if (Input.GetMouseButton(0))
        {
            _camera.transform.position -= vector;
        }
        // 慣性を使った移動と減衰
        else if (_inertia != Vector3.zero)
        {
            _camera.transform.position -= (_inertia * deltaTime);

            // Linear decay: a speed of 10 with a drag of 20 and a delta time of 0.1 becomes 8 on
            // the next frame, and stops once it reaches zero or below.
            float linerAmt = _inertia.magnitude - (_linerDrag * deltaTime);
            if (linerAmt <= 0)
            {
                _inertia = Vector3.zero;
            }
            else
            {
                _inertia = _inertia.normalized * linerAmt;
            }
        }

        _lastMousePosition = mousePosition;
    }

    /// <summary>
    /// カメラが画面外にまで出てないか
    /// </summary>
    private void AdjustPosition()
    {
        // An orthographicSize of 5 at aspect 2 gives a visible area 10 high and 20 wide, centred
        // on the camera.
        float cameraHeight = 2f * _camera.orthographicSize;
        float cameraWidth = cameraHeight * _camera.aspect;

        float areaLeft = _camera.transform.position.x - cameraWidth * 0.5f;
        float areaRight = _camera.transform.position.x + cameraWidth * 0.5f;
        float areaTop = _camera.transform.position.y + cameraHeight * 0.5f;
        float areaBottom = _camera.transform.position.y - cameraHeight * 0.5f;

        // The left marker sets the left and top edges and the other marker sets the right and
        // bottom edges. When the view is wider than the area, the left or top correction wins
        // because of the else-if.
        if (areaLeft < _areaLeftUp.transform.position.x)
        {
            _camera.transform.AddPositionX(_areaLeftUp.transform.position.x - areaLeft);
        }
        else if (_areaRightDown.transform.position.x < areaRight)
        {
            _camera.transform.AddPositionX(_areaRightDown.transform.position.x - areaRight);
        }

        if (_areaLeftUp.transform.position.y < areaTop)
        {
            _camera.transform.AddPositionY(_areaLeftUp.transform.position.y - areaTop);
        }
        else if (areaBottom < _areaRightDown.transform.position.y)
        {
            _camera.transform.AddPositionY(_areaRightDown.transform.position.y - areaBottom);
        }
    }

	/// <summary>
	/// カメラのサイズのレート（0：最小 1：最大），orthographic
	/// </summary>
	public float CameraScaleRate()
	{
		// With limits 0 and 100 and a size of 25, this returns 0.25.
		return (_camera.orthographicSize - _limit.x) / (_limit.y - _limit.x);
	}
    private void StartZoom()
    {
        startZoomCount += Time.deltaTime;
		// Eases from _startZoomRate.x to .y (by default 175 to 75) using the elapsed fraction of
		// _startZoomTime. The object's own position is held on the plaza every frame.
		_camera.orthographicSize = Ease.OutQuad(_startZoomRate.x, _startZoomRate.y, startZoomCount / _startZoomTime);
		transform.position = plazaPosition;

		if (Input.GetMouseButton(0) && !TutorialManagerBase.isTutorial)
		{
			isTouch = true;
		}

		// Ends when the time is up, or after a press outside the tutorial once the size is within
		// _limit. With the default limits of 0 to 100, a press ends it only after the size reaches
		// 100 or less.
		if (startZoomCount >= _startZoomTime ||
			isTouch && _limit.x <= _camera.orthographicSize && _limit.y >= _camera.orthographicSize)
        {
            startZoom = null;
            if (finishZoom != null) { finishZoom(1); }
        }
    }

    public void SetStartZoom()
    {
        // Uses the first returned House and keeps this object's own z. startZoomCount is not reset
        // here, so a repeated call continues from the elapsed time.
        plazaPosition = _bc.LoadBuildingFromType(BuildingType.House)[0].transform.position;
		plazaPosition = new Vector3(plazaPosition.x, plazaPosition.y, transform.position.z);
		startZoom = StartZoom;
    }

    public Action<int> finishZoom;

    /// <summary>
    /// Removing before adding keeps one subscription per handler when this is called repeatedly.
    /// </summary>
    public void SetFinishZoom(Action<int> _action)
    {
        finishZoom -= _action;
        finishZoom += _action;
    }
}
