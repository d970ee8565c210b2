using UnityEngine;
using MisaFen;
using System.IO;



public class GrabBagDataManager : DataManager<GrabBagDataManager, GrabBagData> 
{
	#region Constructors

	public GrabBagDataManager() : base() { }

	#endregion

	#region Public Functions

	public GrabBagData GetGrabBagDataByCurrency(string _currency_id)
	{
		// Returns the first bag in database order that uses the currency; bags with no currency
		// are skipped.
		foreach (var bagData in DatabaseArray)
		{
			if (bagData.Curency == null)
			{
				continue;
			}

			if (bagData.Curency.ID == _currency_id)
			{
				return bagData;
			}
		}

		return null;
	}
	#endregion

	#region Super Class Overrides

	/* Function Overview: 
	 *		Retrieves the name of the blueprint to retrieve data from.
	 *	Returns:
	 *		The name of the blueprint file to retrieve data from, including full file path and extension.
	 */
	protected override string BuildFilePath() {
		return Path.Combine("Blueprints", "db_GrabBags.json");
	}
	#endregion
	#region Static Data
	public static bool UseGrabBags = true;
	#endregion

}
