/*
 * Static handle to the first instance's GameObject, which is hidden in Awake; On and Off show or
 * hide it and do nothing before an instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchInvalid : MonoBehaviour
{
	public static TouchInvalid Instance
	{
		get;
		private set;
	}

	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
			Instance.gameObject.SetActive(false);
		}
	}

	public static void On()
	{
		if(Instance == null) return;
		Instance.gameObject.SetActive(true);
	}

	public static void Off()
	{
		if(Instance == null) return;
		Instance.gameObject.SetActive(false);
	}
}
