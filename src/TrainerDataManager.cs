using System.Collections.Generic;
using System.IO;
using MisaFen;

/// <summary>
/// The trainer rows: which buff a superstar group gives the superstars it trains, from which
/// talent of the trainer on, and for whose side.
/// </summary>
public class TrainerDataManager : DataManager<TrainerDataManager, TrainerData>
{
	// A quest requirement naming a trainer count reads "Trainers:<count>".
	const string TRAINER_REQUIREMENT_PREFIX = "Trainers:";

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Trainers.json");
	}

	/// <summary>
	/// The trainer count a quest requirement asks for ("Trainers:2" gives 2); -1 for a requirement
	/// of another kind.
	/// </summary>
	public static int GetRequiredTrainerCountForMatch(string requirement)
	{
		int count;
		if (requirement != null && requirement.StartsWith(TRAINER_REQUIREMENT_PREFIX) &&
			int.TryParse(requirement.Substring(TRAINER_REQUIREMENT_PREFIX.Length), out count))
		{
			return count;
		}
		return -1;
	}

	/// <summary>
	/// The buffs a superstar group gives as a trainer at the given talent.
	/// </summary>
	public List<BuffData> GetActiveBuffsAsTrainer(string ssGroupID, int talent)
	{
		List<BuffData> buffs = new List<BuffData>();
		foreach (TrainerData data in DatabaseArray)
		{
			if (data.SSGroup == ssGroupID && data.minTalentScore <= talent)
			{
				buffs.Add(new BuffData(data));
			}
		}
		return buffs;
	}

	/// <summary>
	/// The buffs the superstar gives as a trainer; with checkTalent false, all of its rows.
	/// </summary>
	public List<BuffData> GetActiveBuffAsTrainer(WrestlerItem trainer, bool checkTalent)
	{
		return GetActiveBuffsAsTrainer(trainer.Form.GroupID, checkTalent ? trainer.Talent : int.MaxValue);
	}

	/// <summary>
	/// The buffs the superstar gets from the trainers set on it. With checkTalent, a trainer row
	/// counts only when the player's superstar of the trainer's group has reached its talent; a
	/// trainer that is not the player's (an opponent's) always counts.
	/// </summary>
	public List<BuffData> GetActiveBuff(WrestlerItem trainee, bool checkTalent)
	{
		List<BuffData> buffs = new List<BuffData>();
		foreach (Trainer trainer in trainee.Trainers)
		{
			TrainerData data = GetData(trainer.ID, true);
			if (data == null)
			{
				continue;
			}
			if (checkTalent && trainer.IsPlayerOwned)
			{
				WrestlerItem holder = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(data.SSGroup);
				if (holder == null || holder.Talent < data.minTalentScore)
				{
					continue;
				}
			}
			buffs.Add(new BuffData(data));
		}
		return buffs;
	}

	/// <summary>
	/// The buffs that work for the side (Both counts for either); null stays null.
	/// </summary>
	public List<BuffData> GetFilteredBuff(List<BuffData> buffs, TrainerData.TrainerType side)
	{
		if (buffs == null)
		{
			return null;
		}
		return buffs.FindAll(b => b.TrainerType == side || b.TrainerType == TrainerData.TrainerType.Both);
	}
}
