/*
 * Holds the state of one match or quest session: the active quest and its league, how far through
 * its waves play has reached, the player and opponent wrestlers, and which match mode is in force.
 * SetActiveQuest starts a quest at wave zero, and WaveCleared moves it forward until
 * IsQuestCleared reports that every wave is done. GetCurrentWaveWrestlers turns each wave's
 * loadouts into wrestlers, using a running index across all waves to pick pre-assigned
 * OpponentWrestlers. The mode booleans are read by GetMatchMode and written together by
 * SetMatchMode.
 */
using MisaFen;
using LORNETIASerializable;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameStateData
{
	public string SampleName;

	public QuestData _CurrentActiveQuest;
	public LeagueData _CurrentActiveQuestLeague;
	public WrestlerItem[] PlayerWrestlers = new WrestlerItem[5];
	/// <summary>
	/// Has five slots, indexed by a loadout's position counted across all waves of the quest rather
	/// than within one wave.
	/// </summary>
	public WrestlerItem[] OpponentWrestlers = new WrestlerItem[5];
	public WrestlerItem OpponentWrestler;
    public bool IsPVP;
    public bool IsFightCard;
    public bool IsFactionFeud;
    public bool IsPVERetry;
    public WPBattleLogEntry RevengeEntry;
    public WPOpponentData PVPOpponent;   //pvp opponent data

    public int CurrentWave;
    public bool ClearedFirstTime;

    public List<QuestData> NextQuests = new List<QuestData>();

    public QuestBonusType ActiveQuestBonus;
    public TutorialState ActiveTutorialState;
    public TutorialDataManager.TutorialBlock currentTutorialBlock;

    public string PreviouslyFailedQuestID;
    public int FailedQuestCount;


    public QuestData CurrentActiveQuest { get { return _CurrentActiveQuest; } }

    public LeagueData CurrentActiveQuestLeague { get { return _CurrentActiveQuestLeague; } }

    /// <summary>
    /// Resets CurrentWave so a newly set quest always starts from its first wave.
    /// </summary>
    public void SetActiveQuest(QuestData quest, LeagueData league)
    {
		_CurrentActiveQuestLeague = league;
		_CurrentActiveQuest = quest;
		CurrentWave = 0;
    }

    public int GetCurrentQuestDifficulty()
    {
        if (_CurrentActiveQuest!=null)
            return _CurrentActiveQuest.Difficulty;
        return 0;
    }

    /// <summary>
    /// Increments before checking, so for a three-wave quest the third call leaves CurrentWave at 3
    /// and returns true.
    /// </summary>
    public bool WaveCleared()
    {
        CurrentWave++;
        return IsQuestCleared();
    }

    public bool IsQuestCleared()
    {
        return CurrentWave >= CurrentActiveQuest.Waves.Count;
    }

    public QuestLoadoutData[] GetCurrentWaveLoadouts()
    {
        if (CurrentActiveQuest == null)
            return null;

        // CurrentWave must be below the wave count here, which no longer holds once the quest is
        // cleared.
        return CurrentActiveQuest.Waves[CurrentWave].Loadouts.ToArray();
    }

	/// <summary>
	/// A negative _wave, the default, means the current wave.
	/// </summary>
	public WrestlerItem[] GetCurrentWaveWrestlers(int _wave=-1)
	{
        int _intWave = CurrentWave;
        if (_wave>=0)
        {
            _intWave = _wave;
        }

        if (CurrentActiveQuest == null)
        {
            return null;
        }

        // Sums the loadout counts of earlier waves; with waves of 2 and 3 loadouts, wave 2 starts
        // at index 5.
        int loadoutStartIndex = 0;
		// get all the waves before this one
        for (int i=0;i<_intWave;i++)
        {
                loadoutStartIndex += CurrentActiveQuest.Waves[i].LoadoutCount;
        }
		// now go through this ones loadouts
		WaveData _data = CurrentActiveQuest.Waves[_intWave];
		bool _rndWrestlers = this.IsFightCard || this.IsFactionFeud;

		List<WrestlerItem> _loadOutList = new List<WrestlerItem>();
		for (int i = 0; i < _data.LoadoutCount; i++)
		{
			int _globalLoadOutIndex = loadoutStartIndex + i;
			// Fight card and faction feud modes use the pre-assigned opponent at the running index
			// when that slot exists and is filled; otherwise a wrestler is built from the wave's
			// loadout.
			if(_rndWrestlers && _globalLoadOutIndex < OpponentWrestlers.Length && OpponentWrestlers[_globalLoadOutIndex] != null)
			{
				_loadOutList.Add(OpponentWrestlers[_globalLoadOutIndex]);
			}
			else
			{
				_loadOutList.Add(new WrestlerItem(_data.Loadouts[i]));
			}
		}
		return _loadOutList.ToArray();
	}



    public int GetWaveCount()
    {
        if (CurrentActiveQuest == null)
            return 0;

        return CurrentActiveQuest.Waves.Count;
    }

    /// <summary>
    /// If several flags are set, PVP wins, then fight card, then faction feud; none set means PVE.
    /// </summary>
    public MatchMode GetMatchMode()
    {
        if (this.IsPVP)
        {
            return MatchMode.PVP;
        }
        if (this.IsFightCard)
        {
            return MatchMode.FC;
        }
        if (this.IsFactionFeud)
        {
            return MatchMode.FF;
        }
        return MatchMode.PVE;
    }

    public void SetMatchMode(MatchMode matchMode)
    {
        // Clears every flag first so that at most one stays set, and any mode without a case, such
        // as PVE, leaves all three false.
        IsPVP = false;
		IsFactionFeud = false;
        IsFightCard = false;
        switch (matchMode)
        {
            case MatchMode.PVP:
                IsPVP = true;
                break;
            case MatchMode.FF:
                IsFactionFeud = true;
                break;
            case MatchMode.FC:
                IsFightCard = true;
                break;
        }
    }
}
