// Stand-in for the device's local notification service: the notifications are kept here, in memory,
// with the time they are due; none is shown.
using System;
using System.Collections.Generic;

namespace JALNEDOR
{
	public static class Notification
	{
		private class Scheduled
		{
			public NotificationParameter parameter;
			public DateTime due;
		}

		private static readonly List<Scheduled> scheduledList = new List<Scheduled>();

		/// <summary>通知を受け取るか (CityDataManager.Notification と同じ設定)</summary>
		public static bool NotificationFlag
		{
			get { return CityDataManager.Notification; }
			set { CityDataManager.Notification = value; }
		}

		/// <summary>
		/// parameter.DelayMs 後の通知を登録する
		/// replace が true なら同じ Id の登録済みの通知を置き換える
		/// </summary>
		public static void Execute(NotificationParameter parameter, bool replace)
		{
			if (parameter == null || !NotificationFlag)
			{
				return;
			}
			DateTime now = DateTime.Now;
			scheduledList.RemoveAll(s => s.due <= now || (replace && s.parameter.Id == parameter.Id));
			Scheduled scheduled = new Scheduled();
			scheduled.parameter = parameter;
			scheduled.due = now.AddMilliseconds(parameter.DelayMs);
			scheduledList.Add(scheduled);
		}
	}
}
