using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デバッグ用の文字表示
/// AddText で追加した最近の行を、シーンに置いたインスタンスの Text に表示する
/// </summary>
public class DebugDisplay : MonoBehaviour
{
	/// <summary>
	/// Keeps the last 30 lines; the oldest is dropped when the 31st arrives.
	/// </summary>
	private const int MaxLine = 30;

	/// <summary>
	/// Static, so lines added before any instance exists, or in another scene, appear once an
	/// instance wakes.
	/// </summary>
	private static readonly List<string> lines = new List<string>();

	private static DebugDisplay instance;

	[SerializeField]
	private Text _text;

	public static void AddText(string text)
	{
		lines.Add(text);
		if (lines.Count > MaxLine)
		{
			lines.RemoveAt(0);
		}
		if (instance != null)
		{
			instance.Refresh();
		}
	}

	void Awake()
	{
		instance = this;
		Refresh();
	}

	void OnDestroy()
	{
		// Only the current instance clears the reference, so destroying an older copy leaves the
		// newer one in place.
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Refresh()
	{
		if (_text != null)
		{
			_text.text = string.Join("\n", lines.ToArray());
		}
	}
}
