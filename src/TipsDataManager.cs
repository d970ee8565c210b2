/*
 * Loads tips from Blueprints/db_Tips.json and builds the list that the slide show cycles through
 * for a category.
 */
using System.IO;
using System.Collections.Generic;

using MisaFen;

public class TipsDataManager : DataManager<TipsDataManager, TipsData>
{
	override protected string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Tips.json");
	}

	//
	// BLUEPRINT DATA
	//
	public List<TipsData> GetTipsList(TipsType tipsType = TipsType.Common)
	{
		
		List<TipsData> dataList = GetDatabase();
		List<TipsData> tipList =
			GetDatabase().FindAll(
				delegate(TipsData m)
				{
					return m.TipsType == tipsType;
				});

		// A category with no tips falls back to Common. For Common the result is not the filtered
		// list but every entry GetDatabase returned, of any type. That list is reordered in place
		// by swapping each position with a random one.
		if (tipList.Count == 0)
		{
			tipsType = TipsType.Common;
		}

		if (tipsType == TipsType.Common)
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				TipsData temp = dataList[i];
				int randomIndex = UnityEngine.Random.Range(0, dataList.Count);
				dataList[i] = dataList[randomIndex];
				dataList[randomIndex] = temp;
			}
			tipList = dataList;
		}

		return tipList;
	}
}
