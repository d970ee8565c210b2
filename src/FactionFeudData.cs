/*
 * Builds one faction feud definition from a key/value dictionary and works out its timing against
 * server UTC. Populate reads the scalar fields, then resolves the fight card slots, the
 * leaderboard and the cost currencies through other data managers. When schedules are present, it
 * also calls UpdateSchedule, which can replace the parsed prep, start and end times with the
 * recurring window that contains the current time. The time-left properties and the prep/open text
 * selectors all read those times, so their results change after each UpdateSchedule call.
 * FactionFeudDataManager loads the definitions from db_FactionWars.json and registers, as
 * dependencies, the three managers that Populate looks up.
 */
using MisaFen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using UnityEngine;

public class FactionFeudData : LoadableData
{
	public const int MAX_SLOT = 3;

	public bool AllowUpdateSchedule = true;
	/// <summary>
	/// Offset between the prep time and the first valid schedule's start. UpdateSchedule applies it
	/// to every recurrence, so the prep phase always opens the same distance before each start. For
	/// example, prep 10:00 and start 12:00 give 2h, so a recurrence starting at 18:00 opens prep at
	/// 16:00.
	/// </summary>
	private TimeSpan _PriorTimeSpan;

	private SidebarLinkData.Schedule[] _Schedules;

	private CurrencyData[] _CostCurrencies;
	
	public string Name { get { return _Name; } }

	private string _Name;

	public DateTime priorTime { get; private set; }
	public DateTime startTime { get; private set; }
	public DateTime endTime { get; private set; }
	public int secondsUntilEndTime { get; private set; }

	/// <summary>
	/// Seconds from server now until startTime, not until priorTime. It returns 0 once the start
	/// has passed, because the unsigned subtraction would otherwise wrap. For example, start 1000
	/// and now 400 give 600.
	/// </summary>
	public uint priorTimeLeft
	{
		get
		{
			DateTime serverCurrentTime = TFUtils.ServerTimeUtc;
			uint serverCurrentUnixTimestamp = serverCurrentTime.UnixTimestamp();
			uint timeStartUnixTimestmap = startTime.UnixTimestamp();

			if (timeStartUnixTimestmap <= serverCurrentUnixTimestamp)
				return 0;
			return timeStartUnixTimestmap - serverCurrentUnixTimestamp;
		}
	}

	/// <summary>
	/// Seconds from server now until endTime, clamped to 0 in the same way so the unsigned result
	/// never wraps.
	/// </summary>
	public uint activeTimeLeft
	{
		get
		{
			DateTime serverCurrentTime = TFUtils.ServerTimeUtc;
			uint serverCurrentUnixTimestamp = serverCurrentTime.UnixTimestamp();
			uint timeEndUnixTimestmap = endTime.UnixTimestamp();

			if (timeEndUnixTimestmap <= serverCurrentUnixTimestamp)
				return 0;
			return timeEndUnixTimestmap - serverCurrentUnixTimestamp;
		}
	}

	public int warTimer { get; private set; }
	public int warCurrencyCost { get; private set; }
	public int maxMember { get; private set; }
	public int MinSuperstarsRequired { get; private set; }
	public int consumableLimit { get; private set; }
	public int costAmount { get; private set; }
	public IList<CurrencyData> costCurrencies => Array.AsReadOnly(_CostCurrencies);

	public FightCardSlotTemplateData[] slots { get; private set; }
	public FactionFeudLeaderboardData leaderboard { get; private set; }
	public string scoringID { get; private set; }
	public string battleHubOTAArt { get; private set; }
	public string backgroundOTAArt { get; private set; }
	public string battleHubTileODLArt { get; private set; }
	public string headerOTAArt { get; private set; }
	public string bannerOTAArt { get; private set; }
	public Color primaryColor1 { get; private set; }
	public Color primaryColor2 { get; private set; }
	public Color secondaryColor1 { get; private set; }
	public Color secondaryColor2 { get; private set; }


	private string _EventCarouselID_Open;
	private string _MassMessage_Open;
	private string _PushNotif_Open;

	private string _EventCarouselID_Prep;
	private string _MassMessage_Prep;
	private string _PushNotif_Prep;

	/// <summary>
	/// The prep strings apply while the start is still ahead. Once it has passed, these return the
	/// open strings, including after the feud has ended.
	/// </summary>
	public string EventCarouselID => priorTimeLeft > 0 ? _EventCarouselID_Prep : _EventCarouselID_Open;
	public string MassMessage => priorTimeLeft > 0 ? _MassMessage_Prep : _MassMessage_Open;
	public string PushNotificationMessage => priorTimeLeft > 0 ? _PushNotif_Prep : _PushNotif_Open;

