using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// インストール時の流入元 (リファラー) をサーバーに一度だけ登録する
/// </summary>
public static class Referrer
{
	const string RegisteredKey = "Referrer.RegisterReferrerType.registered";

	/// <summary>
	/// filePath に書かれた流入元を baseUrl のサーバーにユーザー (generateId) と一緒に送る
	/// 送れたら PlayerPrefs に記録し、以後は送らない。ファイルが無ければ何もしない
	/// </summary>
	public static IEnumerator RegisterReferrerType(string baseUrl, string generateId, string filePath)
	{
		// No flag is set in any of these early exits, so a later call can still send.
		if (PlayerPrefs.GetInt(RegisteredKey, 0) == 1 || string.IsNullOrEmpty(generateId) || !File.Exists(filePath))
		{
			yield break;
		}

		string referrer = File.ReadAllText(filePath).Trim();
		if (string.IsNullOrEmpty(referrer))
		{
			yield break;
		}

		WWWForm form = new WWWForm();
		form.AddField("generateId", generateId);
		form.AddField("referrer", referrer);

		WWW www = new WWW(baseUrl + "/server/referrer/RegisterReferrerType", form);
		yield return www;

		// On a network error nothing is recorded, so the next call tries again.
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("Referrer: " + www.error);
			yield break;
		}

		// Save writes the flag at once instead of waiting for a normal quit.
		PlayerPrefs.SetInt(RegisteredKey, 1);
		PlayerPrefs.Save();
	}
}
