/// <summary>
/// Loads mystery display entries from a blueprint JSON file once currency data is available, and
/// looks them up by pool item type.
/// </summary>
public class GrabBagMysteryDataManager : MisaFen.DataManager<GrabBagMysteryDataManager, GrabBagMysteryData>
{
	public GrabBagMysteryDataManager()
	{
		AddDependency(MisaFen.DataManagerCore<CurrencyDataManager, CurrencyData>.Instance);
	}

	protected override string BuildFilePath()
	{
		return System.IO.Path.Combine("Blueprints", "db_GrabBagMysteryData.json");
	}

	public GrabBagMysteryData GetMysteryData(GrabBagInfo.PoolItemType itemType, GrabBagInfo.PoolItemData pool = null){
		GrabBagMysteryData data = GetData(itemType.ToString());
		// Token entries are looked up by tier instead, e.g. tier 2 searches "Token2".
		if (itemType == GrabBagInfo.PoolItemType.Token && pool != null){
			data = GetData("Token" + pool.tokenTier);
		}
		return data;
	}
}
