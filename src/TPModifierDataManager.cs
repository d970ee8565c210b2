/*
 * Points the TPModifierData manager at Blueprints/db_TPModifier.json.
 */
using System.IO;

using MisaFen;

public class TPModifierDataManager : DataManager<TPModifierDataManager, TPModifierData>
{
	override protected string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_TPModifier.json");
	}
}
