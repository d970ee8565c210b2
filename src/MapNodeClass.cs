using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One node of a league's map: the quest it plays, where it sits on the cylinder and, once the map
/// is populated for a difficulty, that quest and the player's progress on it.
/// </summary>
public class MapNodeClass
{
	public string NodeID;
	public string qid;
	public MapNodeType NodeType;
	public MapPathType PathType;
	public bool IsBoss;
	// The place on the cylinder: the node's order round it, and its height.
	public int Index;
	public float Height;

	public QuestData Quest;
	public MapProgression ProgressionStatus;
	public int StarCount;

	public MapNodeClass(Dictionary<string, object> dict, int index)
	{
		NodeID = TFUtils.LoadString(dict, "NodeID", "Q" + (index + 1));
		qid = TFUtils.LoadString(dict, "QuestID", string.Empty);
		NodeType = string.IsNullOrEmpty(qid) ? MapNodeType.Reward : MapNodeType.Quest;
		PathType = (MapPathType)Enum.Parse(typeof(MapPathType), TFUtils.LoadString(dict, "Path", "Main"), true);
		IsBoss = TFUtils.LoadBool(dict, "IsBoss", false);
		Index = index;
		Height = TFUtils.LoadFloat(dict, "Height", 0f);
	}

	/// <summary>
	/// Takes the quest of the difficulty and the player's progress on it: a quest the progression
	/// has not opened is Locked, one with stars Completed, else Unlocked.
	/// </summary>
	public void Refresh(int difficulty)
	{
		Quest = string.IsNullOrEmpty(qid) ? null : DataManagerCore<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(qid, difficulty);
		StarCount = -1;
		if (Quest == null)
		{
			ProgressionStatus = MapProgression.Locked;
			return;
		}
		bool unlocked = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(difficulty, Quest, out StarCount);
		if (!unlocked)
		{
			ProgressionStatus = MapProgression.Locked;
		}
		else if (StarCount > 0)
		{
			ProgressionStatus = MapProgression.Completed;
		}
		else
		{
			ProgressionStatus = MapProgression.Unlocked;
		}
	}
}
