using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One word that chat and names may not contain.
/// </summary>
public class ProfanityFilterData : LoadableData
{
	public string Word { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		Word = TFUtils.LoadString(dict, "Word", string.Empty).Trim().ToLowerInvariant();
		ID = TFUtils.LoadString(dict, "ID", Word);
	}
}
