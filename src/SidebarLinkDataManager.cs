using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class SidebarLinkDataManager : DataManager<SidebarLinkDataManager, SidebarLinkData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_SidebarLinks.json");
	}

	/// <summary>
	/// The links running now at the location, in blueprint order; SidebarLinkType.All takes every
	/// type.
	/// </summary>
	public List<SidebarLinkData> GetActiveLinks(SidebarLinkLocation location, SidebarLinkType type)
	{
		List<SidebarLinkData> list = new List<SidebarLinkData>();
		foreach (SidebarLinkData data in DatabaseArray)
		{
			if (!data.IsShownAt(location) || (type != SidebarLinkType.All && data.Type != type))
			{
				continue;
			}
			if (data.IsActive())
			{
				list.Add(data);
			}
		}
		return list;
	}
}
