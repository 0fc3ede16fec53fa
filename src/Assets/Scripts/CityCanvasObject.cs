/*
 * Keeps a static, duplicate-free list of components that block the canvas. IsActive is true only
 * when no listed component's own GameObject is active. Invalid adds an entry, Active(component)
 * removes it, and Active() clears the whole list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CityCanvasObject : MonoBehaviour
{
	private static List<MonoBehaviour> _overlap = new List<MonoBehaviour>();

	public static bool IsActive
	{
		get
		{
			// Walks backwards so that RemoveAt does not skip the next entry; destroyed components
			// compare equal to null and are pruned here.
			for (int i = _overlap.Count - 1; i >= 0; i--)
			{
				MonoBehaviour monoBehaviour = _overlap[i];
				if (monoBehaviour == null)
				{
					_overlap.RemoveAt(i);
					continue;
				}

				// activeSelf ignores whether the parent objects are active.
				if (monoBehaviour.gameObject.activeSelf)
				{
					return false;
				}
			}

			return true;
		}
	}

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

	public static void Active()
	{
		_overlap = new List<MonoBehaviour>();
	}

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
}
