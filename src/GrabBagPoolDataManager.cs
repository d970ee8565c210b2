/// <summary>
/// Loads pool rows from a blueprint JSON file once poster, currency, skin and weapon data are
/// loaded. It indexes each row under every weight column it carries, so callers can fetch weighted
/// row lists by weight ID.
/// </summary>
public class GrabBagPoolDataManager : MisaFen.DataManager<GrabBagPoolDataManager, GrabBagPoolData>
{

	public GrabBagPoolDataManager()
	{
		AddDependency(MisaFen.DataManagerCore<PosterDataManager, PosterData>.Instance);
		AddDependency(MisaFen.DataManagerCore<CurrencyDataManager, CurrencyData>.Instance);
		AddDependency(MisaFen.DataManagerCore<SkinDataManager, SkinData>.Instance);
		AddDependency(MisaFen.DataManagerCore<WeaponDataManager, WeaponData>.Instance);
	}

	protected override string BuildFilePath()
	{
		return System.IO.Path.Combine("Blueprints", "db_BagPools.json");
	}

	/// <summary>
	/// Maps a weight column name to the rows with a positive weight in it, in load order; it is
	/// created on the first row and cleared on unload.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<GrabBagPoolWeight>> mPoolWeights;

	public System.Collections.Generic.List<GrabBagPoolWeight> GetPoolDataListByWeightID(string weightID)
	{
		System.Collections.Generic.List<GrabBagPoolWeight> list = null;
		if (mPoolWeights != null)
		{
			// Null comes back both before any row loads and for an unknown weight ID.
			mPoolWeights.TryGetValue(weightID, out list);
		}
		return list;
	}

	protected override void OnDataAdded(GrabBagPoolData data, System.Collections.Generic.Dictionary<string, object> dict)
	{
		if (mPoolWeights == null)
		{
			mPoolWeights = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<GrabBagPoolWeight>>();
		}

		foreach (System.Collections.Generic.KeyValuePair<string, object> weightKVP in dict)
		{
			// Every other key counts as a weight column, including range fields such as
			// SoftCurrencyLow.
			if (weightKVP.Key == "ItemID")
			{
				continue;
			}

			try
			{
				// The empty catch skips values that can't convert to an int, and zero or negative
				// weights leave the row out of that list.
				int weight = System.Convert.ToInt32(weightKVP.Value);
				if (weight > 0)
				{
					System.Collections.Generic.List<GrabBagPoolWeight> poolList;
					if (!mPoolWeights.TryGetValue(weightKVP.Key, out poolList))
					{
						poolList = new System.Collections.Generic.List<GrabBagPoolWeight>();
						mPoolWeights.Add(weightKVP.Key, poolList);
					}

					poolList.Add(new GrabBagPoolWeight { data = data, weight = weight });
				}
			}
			catch
			{
			}
		}
	}
		
	protected override void PostLoad()
	{
		base.PostLoad();
	}

	public override void Unload()
	{
		base.Unload();

		if (mPoolWeights != null)
		{
			mPoolWeights.Clear();
		}
	}
}
