using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The point methods an event scores by ("PointMethods": IDs, comma separated); an unknown ID
/// stays in the list as null.
/// </summary>
public class RBEPointMethodGroupData : LoadableData
{
	public List<RBEPointMethodData> MethodEntries { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "PointMethodGroupID", TFUtils.LoadString(dict, "ID", string.Empty));
		MethodEntries = new List<RBEPointMethodData>();
		foreach (string id in TFUtils.LoadString(dict, "PointMethods", string.Empty).Split(','))
		{
			if (id.Trim().Length > 0)
				MethodEntries.Add(RBEPointMethodDataManager.Instance.GetData(id.Trim(), true));
		}
	}
}
