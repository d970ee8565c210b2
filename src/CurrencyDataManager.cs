/*
 * Points the data manager base at Blueprints/db_Currency.json.
 */
using System.IO;
using MisaFen;

public class CurrencyDataManager : DataManager<CurrencyDataManager, CurrencyData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Currency.json");
	}
}
