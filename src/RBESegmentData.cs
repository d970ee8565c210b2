using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The segments of an event, the first being the one used for a player in no other segment.
/// </summary>
public class RBESegmentData : LoadableData
{
	public List<RBESegmentEntry> SegmentEntries { get; private set; }

	public RBESegmentData()
	{
		SegmentEntries = new List<RBESegmentEntry>();
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "RBESegmentGroupID", TFUtils.LoadString(dict, "ID", string.Empty));
	}
}
