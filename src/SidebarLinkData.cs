using System;
using System.Collections.Generic;
using System.Globalization;
using MisaFen;
using UnityEngine;

/// <summary>
/// One promotional link of the sidebars: where it shows (a mask of SidebarLinkLocation), what it
/// opens (an offer or a URI) and when it runs. A link with no schedules always runs.
/// </summary>
public class SidebarLinkData : LoadableData
{
	/// <summary>
	/// A time window, "start" to "end" (UTC); with "recurDays" above zero it repeats every that
	/// many days.
	/// </summary>
	public class Schedule
	{
		public DateTime start;
		public DateTime end;
		public int recurDays;

		public void Populate(object obj)
		{
			Dictionary<string, object> dict = obj as Dictionary<string, object>;
			if (dict == null)
			{
				return;
			}
			DateTime.TryParse(TFUtils.LoadString(dict, "start", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.None, out start);
			DateTime.TryParse(TFUtils.LoadString(dict, "end", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.None, out end);
			start = DateTime.SpecifyKind(start, DateTimeKind.Utc);
			end = DateTime.SpecifyKind(end, DateTimeKind.Utc);
			recurDays = TFUtils.LoadInt(dict, "recurDays", 0);
		}

		public bool isValid()
		{
			return end > start;
		}

		/// <summary>
		/// Moves a recurring window on by whole periods until it has not ended at currentTime.
		/// </summary>
		public void adjustRecurringDates(DateTime currentTime)
		{
			if (recurDays <= 0 || currentTime < end)
			{
				return;
			}
			TimeSpan period = TimeSpan.FromDays(recurDays);
			long periods = (currentTime - end).Ticks / period.Ticks + 1;
			start = start.AddTicks(period.Ticks * periods);
			end = end.AddTicks(period.Ticks * periods);
		}

		public bool IsActive(DateTime currentTime)
		{
			adjustRecurringDates(currentTime);
			return start <= currentTime && currentTime < end;
		}
	}

	public SidebarLinkType Type;
	public int LocationMask;
	public string OfferId;
	public string Uri;
	public string Title;
	public string IconName;
	// Seconds the link shows before the next one may take its slot.
	public float DisplaySeconds;
	// When set, the link shows on a superstar's screen only for that wrestler.
	public string RequiredWrestlerID;
	public Schedule[] Schedules;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", string.Empty);
		Type = ParseEnum(TFUtils.LoadString(dict, "Type", string.Empty), SidebarLinkType.NonOffer);
		LocationMask = 0;
		foreach (string loc in TFUtils.LoadString(dict, "Location", "All").Split(','))
		{
			LocationMask |= (int)ParseEnum(loc.Trim(), SidebarLinkLocation.All);
		}
		OfferId = TFUtils.LoadString(dict, "OfferID", string.Empty);
		Uri = TFUtils.LoadString(dict, "URI", string.Empty);
		Title = TFUtils.LoadString(dict, "Title", string.Empty);
		IconName = TFUtils.LoadString(dict, "Icon", string.Empty);
		DisplaySeconds = TFUtils.LoadFloat(dict, "DisplaySeconds", 10f);
		RequiredWrestlerID = TFUtils.LoadString(dict, "RequiredWrestlerID", string.Empty);
		List<Schedule> schedules = new List<Schedule>();
		List<object> list = TFUtils.LoadList<object>(dict, "schedules");
		if (list != null)
		{
			foreach (object obj in list)
			{
				Schedule schedule = new Schedule();
				schedule.Populate(obj);
				if (schedule.isValid())
				{
					schedules.Add(schedule);
				}
			}
		}
		Schedules = schedules.ToArray();
	}

	static E ParseEnum<E>(string text, E defaultValue) where E : struct
	{
		E value;
		return Enum.TryParse(text, true, out value) ? value : defaultValue;
	}

	public bool IsShownAt(SidebarLinkLocation location)
	{
		return (LocationMask & (int)location) != 0;
	}

	public bool IsActive()
	{
		if (Schedules == null || Schedules.Length == 0)
		{
			return true;
		}
		DateTime now = TFUtils.ServerTimeUtc;
		foreach (Schedule schedule in Schedules)
		{
			if (schedule.IsActive(now))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A link for one wrestler shows only on that wrestler's superstar screen.
	/// </summary>
	public bool FulfillsOfferRequirements(WrestlerItem wrestler, SidebarLinkLocation location)
	{
		if (!IsShownAt(location))
		{
			return false;
		}
		if (string.IsNullOrEmpty(RequiredWrestlerID))
		{
			return true;
		}
		return wrestler != null && wrestler.Form != null && wrestler.Form.ID == RequiredWrestlerID;
	}
}
