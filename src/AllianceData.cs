using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A faction as the server reports it: its name, logo, level, members, headline and the logos and
/// feud trophy it has earned.
/// </summary>
public class AllianceData
{
	public string ID;
	public string Name;
	public string Symbol;
	public string Headline;
	public string Description;
	public string RecruitmentStatus;
	public string FactionFeudTrophy;
	public int Level;
	public int MaxMemberCount;
	public long Power;
	public List<string> MemberIds = new List<string>();

	private HashSet<string> purchasedLogos = new HashSet<string>();

	public int MemberCount { get { return MemberIds.Count; } }

	public AllianceData(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "alliance_id", string.Empty);
		Name = TFUtils.LoadString(dict, "name", string.Empty);
		Symbol = TFUtils.LoadString(dict, "logo", string.Empty);
		Headline = TFUtils.LoadString(dict, "headline", string.Empty);
		Description = TFUtils.LoadString(dict, "description", string.Empty);
		RecruitmentStatus = TFUtils.LoadString(dict, "recruitment", "open");
		FactionFeudTrophy = TFUtils.LoadString(dict, "feud_trophy", string.Empty);
		Level = TFUtils.LoadInt(dict, "level", 1);
		MaxMemberCount = TFUtils.LoadInt(dict, "max_members", 0);
		Power = dict.ContainsKey("power") ? TFUtils.LoadLong(dict, "power") : 0;
		List<object> members = dict.ContainsKey("member_ids") ? dict["member_ids"] as List<object> : null;
		if (members != null)
			MemberIds = members.ConvertAll(m => Convert.ToString(m));
		List<object> logos = dict.ContainsKey("purchased_logos") ? dict["purchased_logos"] as List<object> : null;
		if (logos != null)
			logos.ForEach(l => purchasedLogos.Add(Convert.ToString(l)));
	}

	/// <summary>
	/// A faction the player has joined has a name; the placeholder for none is blank.
	/// </summary>
	public bool hasRealAllianceName()
	{
		return !string.IsNullOrEmpty(ID) && !string.IsNullOrEmpty(Name.Trim());
	}

	/// <summary>
	/// The logo in use and every bought logo are available.
	/// </summary>
	public bool IsLogoAvailable(string logo)
	{
		return logo == Symbol || purchasedLogos.Contains(logo);
	}

	public void AddLogoAsPurchased(string logo)
	{
		purchasedLogos.Add(logo);
	}
}
