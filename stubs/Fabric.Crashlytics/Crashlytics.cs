// Stand-in for Fabric's Crashlytics crash reporter: reported exceptions are kept in memory so that
// they can be read back; nothing is sent.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public class CustomException
		{
			public string Name;
			public string Reason;
			public string StackTrace;
		}

		public static readonly List<CustomException> RecordedExceptions = new List<CustomException>();

		public static void RecordCustomException(string name, string reason, string stackTrace)
		{
			RecordedExceptions.Add(new CustomException { Name = name, Reason = reason, StackTrace = stackTrace });
		}
	}
}
