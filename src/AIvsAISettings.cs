using System;
using UnityEngine;

/// <summary>
/// The matches that AI against AI plays (data/Resources/AIvsAISettings): for each match its team
/// sizes and its wrestlers, the player team's first and then the opponents'. A wrestler without
/// abilities or trainers of its own takes those of the wrestler before it that had some.
/// </summary>
public class AIvsAISettings : ScriptableObject
{
	[Serializable]
	public class WrestlerSetting
	{
		public string wrestlerId;
		public int level = 1;
		public int aiLevel = 1;
		public string[] abilities;
		public string[] trainers;
	}

	[Serializable]
	public class MatchSetting
	{
		// the team sizes, e.g. _2v3
		public XvYMatchType matchType = XvYMatchType.SINGLE;
		public WrestlerSetting[] wrestlers = new WrestlerSetting[0];
		// how many times the match is played
		public int runCount = 1;
	}

	public MatchSetting[] matches = new MatchSetting[0];
}
