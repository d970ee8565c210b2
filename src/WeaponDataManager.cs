using System.IO;
using MisaFen;

public class WeaponDataManager : DataManager<WeaponDataManager, WeaponData>
{
	// When set, a wrestler may equip a weapon of a higher level than its own.
	public bool NoLevelGateToEquip;

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Weapons.json");
	}
}
