using System.IO;
using MisaFen;

public class WeaponDataManager : DataManager<WeaponDataManager, WeaponData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Weapons.json");
	}
}
