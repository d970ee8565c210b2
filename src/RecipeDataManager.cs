using System.Collections.Generic;
using System.IO;
using MisaFen;

/// <summary>
/// The crafting recipes, by the currency they make.
/// </summary>
public class RecipeDataManager : DataManager<RecipeDataManager, RecipeData>
{
	public RecipeDataManager()
	{
		AddDependency(CurrencyDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Recipes.json");
	}

	/// <summary>
	/// True when a recipe makes the currency and the player holds all of its ingredients.
	/// </summary>
	public bool CanCraftNow(string currencyId)
	{
		RecipeData recipe = GetData(currencyId, true);
		if (recipe == null || recipe.Ingredients.Count == 0)
		{
			return false;
		}
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		return recipe.Ingredients.TrueForAll(i => i.IsValid() && resources.GetCurrencyAmount(i.CurrencyID) >= i.CurrencyAmount);
	}

	/// <summary>
	/// Takes the ingredients, adds one of the currency and saves the player; false, and nothing
	/// taken, when it cannot be crafted now.
	/// </summary>
	public bool Craft(string currencyId)
	{
		if (!CanCraftNow(currencyId))
		{
			return false;
		}
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		foreach (ItemDataStrings ingredient in GetData(currencyId).Ingredients)
		{
			resources.ConsumeCurrencyFromInventoryLocal(ingredient.CurrencyID, ingredient.CurrencyAmount, null);
		}
		resources.AddCurrencyToInventoryLocal(currencyId, 1, null);
		Singleton<PlayerInfoScript>.Instance.SaveWP();
		return true;
	}
}
