using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One way to earn event points: the action (CompletionType1) and the superstar it needs
/// (CompletionType2), how many completions make one scoring and the points each scoring gives.
/// </summary>
public class RBEPointMethodData : LoadableData
{
	public string CompletionType1 { get; private set; }
	public string CompletionType2 { get; private set; }
	public int CompletionCount { get; private set; }
	public int Score { get; private set; }
	public string PointTypeDescription { get; private set; }
	// What the mission tile asks for (the tutorial finds a tile by it); the action when not set.
	public string CompletionCondition { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "PointMethodID", TFUtils.LoadString(dict, "ID", string.Empty));
		CompletionType1 = TFUtils.LoadString(dict, "CompletionType1", string.Empty);
		CompletionType2 = TFUtils.LoadString(dict, "CompletionType2", string.Empty);
		CompletionCount = Math.Max(1, TFUtils.LoadInt(dict, "CompletionCount", 1));
		Score = TFUtils.LoadInt(dict, "Score", 0);
		PointTypeDescription = TFUtils.LoadString(dict, "PointTypeDescription", string.Empty);
		CompletionCondition = TFUtils.LoadString(dict, "CompletionCondition", CompletionType1);
	}
}
