using System;
using System.Collections;
using System.Collections.Generic;
using Ink.Runtime;
using MisaFen;
using UnityEngine;

/// <summary>
/// Starts the narratives and says whether one is playing: the tutorial's by key, and the one of
/// the active quest at a moment of the battle. The narrative screen binds the game's functions to
/// its story here and calls OnPostNarrative when it ends.
/// </summary>
public class NarrativeController : Singleton<NarrativeController>
{
	public event Action OnNarrativeAssetsLoaded;

	bool mActive;

	public NarrativeScriptData LoadedNarrative { get; private set; }

	public bool IsNarrativeActive()
	{
		return mActive;
	}

	/// <summary>
	/// Marks a tutorial narrative as playing, until the narrative screen ends it.
	/// </summary>
	public void SetTutorialNarrativeActive()
	{
		mActive = true;
	}

	public void StartNarrativeForTutorial(string key)
	{
		PlayNarrative(key);
	}

	/// <summary>
	/// Opens the narrative screen with the narrative of the ID.
	/// </summary>
	public void PlayNarrative(string narrativeId)
	{
		if (DataManagerCore<NarrativeScriptDataManager, NarrativeScriptData>.Instance.GetData(narrativeId, true) == null)
		{
			Debug.LogWarning("NarrativeController: no narrative " + narrativeId);
			return;
		}
		mActive = true;
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(NarrativeUIController.KEY_NARRATIVE_ID, narrativeId);
		Singleton<UIManager>.Instance.QueuePush(NarrativeUIController.PRREFAB_NAME, info);
	}

	/// <summary>
	/// Finds the active quest's narrative of the moment; true when there is one, which is then
	/// LoadedNarrative. The narratives' assets are ready once this returns.
	/// </summary>
	public bool LoadNarrative(NarrativeType type)
	{
		QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		LoadedNarrative = quest == null ? null : DataManagerCore<NarrativeScriptDataManager, NarrativeScriptData>.Instance.GetNarrativeForQuest(quest.ID, type);
		if (OnNarrativeAssetsLoaded != null)
		{
			OnNarrativeAssetsLoaded();
		}
		return LoadedNarrative != null;
	}

	/// <summary>
	/// Plays the narrative that LoadNarrative found, once.
	/// </summary>
	public bool PlayLoadedNarrative()
	{
		if (LoadedNarrative == null)
		{
			return false;
		}
		string id = LoadedNarrative.ID;
		LoadedNarrative = null;
		PlayNarrative(id);
		return true;
	}

	/// <summary>
	/// The story may ask InRoster("Name") whether the player has that superstar.
	/// </summary>
	public void BindExternalFunctions(Story story)
	{
		story.BindExternalFunctionGeneral("InRoster", args => args.Length > 0 && CharacterInRoster(Convert.ToString(args[0])));
	}

	/// <summary>
	/// True when one of the player's superstars has the name.
	/// </summary>
	public bool CharacterInRoster(string characterName)
	{
		if (string.IsNullOrEmpty(characterName))
		{
			return false;
		}
		foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			if (wrestler != null && wrestler.Form != null && string.Equals(wrestler.Form.Name, characterName, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Called by the narrative screen when its story has ended; the narrative stops being active
	/// after the frame.
	/// </summary>
	public IEnumerator OnPostNarrative()
	{
		yield return null;
		mActive = false;
	}
}
