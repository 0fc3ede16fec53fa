// Stand-in for the Google Analytics service: the events and screens are only recorded here, in memory
// (the latest ones), and nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace JALNEDOR
{
	public static class GoogleAnalytics
	{
		/// <summary>
		/// Keeps only the latest 100 records. The 101st add drops the oldest.
		/// </summary>
		private const int MaxRecord = 100;

		private static readonly List<string> records = new List<string>();

		/// <summary>イベント (分類, 内容) を記録する</summary>
		public static void LogEvent(string category, string action)
		{
			Record("Event " + category + " " + action);
		}

		/// <summary>表示した画面を記録する</summary>
		public static void LogScreen(string screenName)
		{
			Record("Screen " + screenName);
		}

		private static void Record(string text)
		{
			records.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text);
			if (records.Count > MaxRecord)
			{
				records.RemoveAt(0);
			}
		}
	}
}
