using System.IO;
using MisaFen;

public class GachaWeightDataManager : DataManager<GachaWeightDataManager, GachaWeightTable>
{
	// The rewards are items of these managers, looked up as the rows load.
	public GachaWeightDataManager()
	{
		AddDependency(PosterDataManager.Instance);
		AddDependency(CurrencyDataManager.Instance);
		AddDependency(SkinDataManager.Instance);
		AddDependency(WeaponDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_GachaWeights.json");
	}
}
