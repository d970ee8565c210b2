using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A faction logo: its texture file (the name a faction's Symbol holds), its place in the list,
/// what it costs and the faction level that unlocks it.
/// </summary>
public class AllianceLogoData : LoadableData
{
	public const string TEXTURE_PATH = "UI/FactionLogos/";

	public string Name { get; private set; }
	public string Filename { get; private set; }
	public int Index { get; private set; }
	public int CostAmount { get; private set; }
	public string CostCurrencyID { get; private set; }
	public int RequiredFactionLevel { get; private set; }
	public bool IsDefault { get; private set; }

	public CurrencyData CostCurrency
	{
		get { return CurrencyDataManager.Instance.GetData(CostCurrencyID, true); }
	}

	public string TexturePath
	{
		get { return TEXTURE_PATH + Filename; }
	}

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "LogoID", TFUtils.LoadString(dict, "ID", string.Empty));
		Name = TFUtils.LoadString(dict, "Name", string.Empty);
		Filename = TFUtils.LoadString(dict, "Filename", ID);
		Index = TFUtils.LoadInt(dict, "Index", 0);
		CostAmount = TFUtils.LoadInt(dict, "CostAmount", 0);
		CostCurrencyID = TFUtils.LoadString(dict, "CostCurrency", "SoftCurrency");
		RequiredFactionLevel = TFUtils.LoadInt(dict, "RequiredFactionLevel", 0);
		IsDefault = TFUtils.LoadBool(dict, "Default", false);
	}

	/// <summary>
	/// Unlocked when the player's faction has reached the required level.
	/// </summary>
	public bool IsUnlocked()
	{
		AllianceData alliance = Singleton<AllianceManager>.Instance.PlayerAlliance;
		return RequiredFactionLevel <= 0 || (alliance != null && alliance.Level >= RequiredFactionLevel);
	}

	/// <summary>
	/// What unlocks a locked logo, e.g. "Requires faction level 5".
	/// </summary>
	public string GetRequirements()
	{
		return LORNETIALocalization.Get("!!FACTION_LOGO_REQUIRES_LEVEL").Replace("<level>", RequiredFactionLevel.ToString());
	}
}
