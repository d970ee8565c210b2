// Stand-in for Prime31's Etcetera plug-in, its Android local notifications: scheduled notifications
// are kept in memory, so that they can be read back, until cancelled. None is shown.
using System.Collections.Generic;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		public class ScheduledNotification
		{
			public int Id;
			public long SecondsFromNow;
			public string Title;
			public string Subtitle;
			public string TickerText;
			public string ExtraData;
		}

		private static int lastId;

		public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

		/// <summary>
		/// A request code of -1 or less gets a new id; the id is handed back.
		/// </summary>
		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
		{
			int id = requestCode > -1 ? requestCode : ++lastId;
			Scheduled.RemoveAll(n => n.Id == id);
			Scheduled.Add(new ScheduledNotification
			{
				Id = id,
				SecondsFromNow = secondsFromNow,
				Title = title,
				Subtitle = subtitle,
				TickerText = tickerText,
				ExtraData = extraData
			});
			return id;
		}

		public static void cancelAllNotifications()
		{
			Scheduled.Clear();
		}
	}
}