	public override void Populate (Dictionary<string, object> dict)
	{
		// Default used when the dictionary has no ConsumableLimit key.
		consumableLimit = 1;
		// Indexed by slot number minus one. A slot whose key is missing or empty stays null.
		var slotStrings = new string[MAX_SLOT];
		string[] CostCurrenciesStrings = null; 
		foreach (KeyValuePair<string, object> kv in dict)
		{
			// A null value becomes an empty string, so the parsers and the empty checks below all
			// receive a non-null string.
			var val = kv.Value != null ? kv.Value.ToString() : string.Empty;
			switch (kv.Key)
			{
				case "FactionWarID":
					ID = val;
					break;
				case "Name":
					_Name = val;
					break;
				case "PrepStateCarousel":
					_EventCarouselID_Prep = val;
					break;
				case "OpenStateCarousel":
					_EventCarouselID_Open = val;
					break;
				case "PrepStatePushNotification":
					_PushNotif_Prep = val;
					break;
				case "OpenStatePushNotification":
					_PushNotif_Open = val;
					break;
				case "PrepStateMassMessage":
					_MassMessage_Prep = val;
					break;
				case "OpenStateMassMessage":
					_MassMessage_Open = val;
					break;
				case "StartTime":
					// An empty time leaves the property unchanged, which is default(DateTime) on a
					// first population.
					if(!string.IsNullOrEmpty(val))
						startTime = DateTime.Parse(val, CultureInfo.InvariantCulture);
					break;
				case "EndTime":
					if (!string.IsNullOrEmpty(val))
						endTime = DateTime.Parse(val, CultureInfo.InvariantCulture);
					break;
				case "PrepTime":
					if (!string.IsNullOrEmpty(val))
						priorTime = DateTime.Parse(val, CultureInfo.InvariantCulture);
					break;
				case "WarTimer":
					warTimer = val.GetIntValue();
					break;
				case "MaxMemberPerWar":
					maxMember = val.GetIntValue();
					break;
				case "MinSuperstarsRequired":
					MinSuperstarsRequired = val.GetIntValue();
                    break;
				case "ConsumableLimit":
					consumableLimit = val.GetIntValue();
					break;
				case "FactionFeudScoringID":
					scoringID = val;
					break;
				case "BattleHubOTAArt":
					// The art keys become paths under UI/FactionFeuds/, for example "Hub01"
					// becomes "UI/FactionFeuds/Hub01". An empty value yields null.
					battleHubOTAArt = string.IsNullOrEmpty(val) ? null : "UI/FactionFeuds/" + val;
					break;
				case "BackgroundOTAArt":
					backgroundOTAArt = string.IsNullOrEmpty(val) ? null : "UI/FactionFeuds/" + val;
					break;
				case "BattleHubTileODLArt":
					battleHubTileODLArt = string.IsNullOrEmpty(val) ? null : "UI/FactionFeuds/" + val;
					break;
				case "PrimaryColor_1":
					primaryColor1 = val.ColorFromLORNETIAString();
					break;
				case "PrimaryColor_2":
					primaryColor2 = val.ColorFromLORNETIAString();
					break;
				case "SecondaryColor_1":
					secondaryColor1 = val.ColorFromLORNETIAString();
					break;
				case "SecondaryColor_2":
					secondaryColor2 = val.ColorFromLORNETIAString();
					break;
				case "FightCardSlot_1":
					if (!string.IsNullOrEmpty(val))
						slotStrings[0] = val;
					break;

				case "FightCardSlot_2":
					if (!string.IsNullOrEmpty(val))
						slotStrings[1] = val;
					break;

				case "FightCardSlot_3":
					if (!string.IsNullOrEmpty(val))
						slotStrings[2] = val;
					break;
				case "LeaderboardID":
					if (!string.IsNullOrEmpty(val))
						leaderboard = this.GetData<FactionFeudLeaderboardDataManager, FactionFeudLeaderboardData>(val);
					break;
				case "CostAmt":
					costAmount = val.GetIntValue();
					break;
				case "CostCurrencies":
					if (!string.IsNullOrEmpty(val))
						CostCurrenciesStrings = val.Split(',');
					break;
				default:
					break;
			}
		}

		// Cleared first, so a repopulation without schedules makes UpdateSchedule return early.
		_Schedules = null;
		const string SCHEDULES_KEY = "schedules";
		// Schedules are read only when the value is a list. Entries that fail isValid are dropped,
		// so an all-invalid list leaves an empty array.
		if(dict.ContainsKey(SCHEDULES_KEY) && dict[SCHEDULES_KEY] is System.Collections.IList)
		{
			var scheduleList = dict.TryLoadList<List<object>>(SCHEDULES_KEY);
			var schedules = new List<SidebarLinkData.Schedule>();

			foreach(var sch in scheduleList)
			{
				var newSch = new SidebarLinkData.Schedule();
				newSch.Populate(sch);
				if(newSch.isValid())
					schedules.Add(newSch);
			}

			_Schedules = schedules.ToArray();

			// The offset is set only when a prep time was given and the first schedule starts at
			// or after it. Otherwise it is zero, and prep and start coincide on every recurrence.
			if (priorTime != default(DateTime) &&
				_Schedules.Length > 0 && _Schedules [0].start >= priorTime)
				_PriorTimeSpan = _Schedules [0].start - priorTime;
			else
				_PriorTimeSpan = new TimeSpan();

			// This can overwrite the StartTime, EndTime and PrepTime parsed above with the
			// matching schedule window.
			UpdateSchedule();
		}

		if (endTime == startTime  && startTime == DateTime.MinValue)
		{
			secondsUntilEndTime = 0;
		}
		DateTime serverCurrentTime = TFUtils.ServerTimeUtc;
		// Remaining seconds are rounded up and floored at zero. For example, 90.2s left gives 91,
		// and an unset (MinValue) end gives 0.
		secondsUntilEndTime = Mathf.CeilToInt((float)Math.Max(0d, (endTime - serverCurrentTime).TotalSeconds));

		// The array always has MAX_SLOT entries, each looked up by its slot string.
		slots = new FightCardSlotTemplateData[slotStrings.Length];
		for (int i = 0; i < slotStrings.Length; ++i)
		{
			slots[i] = this.GetData<FightCardSlotTemplateDataManager, FightCardSlotTemplateData>(slotStrings [i]);
		}

		// An explicit comma list is resolved ID by ID. Without one, every currency in the
		// FactionFeudToken category becomes a cost currency.
		if(CostCurrenciesStrings != null && CostCurrenciesStrings.Length > 0)
			_CostCurrencies = CostCurrenciesStrings.Select(s => this.GetData<CurrencyDataManager, CurrencyData>(s)).ToArray();
		else
			_CostCurrencies = CurrencyDataManager.Instance.GetDatabase().Where(c => c.CurrencyCategory == CurrencyCategoryEnum.FactionFeudToken).ToArray();
	}

