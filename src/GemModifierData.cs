using UnityEngine;
using System.Collections.Generic;
using MisaFen;



/* Class Overview: 
 *		This class contains metadata and utilities associated with Gem Modifiers.
 */
public class GemModifierData : LoadableData
{
	#region Constructors

	public GemModifierData() : base() {
	}

	#endregion


	#region Private & Protected Functions

	/* Function Overview:
	 *		Helper function for replacing parameters in texture paths.
	 */
	private static string ParseTexturePath(string path, int multiplier) {
		// Every "<multiplier>" token is replaced, so "UI/Gem_<multiplier>x" with multiplier 3
		// becomes "UI/Gem_3x". A null path stays null.
		return path == null ? null : path.Replace("<multiplier>", multiplier.ToString());
	}

	#endregion


	#region Abstract Function Implementations

	/* Function Overview: 
	 *		Populates this object with the given data.
	 *	Args:
	 *		d [ ( string -> object ) dict ] ~ the dictionary of data to use to populate this object.
	 */
	public override void Populate(Dictionary<string, object> dict) {
		ID =				TFUtils.LoadString(dict, "GemModifierID", string.Empty);
		DisplayName =		TFUtils.LoadLocalizedString(dict, "GemDisplayName", string.Empty);
		
		// Valid gem IDs.
		ValidGemIDs = new List<string>();
		// Split on commas with blanks dropped, so "Red, Blue,,Green" yields Red, Blue and Green. A
		// missing key gives an empty list, and then no gem ID is valid.
		string[] gemIDStrings = TFUtils.LoadString(dict, "ValidGemIDs", string.Empty).Split(',');
		foreach (string gemIDString in gemIDStrings) {
			string trimmedID = gemIDString.Trim();
			if (!string.IsNullOrEmpty(trimmedID)) {
				ValidGemIDs.Add(trimmedID);
			}
		}
		// Sort the valid names alphabetically for performance (since we use binary search).
		ValidGemIDs.Sort();

		// Behavior.
		TexturePath1 =							"UI/" + TFUtils.LoadString(dict, "Texture1",					string.Empty);
		TexturePath2 =							"UI/" + TFUtils.LoadString(dict, "Texture2",					string.Empty);
		string affectedPlayerStr =				TFUtils.LoadString(dict, "AffectedPlayer",						AffectedPlayer.Both.ToString());
        // Enum.Parse throws when the value is not exactly an AffectedPlayer name, which aborts
        // Populate for this entry.
        affectedPlayer =						(AffectedPlayer)System.Enum.Parse(typeof(AffectedPlayer),		affectedPlayerStr);
		AIPriority_AffectsSelf =				TFUtils.LoadInt(dict, "AIPriority_AffectsSelf",					0);
		AIPriority_AffectsOpponent =			TFUtils.LoadInt(dict, "AIPriority_AffectsOpponent",				0);
		
		// Description.
		Description_AffectsSelf =				TFUtils.LoadString(dict, "Description_AffectsSelf",				string.Empty);
		// The stored keys are replaced by their localized text, so later readers see display text,
		// not keys.
		Description_AffectsSelf =				LORNETIALocalization.Get(Description_AffectsSelf);
		Description_AffectsOpponent =			TFUtils.LoadString(dict, "Description_AffectsOpponent",			string.Empty);
		Description_AffectsOpponent =			LORNETIALocalization.Get(Description_AffectsOpponent);

		
		// The ID must exactly name a GemModifier value, or Enum.Parse throws. It runs last, so
		// every other field is already set when that happens.
		gemModifier = (GemModifier) System.Enum.Parse(typeof(GemModifier), ID);
    }

	#endregion

