/*
 * Drives the countdown shown over a building under construction. SetInfo spawns a timer under the
 * given area that follows this object's timerPosition anchor. Update then feeds the timer the
 * server-time remaining, and Finish or Destroy remove it.
 */
using System;
using UnityEngine;

public class ConstructionBuilding : MonoBehaviour
{

	[SerializeField]
    private GameObject timer = null;
	private BuildingTimer ct;
	[SerializeField]
    private GameObject timerPosition = null;
	float waitTimeAll;
	[HideInInspector] public BuildingBase bb;

	DateTime finish;

	public void SetInfo (GameObject _timerArea, DateTime _finish, float _waitTimeAll, CityCamera _cc)
	{
		finish = _finish;
		waitTimeAll = _waitTimeAll;
		var go = Instantiate (timer);
		ct = go.GetComponent<BuildingTimer>();
		ct.transform.SetParent (_timerArea.transform, false);
		ct.target = timerPosition.transform;
		ct.cc = _cc;
	}
	
	/// <summary>
	/// Nothing runs until SetInfo has created the timer. Once the finish time passes, Finish clears
	/// ct, so it fires only once. bb must be set by then.
	/// </summary>
	private void Update ()
	{
		if (ct != null)
		{
			DateTime sysTime = Service.ServerTime;
			if (finish <= sysTime)
			{
				Finish ();
			} else {
				TimeSpan ts = finish - sysTime;
				ct.SetTime ((float)ts.TotalSeconds, waitTimeAll);
			}
		}
	}

	public void Finish ()
	{
		bb.FinishConstructionFlag ();
		if (ct != null)
		{
			DestroyObject (ct.gameObject);
			ct = null;
		}
	}

	public void Destroy ()
	{
		if (ct != null)
		{
			DestroyObject (ct.gameObject);
			ct = null;
		}
		gameObject.SetActive (false);
	}

}
