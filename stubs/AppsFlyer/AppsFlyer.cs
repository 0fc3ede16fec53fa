// Stand-in for the AppsFlyer attribution SDK (global class AppsFlyer): keeps the dev key, a per-install AppsFlyer id and
// the tracked in-app events on this device; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer
{
	private const string IdKey = "AppsFlyerId";

	private static string appsFlyerKey;

	private static readonly List<KeyValuePair<string, Dictionary<string, string>>> trackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	// The in-app events tracked so far (name, values), oldest first: the local record that stands in for sending them.
	public static IList<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents
	{
		get { return trackedEvents.AsReadOnly(); }
	}

	public static void setAppsFlyerKey(string key)
	{
		appsFlyerKey = key;
	}

	// The id of this install: made once (milliseconds since 1970 and a random part) and kept.
	public static string getAppsFlyerId()
	{
		string id = PlayerPrefs.GetString(IdKey, string.Empty);
		if (string.IsNullOrEmpty(id))
		{
			id = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + Guid.NewGuid().ToString("N").Substring(0, 16);
			PlayerPrefs.SetString(IdKey, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	// Records an in-app event (e.g. "af_purchase" with af_revenue and af_currency).
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		trackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues)));
		Debug.Log("AppsFlyer event " + eventName);
	}
}
