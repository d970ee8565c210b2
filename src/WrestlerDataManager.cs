using System.IO;
using MisaFen;

public class WrestlerDataManager : DataManager<WrestlerDataManager, WrestlerData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Wrestlers.json");
	}

	/// <summary>
	/// A superstar the player hasn't got yet, with enough shards to activate it.
	/// </summary>
	public bool isActivatable(WrestlerData data)
	{
		if (data == null || PlayerInfoScript.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(data.GroupID) != null)
		{
			return false;
		}
		return PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(data.ShardType.ID) >= data.UnlockShardCost;
	}

	public bool isPromotable(WrestlerItem wrestler)
	{
		return wrestler != null && wrestler.CanPromoteNow();
	}
}
