using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// One step of a tutorial block as read from the tutorial table, with the run-time state the
/// TutorialController keeps on it while the step plays (its phase, whether it passed, the scene
/// objects registered for it).
/// </summary>
public class TutorialState : LoadableData
{
	public enum ContinueThroughType
	{
		Default,
		True,
		False
	}

	public enum PopupTypeEnum
	{
		Dialog,
		Finger,
		None
	}

	public string Block = string.Empty;
	public int Index;
	public int BlockIndex;
	public bool EndState;
	public bool FTUE_EndState;
	public bool SimpleIndicator;
	public string QuestID = string.Empty;
	public string[] PrerequisiteBlocks;
	public ContinueThroughType ContinueThrough = ContinueThroughType.Default;
	public PopupTypeEnum PopupType = PopupTypeEnum.Dialog;
	public float StartDelay;

	/// <summary>
	/// The module condition (see TutorialModuleData) and what makes it unneeded.
	/// </summary>
	public string Condition = string.Empty;
	public string Dependency = string.Empty;

	/// <summary>
	/// The FTUE achievement that completing this state's block unlocks, if any.
	/// </summary>
	public string FTUEAchievement = string.Empty;

	public List<string> EntryFunctionCalls = new List<string>();
	public List<string> ExitFunctionCalls = new List<string>();
	public List<string> ShouldStartFunctionCalls = new List<string>();
	public List<string> ShouldSkipFunctionCalls = new List<string>();

	// "key:value" pairs naming the objects the step waits on and the objects it highlights.
	private List<string> targets = new List<string>();
	private List<string> highlights = new List<string>();

	// Run-time state.
	public TutorialPhase State = TutorialPhase.None;
	public bool Completed;
	public bool Passed;
	public bool TargetRequired;
	public bool TargetReady;
	public bool bNeedInputLockWhenTutorialStarted;
	public List<TutorialObject> ObjectList = new List<TutorialObject>();
	public List<TutorialDragObject> DragTargetList = new List<TutorialDragObject>();

	public int TargetCount { get { return targets.Count; } }
	public int HighlightCount { get { return highlights.Count; } }

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID", string.Empty);
		Block = TFUtils.LoadString(dict, "Block", string.Empty);
		EndState = TFUtils.LoadBool(dict, "EndState", false);
		FTUE_EndState = TFUtils.LoadBool(dict, "FTUE_EndState", false);
		SimpleIndicator = TFUtils.LoadBool(dict, "SimpleIndicator", false);
		QuestID = TFUtils.LoadString(dict, "QuestID", string.Empty);
		string prerequisites = TFUtils.LoadString(dict, "PrerequisiteBlocks", string.Empty);
		PrerequisiteBlocks = string.IsNullOrEmpty(prerequisites) ? null : SplitList(prerequisites, ',').ToArray();
		ContinueThrough = ParseEnum(TFUtils.LoadString(dict, "ContinueThrough", string.Empty), ContinueThroughType.Default);
		PopupType = ParseEnum(TFUtils.LoadString(dict, "PopupType", string.Empty), PopupTypeEnum.Dialog);
		StartDelay = TFUtils.LoadFloat(dict, "StartDelay", 0f);
		Condition = TFUtils.LoadString(dict, "Condition", string.Empty);
		Dependency = TFUtils.LoadString(dict, "Dependency", string.Empty);
		FTUEAchievement = TFUtils.LoadString(dict, "FTUEAchievement", string.Empty);
		EntryFunctionCalls = SplitList(TFUtils.LoadString(dict, "EntryFunctionCalls", string.Empty), ';');
		ExitFunctionCalls = SplitList(TFUtils.LoadString(dict, "ExitFunctionCalls", string.Empty), ';');
		ShouldStartFunctionCalls = SplitList(TFUtils.LoadString(dict, "ShouldStartFunctionCalls", string.Empty), ';');
		ShouldSkipFunctionCalls = SplitList(TFUtils.LoadString(dict, "ShouldSkipFunctionCalls", string.Empty), ';');
		targets = SplitList(TFUtils.LoadString(dict, "Targets", string.Empty), ';');
		highlights = SplitList(TFUtils.LoadString(dict, "Highlights", string.Empty), ';');
	}

	private static List<string> SplitList(string text, char separator)
	{
		List<string> list = new List<string>();
		foreach (string part in text.Split(separator))
		{
			if (!string.IsNullOrEmpty(part.Trim()))
				list.Add(part.Trim());
		}
		return list;
	}

	private static T ParseEnum<T>(string text, T fallback) where T : struct
	{
		T value;
		return Enum.TryParse(text, out value) ? value : fallback;
	}

	private static void SplitPair(string pair, out string key, out string value)
	{
		int colon = pair.IndexOf(':');
		key = colon < 0 ? pair : pair.Substring(0, colon).Trim();
		value = colon < 0 ? string.Empty : pair.Substring(colon + 1).Trim();
	}

	/// <summary>
	/// The i-th target as its kind and name, e.g. "button:StartButton".
	/// </summary>
	public void GetTargetStrings(int i, out string key, out string value)
	{
		SplitPair(targets[i], out key, out value);
	}

	public void GetHighlightStrings(int i, out string key, out string value)
	{
		SplitPair(highlights[i], out key, out value);
	}

	public bool IsTargetRequired()
	{
		return targets.Count > 0;
	}

	public bool IsTargetReady()
	{
		return !TargetRequired || TargetReady;
	}

	/// <summary>
	/// A step with nothing to show and nothing to wait on is done as soon as it is entered.
	/// </summary>
	public bool ShouldAdvanceImmediately()
	{
		return PopupType == PopupTypeEnum.None && targets.Count == 0;
	}

	/// <summary>
	/// Drops the objects that were destroyed since they registered.
	/// </summary>
	public void ClearOutDestroyedTutorialObjects()
	{
		ObjectList.RemoveAll(o => o == null);
		DragTargetList.RemoveAll(o => o == null);
	}

	/// <summary>
	/// Puts the step back to not yet entered, so it can play again.
	/// </summary>
	public void ClearState()
	{
		State = TutorialPhase.None;
		Passed = false;
		TargetRequired = false;
		TargetReady = false;
		bNeedInputLockWhenTutorialStarted = false;
	}
}
