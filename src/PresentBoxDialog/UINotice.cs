using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせ (未読・受け取り可能など) の数を種類ごとに持ち、バッジを表示する
/// </summary>
public class UINotice : MonoBehaviour
{
	private static readonly Dictionary<UINoticeType, int> noticeCounts = new Dictionary<UINoticeType, int>();

	[SerializeField]
	protected UINoticeType _uiNoticeType;

	/// <summary>お知らせがあるときに表示するバッジ</summary>
	[SerializeField]
	private GameObject _badge;

	/// <summary>お知らせの数 (無くてもよい)</summary>
	[SerializeField]
	private Text _count;

	public static void SetNotice(UINoticeType type, bool notice)
	{
		SetNotice(type, notice ? 1 : 0);
	}

	public static void SetNotice(UINoticeType type, int count)
	{
		noticeCounts[type] = count < 0 ? 0 : count;
	}

	private static int GetNotice(UINoticeType type)
	{
		int count;
		return noticeCounts.TryGetValue(type, out count) ? count : 0;
	}

	/// <summary>全種類のお知らせの合計</summary>
	public static int CountAll
	{
		get
		{
			int count = 0;
			foreach (int value in noticeCounts.Values)
			{
				count += value;
			}
			return count;
		}
	}

	/// <summary>この表示の種類のお知らせの数</summary>
	public int NoticeStatus
	{
		get { return GetNotice(_uiNoticeType); }
	}

	void LateUpdate()
	{
		int status = NoticeStatus;
		if (_badge != null && _badge.activeSelf != (status > 0))
		{
			_badge.SetActive(status > 0);
		}
		if (_count != null)
		{
			_count.text = status.ToString();
		}
	}
}
