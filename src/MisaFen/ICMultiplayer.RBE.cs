using System;
using System.Collections.Generic;

namespace MisaFen
{
	/// <summary>
	/// The ranked events' answer: the running events and the player's progress in them.
	/// </summary>
	public partial class ICMultiplayer
	{
		[CommMessageHandler((int)EMessageCode.RULES_BASED_EVENT_PROGRESS)]
		protected void ProcessRBEProgress(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			if (response.errorCode < 0)
			{
				LogErrorToConsole(response, message);
				return;
			}
			Dictionary<string, object> dict = (Dictionary<string, object>)dataEnumerator.Current;
			Singleton<RBEManager>.Instance.ParseRBEEvents((List<object>)dict["events"]);
			Singleton<RBEManager>.Instance.ParseRBEProgress((List<object>)dict["progress"]);
		}
	}
}
