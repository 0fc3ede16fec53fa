/*
 * Rotates in steps: every _duration seconds the Z angle grows by _add, and when it reaches 360 it
 * resets to 0 and keeps the leftover time.
 */
using UnityEngine;

public class uAddRotation : MonoBehaviour
{
	[SerializeField]
	float _add;

	[SerializeField]
	float _duration;

	[SerializeField]
	bool _ignoreTimeScale = true;

	float _deltaTime = -1f;

	void Update()
	{
		if(this._add <= 0f) return;

		this._deltaTime += !this._ignoreTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;

		// For example _add 30 and _duration 0.1 at 0.25 seconds give 2 whole steps, 60 degrees.
		float angle = ((int)(this._deltaTime / this._duration)) * this._add;

		if(360f <= angle)
		{
			angle = 0f;
			this._deltaTime %= this._duration;
		}

		this.transform.SetLocalEulerAnglesZ(angle);
	}
}
