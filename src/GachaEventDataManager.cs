/*
 * Reads gacha events from Blueprints/db_GachaEvents.json, with the weight and currency managers
 * registered as dependencies, and lists the events that IsActive accepts at the server time.
 */
using System.IO;
using System.Collections.Generic;
using MisaFen;

public class GachaEventDataManager : DataManager<GachaEventDataManager, GachaEventData>
{
	public GachaEventDataManager()
	{
		AddDependency(GachaWeightDataManager.Instance);
		AddDependency(CurrencyDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_GachaEvents.json");
	}

	// The events open now, in blueprint order.
	public List<GachaEventStatus> GetCurrentEvents()
	{
		List<GachaEventStatus> events = new List<GachaEventStatus>();
		foreach (GachaEventData data in GetDatabase())
		{
			if (data.IsActive(TFUtils.ServerTimeUtc))
			{
				// The test uses TFUtils.ServerTimeUtc, not the device clock; each match gets a new
				// status that carries its IsLimitedTime flag.
				events.Add(new GachaEventStatus(data, data.IsLimitedTime));
			}
		}
		return events;
	}
}
