using System.IO;
using MisaFen;

public class GachaWeightDataManager : DataManager<GachaWeightDataManager, GachaWeightTable>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_GachaWeights.json");
	}
}
