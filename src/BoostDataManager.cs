/*
 * Loads boost records from a JSON blueprint and answers questions about which boosts are current.
 * Limited-time boosts are indexed by BoostType as each record registers itself during loading.
 * Every "active" check uses an open time window: server UTC time must be strictly after StartTime
 * and strictly before EndTime. Descriptions are localised, de-duplicated and joined with newlines.
 */
using System;
using MisaFen;
using System.IO;
using UnityEngine;
using System.Collections.Generic;


public class BoostDataManager : DataManager<BoostDataManager, BoostData> 
{
	private Dictionary<string, List<BoostData>> LTBoostDict = new Dictionary<string, List<BoostData>>();

    protected override string BuildFilePath()
    {
		return Path.Combine("Blueprints", "db_Boost_Elnevan.json");
    }

	public void RegisterLTBoost(BoostData _data)
	{
		if (!LTBoostDict.ContainsKey(_data.BoostType))
		{
			LTBoostDict.Add(_data.BoostType, new List<BoostData>());
		}
		// The same record registered twice appears twice in its list; the description and group
		// queries de-duplicate later.
		LTBoostDict[_data.BoostType].Add(_data);
	}

	public string GetActiveBoostDescription(string _boost_type)
	{
		if (!LTBoostDict.ContainsKey(_boost_type))
		{
			return string.Empty;
		}

		List<BoostData> _list = LTBoostDict[_boost_type];
		List<string> _descs = new List<string>();
		foreach (BoostData _boost in _list)
		{
			// Example: boosts A, A and B in the window yield the text "A\nB", because identical
			// localised strings are kept once, in first-seen order.
			if (TFUtils.ServerTimeUtc < _boost.EndTime 
				&& TFUtils.ServerTimeUtc > _boost.StartTime)
			{
				string _description = LORNETIALocalization.Get(_boost.Description);
				if (!_descs.Contains(_description))
				{
					_descs.Add(_description);			
				}
			}
		}
		int _boost_count = 0;
		string _desc = string.Empty;
		for (int i = 0; i < _descs.Count; ++i)
		{
			if (_boost_count++ > 0)
			{
				_desc += "\n";
			}
			_desc += _descs[i];
		}
		return _desc;
	}

	public string[] CheckActiveLTBoost(string _boost_type)
	{
		if (!LTBoostDict.ContainsKey(_boost_type))
		{
			// Returns null for an unknown type, but an empty array when the type exists and no
			// boost is current or has a group ID.
			return null;
		}

		List<BoostData> _list = LTBoostDict[_boost_type];
		List<string> _groups = new List<string>();
		foreach (BoostData _boost in _list)
		{
			if (string.IsNullOrEmpty(_boost.WrestlerGroupID))
			{
				continue;
			}

			if (!_groups.Contains(_boost.WrestlerGroupID)
				&& (TFUtils.ServerTimeUtc < _boost.EndTime)
				&& (TFUtils.ServerTimeUtc > _boost.StartTime))
			{
				_groups.Add(_boost.WrestlerGroupID);
			}
		}
		return _groups.ToArray();
	}

	public bool IsIndividualBoostActive(List<BoostData> _list)
	{
		if (_list == null)
		{
			return false;
		}

		if (_list.Count < 1)
		{
			return false;
		}

		// True as soon as any boost targets a single wrestler or a group, rather than all
		// characters or Persistent.
		foreach (BoostData _boost in _list)
		{
			switch (_boost.CharacterType)
			{
				case Boost_Character_Type.Single:
				case Boost_Character_Type.Group:
					return true;
			}
		}
		return false;
	}

	// check boosts with date in database list
	public List<BoostData> GetActiveBoosts(WrestlerData _wd, MatchMode _mode = MatchMode.ALL)
	{
		List<BoostData> _list = new List<BoostData>();
		foreach (BoostData _data in DataManagerCore<BoostDataManager, BoostData>.Instance.GetDatabase())
		{
			if (TFUtils.ServerTimeUtc < _data.EndTime &&
				TFUtils.ServerTimeUtc > _data.StartTime)
			{
				// Boosts marked All pass for every mode. PVE and FC accept PVE or Both, and FF
				// accepts only FF (not Both). Any mode not listed adds nothing.
				if (_data.EventAffectType == Boost_Event_Type.All)
				{
					_list.Add(_data);
				}
				else
				{
					switch (_mode)
					{
						case MatchMode.ALL:
							_list.Add(_data);
							break;
						case MatchMode.PVP:
							if (_data.EventAffectType == Boost_Event_Type.PVP || _data.EventAffectType == Boost_Event_Type.Both)
							{
								_list.Add(_data);		
							}
							break;
						case MatchMode.PVE:
						case MatchMode.FC:
							if (_data.EventAffectType == Boost_Event_Type.PVE || _data.EventAffectType == Boost_Event_Type.Both)
							{
								_list.Add(_data);		
							}
							break;
						case MatchMode.FF:
							if (_data.EventAffectType == Boost_Event_Type.FF)
							{
								_list.Add(_data);		
							}
							break;
					}
				}
			}
		}
		
		// now check the fight if the active boosts for the wrestler
		List<BoostData> _active_list = new List<BoostData>();
		foreach (BoostData _boost in _list)
		{
			// The time and mode filter runs first; this second pass keeps only boosts whose
			// targeting matches the wrestler.
			if (_boost.IsBoostActive(_wd))
			{
				_active_list.Add(_boost);
			}
		}
		return _active_list;
	}

	public List<BoostData> GetAllActiveBoosts()
	{
		// Current database boosts are appended to the list returned by GetTrophyBoosts, with no
		// wrestler or mode filtering.
		List<BoostData> _list = BoostController.GetTrophyBoosts();

		foreach (BoostData _data in DatabaseArray)
		{
			if (TFUtils.ServerTimeUtc < _data.EndTime && TFUtils.ServerTimeUtc > _data.StartTime)
			{
				_list.Add(_data);
			}
		}
		return _list;
	}

	/// <summary>
	/// Unlike GetActiveBoostDescription, this applies no time check; it only de-duplicates and
	/// joins the given boosts' descriptions.
	/// </summary>
	public static string GetBoostsDescription(List<BoostData> boosts)
	{
		List<string> _descs = new List<string>();
		foreach (BoostData _boost in boosts)
		{
			string _description = LORNETIALocalization.Get(_boost.Description);
			if (!_descs.Contains(_description))
			{
				_descs.Add(_description);			
			}
		}
		string _desc = string.Empty;
		for (int i = 0; i < _descs.Count; ++i)
		{
			if (i > 0)
			{
				_desc += "\n";
			}
			_desc += _descs[i];
		}
		return _desc;
	}
}
