using System.IO;
using MisaFen;

/// <summary>
/// The sizes the weapon cache can be expanded to, each with its price; the smallest is the size a
/// new player starts with.
/// </summary>
public class WeaponCacheLimitDataManager : DataManager<WeaponCacheLimitDataManager, WeaponCacheLimitData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_WeaponCacheLimit.json");
	}

	/// <summary>
	/// The smallest size; 0 when the table is empty.
	/// </summary>
	public int GetDefaultLimit()
	{
		int limit = 0;
		foreach (WeaponCacheLimitData data in DatabaseArray)
		{
			if (limit == 0 || data.Limit < limit)
			{
				limit = data.Limit;
			}
		}
		return limit;
	}

	/// <summary>
	/// The next size above the current one; null when the cache cannot grow more.
	/// </summary>
	public WeaponCacheLimitData GetNextCap(int currentLimit)
	{
		WeaponCacheLimitData next = null;
		foreach (WeaponCacheLimitData data in DatabaseArray)
		{
			if (data.Limit > currentLimit && (next == null || data.Limit < next.Limit))
			{
				next = data;
			}
		}
		return next;
	}
}
