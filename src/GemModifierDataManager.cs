using UnityEngine;
using System.IO;
using MisaFen;



/* Class Overview: 
 *		This class extends DataManager with a database of GemModifierData with a 1-1 correlation between
 *	GemModifierData and its ID.
 */
public class GemModifierDataManager : DataManager<GemModifierDataManager, GemModifierData>
{
	#region Constructors

	public GemModifierDataManager() : base() {
		// Gem data must be loaded first, because IsValidGemType and ConvertToString look up gems.
		AddDependency(DataManagerCore<GemDataManager, GemData>.Instance);
	}

	#endregion

	#region Super Class Overrides

	/* Function Overview: 
	 *		Retrieves the name of the blueprint to retrieve data from.
	 *	Returns:
	 *		The name of the blueprint file to retrieve data from, including full file path and extension.
	 */
	protected override string BuildFilePath() {
		return Path.Combine("Blueprints", "db_GemModifier.json");
	}

	#endregion

	#region Static Functions

	public static bool IsGemModifierVisible(GemModifier gemModifier, int ownerPlayerIndex) {
		// Trap modifiers are shown only on gems owned by player 0; all other modifiers are always
		// visible.
		return gemModifier != GemModifier.Trap || ownerPlayerIndex == 0;
	}

	#endregion
}
