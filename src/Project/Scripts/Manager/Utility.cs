/*
 * Keeps the screen awake or restores its original sleep timeout, remembering the last request so
 * an identical repeat call does nothing.
 */
using UnityEngine;

public static class Utility
{
	private static bool? timeout = null;

	public static readonly int SleepTime = Screen.sleepTimeout;

	public static void SleepTimeout(bool timeout = true)
	{
		if (Utility.timeout == null)
		{
			Utility.timeout = timeout;
		}
		else if (Utility.timeout == timeout && Utility.timeout != null)
		{
			return;
		}
		Utility.timeout = timeout;
		if (timeout)
		{
			Screen.sleepTimeout = -1;
		}
		else
		{
			Screen.sleepTimeout = SleepTime;
		}
	}
}
