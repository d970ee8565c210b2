using System.Collections.Generic;
using MisaFen;

/// <summary>
/// A crafting recipe: the currency it makes (its ID, one unit a craft) and the ingredients it
/// takes, "CurrencyID:Amount" comma separated in the Ingredients column.
/// </summary>
public class RecipeData : LoadableData
{
	public List<ItemDataStrings> Ingredients { get; private set; }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ProductID", TFUtils.LoadString(dict, "ID", string.Empty));
		Ingredients = new List<ItemDataStrings>();
		foreach (string part in TFUtils.LoadString(dict, "Ingredients", string.Empty).Split(ItemDataStrings.arg_separator))
		{
			if (part.Trim().Length > 0)
			{
				Ingredients.Add(new ItemDataStrings(this, part));
			}
		}
	}
}
