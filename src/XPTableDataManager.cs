using System.IO;
using MisaFen;

/// <summary>
/// The XP tables; the first row's MaxLevel is the hard level cap of characters and weapons.
/// </summary>
public class XPTableDataManager : DataManager<XPTableDataManager, XPTableData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_XPTable.json");
	}
}