	#region Public Functions
	/* Function Overview:
	 *		Provides the appropriate texture path for this Gem Modifier for the given owner and multiplier.
	 *	Args:
	 *		ownerPlayerIndex [ int ] ~ the index of the player that owns the gem with this modifier.
	 *		multiplier [ int ] ~ the value substituted for the multiplier token in the texture path.
	 *	Returns:
	 *		The path of the appropriate Texture2D associated with this modifier.
	 */
	public string GetTexturePath(int ownerPlayerIndex, int multiplier) {
		// TexturePath1 and TexturePath2 are chosen by owner index. For Owner, player 0 gets path 1
		// and player 1 gets path 2; Opponent swaps them. Custom shows an icon only to player 0.
		// Indexes other than 0 and 1 return null.
		switch (affectedPlayer) {
			case AffectedPlayer.Both:
				return ParseTexturePath(TexturePath1, multiplier);
			case AffectedPlayer.Owner:
				if (ownerPlayerIndex == 0)
					return ParseTexturePath(TexturePath1, multiplier);
				else if (ownerPlayerIndex == 1)
					return ParseTexturePath(TexturePath2, multiplier);
				break;
			case AffectedPlayer.Opponent:
				if (ownerPlayerIndex == 0)
					return ParseTexturePath(TexturePath2, multiplier);
				else if (ownerPlayerIndex == 1)
					return ParseTexturePath(TexturePath1, multiplier);
				break;
			case AffectedPlayer.Custom:
				if (ownerPlayerIndex == 0)
					return ParseTexturePath(TexturePath1, multiplier);
				else if (ownerPlayerIndex == 1)
					return null;
				break;
		}
		return null;
	}
	
	/* Function Overview: 
	 *		Checks if the given gem ID is valid under this gem modifier.
	 *	Args: 
	 *		gemID [string] ~ the ID to check for validity.
	 *	Returns:
	 *		True if the given gemID is one of the valid IDs for this object to attach, false otherwise.
	 */
	public bool IsValidGemID(string gemID) {
		// BinarySearch is correct only because Populate sorted ValidGemIDs with the same default
		// comparer. Any code that adds IDs later must keep the list sorted.
		return ValidGemIDs.BinarySearch(gemID) >= 0;
	}

	/* Function Overview: 
	 *		Checks if the given gem type is valid under this gem modifier.
	 *	Args:
	 *		gemType [GemType] ~ the gem type to check for validity.
	 *	Returns:
	 *		True if the given gemType can have this modifier attached to it, false otherwise.
	 */
	public bool IsValidGemType(GemType gemType) {
		GemData gemData = DataManagerCore<GemDataManager, GemData>.Instance.GetDataByGemType(gemType);
		// An unknown gem type counts as not valid instead of throwing.
		return gemData == null ? false : ValidGemIDs.BinarySearch(gemData.ID) >= 0;
	}

	/* Function Overview:
	 *		Checks if this gem modifier can affect the given player, where gems owned by the given owner may influence their own meter.
	 *	Args:
	 *		playerIndex [ int ] ~ the index of the player to ask about.
	 *		ownerPlayerIndex [ int ] ~ the index of the player that owns the gem with this gem modifier.
	 *	Returns:
	 *		True if the given playerIndex is affected by this gem modifier, false otherwise.
	 */
	public bool AffectsPlayer(int playerIndex, int ownerPlayerIndex) {
		// Only player indexes 0 and 1 are affected. When the owner index is outside that range,
		// only Both still applies.
		if (playerIndex < 0 || playerIndex > 1) {
			return false;
		} else if (ownerPlayerIndex < 0 || ownerPlayerIndex > 1) {
			return affectedPlayer == AffectedPlayer.Both;
		}

		switch (affectedPlayer) {
			case AffectedPlayer.Both:
				return true;
			case AffectedPlayer.Owner:
				return ownerPlayerIndex == playerIndex;
			case AffectedPlayer.Opponent:
				return ownerPlayerIndex != playerIndex;
			case AffectedPlayer.Custom:
				// Custom reports every player as affected here, though GetTexturePath gives player
				// 1 no icon.
				return true;
			default:
				return false;
		}
	}

	/* Function Overview:
	 *		Checks if this gem modifier grants ownership.
	 *	Returns:
	 *		True if the gem modifier grants ownership, false otherwise.
	 */
	public bool HasOwnership() {
		// Both and Custom count as unowned; only the owner-relative modes do.
		return (affectedPlayer == AffectedPlayer.Owner
			 || affectedPlayer == AffectedPlayer.Opponent);
	}

