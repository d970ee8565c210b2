using System.IO;
using MisaFen;

/// <summary>
/// The superstar groups: each names the wrestlers that are versions of one superstar.
/// </summary>
public class SSGroupDataManager : DataManager<SSGroupDataManager, SSGroupData>
{
	public SSGroupDataManager()
	{
		AddDependency(WrestlerDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_SSGroup.json");
	}
}
