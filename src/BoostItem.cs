/*
 * Holds one boost's runtime state, built from a static BoostData record or from a saved
 * dictionary. Only ID, start and end are saved. Deserialize restores those three and fills the
 * rest from the BoostData with the same ID. Result values are parsed from strings into an int, one
 * of several gem enums, or the raw string.
 */
using System;
using System.Collections.Generic;
using MisaFen;

[Serializable]
public class BoostItem
{
	public string ID;
	public string name;
	public Boost_Duration_Type duration_type;
	public Boost_Event_Type event_type;
	public object value1;
	public object value2;
	public string logo;
	public string description;
	public int duration;
	public DateTime start;
	public DateTime end;
	public string groupID;
	public string boostGroup;

	public BoostItem ()
	{
	}

	public BoostItem (BoostData data)
	{
		RegisterData (data);
	}

	public BoostItem (Dictionary<string, object> dict)
	{
		Deserialize (dict);
	}

	public void RegisterData (BoostData data)
	{
		ID = data.ID;
		name = data.Name;
		value1 = ParseValData (data.BoostResultValue1);
		value2 = ParseValData (data.BoostResultValue2);
		logo = data.LogoTexture;
		description = data.Description;
		duration = data.Duration;
		start = data.StartTime;
		end = data.EndTime;
		groupID = data.WrestlerGroupID;
		boostGroup = data.BoostType;
		event_type = data.EventAffectType;
		duration_type = data.DurationType;
	}

	public static object ParseValData (string input)
	{
		// A null input keeps this boxed 0. An input of "25" becomes the int 25. A string such as
		// "abc" that matches no enum name is returned as it is.
		object result = 0;
		int parse_int = 0;

		if (int.TryParse (input, out parse_int)) {
			result = parse_int;
		} else if (input != null) {
			
			// The enum checks run in this order, so a name defined in more than one enum resolves
			// to the first match. Enum.IsDefined is case-sensitive, so only exact names match.
			if (Enum.IsDefined (typeof(GemType), input))
				return (GemType)Enum.Parse (typeof(GemType), input);

			if (Enum.IsDefined (typeof(GemModifier), input))
				return (GemModifier)Enum.Parse (typeof(GemModifier), input);

			if (Enum.IsDefined (typeof(GemModifierData.AffectedPlayer), input))
				return (GemModifierData.AffectedPlayer)Enum.Parse (typeof(GemModifierData.AffectedPlayer), input);

			if (Enum.IsDefined (typeof(GemSelectionType), input))
				return (GemSelectionType)Enum.Parse (typeof(GemSelectionType), input);
			
			result = input;
		}

		return result;
	}

	public void SaveToDict (Dictionary<string, object> dict)
	{
		// Add throws if the dictionary already holds any of these keys.
		dict.Add ("ID", ID);

		// The slashes are escaped so they stay literal whatever the culture's date separator is.
		// HH gives a 24-hour hour, and tt still appends the AM/PM designator.
		string dateFormat = "MM\\/dd\\/yyyy HH:mm:ss tt";
		dict.Add ("Start", start.ToString (dateFormat));
		dict.Add ("End", end.ToString (dateFormat));
	}

	public void Deserialize (Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString (dict, "ID", string.Empty);

		string dateStr = TFUtils.LoadString (dict, "Start", string.Empty);
		// A missing or empty value leaves the default DateTime. Parsing uses the current culture,
		// and the result is only labelled UTC, not converted.
		if (dateStr != string.Empty)
			start = DateTime.SpecifyKind (DateTime.Parse (dateStr), DateTimeKind.Utc);
		
		dateStr = TFUtils.LoadString (dict, "End", string.Empty);
		if (dateStr != string.Empty)
			end = DateTime.SpecifyKind (DateTime.Parse (dateStr), DateTimeKind.Utc);
		
		// get static data
		BoostData data = null;

		// This is a linear search. If no record has this ID, only ID, start and end are set, and
		// the other fields keep their previous values.
		for (int index = 0; index < DataManagerCore<BoostDataManager, BoostData>.Instance.GetDataCount (); index++) {
			if (DataManagerCore<BoostDataManager, BoostData>.Instance.GetData (index).ID == ID) {
				data = DataManagerCore<BoostDataManager, BoostData>.Instance.GetData (index);

				name = data.Name;
				value1 = ParseValData (data.BoostResultValue1);
				value2 = ParseValData (data.BoostResultValue2);
				logo = "UI/ErasAndStables/UI_GroupLogo_Link_Gen";
				description = data.Description;
				duration = data.Duration;
				groupID = data.WrestlerGroupID;
				boostGroup = data.BoostType;
				event_type = data.EventAffectType;
				duration_type = data.DurationType;

				break;
			}
		}
	}
}
