using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One row of the ability blueprint: a move a superstar uses when its meter (Cost1) is full, with
/// its gem colour, texts and the trigger script that does its work. The row's trigger script
/// columns are read by TriggerScriptData.
/// </summary>
public class AbilityData : LoadableData
{
	public string Name;
	public string Description;
	public string Instructions;
	// The meter size: how much of its colour must be matched before the move can be used.
	public int Cost1;
	// Turns between uses; for passives, a passive without one fires once when the match starts.
	public int CoolDown;
	public AbilityType Type;
	// The gem colour that fills the meter.
	public GemType CType;
	// The upgrade cost table (AbilityUpgradeCostData rows of this pattern) of the move's levels.
	public string Pattern;
	public string MoveCardIconTexture;
	public bool IsTeamInitiated;
	public bool IsTeamTargeted;
	public bool EndTurn;
	public bool ExtraTurn;
	public bool AutomaticPin;
	public bool FreezePinMeter;
	public bool Defensive;
	// The name of the trigger script class that does the ability's work, e.g. "DealDamage".
	public string TriggerScript;
	public TriggerScriptData triggerScriptData;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		Name = TFUtils.LoadString(dict, "Name", ID);
		Description = TFUtils.LoadString(dict, "Description", string.Empty);
		Instructions = TFUtils.LoadString(dict, "Instructions", Description);
		Cost1 = TFUtils.LoadInt(dict, "Cost1", 0);
		CoolDown = TFUtils.LoadInt(dict, "CoolDown", 0);
		string type = TFUtils.LoadString(dict, "Type", string.Empty);
		Type = type.Length > 0 ? (AbilityType)Enum.Parse(typeof(AbilityType), type) : AbilityType.None;
		CType = (GemType)Enum.Parse(typeof(GemType), TFUtils.LoadString(dict, "Color", "Black"));
		Pattern = TFUtils.LoadString(dict, "Pattern", "Default");
		MoveCardIconTexture = TFUtils.LoadString(dict, "MoveCardIcon", string.Empty);
		IsTeamInitiated = TFUtils.LoadBool(dict, "IsTeamInitiated", false);
		IsTeamTargeted = TFUtils.LoadBool(dict, "IsTeamTargeted", false);
		EndTurn = TFUtils.LoadBool(dict, "EndTurn", false);
		ExtraTurn = TFUtils.LoadBool(dict, "ExtraTurn", false);
		AutomaticPin = TFUtils.LoadBool(dict, "AutomaticPin", false);
		FreezePinMeter = TFUtils.LoadBool(dict, "FreezePinMeter", false);
		Defensive = TFUtils.LoadBool(dict, "Defensive", false);
		TriggerScript = TFUtils.LoadString(dict, "TriggerScript", string.Empty);
		triggerScriptData = new TriggerScriptData();
		triggerScriptData.Populate(dict);
	}

	public Color GetGemColor()
	{
		return Singleton<SharedSpritesHolder>.Instance.GetGemColor(CType);
	}

	/// <summary>
	/// The gem colour lightened, so that it reads on the dark tooltip background.
	/// </summary>
	public Color GetGemColorForText()
	{
		return Color.Lerp(GetGemColor(), Color.white, 0.35f);
	}
}
