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
	/// Has the server take the ingredients and give one of the currency; the callback runs with its
	/// answer, after the new counts. False, and nothing sent, when it cannot be crafted now.
	/// </summary>
	public bool Craft(string currencyId, MessageCallback callback)
	{
		if (!CanCraftNow(currencyId))
		{
			return false;
		}
		TFServerOp op = Multiplayer.Multiplayer.CraftItem(Singleton<SessionManager>.Instance.theSession, currencyId, callback);
		Singleton<ICMultiplayer>.Instance.BlockTillMessage(12002, null, op);
		op.Execute();
		return true;
	}
}
