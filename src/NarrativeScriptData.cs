using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One narrative: its ink text, and the quest and moment (NarrativeType) that it plays at, if any.
/// </summary>
public class NarrativeScriptData : LoadableData
{
	public string InkText;
	public NarrativeType Type;
	public string QuestID;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", string.Empty);
		InkText = TFUtils.LoadString(dict, "Ink", string.Empty);
		QuestID = TFUtils.LoadString(dict, "QuestID", string.Empty);
		NarrativeType type;
		Type = Enum.TryParse(TFUtils.LoadString(dict, "Type", string.Empty), true, out type) ? type : NarrativeType.None;
	}
}
