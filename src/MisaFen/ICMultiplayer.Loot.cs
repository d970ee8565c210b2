using System;
using System.Collections.Generic;

namespace MisaFen
{
	/// <summary>
	/// The answers about loot: the gacha events' details (6005) and the rewards of a gacha draw
	/// (6000), both kept by the GachaManager.
	/// </summary>
	public partial class ICMultiplayer
	{
		[CommMessageHandler(6005)]
		protected void ProcessGachaDetails(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode < ICErrorCode.OK)
			{
				return;
			}
			List<GachaDetailInfo> details = new List<GachaDetailInfo>();
			foreach (object o in (List<object>)dataEnumerator.Current)
			{
				details.Add(new GachaDetailInfo((Dictionary<string, object>)o));
			}
			Singleton<GachaManager>.Instance.GachaInfo = details;
		}

		// Each reward is {item, amount}; the counts that the draw changed come before it as 9000.
		[CommMessageHandler(6000)]
		protected void ProcessGachaOpen(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode < ICErrorCode.OK)
			{
				return;
			}
			List<RewardEntry> rewards = new List<RewardEntry>();
			foreach (object o in (List<object>)dataEnumerator.Current)
			{
				Dictionary<string, object> reward = (Dictionary<string, object>)o;
				rewards.Add(new RewardEntry(Convert.ToString(reward["item"]), Convert.ToInt32(reward["amount"])));
			}
			Singleton<GachaManager>.Instance.RewardEntries = rewards;
		}
	}
}
