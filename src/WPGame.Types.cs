using MisaFen;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class WPGame: Singleton<WPGame> {

	/// <summary>
	/// Intended to indicate reason why battle ended. Triggering action. 
	/// </summary>
	public enum OutcomeTrigger {
		none,
		finisher,
		ability,
		match,
		quit,
		debug_menu,
	}

	/// <summary>
	/// Other scripts requires queue and need to wait for them to finish.
	/// AI Deck can also know what player is doing
	/// </summary>
	public class Globals {
		public PlayerState AbilityPopupShowingPlayer;
	}

	public enum PlayerControlType
	{
		Human,
		CPU
	};

	public class TeamInfo
	{
		public class ConsumableInfo
		{
			public ObscuredString consumableId;
			public ObscuredInt count;
			public AbilityState abilityState;

			public ConsumableInfo(string consumableId, int count, AbilityState abilityState)
			{
				this.consumableId = consumableId;
				this.count = count;
				this.abilityState = abilityState;
			}
		}

		public PlayerState[] players;
		public PlayerState intendedTarget = null;
		public ObscuredInt gemCount;
		public ObscuredInt lootGemCount;
		public ObscuredInt resurrectCount;
		public ObscuredInt pinnedKickoutCount;
		public ObscuredInt fourMatchCount;
		public ObscuredInt fiveMatchCount;
		public ObscuredInt destroyedLootGemCount;
		public ObscuredInt displayedLootGemCount;
		public List<ConsumableInfo> Consumables = new List<ConsumableInfo>();
		/// <summary>
		/// Counts turns where only an adjacent-gem match was suggested.
		/// </summary>
		public int WrongMatchTurnCount = 0; //Number of turns suggested for adjacent gems match.
		public bool PotentialMatchForAbility = false; //True if member has no charge and four gem match is known to be available.
		public bool PotentialMatchIgnored = false; //Set to false if player can make best move, but instead makes an inferior move. 

		/// <summary>
		/// Spends only when the whole amount is available; an unknown id or too few leaves the
		/// count untouched and returns false.
		/// </summary>
		public bool ReduceConsumableCount(string consumableId, int amount = 1)
		{
			ConsumableInfo matchingConsumable = GetConsumableInfo(consumableId);
			if (matchingConsumable != null && (int)matchingConsumable.count >= amount)
			{
				matchingConsumable.count = (int)matchingConsumable.count - amount;
				return true;
			}
			else
				return false;
		}

		public ConsumableInfo GetConsumableInfo(string consumableId)
		{
			// A null list is treated as empty, so lookups on a team without consumables return
			// null rather than throwing.
			return (Consumables == null ? null : Consumables.Find(ci => ci.consumableId == consumableId));
		}

		public int GetConsumableInfoIndex(string consumableId)
		{
			// Returns -1 both when the id is absent and when the list is null.
			return (Consumables == null ? -1 : Consumables.FindIndex(ci => ci.consumableId == consumableId));
		}
	}

	public enum TargetAttemptResponse {
		allowed,
		cannot_target_dead,
		must_target_taunt,
		cannot_target_stealth,
		unexpected_error
	}

	/// <summary>
	/// Known data about your AI opponents. Will be used to train AI.
	/// </summary>
	public class AIvsAIAbilityStats {
		public string ID;

		/// <summary>
		/// Number of times ability has been successfully used
		/// </summary>
		public int useCount;

		/// <summary>
		/// Number of turn to ability become fully charger.
		/// </summary>
		public int fullChargeTurnCount;

		/// <summary>
		/// Number of time that a match of {N} gems was made
		/// where {N} is the required size of the ability.
		/// This stat is not incremented for matches larger than {N}.
		/// </summary>
		public int gemMatchCount;
	}

	public class AIvsAIWrestlerStats {
		public string ID;
		public int level;
		public int turnCount = 0;					// HP:

		public List<AIvsAIAbilityStats> abilityStats = new List<AIvsAIAbilityStats>();
		/// <summary>
		/// One slot per pin HP threshold in the order 5, 10, 30, 50, 80.
		/// </summary>
		public int[] pinHP = new int[5];			// {5} {10} {30} {50} {80}

		// other score trackers for futur use.

		public bool win = false;					// WIN:
		public int pinnedCount = 0;					// P1
		public int pinnedKickoutCount = 0;			// P1K
		public int submissionCount = 0;				// S
		public int submissionBreakCount = 0;		// SB
		public int cascadeCount = 0;				// CS
		public int extraTurnsAwarded = 0;			// ET: How many extra turns awarded
		public int extraTurnsTaken = 0;				// ETT: How many extra turn taken
		public int fourMatchCount = 0;// How many times this member have made four match gems
		public int totalDamageDealt = 0;// The amount of damage this member did in total
		public int destroyedGemCount = 0;
		public Dictionary<GemType, int> destroyedGemCountPerGemType = new Dictionary<GemType, int>();

		public int maxHP;
		public int startingHP;
	}


	public class AIvsAILogInfo {
		public List<AIvsAIWrestlerStats> wrestlerStats;
		public string matchId;
		public XvYMatchType matchType = XvYMatchType.None;
		public float gameStartTime_gametime;
		public float gameStartTime_realtime;
		public float gameEndTime_gametime;
		public float gameEndTime_realtime;
		public int currentMatchIndex;
		public int currentMatchCount;

		public AIvsAILogInfo() {
			wrestlerStats = new List<AIvsAIWrestlerStats>();
		}
	}

	//---------------------------------------------------------
	// private class definition

	private class AttackInfo
	{
		public PlayerState initiator;
		public PlayerState target;

		public AttackInfo(PlayerState initiator, PlayerState target)
		{
			this.initiator = initiator;
			this.target = target;
		}
	}

	private class SortItem
	{
		public float priority; // the bigger the higher priority
		public object param;
	}

	private class CalculateDamageState
	{
		public PlayerState player;
		public PlayerState targetPlayer;
		/// <summary>
		/// Damage and healing are handed out in parts; the fractional remainders are carried so
		/// that whole points add back up to the original totals.
		/// </summary>
		public ObscuredDouble damageRemaining = 0.0;
		public ObscuredDouble damageRemainingFractionalPart = 0.0;
		public ObscuredDouble origCalculatedDamage = 0.0;
		public ObscuredDouble healingRemaining = 0.0;
		public ObscuredDouble healingRemainingFractionalPart = 0.0;
		public ObscuredDouble origCalculatedHealing = 0.0;

		public CalculateDamageState(PlayerState attacker, PlayerState target, int damage, int healing)
		{
			player = attacker;
			targetPlayer = target;
			damageRemaining = damage;
			origCalculatedDamage = damage;
			healingRemaining = healing;
			origCalculatedHealing = healing;
		}
	}

	private class LoadResourceCallbackParam
	{
		public object loadedResource;
	}

	private delegate void OnCountdownGemsDoneCallback();
	public delegate IEnumerator PreWaveAction();
	public delegate IEnumerator PostWaveAction(bool P1Defeated);

	//---------------------------------------------------------
	/// <summary>
	/// Loads the join character.
	/// </summary>
	/// <returns>The join character.</returns>
	IEnumerator LoadJoinedCharacter() {
		// Takes the last filled slot in UserPlayers as the newly joined character; if every slot
		// is null, index stays -1 and the lookup below throws.
		int index = -1;
		for (int i = UserPlayers.Length - 1; i >= 0; --i) {
			if (UserPlayers[i] != null) {
				index = i;
				break;
			}
		}

		SkinVisualData visualData = Teams[0].players[index].Wrestler.EquipedSkinVisual;

		// Asset bundles are loaded before the model is built, and the skin texture bundle only for
		// a non-default skin.
		if (LORNETIAResourceManager.Instance.LoadSSFromODB()) {
			yield return visualData.LoadCharacterAssetBundleAsync(null, null, string.Empty, this.mLoadCharType);

			if (!Teams[0].players[index].Wrestler.IsEquipedSkinVisualDefault()) {
				yield return visualData.LoadSSTextureAssetBundleAsync(null, null);
			}
		}

		int teammateCount = Teams[0].players.Length;

		WrestlerModel NewCharacter = this.LoadWrestler(Teams[0].players[index], 0, index);
		NewCharacter.Init(index, teammateCount, this.mLoadPlacement, this.mLoadCharType);
		NewCharacter.Type = Teams[0].players[index].Type;

		// The suffix marks joined models apart from those loaded at battle start.
		NewCharacter.gameObject.name = NewCharacter.gameObject.name + "_joined_" + index.ToString();

		// This null check runs after NewCharacter has already been used above, so it cannot
		// prevent a null dereference there.
		if (NewCharacter != null) {
			yield return this.StartCoroutine(this.ReloadRuntimeAnimationPackages(Teams[0].players[index], NewCharacter, true));
		}
	}

	/// <summary>
	/// Occurs when character leaves
	/// We remove the character data from the fight state,
	/// then refresh the battle HUD
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void CharacterLeave(string id) {
		bool foundPlayer = RemoveJoinedPlayerInfo(id);
		if (foundPlayer) {
			BattleHUDControllerATL.Instance.Populate();
		}
	}

	/// <summary>
	/// Removes the joined player information.
	/// </summary>
	/// <returns><c>true</c>, if joined player info was removed, <c>false</c> otherwise.</returns>
	/// <param name="loadoutID">Loadout I.</param>
	private bool RemoveJoinedPlayerInfo(string loadoutID)
	{
		if (string.IsNullOrEmpty(loadoutID))
		{
			return false;
		}

		// Calculate the number of characters
		int playerCount = UserPlayers.Count(p => p != null);

		// Only one player, no way to remove
		if (playerCount <= 1)
		{
			return false;
		}

		string characterID = null;

		QuestData quest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
		int difficulty = quest == null ? 0 : quest.Difficulty;
		// The id may be a quest loadout id or a plain wrestler id; when no loadout matches for the
		// current difficulty it is used as the wrestler id.
		QuestLoadoutData loadout = DataManagerCore<QuestLoadoutDataManager, QuestLoadoutData>.Instance.GetDataWithDifficulty(loadoutID, difficulty, false);
		if (loadout != null)
		{
			characterID = loadout.WrestlerID;
		}
		else
		{
			characterID = loadoutID;
		}

		// Search all the list
		int removeIndex = System.Array.FindIndex(UserPlayers, p => p != null && p.Wrestler.Form.ID == characterID);
		// Not found
		if (removeIndex < 0)
		{
			return false;
		}

		// Only bot characters can be removed
		if (!UserPlayers[removeIndex].Wrestler.IsBot)
		{
			// Not bot
			return false;
		}

		// First remove the model
		WrestlerModel removeModel = WrestlerFightController.Instance.WrestlersByType[0][removeIndex];
		// The model list is only shortened when a model exists, so the model list and UserPlayers
		// stay aligned by index only if every slot has a model.
		if (removeModel != null)
		{
			GameObject.Destroy(removeModel.gameObject);
			WrestlerFightController.Instance.WrestlersByType[0].RemoveAt(removeIndex);
		}

		int i;
		// Move array
		for (i = removeIndex; i < playerCount - 1; i++)
		{
			UserPlayers[i] = UserPlayers[i+1];
			// Update the model's index
			removeModel = WrestlerFightController.Instance.GetWrestlerModel(UserPlayers[i]);
			removeModel.PlayerIndex  = i;
		}

		// Remove the last one
		i = playerCount - 1;
		// Drops the now-duplicated last slot. Teams[0] then shares the same resized array.
		System.Array.Resize(ref UserPlayers, i);
		Teams[0].players = UserPlayers;

		UpdateAllPlayer();

		return true;
	}

	IEnumerator UnloadPlayerCharacter(string id) {
		int index = -1;
		bool found = false;
		for (int i = 0; i < this.NarrativePlayers.Length; i++) {
			if (this.NarrativePlayers[i] != null && this.NarrativePlayers[i].Wrestler != null && this.NarrativePlayers[i].Wrestler.Form != null) {
				string curName = this.NarrativePlayers[i].Wrestler.Form.Name.ToLower();
				// Case-insensitive substring match on the display name; the first narrative actor
				// whose name contains id is unloaded.
				if (curName.Contains(id.ToLower())) {
					index = i;
					found = true;
					break;
				}
			}
		}

		if (found && this.NarrativeCharacterModels[index] != null) {
			GameObject.Destroy(this.NarrativeCharacterModels[index].gameObject);

			this.NarrativeCharacterModels[index] = null;
		}

		// Waits one frame so the destroyed model is gone before its bundles are unloaded.
		yield return null;

		if (found) {
			int playerIndex = index;

			if (this.NarrativePlayers[playerIndex] != null && this.NarrativePlayers[playerIndex].Wrestler != null && this.NarrativePlayers[playerIndex].Wrestler.Form != null) {
				this.NarrativePlayers[playerIndex].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.CHARACTER);
				this.NarrativePlayers[playerIndex].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.SKIN_VARIANT);
				this.NarrativePlayers[playerIndex].Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.ALLINONE);

				WeaponItem curWeaponItem = this.NarrativePlayers[playerIndex].Wrestler.GetEquippedWeapon(true);
				if (curWeaponItem != null)
					curWeaponItem.Weapon.UnloadweaponAssetBundle();

				this.NarrativePlayers[playerIndex] = null;
			}

			// The actor count drops whenever a match was found, even if the player data had
			// already been cleared.
			this.narrativeActorCount--;

			LORNETIAMemoryManager.Instance.UnloadUnusedAssetsAsync(null);

			// The coroutine finishes only after the unused-asset unload is done.
			while (LORNETIAMemoryManager.Instance.busy)
				yield return null;
		}
	}

	private class LoadWrestlerResult {
		public WrestlerModel wrestler;
	}

	public void ClearWrongMatchParameters(int _teamIndex) {
		Teams[_teamIndex].PotentialMatchForAbility = false;
		// Marks the hint as ignored rather than reset, so PotentialMatchIgnored ends up true here.
		Teams[_teamIndex].PotentialMatchIgnored = true;
	}

	public void IncrementAbilityUsedCount() {
		WPAnalyticsManager.Instance.TrackBattleAction("use ability");

		abilityUsedCount++;
	}
}
