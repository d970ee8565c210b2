/*
 * Builds CSV heading and value rows of per-wrestler and per-ability statistics for AI-vs-AI match
 * logs, and records wins and extra turns into those statistics. It also decides when a human may
 * give input, handles resurrection, defeat and giving up, and loads and unloads narrative actors
 * and joined allies while a battle runs. The heading builders and the value builders must emit the
 * same columns in the same order, and the empty-row branches pad with exactly as many empty
 * fields. The narrative coroutines share NarrativePlayers, NarrativeTeams,
 * NarrativeCharacterModels and narrativeActorCount, and keep a model's list index equal to its
 * player's slot index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LORNETIABridge;
using MisaFen;

public partial class WPGame : Singleton<WPGame>
{
	/// <summary>
	/// Builds the four headings for one ability slot, with player and ability numbered from 1; for
	/// example, player index 0 and ability index 2 give
	/// "Wrestler1_Ability3ID,Wrestler1_Ability3UseCount,Wrestler1_Ability3FullChargeTurnCount,Wrestler1_Ability3GemMatchCount".
	/// </summary>
	private string GetAbilityColumnHeadings(int allPlayerIndex, int abilityIndex)
	{
		int playerNumber = allPlayerIndex + 1;
		int abilityNumber = abilityIndex + 1;
		PlayerState player = (allPlayerIndex < 0 || allPlayerIndex >= AllPlayers.Length) ? null : AllPlayers[allPlayerIndex];
		AbilityState ability = (player != null) ? ((abilityIndex >= 0 && abilityIndex < player.AbilitySet.Count) ? player.AbilitySet[abilityIndex] : null) : null;
		string value = "Wrestler" + playerNumber + "_Ability" + abilityNumber + "ID" + ",Wrestler" + playerNumber + "_Ability" + abilityNumber + "UseCount" + ",Wrestler" + playerNumber + "_Ability" + abilityNumber + "FullChargeTurnCount" + ",Wrestler" + playerNumber + "_Ability" + abilityNumber + "GemMatchCount";

		return value;
	}
	/// <summary>
	/// Returns the four values in the same order as GetAbilityColumnHeadings; an index out of range
	/// yields a null ability, and when no stats are found the result is ",,," (four empty fields),
	/// so the columns after it stay aligned.
	/// </summary>
	private string GetAbilityColumnValues(int allPlayerIndex, int abilityIndex)
	{
		// get player and ability
		int playerNumber = allPlayerIndex + 1;
		int abilityNumber = abilityIndex + 1;
		PlayerState player = (allPlayerIndex < 0 || allPlayerIndex >= AllPlayers.Length) ? null : AllPlayers[allPlayerIndex];
		AbilityState ability = (player != null) ? ((abilityIndex >= 0 && abilityIndex < player.AbilitySet.Count) ? player.AbilitySet[abilityIndex] : null) : null;
		AIvsAIAbilityStats abilityStats = GetAIvsAIAbilityStats(ability);
		string value;
		if (abilityStats != null)
		{
			// calculate some values
			value = abilityStats.ID + "," + abilityStats.useCount + "," + abilityStats.fullChargeTurnCount + "," + abilityStats.gemMatchCount;
		}
		else
		{
			// this ability isn't used
			value = ",,,";
		}
		return value;
	}
	/// <summary>
	/// Column order here is ID, Level, Badges, five ability blocks, match counters, damage, one
	/// destroyed-gem column per GemType, then seven HP columns; GetWrestlerColumnValues writes its
	/// fields in this exact order, so a column added here must be added there in both branches.
	/// </summary>
	private string GetWrestlerColumnHeadings(int allPlayerIndex)
	{
		int playerNumber = allPlayerIndex + 1;

		string value = "Wrestler" + playerNumber + "ID" + ",Wrestler" + playerNumber + "Level" + ",Wrestler" + playerNumber + "Badges" + ",";
		// The fixed count of five ability slots must match the loops in GetWrestlerColumnValues,
		// including the empty-row branch.
		for (int i = 0; i < 5; i++)
		{
			value += GetAbilityColumnHeadings(allPlayerIndex, i) + ",";
		}
		value += "Wrestler" + playerNumber + "TurnCount" + ",Wrestler" + playerNumber + "Win" + ",Wrestler" + playerNumber + "PinnedCount" + ",Wrestler" + playerNumber + "PinnedKickoutCount" + ",Wrestler" + playerNumber + "SubmissionCount" + ",Wrestler" + playerNumber + "SubmissionBreakCount" + ",Wrestler" + playerNumber + "CascadeCount";
		value += ",Wrestler" + playerNumber + "ExtraTurnsAwarded" + ",Wrestler" + playerNumber + "ExtraTurnsTaken" + ",Wrestler" + playerNumber + "FourMatchCount";
		value += ",Wrestler" + playerNumber + "TotalDamageDealt" + ",Wrestler" + playerNumber + "DamagePerTurn" + ",Wrestler" + playerNumber + "DestroyedGemCount" + ",";
		// Gem columns follow the order Enum.GetValues returns, and the value loops use the same
		// call, so headings and values line up.
		foreach (GemType gem in Enum.GetValues(typeof(GemType)))
		{
			value += "Wrestler" + playerNumber + "DestroyedGemCount" + "_" + gem.ToString() + ",";
		}
		// The row ends without a trailing comma, matching the last pin HP value, which is written
		// without one.
		value += "Wrestler" + playerNumber + "MaxHP" + ",Wrestler" + playerNumber + "StartingHP" + ",Wrestler" + playerNumber + "Pin1HP" + ",Wrestler" + playerNumber + "Pin2HP" + ",Wrestler" + playerNumber + "Pin3HP" + ",Wrestler" + playerNumber + "Pin4HP" + ",Wrestler" + playerNumber + "Pin5HP";

		return value;
	}
	private string GetWrestlerColumnValues(int allPlayerIndex)
	{
		// get the wrestlerID
		PlayerState player = (allPlayerIndex < 0 || allPlayerIndex >= AllPlayers.Length) ? null : AllPlayers[allPlayerIndex];
		AIvsAIWrestlerStats wrestlerStats = GetAIvsAIWrestlerStats(player);

		string value;
		if (wrestlerStats != null)
		{
			value = wrestlerStats.ID + "," + wrestlerStats.level + ",";
			// Badges column is left empty
			value += "\"" + "\",";
			for (int i = 0; i < 5; i++)
			{
				value += GetAbilityColumnValues(allPlayerIndex, i) + ",";
			}
			value += wrestlerStats.turnCount + "," + wrestlerStats.win + "," + wrestlerStats.pinnedCount + "," + wrestlerStats.pinnedKickoutCount + "," + wrestlerStats.submissionCount + "," + wrestlerStats.submissionBreakCount + "," + wrestlerStats.cascadeCount;
			value += "," + wrestlerStats.extraTurnsAwarded + "," + wrestlerStats.extraTurnsTaken + "," + wrestlerStats.fourMatchCount;
			value += ",";
			// Damage per turn has two decimals, and zero turns gives 0 to avoid dividing by zero;
			// for example, 250 damage over 8 turns writes "31.25".
			value += wrestlerStats.totalDamageDealt + "," + ((wrestlerStats.turnCount > 0) ? ((float)wrestlerStats.totalDamageDealt / (float)wrestlerStats.turnCount) : (0f)).ToString("F2") + ",";
			value += wrestlerStats.destroyedGemCount + ",";
			foreach (GemType gem in Enum.GetValues(typeof(GemType)))
			{
				// A gem type with no dictionary entry writes 0, so every gem column gets a value
				// even if that colour was never destroyed.
				if (wrestlerStats.destroyedGemCountPerGemType.ContainsKey(gem))
				{
					value += wrestlerStats.destroyedGemCountPerGemType[gem].ToString();
				}
				else
				{
					value += 0.ToString();
				}
				value += ",";
			}
			value += wrestlerStats.maxHP + "," + wrestlerStats.startingHP + ",";
			// The pin HP entries are joined by commas with none after the last, so the row ends
			// the way the headings end.
			int pinHPCount = wrestlerStats.pinHP.Length;
			for (int i = 0; i < pinHPCount; i++)
			{
				value += wrestlerStats.pinHP[i];
				if (i < (pinHPCount - 1))
				{
					value += ",";
				}
			}
		}
		else
		{
			// this wrestler isn't used
			value = ",,,";
			for (int i = 0; i < 5; i++)
			{
				value += GetAbilityColumnValues(-1, -1) + ",";
			}
			value += ",,,,,,,,,,,,,";
			foreach (GemType gem in Enum.GetValues(typeof(GemType)))
			{
				value += ",";
			}
			value += ",,,,,,";
		}

		return value;
	}

	// [H:]MM:SS
	private string FormatTime(float seconds)
	{
		int hours = (int)(seconds / 60f / 60f);
		seconds -= hours * 60f * 60f;
		int minutes = (int)(seconds / 60f);
		seconds -= minutes * 60f;
		string value = string.Empty;
		if (hours > 0)
		{
			value += hours + ":";
		}
		value += minutes.ToString("D2") + ":" + ((int)seconds).ToString("D2");
		return value;
	}

	/// <summary>
	/// Everything from the last ".csv" in the prefix onward is removed before "-" is appended; then
	/// the match type, the first playerTeamSize wrestler IDs and an optional match ID follow, each
	/// after "-". For example, prefix "run.csv", IDs ["a","b"], team size 1 and match ID "7" give
	/// "run-" + match type + "-a-7.csv". wrestlerIds is read whenever playerTeamSize is positive.
	/// </summary>
	public static string GetAIvsAIFileName(string filePrefix, XvYMatchType matchType, string[] wrestlerIds, string matchId)
	{
		string value = string.Empty;
		if (!string.IsNullOrEmpty(filePrefix))
		{
			int csvIndex = filePrefix.LastIndexOf(".csv");
			if (csvIndex >= 0)
			{
				filePrefix = filePrefix.Remove(csvIndex);
			}
			value = filePrefix + "-";
		}
		value += matchType.ToString();
		int count = matchType.playerTeamSize;
		for (int i = 0; i < count && i < wrestlerIds.Length; i++)
		{
			value += "-" + wrestlerIds[i];
		}
		if (!string.IsNullOrEmpty(matchId))
		{
			value += "-" + matchId;
		}
		value += ".csv";
		return value;
	}
	/// <summary>
	/// Marks the winner's stats, stamps the end of the game in both game time and unscaled real
	/// time, then saves, passing whether the current wave (stored zero-based, hence the +1) is the
	/// first.
	/// </summary>
	private void SetAIvsAIWin(PlayerType playerType)
	{
		// set the winner
		AIvsAIWrestlerStats wrestlerStats = GetAIvsAIWrestlerStats(Players[(int)playerType]);
		if (wrestlerStats != null)
		{
			wrestlerStats.win = true;
		}
		aivsaiLogInfo.gameEndTime_gametime = Time.time;
		aivsaiLogInfo.gameEndTime_realtime = Time.realtimeSinceStartup;
		int wave = PlayerInfoScript.Instance.StateData.CurrentWave + 1;
		SaveAIvsAILogFile(wave == 1);
	}
	private void SaveAIvsAILogFile(bool firstWave)
	{
	}

	/// <summary>
	/// Awards are ignored during any passive phase other than None or TurnStart, and the count is
	/// capped at 1, so awards don't stack; the log still adds the full requested count. For
	/// example, with extraTurnCount already 1 and count 2, the count stays 1 while
	/// extraTurnsAwarded rises by 2.
	/// </summary>
	public void IncrementExtraTurnCount(int count = 1)
	{
		// PassiveBattlePhase after turn start
		if (passiveBattlePhase != AbilityBattlePhase.None && passiveBattlePhase != AbilityBattlePhase.TurnStart)
		{
			return;
		}

		extraTurnCount += count;
		if (extraTurnCount > 1)
		{
			extraTurnCount = 1;
		}
		SetBroadcastExtraTurn(true);

		// ai vs ai logging
		if (enableAIvsAILogging)
		{
			AIvsAIWrestlerStats wrestlerStats = GetAIvsAIWrestlerStats(currentPlayer);
			if (wrestlerStats != null)
			{
				wrestlerStats.extraTurnsAwarded += count;
			}
		}
	}
	/// <summary>
	/// Uses up one extra turn and flags the current turn as an extra one; there is no lower bound
	/// here, so callers should only call it when an extra turn is pending.
	/// </summary>
	private void DecrementExtraTurnCount()
	{
		extraTurnCount--;
		takingExtraTurn = true;

		// ai vs ai logging
		if (enableAIvsAILogging)
		{
			AIvsAIWrestlerStats wrestlerStats = GetAIvsAIWrestlerStats(currentPlayer);
			if (wrestlerStats != null)
			{
				wrestlerStats.extraTurnsTaken++;
			}
		}
	}

	/// <summary>
	/// Checks run in order: the input-disable flag (unless ignored), then the tutorial pause. With
	/// no board instance, the result is true before the gem and turn checks; otherwise input is
	/// refused while gems are flipping (when checkGems is set). The result is then true only for a
	/// human-controlled side whose turn state, or ability-input state unless ignoreAbility is set,
	/// is current.
	/// </summary>
	public bool CanAcceptUserInput(bool ignoreAbility = false, bool checkGems = true, bool ignoreDisableUserInput = false)
	{
		if (!ignoreDisableUserInput && disableUserInput)
			return false;
		if (tutorialPause)
			return false;

		if (PZGameBoard.Instance == null)
		{
			return true;
		}
		if (checkGems && PZGameBoard.Instance.IsFlippingGems())
		{
			return false;
		}
		return (IsHuman(PlayerType.User) && ((GetCurrentGameState() == GameState.P1Turn) ||
			(!ignoreAbility && GetCurrentGameState() == GameState.P1AbilityUserInput))) ||
			(IsHuman(PlayerType.Opponent) && ((GetCurrentGameState() == GameState.P2Turn) ||
			(!ignoreAbility && GetCurrentGameState() == GameState.P2AbilityUserInput)));
	}

	public void OnSetupBoard()
	{
		TutorialController tutorialController = MisaFen.Singleton<TutorialController>.Instance;
		tutorialController.StartTutorial("Fight1_v2_SetupBoard");
	}

	/// <summary>
	/// Moves are stored flat as four ints per move in the order col1, row1, col2, row2, so readers
	/// must consume the list in groups of four.
	/// </summary>
	public void QueueForcedAIMove(int col1, int row1, int col2, int row2)
	{
		forcedAIMoves.Add(col1);
		forcedAIMoves.Add(row1);
		forcedAIMoves.Add(col2);
		forcedAIMoves.Add(row2);
	}

	/// <summary>
	/// A null ability gives priority 0; otherwise the ability recomputes its cached AI priority
	/// before it is read.
	/// </summary>
	public int CalcAIAbilityPriority(AbilityState a)
	{
		int priority = 0;
		if (a != null)
		{
			a.CacheAIAbilityPriority();
			priority = a.Priority;
		}
		return priority;
	}

	/// <summary>
	/// Clears the match-over pause lock before the puzzle is set back to Ready, restores the user
	/// player and forces a health bar refresh, then counts the resurrection on the user team.
	/// </summary>
	public void Resurrect()
	{
		matchOverPauseLock = false;
		PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Ready, true);
		SetP1TurnBanner();
		Players[(int)PlayerType.User].Resurrect();
		Singleton<BattleHUDControllerATL>.Instance.UpdateHealthBar(Players[(int)PlayerType.User], -1, -1, true);
		Teams[(int)PlayerType.User].resurrectCount++;
	}
	/// <summary>
	/// outcomeTrigger is overwritten only when a trigger other than none is passed; the match is
	/// then marked over, the puzzle stopped and the state set to Idle before the defeat is shown.
	/// </summary>
	public void DontResurrect(OutcomeTrigger outcometrigger=OutcomeTrigger.none)
	{
		if (outcometrigger != OutcomeTrigger.none)
			outcomeTrigger = outcometrigger;

		isMatchOver = true;
		PZGame.Instance.StopGame();
		Singleton<WPGame>.Instance.SetGameState(GameState.Idle, true);
		SetP1Defeated();
	}
	
	/// <summary>
	/// Sets the saved HP to zero for every user wrestler found in the save resources, skipping any
	/// not found, and writes the save once after the loop.
	/// </summary>
	public void ProcessLossByGiveup()
	{
		foreach (PlayerState player in UserPlayers)
		{
			WrestlerItem item = PlayerInfoScript.Instance.SaveData.ResourcesData.GetWrestler(player.Wrestler.Form.ID);
			if (item != null)
				item.SetCurrentHP(0);
		}
		PlayerInfoScript.Instance.SaveWP();
	}

	public static bool IsInTutorialQuest()
	{
		if (Singleton<TutorialController>.HasInstance && !Singleton<TutorialController>.Instance.IsFTUEComplete())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs only on devices that are both low-end and Android. The battle texture is created once
	/// from a resource prefab under the HUD, moved to first sibling so it draws behind the other
	/// HUD children, and left inactive; the arena is cached by its scene path if found.
	/// </summary>
	public void SetupBattleTexture()
	{
		if (!KFFLODManager.IsLowEndDevice() || !KFFLODManager.IsAndroidDevice())
			return;

		//Initialize Back Texture
		if (BattleTextureObject == null)
		{
			GameObject TextureObjPrefab = (GameObject)LORNETIAResourceManager.Instance.LoadResource("UI/All/RT_BattleTexture");
			if (TextureObjPrefab != null)
			{
				BattleTextureObject = Singleton<BattleHUDControllerATL>.Instance.gameObject.InstantiateAsChild(TextureObjPrefab);
			}

			if (BattleTextureObject != null)
			{
				BattleTextureObject.transform.SetAsFirstSibling();
				BattleTextureObject.SetActive(false);
			}
		}
		
		if (ArenaObject == null)
		{
			GameObject Arena = GameObject.Find("/Battle_WrestlerFight/BackgroundSpawnPoint");
			if (Arena != null)
				ArenaObject = Arena;
		}
	}

	public void Show3DScene(bool enable)
	{

	}

    public static int GetHealthCountdownMaxLootGemCount()
    {
        return MiscParams.HealthCountdownMaxLootGems;
    }

	/// <summary>
	/// The parameter is a percentage, so 30 becomes 0.3, and 1 / 0.3 = 3.33 floors to 3 notches,
	/// while 25 gives 4; zero or negative values give 0 rather than dividing by zero.
	/// </summary>
	public static int GetHealthCountdownNotchesPerHealthBar()
	{
        if (MiscParams.HealthCountdownPercentage <= 0)
            return 0;

		//NOTE: MiscParams.HealthCountdownPercentage is in % format. (i.e 30.00 not 0.3)
        return Mathf.FloorToInt(1f / (MiscParams.HealthCountdownPercentage * 0.01f));
	}

	public void IncreaseAbilityLevel(int playerIndex, GemType color, int amount)
	{
		PlayerState player = Players[playerIndex];
		player.IncreaseAbilityLevel(color, amount);
	}
	public void IncreaseAbilityLevel(int playerIndex, int abilityIndex, int amount)
	{
		PlayerState player = Players[playerIndex];
		player.IncreaseAbilityLevel(abilityIndex, amount);
	}
	public void ClearIncreasedAbilityLevel(int playerIndex, GemType color)
	{
		PlayerState player = Players[playerIndex];
		player.ClearIncreasedAbilityLevel(color);
	}

	/// <summary>
	/// True as soon as any active player on the team can take an active turn; an empty team gives
	/// false.
	/// </summary>
	public bool CanTakeActiveTurn(int teamIndex)
	{
		List<PlayerState> activePlayers = GetActivePlayers(teamIndex).ToList();
		foreach (PlayerState player in activePlayers)
		{
			if (player.CanTakeActiveTurn())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when any active player has a passive whose cooldown has run out and that can fire
	/// during a turn.
	/// </summary>
	public bool HasAvailablePassive(int teamIndex)
	{
		List<PlayerState> activePlayers = GetActivePlayers(teamIndex).ToList();
		foreach (PlayerState player in activePlayers)
		{
			if (player.PassiveAbilitySet.Exists(a => { return (a.CurrentCooldown <= 0.0f && a.Item.isPassiveDuringTurn()); }))
				return true;
		}
		return false;
	}

	/// <summary>
	/// The turn is skipped only if every active player would skip and none is pinned or in a
	/// submission; an empty active list also returns true.
	/// </summary>
	public bool ShouldSkipTurn(int playerIndex)
	{
		List<PlayerState> activePlayers = GetActivePlayers(playerIndex).ToList();
		foreach (PlayerState player in activePlayers)
		{
			if (player.pinned || player.inSubmission || !player.ShouldSkipTurn())
			{
				return false;
			}
		}
		return true;
	}

	public void OnApplicationQuit()
	{
	}

	public void OnApplicationPause()
	{
	}

	/// <summary>
	/// Searches forward from the slot after currentIndex, wrapping to the start, for the first
	/// player with HP above zero; if no other player is alive, currentIndex is returned whatever
	/// its own HP. For example, with HP [5,0,0] and current 1, slot 2 is skipped and index 0 is
	/// returned.
	/// </summary>
	private int GetNextPlayer(int currentIndex, PlayerState[] playerList)
	{
		for (int i = currentIndex + 1; i < playerList.Length; i++)
		{
			if (playerList[i].HP > 0)
			{
				return i;
			}
		}
		for (int i = 0; i != currentIndex; i++)
		{
			if (playerList[i].HP > 0)
			{
				return i;
			}
		}
		return currentIndex;
	}

	public void LoadFrontEndSceneAfterFade()
	{
		SceneFlowManager.Instance.LoadFrontEndScene();
	}

	/// <summary>
	/// Compares by reference: passing the UserPlayers array itself shows DEFEAT, any other array
	/// shows VICTORY. The popup is skipped if one is already showing, and its button fades to black
	/// and then loads the front end.
	/// </summary>
	public void TempResultMessage(PlayerState[] playerList)
	{
		string message = "MATCH RESULT";
		string buttonMessage = string.Empty;
		if (playerList == UserPlayers)
		{
			buttonMessage = "DEFEAT";
		}
		else
		{
			buttonMessage = "VICTORY";
		}

		if (!Singleton<SimplePopupController>.Instance.IsShowing)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(message, buttonMessage, GoBackToFrontEnd, SimplePopupController.PopupPriority.Normal, false);
		}
	}

	private void GoBackToFrontEnd()
	{
		Singleton<ScreenFadeController>.Instance.ShowBlackFade(new EventDelegate.Callback(LoadFrontEndSceneAfterFade), false);
	}

	/// <summary>
	/// Rebuilds the narrative team as a fresh single-slot array and shares that array with
	/// NarrativeTeams before the slot is filled.
	/// </summary>
	private void SetupNarrativeCharactersFromQuest(QuestData questData)
	{
		int teamSize = 1;
		NarrativePlayers = new PlayerState[teamSize];
		NarrativeTeams = new TeamInfo();
		NarrativeTeams.players = NarrativePlayers;

		UpdateNarrativeTeamInfo(teamSize);

	}

	/// <summary>
	/// Each slot gets a new opponent-side PlayerState with the same fixed character ID, subscribed
	/// to status-effect changes.
	/// </summary>
	private void UpdateNarrativeTeamInfo(int teamSize)
	{
		for (int i = 0; i < teamSize; i++)
		{
			string charid = "CH_Rick_1Star";

			WrestlerItem item = new WrestlerItem(charid, 0);

			PlayerState state = PlayerState.Create(-1);
			state.OnStatusEffectAddOrRemove += OnStatusEffectAddOrRemove;

			NarrativePlayers[i] = state;
			state.Type = PlayerType.Opponent;
			state.Wrestler = item;
		}
	}

	/// <summary>
	/// Drives the coroutine to completion in one call by calling MoveNext until it ends, with
	/// runAsCoroutine false; anything it yields is not waited on, so callers load the character
	/// bundles first, as LoadNarrativeCharacterCoroutine does.
	/// </summary>
	private WrestlerModel LoadNarrativeWrestler(PlayerState _player, int teamIndex, int playerIndex)
	{
		LoadWrestlerResult result = new LoadWrestlerResult();
		var enumerator = LoadNarrativeWrestlerCoroutine(_player, teamIndex, playerIndex, result, null, null, false);
		while (enumerator.MoveNext()) { }
		
		return result.wrestler;
	}

	/// <summary>
	/// In coroutine mode the prefab comes from a resource-manager load that is awaited and then
	/// read from param; otherwise the character bundle is taken from the skin visual, with bundle
	/// loads tried when loading from ODB and the bundle is missing, and the bundle is re-read
	/// before the prefab load. result and the callback are both filled even when no prefab was
	/// found, with a null wrestler.
	/// </summary>
	private IEnumerator LoadNarrativeWrestlerCoroutine(PlayerState _player, int teamIndex, int playerIndex, LoadWrestlerResult result, Action<LoadWrestlerResult, object> loadWrestlerCallback = null, object callbackParam = null, bool runAsCoroutine = true)
	{
		WrestlerModel wrestlerModel = null;
		UnityEngine.Object prefab = null;
		AssetBundleType assetBundleType = LORNETIAResourceManager.Instance.LoadSSFromODB() ? AssetBundleType.ALLINONE_EQUIPED : AssetBundleType.WRESTLER;

		var visualData = _player.Wrestler.EquipedSkinVisual;
		if (runAsCoroutine)
		{
			var param = new LoadResourceCallbackParam();
			string bundleName = visualData.GetCharacterAssetBundleName();
			int loadId = LORNETIAResourceManager.Instance.StartLoadResourceCoroutine("Characters/" + _player.Wrestler.Prefab, null, bundleName, LoadResourceCallback, param, true, assetBundleType, true);
			yield return LORNETIAResourceManager.Instance.EnumerateLoadResourceCoroutine(loadId);
			prefab = param.loadedResource as UnityEngine.Object;
		}
		else
		{
			AssetBundle charBundle = _player.Wrestler.EquipedSkinVisual.GetODBPackage(ODBPackageType.CHARACTER);
			if (LORNETIAResourceManager.Instance.LoadSSFromODB() && charBundle == null)
			{
				yield return visualData.LoadCharacterAssetBundleAsync(null, null, string.Empty, mLoadCharType);
				if (!_player.Wrestler.IsEquipedSkinVisualDefault())
				{
					yield return visualData.LoadSSTextureAssetBundleAsync();
				}
			}
			charBundle = _player.Wrestler.EquipedSkinVisual.GetODBPackage(ODBPackageType.CHARACTER);
			prefab = LORNETIAResourceManager.Instance.LoadResource(charBundle, "Characters/" + _player.Wrestler.Prefab, assetBundleType);
		}
		
		if (prefab != null)
		{
			GameObject spawnCharacter = null;

			// position player spawnpoint based on wave 
			if (_player.Type == PlayerType.Opponent)
			{
				// Opponents are placed at the background's spawn point for the current wave,
				// everyone else at the spawn point for their team index.
				GameObject waveSpawnPoint = Singleton<WrestlerFightController>.Instance.BattleBGModel.GetWaveSpawnPoint(PlayerInfoScript.Instance.StateData.CurrentWave);
				spawnCharacter = waveSpawnPoint.InstantiateAsChild(prefab as GameObject);
			}
			else
			{
				spawnCharacter = Singleton<WrestlerFightController>.Instance.WrestlerSpawnPoints[teamIndex].InstantiateAsChild(prefab as GameObject);
			}
			// Resets the local offset so the model sits exactly on its spawn point.
			spawnCharacter.transform.localPosition = Vector3.zero;

			LowEndManager.FixShadersInWrestler(spawnCharacter);

			wrestlerModel = spawnCharacter.AddComponent(typeof(WrestlerModel)) as WrestlerModel;
			wrestlerModel.SetPlayer(_player);
			wrestlerModel.PlayerIndex = playerIndex;

			// Registering the model here lets later lookups and the unload coroutines find it by
			// team.
			Singleton<WrestlerFightController>.Instance.WrestlersByType[teamIndex].Add(wrestlerModel);
		}

		if (result != null)
		{
			result.wrestler = wrestlerModel;
		}

		if (loadWrestlerCallback != null)
		{
			loadWrestlerCallback(result, callbackParam);
		}
	}

	public void UnloadNarrativeResources()
	{
		StartCoroutine(UnloadNarrativeCharacters());
	}

	/// <summary>
	/// Yields a frame after each destroyed model and each player slot to spread the work over
	/// frames. Wrestlers marked as required keep their bundles and stay in NarrativePlayers; the
	/// others are unloaded and their slots nulled. The actor count is reset so the next load starts
	/// a new array, and the coroutine ends only once the memory manager is no longer busy.
	/// </summary>
	private IEnumerator UnloadNarrativeCharacters()
	{
		for (int i = 0; i < NarrativeCharacterModels.Count; i++)
		{
			if (NarrativeCharacterModels[i] != null)
			{
				Destroy(NarrativeCharacterModels[i].gameObject);

				Singleton<WrestlerFightController>.Instance.WrestlersByType[1].Remove(NarrativeCharacterModels[i]);
				yield return null;
			}
		}
		NarrativeCharacterModels.Clear();
		yield return null;

		var rwdm = DataManagerCore<RequiredWrestlerDataManager, RequiredWrestlerData>.Instance;
		// Unload assetbundles for the actors
		for (int i = 0; i < NarrativePlayers.Length; i ++)
		{
			if (NarrativePlayers[i] != null && NarrativePlayers[i].Wrestler != null && NarrativePlayers[i].Wrestler.Form != null && !rwdm.IsRequiredWrestler(NarrativePlayers[i].Wrestler.Form))
			{
				NarrativePlayers[i].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.CHARACTER);
				NarrativePlayers[i].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.SKIN_VARIANT);
				NarrativePlayers[i].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.ALLINONE);
				WeaponItem weapon = NarrativePlayers[i].Wrestler.GetEquippedWeapon(true);
				if (weapon != null)
				{
					weapon.Weapon.UnloadweaponAssetBundle();
				}
				NarrativePlayers[i] = null;
			}
			yield return null;
		}
		narrativeActorCount = 0;

		LORNETIAMemoryManager.Instance.UnloadUnusedAssetsAsync();

		while (LORNETIAMemoryManager.Instance.busy)
		{
			yield return null;
		}
	}

	public void LoadNarrativeCharacter(string actor_id, int slot)
	{
		StartCoroutine(LoadNarrativeCharacterCoroutine(actor_id, slot));
	}

	/// <summary>
	/// narrativeActorCount is incremented before any yield, so overlapping calls see different
	/// counts. The first actor creates a new five-slot array, and later actors take the first empty
	/// slot, which reuses slots freed by UnloadNarrativeCharacter.
	/// </summary>
	private IEnumerator LoadNarrativeCharacterCoroutine(string actor_id, int slot)
	{
		int narrativeTeamSize = 5;
		int count = narrativeActorCount;
		narrativeActorCount++;
		if (count == 0)
		{
			NarrativePlayers = new PlayerState[narrativeTeamSize];
			NarrativeTeams = new TeamInfo();
			NarrativeTeams.players = NarrativePlayers;
		}
		else
		{
			for (int i = 0; i < NarrativePlayers.Length; i++)
			{
				if (NarrativePlayers[i] == null)
				{
					count = i; 
					break;
				}
			}
		}

		WrestlerItem wrestler = new WrestlerItem(actor_id, 0);

		PlayerState playerstate = PlayerState.Create(-1);
		playerstate.OnStatusEffectAddOrRemove += OnStatusEffectAddOrRemove;

		NarrativePlayers[count] = playerstate;
		playerstate.Type = PlayerType.Opponent;
		playerstate.Wrestler = wrestler;
	
		// The team index comes from the player type, which was just set to Opponent.
		int teamIndex = (int)NarrativeTeams.players[count].Type;	
		var visualData = NarrativeTeams.players[count].Wrestler.EquipedSkinVisual;
		// Bundles are loaded here, asynchronously, because LoadNarrativeWrestler runs its load
		// synchronously and does not wait on yielded loads.
		if (LORNETIAResourceManager.Instance.LoadSSFromODB())
		{
			yield return visualData.LoadCharacterAssetBundleAsync(null, null, string.Empty, mLoadCharType);
			if (!NarrativeTeams.players[count].Wrestler.IsEquipedSkinVisualDefault())
			{
				yield return visualData.LoadSSTextureAssetBundleAsync();
			}
		}

		WrestlerModel NewCharacter = LoadNarrativeWrestler(NarrativeTeams.players[count], teamIndex, count);
		if (NewCharacter != null)
		{
			NewCharacter.Init(count, narrativeTeamSize, mLoadPlacement, mLoadCharType, slot);
			NewCharacter.Type = NarrativeTeams.players[count].Type;

			NewCharacter.gameObject.name += ("_narrative_" + count.ToString());
			yield return StartCoroutine(ReloadRuntimeAnimationPackages(NarrativeTeams.players[count], NewCharacter, false));
		}

		// The model is stored at the same index as its player slot, replacing a slot nulled by an
		// earlier unload, or inserted when the list is shorter.
		if (count < NarrativeCharacterModels.Count)
		{
			NarrativeCharacterModels[count] = NewCharacter;
		}
		else
		{
			NarrativeCharacterModels.Insert(count, NewCharacter);
		}

		//Spawn low end camera and shadows
		if (!KFFLODManager.IsLowEndDevice())
		{
			if(KFFLODManager.IsLowCPUAny())
				LowEndManager.Instance.InitDelayed(WPGame.HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);
		}
		else
			LowEndManager.Instance.InitDelayed(WPGame.HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);

		// The coroutine finishes only after the same delay given to the low-end setup.
		yield return new WaitForSeconds(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);
	}

	public void UnloadNarrativeResource(string id)
	{
		StartCoroutine(UnloadNarrativeCharacter(id));
	}

	/// <summary>
	/// Finds the first narrative player whose form ID matches. Its model slot is set to null rather
	/// than removed, so the other models keep indices that match their player slots. After one
	/// frame the bundles are unloaded, the player slot is freed, the actor count is decremented and
	/// the memory manager is awaited; an unknown ID only yields once.
	/// </summary>
	private IEnumerator UnloadNarrativeCharacter(string id)
	{
		int index = -1;
		bool found = false;
		for (int i = 0; i < NarrativePlayers.Length; i++)
		{
			if (NarrativePlayers[i] != null && NarrativePlayers[i].Wrestler != null && NarrativePlayers[i].Wrestler.Form != null && NarrativePlayers[i].Wrestler.Form.ID == id)
			{
				index = i;
				found = true;
				break;
			}
		}

		if (found)
		{
			WrestlerModel model = MisaFen.Singleton<WrestlerFightController>.Instance.GetWrestlerModel(NarrativePlayers[index]);
			int modelIndex = NarrativeCharacterModels.IndexOf(model);
			if (modelIndex >= 0)
			{
				MisaFen.Singleton<WrestlerFightController>.Instance.WrestlersByType[1].Remove(model);
				Destroy(NarrativeCharacterModels[modelIndex].gameObject);
				NarrativeCharacterModels[modelIndex] = null;
			}
		}

		yield return null;

		if (found)
		{
			if (NarrativePlayers[index] != null && NarrativePlayers[index].Wrestler != null && NarrativePlayers[index].Wrestler.Form != null)
			{
				NarrativePlayers[index].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.CHARACTER);
				NarrativePlayers[index].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.SKIN_VARIANT);
				NarrativePlayers[index].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.ALLINONE);
				WeaponItem weapon = NarrativePlayers[index].Wrestler.GetEquippedWeapon(true);
				if (weapon != null)
				{
					weapon.Weapon.UnloadweaponAssetBundle();
				}
				NarrativePlayers[index] = null;
			}
			narrativeActorCount--;

			LORNETIAMemoryManager.Instance.UnloadUnusedAssetsAsync();

			while (LORNETIAMemoryManager.Instance.busy)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// The HUD is repopulated only after the new player has been added to UserPlayers, while the
	/// model itself loads in the coroutine.
	/// </summary>
	public void CharacterJoin(string id)
	{
		bool joinSuccessful = AddJoinedPlayerInfo(id);
		if (joinSuccessful)
		{
			StartCoroutine(LoadJoinedCharacter());
			Singleton<BattleHUDControllerATL>.Instance.Populate();
		}
	}

	/// <summary>
	/// Rejects an empty ID, a team already holding five players, and a character whose form ID is
	/// already present. The ID is first tried as a quest loadout at the active quest's difficulty
	/// (0 with no quest) and otherwise used directly as a wrestler ID.
	/// </summary>
	private bool AddJoinedPlayerInfo(string loadoutID)
	{
		if (string.IsNullOrEmpty(loadoutID))
		{
			return false;
		}

		//max 5 characters. Can't allow more than that
		int currUserPlayerCount = UserPlayers.Count(p => p != null);
		if (currUserPlayerCount >= 5)
		{
			return false;
		}

		//If this call is for a new character
		string characterID = null;
		QuestData quest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
		int difficulty = ((quest == null) ? 0 : quest.Difficulty);
		QuestLoadoutData loadout = DataManagerCore<QuestLoadoutDataManager, QuestLoadoutData>.Instance.GetDataWithDifficulty(loadoutID, difficulty, true);
		if (loadout != null)
		{
			characterID = loadout.WrestlerID;
		}
		else
		{
			characterID = loadoutID;
		}


		//Bail out if this is a duplicate character
		if (Array.Exists(UserPlayers, p => p != null && p.Wrestler.Form.ID == characterID))
		{
			return false;
		}

		int oldLength = UserPlayers.Length;
		int newLength = oldLength + 1;

		// Grows the array by one and then takes the first null slot, which may be an earlier gap
		// rather than the new last slot.
		Array.Resize(ref UserPlayers, newLength);

		int emptyUserPlayerSlot = UserPlayers.IndexOf(null);
		if (emptyUserPlayerSlot < 0)
		{
			return false;
		}

		WrestlerItem item = null;
		if (loadout != null)
		{
			item = new WrestlerItem(loadout);
		}
		else
		{
			var wrestlerForm = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(characterID, true);
			item = new WrestlerItem(wrestlerForm, 0);
		}

        // Set this wrestlerItem as the rental bot
        item.IsBot = true;

		PlayerState playerState = PlayerState.Create(-1);
		playerState.OnStatusEffectAddOrRemove += OnStatusEffectAddOrRemove;
		playerState.Init(PlayerType.User, item);

		UserPlayers[emptyUserPlayerSlot] = playerState;
		// Array.Resize replaces the array, so the team's reference has to be pointed at the new
		// UserPlayers before UpdateAllPlayer runs.
		Teams[(int)PlayerType.User].players = UserPlayers;		
		UpdateAllPlayer();
		return true;
	}
}
