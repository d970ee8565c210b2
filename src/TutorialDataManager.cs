using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

/// <summary>
/// The tutorial steps in table order, grouped into blocks. A block's completion is kept in the
/// player's record (PlayerData experience "TutorialBlock_" + ID), so a finished block is not shown
/// again.
/// </summary>
public class TutorialDataManager : DataManager<TutorialDataManager, TutorialState>
{
	public class TutorialBlock
	{
		private const string COMPLETE_KEY = "TutorialBlock_";

		public string ID;

		/// <summary>
		/// The ID of the block's first state.
		/// </summary>
		public string StartState;

		public string[] PrerequisiteBlocks;
		public List<TutorialState> States = new List<TutorialState>();

		public bool Completed
		{
			get { return Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsExperienced(COMPLETE_KEY + ID); }
			set
			{
				if (value)
					Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetExperience(COMPLETE_KEY + ID);
				else
					Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ClearExperience(COMPLETE_KEY + ID);
			}
		}
	}

	private Dictionary<string, TutorialBlock> blocks = new Dictionary<string, TutorialBlock>();

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Tutorial.json");
	}

	protected override void OnDataAdded(TutorialState state, Dictionary<string, object> dict)
	{
		state.Index = DatabaseArray.Count - 1;
		TutorialBlock block;
		if (!blocks.TryGetValue(state.Block, out block))
		{
			block = new TutorialBlock();
			block.ID = state.Block;
			block.StartState = state.ID;
			block.PrerequisiteBlocks = state.PrerequisiteBlocks;
			blocks.Add(block.ID, block);
		}
		state.BlockIndex = block.States.Count;
		block.States.Add(state);
	}

	public override void Unload()
	{
		base.Unload();
		blocks.Clear();
	}

	/// <summary>
	/// The state at a table position, or null outside the table.
	/// </summary>
	public TutorialState GetData(int index)
	{
		return index >= 0 && index < DatabaseArray.Count ? DatabaseArray[index] : null;
	}

	public TutorialBlock GetBlock(string blockId)
	{
		TutorialBlock block;
		return blockId != null && blocks.TryGetValue(blockId, out block) ? block : null;
	}

	/// <summary>
	/// Marks the block and all its states not done, so it plays again from the start.
	/// </summary>
	public void ResetBlockCompletion(TutorialBlock block)
	{
		block.Completed = false;
		foreach (TutorialState state in block.States)
		{
			state.Completed = false;
			state.ClearState();
		}
	}

	public void ForceCompleteBlock(string blockId)
	{
		TutorialBlock block = GetBlock(blockId);
		if (block != null)
			block.Completed = true;
	}

	/// <summary>
	/// Marks the block and every one of its states done.
	/// </summary>
	public void ForceCompleteBlockAndState(string blockId)
	{
		TutorialBlock block = GetBlock(blockId);
		if (block == null)
			return;
		block.Completed = true;
		foreach (TutorialState state in block.States)
		{
			state.Completed = true;
			state.Passed = true;
		}
	}

	public void DebugCompleteAllBlocks(List<string> blockIds)
	{
		foreach (string id in blockIds)
			ForceCompleteBlockAndState(id);
	}

	/// <summary>
	/// Completes every block, or with ftueOnly the blocks up to the last FTUE end state.
	/// </summary>
	public void DebugCompleteAllTutorials(bool ftueOnly)
	{
		int last = DatabaseArray.Count - 1;
		if (ftueOnly)
			last = DatabaseArray.FindLastIndex(s => s.FTUE_EndState);
		for (int i = 0; i <= last; i++)
			ForceCompleteBlockAndState(DatabaseArray[i].Block);
	}

	/// <summary>
	/// True when a tutorial block unlocks the achievement.
	/// </summary>
	public bool IsLockedFtueAchievement(string achievementId)
	{
		return DatabaseArray.Exists(s => s.FTUEAchievement == achievementId);
	}

	/// <summary>
	/// True when every block that unlocks the achievement is complete.
	/// </summary>
	public bool IsFTUEAchievementUnlocked(string achievementId)
	{
		foreach (TutorialState state in DatabaseArray)
		{
			if (state.FTUEAchievement == achievementId && !GetBlock(state.Block).Completed)
				return false;
		}
		return true;
	}
}
