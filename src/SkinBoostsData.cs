using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A costume-collection bonus: the boost a superstar gets once SkinCount of its skins (the base
/// skin counted) are owned. Bonuses of one superstar group share a BoostGroupID.
/// </summary>
public class SkinBoostsData : LoadableData
{
	public string BoostGroupID;
	public int SkinCount;
	public string BoostID;

	public override void Populate(Dictionary<string, object> dict)
	{
		base.Populate(dict);
		BoostGroupID = TFUtils.LoadString(dict, "BoostGroupID", string.Empty);
		SkinCount = TFUtils.LoadInt(dict, "SkinCount", 1);
		BoostID = TFUtils.LoadString(dict, "BoostID", string.Empty);
	}
}