	/* Function Overview: 
	 *		Returns the string representation of the gem modifier description.
	 *	Args: 
	 *		block [PZGameBlock] ~ The gem block containing this gem modifier (may be null).
	 *		desc [string] ~ The string to parse.
	 *		LevelGrowth [float] ~ The growth multiplier for interpolated parameters.
	 *	Returns:
	 *		The string representation of the gem modifier description.
	 */
	public string ParseDescription(PZGameBlock block, string desc, float LevelGrowth) {
		WPGame game = Singleton<WPGame>.Instance;
		if (game != null && block != null && block.ownerPlayerIndex >= 0) {
			// The variable holds the owner's index, not the opponent's.
			int opponentPlayerIndex = block.ownerPlayerIndex;
			object param1 = block.gemModifierParam1, param2 = block.gemModifierParam2;

			// Parse out the special parameters.
			if (param1 != null) {
				desc = desc.Replace("<GemModifierParam1>",	ConvertToString(param1));
			}
			if (param2 != null) {
				desc = desc.Replace("<GemModifierParam2>",	ConvertToString(param2));
			}
			// "<InterpolatedParams>" is replaced only when both params are boxed int or float.
			// Otherwise the token is left in the text.
			if (param1 != null && param2 != null && 
				(param1.GetType() == typeof(int) || param1.GetType() == typeof(float)) &&
				(param2.GetType() == typeof(int) || param2.GetType() == typeof(float))) {
				int interpParamVal = (int)block.GetInterpolatedParamsValue();
				desc = desc.Replace("<InterpolatedParams>", interpParamVal.ToString());
			}
			desc = desc.Replace("<Counter>", block.Counter.ToString());

			// Parse out the special trigger script parameters.
			const string ScriptParamStartToken = "<GetTriggerScriptParam(", ScriptParamEndToken = ")>";
			// The loop runs while a start token comes before an end token. Each pass replaces the
			// first token with its value. The search ignores case.
			for (int tokenStartIdx, tokenEndIdx;
					(tokenStartIdx = desc.IndexOf(ScriptParamStartToken, System.StringComparison.OrdinalIgnoreCase)) >= 0 &&
						(tokenEndIdx = desc.IndexOf(ScriptParamEndToken, System.StringComparison.OrdinalIgnoreCase)) >= 0 &&
						tokenStartIdx < tokenEndIdx;
					/* NOOP */) {
				// This is the text between the tokens, e.g. "GemModifierParam1, val2" from
				// "<GetTriggerScriptParam(GemModifierParam1, val2)>".
				string scriptParams = desc.Substring(tokenStartIdx + ScriptParamStartToken.Length, tokenEndIdx - tokenStartIdx - ScriptParamStartToken.Length);
				string[] scriptParamArgs = scriptParams.Split(',');
				string scriptParamVal = string.Empty;

				// Exactly two comma-separated args are needed. Any other count puts an error
				// message into the description instead of throwing.
				if (scriptParamArgs.Length < 2) {
					scriptParamVal = "[GetTriggerScriptParam error - too few parameters (requires 2)]";
				} else if (scriptParamArgs.Length > 2) {
					scriptParamVal = "[GetTriggerScriptParam error - too many parameters (requires 2)]";
				} else {
					scriptParamArgs[0] = scriptParamArgs[0].Trim();
					scriptParamArgs[1] = scriptParamArgs[1].Trim();

					// Parse arguments.
					string paramStrArg = string.Empty;
					if (validParam1Names.IndexOf(scriptParamArgs[0]) == -1) {
						scriptParamVal = "[GetTriggerScriptParam error - invalid parameter 1: " + scriptParamArgs[0] + "]";
					} else if (validParam2Names.IndexOf(scriptParamArgs[1]) == -1) {
						scriptParamVal = "[GetTriggerScriptParam error - invalid parameter 2: " + scriptParamArgs[1] + "]";
					} else switch (scriptParamArgs[0]) {
						case "GemModifierParam1":
							paramStrArg = ConvertToString(param1);
							break;
						case "GemModifierParam2":
							paramStrArg = ConvertToString(param2);
							break;
					}

					// Get the trigger script, if any.
					TriggerScriptData script = TriggerScriptLookup.GetTriggerScript(paramStrArg, block.gemModifierAbilityState);
					if (script != null) {
						string fieldName = scriptParamArgs[1];

						// Lookup the data we want to find.
						var item = block.gemModifierAbilityState == null ? null : block.gemModifierAbilityState.Item;
						if (fieldName == "Description") {
							if (item == null) {
								scriptParamVal = LORNETIALocalization.Get(script.Description);
							} else {
								scriptParamVal = block.gemModifierAbilityState.Item.ReplaceTokens(script.Description, script);
							}
						}
						else {
							// Find the field being referenced.
							TriggerScriptDataVariant variant = script.GetVariant(item == null ? 0 : (int)item.VariantNo);
							// This checks the first six trigger slots, but validParam2Names
							// accepts only suffixes 1 to 5, so slot 6 is never reached.
							for (int valIdx = 0; valIdx < 6; ++valIdx) {
								if (fieldName == "TriggerMinVal" + (valIdx + 1))
								{
									scriptParamVal = ConvertToString(variant.TriggerVals[valIdx].MinVal);
									break;
								}
								else if (fieldName == "TriggerMaxVal" + (valIdx + 1))
								{
									scriptParamVal = ConvertToString(variant.TriggerVals[valIdx].MaxVal);
									break;
								}
								else if (fieldName == "val" + (valIdx+1))
								{
									// The "val" case has no break, so the loop keeps going. Later
									// checks can't match, though, so the result is the same.
									scriptParamVal = ((int)variant.TriggerVals[valIdx].GetInterpolatedParamsValue(LevelGrowth)).ToString();
								}
							}
						}
					}
				}

				// Replace the token with the parameter value.
				desc = desc.Substring(0, tokenStartIdx) + scriptParamVal + desc.Substring(tokenEndIdx + ScriptParamEndToken.Length);
			}
		}

		return desc;
	}

