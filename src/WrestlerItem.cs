using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One wrestler of a roster: the blueprint row (Form) with the owner's level and health.
/// </summary>
public class WrestlerItem
{
	public WrestlerData Form;
	public string UniqueId;
	public int Level;
	public int XP;
	public bool IsPlayerOwned;
	// Server time in seconds at which the wrestler was injured; 0 when healthy.
	public uint HPInjuredTime;
	// Seconds an injured wrestler needs to recover.
	public uint RecoverySeconds;

	public WrestlerItem(WrestlerData form, int level)
	{
		Form = form;
		UniqueId = form.ID;
		Level = level;
	}

	public WrestlerItem(string wrestlerId, int level)
		: this(WrestlerDataManager.Instance.GetData(wrestlerId, true), level)
	{
	}

	/// <summary>
	/// A wrestler as the server sends it: {"ID", "Level", "XP", "InjuredTime", "RecoverySeconds"}.
	/// </summary>
	public WrestlerItem(Dictionary<string, object> dict)
		: this(TFUtils.LoadString(dict, "ID"), TFUtils.LoadInt(dict, "Level", 1))
	{
		XP = TFUtils.LoadInt(dict, "XP", 0);
		HPInjuredTime = (uint)TFUtils.LoadLong(dict, "InjuredTime", 0);
		RecoverySeconds = (uint)TFUtils.LoadLong(dict, "RecoverySeconds", 0);
		IsPlayerOwned = true;
	}

	/// <summary>
	/// Server time in seconds at which the wrestler is healthy again; 0 when not injured.
	/// </summary>
	public uint GetTimeOfRecovery()
	{
		return HPInjuredTime == 0 ? 0 : HPInjuredTime + RecoverySeconds;
	}
}
