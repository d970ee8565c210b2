using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The link bonus of each side of the coming match: a team whose superstars (two or more) all
/// belong to one link gets that link's bonus. p1 is the player's team, p2 the opponents'.
/// </summary>
public class LinkBonusController : Singleton<LinkBonusController>
{
	public LinkBonusItem p1_active_link
	{
		get { return GetActiveLink(Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers); }
	}

	public LinkBonusItem p2_active_link
	{
		get { return GetActiveLink(Singleton<PlayerInfoScript>.Instance.StateData.OpponentWrestlers); }
	}

	/// <summary>
	/// The first link, in table order, that holds every superstar of the team; null for a team of
	/// fewer than two or without a shared link.
	/// </summary>
	public static LinkBonusItem GetActiveLink(WrestlerItem[] team)
	{
		List<string> groups = new List<string>();
		foreach (WrestlerItem w in team)
		{
			if (w != null)
			{
				groups.Add(w.Form.GroupID);
			}
		}
		if (groups.Count < 2)
		{
			return null;
		}
		foreach (WrestlerLinksData link in WrestlerLinksDataManager.Instance.GetLinksOfGroup(groups[0]))
		{
			EraAndStableData era = DataManagerCore<EraAndStableDataManager, EraAndStableData>.Instance.GetData(link.ID, true);
			if (era != null && groups.TrueForAll(g => link.SSGroupIDs.Contains(g)))
			{
				return new LinkBonusItem(era);
			}
		}
		return null;
	}
}
