using System.IO;
using MisaFen;

/// <summary>
/// The buff descriptions of db_TrainerBuffDesc.json, looked up by buff name.
/// </summary>
public class TrainerBuffDescDataManager : DataManager<TrainerBuffDescDataManager, TrainerBuffDescData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_TrainerBuffDesc.json");
	}
}