	/// <summary>
	/// GemModifier and GemType values become their display names; if no data is found, ToString is
	/// used. With negate set, numbers are negated and bools inverted, e.g. 5 becomes "-5". A null o
	/// throws.
	/// </summary>
	public static string ConvertToString(object o, bool negate = false)
	{
		if (o.GetType() == typeof(GemModifier))
		{
			var godm = DataManagerCore<GemModifierDataManager, GemModifierData>.Instance;
			var gm = godm.GetData(o.ToString());
			if (gm != null)
			{
				return gm.DisplayName;
			}
		}
		if (o.GetType() == typeof(GemType))
		{
			var godm = DataManagerCore<GemDataManager, GemData>.Instance;
			var gm = godm.GetDataByGemType((GemType)o);
			if (gm != null)
			{
				return gm.DisplayName;
			}
		}
		if (negate)
		{
			if (o.GetType() == typeof(int))
			{
				int v = -(int)o;
				return v.ToString();
			}
			if (o.GetType() == typeof(float))
			{
				float v = -(float)o;
				return v.ToString();
			}
			if (o.GetType() == typeof(double))
			{
				double v = -(double)o;
				return v.ToString();
			}
			if (o.GetType() == typeof(short))
			{
				// Unary minus promotes short to int, so -(-32768) gives 32768 with no overflow.
				int v = -(short)o;
				return v.ToString();
			}
			if (o.GetType() == typeof(long))
			{
				// The long minimum value has no positive counterpart, so negating it returns it
				// unchanged in an unchecked context.
				long v = (long)-(long)o;
				return v.ToString();
			}
			if (o.GetType() == typeof(bool))
			{
				return (!(bool)o).ToString();
			}
		}
		return o.ToString();
	}

	#endregion

	#region Properties

	public string DisplayName { get; private set; }

	public string TexturePath1 { get; private set; }
	public string TexturePath2 { get; private set; }

	public List<string> ValidGemIDs { get; private set; }
	public AffectedPlayer affectedPlayer { get; private set; }
	public int AIPriority_AffectsSelf { get; private set; }
	public int AIPriority_AffectsOpponent { get; private set; }
	
	public string Description_AffectsSelf { get; private set; }
	public string Description_AffectsOpponent { get; private set; }

	public GemModifier gemModifier { get; private set; }

	#endregion

	#region Types

	public enum AffectedPlayer {
		Both,
		Owner,
		Opponent,
		Custom,
	}

	#endregion

	
	#region Static Readonly Data

	/// <summary>
	/// These are the accepted first args of GetTriggerScriptParam, matched exactly and
	/// case-sensitively.
	/// </summary>
	private static readonly string[] validParam1Names = new string[]	{ "GemModifierParam1",
																		"GemModifierParam2" };
	/// <summary>
	/// These are the accepted second args. Any other name produces an inline error in the
	/// description.
	/// </summary>
	private static readonly string[] validParam2Names = new string[]	{ "Description",
																		"TriggerMinVal1",
																		"TriggerMaxVal1",
																		"TriggerMinVal2",
																		"TriggerMaxVal2",
																		"TriggerMinVal3",
																		"TriggerMaxVal3",
																		"TriggerMinVal4",
																		"TriggerMaxVal4",
																		"TriggerMinVal5",
																		"TriggerMaxVal5",														
																		"val1",
																		"val2",
																		"val3",
																		"val4",
																		"val5" };

	#endregion
}