	/// <summary>
	/// Each schedule first has its recurring dates moved relative to now. The first schedule whose
	/// window [start minus offset, end) contains now sets all three times and stops the loop, so
	/// array order decides ties. If no schedule matches, the current times are kept.
	/// </summary>
	public void UpdateSchedule()
	{
		if (!AllowUpdateSchedule)
			return;
			
		if(_Schedules == null)
			return;
		
		DateTime currentTime = TFUtils.ServerTimeUtc;

		foreach(SidebarLinkData.Schedule sched in _Schedules)
		{
			sched.adjustRecurringDates(currentTime);
            
            DateTime schedPriorTime = (sched.start - _PriorTimeSpan);
            
            if (schedPriorTime <= currentTime && currentTime < sched.end)
			{
                priorTime = schedPriorTime;
				startTime = sched.start;
				endTime = sched.end;
				break;
			}
		}
	}

	/// <summary>
	/// A full date string is parsed and marked as UTC. Otherwise "Day,hh:mm" (for example
	/// "Friday,18:30") gives the next server-time occurrence of that day and time. Any parse
	/// failure, or an empty string, falls back to the next Sunday at 00:00.
	/// </summary>
	DateTime StringToDateTime(string s)
	{
		if (!string.IsNullOrEmpty(s))
		{
			DateTime time;
			if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
			{
				// Full data/time string passed
				return DateTime.SpecifyKind(time, DateTimeKind.Utc);
			}
			try
			{
				// Server may also be using CSV format to declare recurring data/times
                char[] sep = { ',' };
				
				string[] comps = s.Split (sep);
				DayOfWeek d = (DayOfWeek)System.Enum.Parse (typeof(DayOfWeek), comps [0]);
				TimeSpan timeOfDay = TimeSpan.Parse (comps [1]);

                return TFUtils.ServerTimeNextDate(d, timeOfDay.Hours, timeOfDay.Minutes);
			}
			catch(Exception)
			{
				// Server may have also declared invalid date string format from CSV. 
				// Move on and just use a date default
			}
			return TFUtils.ServerTimeNextDate(DayOfWeek.Sunday, 0, 0);
		}
		else
		{
			// Date unknown except from current UTC time
			return TFUtils.ServerTimeNextDate(DayOfWeek.Sunday, 0, 0);
		}
	}

	/// <summary>
	/// Returns one SlotCount per slot, in slot order. It needs Populate to have run, because slots
	/// is null before that.
	/// </summary>
	public int[] GetSlotCounts()
	{
		int[] counts = new int[slots.Length];
		for (int i = 0; i < slots.Length; i++)
			counts [i] = slots [i].SlotCount;

		return counts;
	}
	/// <summary>
	/// True when the player last looked before the current startTime, so a rescheduled recurrence
	/// counts as new again.
	/// </summary>
	public bool IsNew()
	{
		var lastSeenTime = Singleton<FactionFeudManager>.Instance.GetLastSeenTime (this);

		return lastSeenTime < startTime;
	}
}

public class FactionFeudDataManager : DataManager<FactionFeudDataManager, FactionFeudData>
{
	public FactionFeudDataManager ()
	{
		AddDependency(FightCardSlotTemplateDataManager.Instance);
		AddDependency(FactionFeudLeaderboardDataManager.Instance);
		AddDependency(CurrencyDataManager.Instance);
	}
	
	/// <summary>
	/// A relative path; the base class decides what it is combined with.
	/// </summary>
	protected override string BuildFilePath ()
	{
		return Path.Combine ("Blueprints", "db_FactionWars.json");
	}
}
