/*
 * Builds one boost record from a loaded dictionary row and decides which wrestlers and match modes
 * it applies to. Populate must run first: it normalises the raw fields, sorts the "Type" value
 * into a duration kind, and parses the time window and event filter. It also works out a
 * character-targeting kind from the group ID, and registers rows that have a BoostType with the
 * BoostDataManager instance. IsBoostActive then matches a wrestler against that targeting kind,
 * and the description getters prefer authored text over text built from a buff.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using MisaFen;

public class BoostData : LoadableData
{
	public const string keyAllCharacter = "All";
	public const string keyAllJaegers = "All_Jaegers_Hybrids";
	public const string keyAllKaiju = "All_Kaiju";

	public string Name								{get { return _Name; }}
	string _Name;

	public string LogoTexture						{get { return _LogoTexture; }}
	string _LogoTexture;

	public string WrestlerGroupID					{get { return _WrestlerGroupID; }}
	string _WrestlerGroupID;

	public Boost_Duration_Type DurationType			{ get; private set; }
	public int Duration								{get { return _Duration; }}
	int _Duration;

	public string BoostResultValue1					{get { return _BoostResultValue1; }}
	string _BoostResultValue1;
	public string BoostResultValue2					{get { return _BoostResultValue2; }}
	string _BoostResultValue2;

	public string Description						{get { return _Description; }}
	string _Description;

	public string Buff								{get { return _Buff; }}
	string _Buff;

	public string BoostType							{get { return _BoostType; }}
	string _BoostType;

	public DateTime StartTime						{get { return _StartTime; } }
	DateTime _StartTime;

	public DateTime EndTime							{get { return _EndTime; } }
	DateTime _EndTime;


	public Boost_Event_Type EventAffectType			{ get; private set; }

	public Boost_Character_Type CharacterType		{ get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", string.Empty);

		_Name = TFUtils.LoadString(dict, "Name", string.Empty);
		_LogoTexture = "UI/ErasAndStables/" + TFUtils.LoadString(dict, "LogoTexture", string.Empty);

		string _type = TFUtils.LoadString(dict, "Type", string.Empty);
		string _event = TFUtils.LoadString(dict, "EventAffected", string.Empty);
		_WrestlerGroupID = TFUtils.LoadString(dict, "WrestlerGroupID", string.Empty);
		_Duration = TFUtils.LoadInt(dict, "Duration", 0);
		_BoostResultValue1 = TFUtils.LoadString(dict, "BoostResultValue1", string.Empty);
		_BoostResultValue2 = TFUtils.LoadString(dict, "BoostResultValue2", string.Empty);
		// Keeps the first character and lowercases the rest, so "DAMAGE" becomes "Damage"; an
		// empty value stays empty.
		_BoostResultValue2 = new string(_BoostResultValue2.Select((ch, index) => index == 0 ? (ch) : char.ToLower(ch)).ToArray());


		_Description = TFUtils.LoadString(dict, "Description", string.Empty);
		_Buff = TFUtils.LoadString(dict, "BuffType", string.Empty);
		_BoostType = TFUtils.LoadString(dict, "BoostType", string.Empty);

		// These three types are always ConditionLimited whatever their name would parse to. Trophy
		// also overwrites the group ID, and this must happen before the character-type step below
		// so that Trophy boosts resolve to All_Jaegers_Hybrids.
		if (_type == "FightCard" || _type == "FactionFeud" || _type == "Trophy")
		{
			this.DurationType = Boost_Duration_Type.ConditionLimited;

			if (_type ==  "Trophy")
			{
				_WrestlerGroupID = BoostData.keyAllJaegers;
			}
		}
		else
		{
			try 
			{
				// If the type names no Boost_Duration_Type member, the exception is swallowed and
				// DurationType keeps its default value.
				this.DurationType = (Boost_Duration_Type)System.Enum.Parse(typeof(Boost_Duration_Type), _type);
			}
			catch 
			{
			}
		}
		string _time_string = TFUtils.LoadString(dict, "StartTime", string.Empty);
		if (_time_string != string.Empty)
		{
			// Parsed with the invariant culture and stamped as UTC so it can be compared with
			// server UTC time. A missing time leaves the default DateTime (MinValue); with no
			// EndTime, the strict time-window checks in the manager never see the boost as
			// current.
			_StartTime = DateTime.SpecifyKind(DateTime.Parse(_time_string, CultureInfo.InvariantCulture), DateTimeKind.Utc);
		}
		_time_string = TFUtils.LoadString(dict, "EndTime", string.Empty);
		if (_time_string != string.Empty)
		{
			_EndTime = DateTime.SpecifyKind(DateTime.Parse(_time_string, CultureInfo.InvariantCulture), DateTimeKind.Utc);
		}

		// A missing or unparseable EventAffected value leaves the boost affecting both event
		// kinds.
		EventAffectType = Boost_Event_Type.Both;
		if (!string.IsNullOrEmpty(_event))
		{
			try
			{
				EventAffectType = (Boost_Event_Type)System.Enum.Parse(typeof(Boost_Event_Type), _event);
			}
			catch
			{
			}
		}

		if (!string.IsNullOrEmpty(_BoostType))
		{
            // Only rows with a BoostType are indexed for the limited-time lookups, so the manager
            // instance must already exist while rows are loading.
            DataManagerCore<BoostDataManager, BoostData>.Instance.RegisterLTBoost(this);
		}

		// set character type
		if (string.IsNullOrEmpty(_WrestlerGroupID))
		{
			CharacterType = Boost_Character_Type.Persistent;
		}
		else
		{
			try
			{
				// The group ID is first tried as an enum name, which is how the "All",
				// "All_Jaegers_Hybrids" and "All_Kaiju" constants select their kinds.
				CharacterType = (Boost_Character_Type)System.Enum.Parse(typeof(Boost_Character_Type), _WrestlerGroupID);
			}
			catch
			{
				// Assume group wrestler or single wrestler
				CharacterType = Boost_Character_Type.Single; 
                EraAndStableData _tif = DataManagerCore<EraAndStableDataManager, EraAndStableData>.Instance.GetData(_WrestlerGroupID);
				// An unknown ID, or one whose entry is not an Era, is treated as a single wrestler
				// group ID.
				if (_tif != null  &&  _tif.Category == Link_Category.Era)
				{
					CharacterType = Boost_Character_Type.Group;
				}
			}
		}
	}

	public bool IsBoostActive(WrestlerData wd)
	{
		// Group boosts match only if the era link table lists the wrestler's GroupID. An era
		// missing from that table falls through to false.
		switch (CharacterType)
		{
			case Boost_Character_Type.All:
				return true;

			case Boost_Character_Type.All_Jaegers_Hybrids:
				return wd.SSGroup.CharacterType == global::CharacterType.Human;

			case Boost_Character_Type.All_Kaiju:
				return wd.SSGroup.CharacterType == global::CharacterType.Zombie;

			case Boost_Character_Type.Persistent:
				return true;

			case Boost_Character_Type.Group:
				if (WrestlerLinksDataManager.Instance.mEraLinkGroup.ContainsKey(WrestlerGroupID))
				{
					List<string> wrestler_group_id = WrestlerLinksDataManager.Instance.mEraLinkGroup[WrestlerGroupID];
					return wrestler_group_id.Contains(wd.GroupID);
				}
				break;

			case Boost_Character_Type.Single:
				return wd.GroupID == WrestlerGroupID;
		}

		return false;
	}

	public string GetBoostDescriptionForceUpdate(bool _player_side = true)
	{
		// Always builds a fresh BoostItem and BuffData from this record, returning the player-side
		// or AI-side text.
		BoostItem item = new BoostItem(this);
		BuffData buff = new BuffData(item);
		if (buff != null)
		{
			if (_player_side)
			{
				return buff.Desc;
			}
			else
			{
				return buff.DescAI;
			}
		}
		return string.Empty;
	}

	public string GetBoostDescription(bool _player_side = true)
	{
		// Data coming from the generation tool is supposed to take priority, if there is no data then default it to the buff description.
		if (!string.IsNullOrEmpty(_Description))
		{
			return _Description;
		}
		return GetBoostDescriptionForceUpdate(_player_side);
	}
}
