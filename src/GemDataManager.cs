/*
 * Reads gem rows from Blueprints/db_Gem.json and gives access by index and by colour over
 * DatabaseArray. The bonus methods change the shared GemData objects themselves, so every reader
 * sees the new WeightBonus.
 */
using UnityEngine;
using System.IO;
using MisaFen;

/* Class Overview:
 *		The gem colours of db_Gem.json, looked up by ID or by colour.
 */
public class GemDataManager : DataManager<GemDataManager, GemData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Gem.json");
	}

	public int GetDataCount()
	{
		return DatabaseArray.Count;
	}

	public GemData GetData(int index)
	{
		// An index out of range gives null instead of throwing.
		return index >= 0 && index < DatabaseArray.Count ? DatabaseArray[index] : null;
	}

	public GemData GetDataByGemType(GemType gemType)
	{
		foreach (GemData gemData in DatabaseArray)
		{
			// The first row with that colour wins; later rows with the same colour are never
			// reached.
			if (gemData.BlockColor == gemType)
			{
				return gemData;
			}
		}
		return null;
	}

	public void ClearWeightBonus(GemType gemType)
	{
		GemData gemData = GetDataByGemType(gemType);
		if (gemData != null)
		{
			gemData.WeightBonus = 0;
		}
	}

	public void AddWeightBonusPercentage(GemType gemType, int bonus)
	{
		GemData gemData = GetDataByGemType(gemType);
		if (gemData != null)
		{
			// Bonuses add up until ClearWeightBonus sets the value back to 0; a colour with no row
			// is ignored.
			gemData.WeightBonus += bonus;
		}
	}
}
