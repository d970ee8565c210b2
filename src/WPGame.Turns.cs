/*
 * Runs the turn flow of a match between two teams, indexed 0 and 1, in which each team's gem
 * matches become attacks by its wrestlers. A turn starts in ProcessTurnStart and moves through
 * chained callbacks: start-of-turn resets, strike damage over time, an elimination check, and then
 * either ending the turn at once or setting up countdown and random-colour gems. Attacks go
 * through ProcessAttack, which applies team-wide power, block and combo modifiers once, at the
 * first teammate, and then resolves each teammate in turn through processingTeammateIndex and
 * SetProcessingTeammate. Queued counter attacks are resolved afterwards, and status effects are
 * processed at turn end. The file also holds drop-rate and boost upkeep, pin meter notch settings,
 * human or CPU control per team, and the per-wrestler statistics kept in AI-versus-AI runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MisaFen;

public partial class WPGame : Singleton<WPGame>
{
	private void CheckBroadcastAbilityEndTurn()
	{
	}

	private void SetBroadcastExtraTurn(bool flag)
	{
	}

	/// <summary>
	/// Chooses who attacks: if the ability is not team-initiated, only its owner attacks, and
	/// nobody does when the owner is null. Otherwise, including when no ability is given, every
	/// teammate that is non-null, not eliminated, able to act and not skipping is yielded in slot
	/// order. The filter runs lazily, so each enumeration reads current player state.
	/// </summary>
	private IEnumerable<PlayerState> GetActiveAttackers(int teamIndex, AbilityState abilityState = null)
	{
		if (abilityState != null && !abilityState.Item.Form.IsTeamInitiated)
		{
			PlayerState owner = abilityState.OwnerPlayer;
			if (owner != null)
			{
				yield return owner;
			}
		}
		else
		{
			foreach (PlayerState player in Teams[teamIndex].players)
			{
				if (player != null && !player.Eliminated && player.CanTakeActiveTurn() && !player.ShouldSkipTurn())
				{
					yield return player;
				}
			}
		}
	}

	/// <summary>
	/// Yields the team's non-eliminated players in slot order, lazily, so the result reflects
	/// eliminations made since the call.
	/// </summary>
	public IEnumerable<PlayerState> GetActivePlayers(int teamIndex)
	{
		foreach (PlayerState player in Teams[teamIndex].players)
		{
			if (!player.Eliminated)
			{
				yield return player;
			}
		}
	}

	/// <summary>
	/// Returns true as soon as one player on the team is not eliminated.
	/// </summary>
	public bool IsTeamAlive(int teamIndex)
	{
		foreach (PlayerState player in Teams[teamIndex].players)
		{
			if (!player.Eliminated)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Advances the teammate cursor used while resolving attacks. A negative index means the team
	/// has finished and null is returned. With next set, the cursor moves on only while the
	/// opposing team is still alive; otherwise it becomes -1. The scan then skips eliminated,
	/// unable or skipping teammates. Example with three slots where slot 1 is eliminated and the
	/// cursor is at 0: next moves it to 1, which is skipped, and slot 2 is returned.
	/// </summary>
	public PlayerState SetProcessingTeammate(int teamInd, bool next = false)
	{
		if (processingTeammateIndex < 0)
		{
			return null;
		}

		if (next)
		{
			if (IsTeamAlive(1 - teamInd))
			{
				processingTeammateIndex++;
			}
			else
			{
				processingTeammateIndex = -1;
				return null;
			}
		}

		PlayerState[] teammates = Teams[teamInd].players;
		while (processingTeammateIndex < teammates.Length)
		{
			PlayerState teammate = teammates[processingTeammateIndex];
			// currentPlayer is set for every slot examined, including slots that are then skipped.
			currentPlayer = teammate;
			if (!teammate.Eliminated && teammate.CanTakeActiveTurn() && !teammate.ShouldSkipTurn())
			{
				return teammate;
			}
			processingTeammateIndex++;
		}

		// When a next scan runs past the last slot, the cursor wraps to 0. A scan without next
		// leaves it at the array length, so later calls also return null.
		if (next)
		{
			processingTeammateIndex = 0;
		}
		return null;
	}

	/// <summary>
	/// The player's Type is used as the team index, so player types must map onto the Teams array.
	/// </summary>
	public int GetTeammateIndex(PlayerState player)
	{
		return UnityExtensions.IndexOf(Teams[(int)player.Type].players, player);
	}

	/// <summary>
	/// In AI-versus-AI mode, preview boosts are built from both lineups before the fight boosts are
	/// updated. Drop rates and ability fill amounts are then recalculated so they use the new
	/// boosts.
	/// </summary>
	private void UpdateFightBoost(bool _init, MatchMode matchMode)
	{
		if (useAIvsAISettings)
		{
			Singleton<BoostController>.Instance.UpdatePreviewBoosts(
				UserPlayers.ToList().ConvertAll(p => p.Wrestler).ToArray(),
				OpponentPlayers.ToList().ConvertAll(p => p.Wrestler).ToArray(),
				matchMode);
		}
		Singleton<BoostController>.Instance.UpdateFightBoosts(_init, matchMode);
		UpdateDropRate(false);
		UpdateBoostRelatedValue();
	}

	/// <summary>
	/// Null slots are skipped. Each player's ability maximum fill is recomputed before its portrait
	/// repopulates, so the HUD shows the updated meters.
	/// </summary>
	public void UpdateBoostRelatedValue()
	{
		foreach (PlayerState player in AllPlayers)
		{
			if (player == null)
			{
				continue;
			}
			player.UpdateAbilityMaxFillAmount();
			HUDCharacterUIController portrait = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(player);
			portrait.PopulateActiveAbilities(true);
			portrait.PopulatePassiveAbilities(false);
		}
	}

	/// <summary>
	/// Does nothing for a null player. The model comes from the argument or is looked up from the
	/// fight controller. It stays inactive while its animations load and is reactivated before
	/// animator indexes are set. On the first load of a player its character objects are then
	/// hidden.
	/// </summary>
	public IEnumerator ReloadRuntimeAnimationPackages(PlayerState _player, WrestlerModel _model = null, bool _isInitialPlayerLoad = false)
	{
		if (_player != null)
		{
			WrestlerModel model;
			if (_model != null)
			{
				model = _model;
			}
			else
			{
				model = Singleton<WrestlerFightController>.Instance.GetWrestlerModel(_player);
			}
			model.gameObject.SetActive(false);
			yield return StartCoroutine(Singleton<WrestlerFightController>.Instance.LoadRuntimeAllInOneAnimations(_player, model));
			model.gameObject.SetActive(true);
			model.SetAnimatorIndexes(_player);
			if (_isInitialPlayerLoad)
			{
				model.HideCharacterObjects(true);
			}
		}
	}

	/// <summary>
	/// Rebuilds gem spawn weight bonuses from scratch. Every gem type's bonus is cleared first, so
	/// repeated calls do not stack.
	/// </summary>
	public bool UpdateDropRate(bool _initial = false)
	{
		foreach (GemType gemType in Enum.GetValues(typeof(GemType)))
		{
			DataManagerCore<GemDataManager, GemData>.Instance.ClearWeightBonus(gemType);
		}

		int totalBonus = 0;
		// Rainbow gems and types without data get no bonus. For the rest, each active player on
		// both teams adds its boosted weight minus the normal weight. Example: normal weight 100
		// and two players boosted to 110 and 105 give a bonus of 15.
		foreach (GemType gemType in Enum.GetValues(typeof(GemType)))
		{
			if (gemType == GemType.Rainbow)
			{
				continue;
			}

			GemData gemData = DataManagerCore<GemDataManager, GemData>.Instance.GetDataByGemType(gemType);
			if (gemData == null)
			{
				continue;
			}

			int normalWeight = gemData.NormalWeight;
			int bonus = 0;
			for (int team = 0; team < 2; team++)
			{
				foreach (PlayerState player in GetActivePlayers(team))
				{
					if (_initial)
					{
						bonus += Singleton<BoostController>.Instance.ApplyInitialDropRate(player, normalWeight, gemType) - normalWeight;
					}
					else
					{
						bonus += Singleton<BoostController>.Instance.ApplyDropRate(player, normalWeight, gemType) - normalWeight;
					}
				}
			}

			if (bonus != 0)
			{
				DataManagerCore<GemDataManager, GemData>.Instance.AddWeightBonusPercentage(gemType, bonus);
			}
			totalBonus += bonus;
		}
		// Bonuses are summed over all gem types, so a negative bonus on one type can cancel a
		// positive one on another and make this false.
		return totalBonus > 0;
	}

	/// <summary>
	/// Adds one to the turn count of every active player on the team, but only when the index is
	/// within the Players array.
	/// </summary>
	private void IncrementTurnCount(int playerIndex)
	{
		if (playerIndex >= 0 && playerIndex < Players.Length)
		{
			foreach (PlayerState player in GetActivePlayers(playerIndex))
			{
				player.TurnCount = player.TurnCount + 1;
			}

			if (enableAIvsAILogging)
			{
				AIvsAIWrestlerStats wrestlerStats = GetAIvsAIWrestlerStats(Players[playerIndex]);
				if (wrestlerStats != null)
				{
					wrestlerStats.turnCount = Players[playerIndex].TurnCount;
				}
			}
		}

		if (enableAIvsAILogging)
		{
			// Statistics use fullChargeTurnCount as a counter: while it is zero or negative, each
			// turn lowers it by one. On the turn the ability can first be used, the value is
			// flipped to positive, so later turns no longer change it. Example: 0, then -1 and -2,
			// then usable on the third turn, gives 3.
			foreach (AbilityState ability in Players[playerIndex].AbilitySet)
			{
				AIvsAIAbilityStats abilityStats = GetAIvsAIAbilityStats(ability);
				if (abilityStats != null && abilityStats.fullChargeTurnCount <= 0)
				{
					abilityStats.fullChargeTurnCount--;
					if (ability.CanBeUsed())
					{
						abilityStats.fullChargeTurnCount = Mathf.Abs(abilityStats.fullChargeTurnCount);
					}
				}
			}
		}
	}

	private void WrestlerEntranceLoadDoneCallback()
	{
	}

	/// <summary>
	/// Entrance completion moves the game into the Intro state.
	/// </summary>
	private void WrestlerEntranceDoneCallback()
	{
		SetGameState(GameState.Intro, true);
	}

	/// <summary>
	/// Counts the non-null wrestlers in the player's roster, but never returns less than 1.
	/// </summary>
	public static int GetPlayerWrestlerCount()
	{
		List<WrestlerItem> wrestlers = UnityExtensions.FindAll(Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers, m => m != null);
		if (wrestlers != null && wrestlers.Count > 0)
		{
			return wrestlers.Count;
		}
		return 1;
	}

	/// <summary>
	/// Without an active quest a single opponent is assumed.
	/// </summary>
	public static int GetOpponentWrestlerCount(int _wave = 0)
	{
		QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		if (quest != null)
		{
			return quest.GetOpponentWrestlerCount(_wave);
		}
		return 1;
	}

	/// <summary>
	/// For team ids of 0 or below, the result depends on the quest's opponent count for wave 0; for
	/// any other id it depends on the quest's player team size. Either way it is true when that
	/// count is at most one. It is false when no quest is active.
	/// </summary>
	public static bool IsTagMode(int teamId)
	{
		QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		if (quest != null)
		{
			if (teamId <= 0)
			{
				return quest.GetOpponentWrestlerCount(0) <= 1;
			}
			return quest.PlayerTeamSize <= 1;
		}
		return false;
	}

	/// <summary>
	/// Falls back to SINGLE when no quest is active.
	/// </summary>
	public static XvYMatchType GetMatchType()
	{
		QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		if (quest != null)
		{
			return quest.GetXvYMatchType(false);
		}
		return XvYMatchType.SINGLE;
	}

	/// <summary>
	/// First stage of a turn start. Strike damage over time is applied to the opposing team's
	/// target, and the next stage runs only when that callback fires.
	/// </summary>
	private void ProcessTurnStart(int teamIndex)
	{
		OnBeginTurn(teamIndex);
		PlayerState target = GetTeamTarget((PlayerType)(1 - teamIndex));
		ApplyStrikeDamageOverTime(target, () => ProcessTurnStart_AfterStrikeGems(teamIndex));
	}

	private void ProcessTurnStart_AfterStrikeGems(int teamIndex)
	{
		OnBeginTurn_AfterStrikeGems(teamIndex);
		PlayerState target = GetTeamTarget((PlayerType)(1 - teamIndex));
		// Eliminations caused by strike damage are resolved before deciding whether the turn can
		// go ahead.
		CheckForTargetElimination(target, () => ProcessTurnStart_AfterEliminations(teamIndex));
	}

	private void ProcessTurnStart_AfterEliminations(int teamIndex)
	{
		// If the game has ended, the puzzle is set back to Ready and no turn logic follows.
		if (CheckForEndGame(teamIndex))
		{
			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Ready, true);
			return;
		}

		bool cannotAct = !CanTakeActiveTurn(teamIndex);
		bool skipTurn = ShouldSkipTurn(teamIndex);
		// A team that cannot act, or must skip, ends its turn at once. Its turn count rises only
		// when it is unable to act but not skipping.
		if (skipTurn || cannotAct)
		{
			if (cannotAct && !skipTurn)
			{
				IncrementTurnCount(teamIndex);
			}
			PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.Ready, true);
			if (teamIndex == 0)
			{
				SetP1EndTurn();
			}
			else
			{
				SetP2EndTurn();
			}
		}
		else if (teamIndex == 0)
		{
			// A team that can play first sets up countdown gems, with random-colour gems as the
			// follow-up callback.
			SetP1CountdownGems(SetP1RandomColorGems);
		}
		else
		{
			SetP2CountdownGems(SetP2RandomColorGems);
		}
	}

	/// <summary>
	/// Returns a forced target for a berserk or confused attacker, or null to keep the current one.
	/// Target-locked attackers are never redirected. Berserk and Confusion both mark the attacker
	/// as affected. A Confusion effect that passes its chance check turns the attack on the
	/// attacker's own team and stops the scan.
	/// </summary>
	public PlayerState SelectTargetFromConfuseOrBerserk(PlayerState _attacker)
	{
		if (_attacker.isTargetLocked)
		{
			return null;
		}

		bool isAffected = false;
		bool targetOwnTeam = false;
		foreach (StatusEffectInfo effect in _attacker.statusEffectList)
		{
			TargetingEffectInfo targeting = effect as TargetingEffectInfo;
			if (targeting == null)
			{
				continue;
			}

			if (targeting.Type == TargetingEffectInfo.Types.Berserk)
			{
				isAffected = true;
			}
			else if (targeting.Type == TargetingEffectInfo.Types.Confusion)
			{
				isAffected = true;
				if (targeting.checkPercentChance())
				{
					targetOwnTeam = true;
					break;
				}
			}
		}

		if (isAffected)
		{
			PlayerType targetTeam = (PlayerType)(1 - (int)_attacker.Type);
			// The attack turns inward only if another non-eliminated teammate exists; otherwise it
			// stays on the opposing team.
			if (targetOwnTeam && Array.Exists(Teams[(int)_attacker.Type].players, c => c != null && !c.Eliminated && c != _attacker))
			{
				targetTeam = _attacker.Type;
			}

			// Picks uniformly among targetable characters. If there are none, null is returned and
			// the target is unchanged.
			List<PlayerState> candidates = GetTargetableCharacters(targetTeam, _attacker);
			if (candidates.Count > 0)
			{
				int randomIndex = LORNETIARandom.GetRandomIndex(candidates.Count);
				return candidates[randomIndex];
			}
		}
		return null;
	}

	/// <summary>
	/// Works only when the attacker switches between targets of different class IDs, since the
	/// rock-paper-scissors modifier cannot change otherwise. The modifier for the new matchup
	/// replaces the "RPS" entry in the attacker's gem damage. The portrait total and arrow are
	/// refreshed only when damage entries exist.
	/// </summary>
	private void TryUpdateGemDamageRPS(PlayerState attacker, PlayerState newTarget, PlayerState previousTarget)
	{
		if (previousTarget == null || newTarget == null || previousTarget.Wrestler.Form.GetClassID() == newTarget.Wrestler.Form.GetClassID())
		{
			return;
		}

		int teammateIndex = GetTeammateIndex(attacker);
		CalculatedNumberComposite damage = PZGame.Instance.GetTotalGemDamage(teammateIndex);
		if (damage != null && damage.EntryCount() > 0)
		{
			float rpsModifier = DataManagerCore<RPSDataManager, RPSData>.Instance.GetRPSModifier(attacker.Wrestler.Form, newTarget.Wrestler.Form);
			damage.UpdateValues("RPS", rpsModifier, true, false);
			HUDCharacterUIController portrait = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(attacker);
			if (portrait.IsShowingAttackValue())
			{
				portrait.ATLDamageCountUpOnPortrait_WithNewTotal(damage.GetFinalValue(), GemType.None, false);
			}
			portrait.UpdateRPSArrowIndicator();
		}
	}

	/// <summary>
	/// processingTeammateIndex is 0 only for the first teammate of a turn, so team-wide modifiers
	/// are applied once. Later teammates resolve individually.
	/// </summary>
	private void ProcessAttack(int teamIndex, AbilityState abilityState, bool endTurn, EventDelegate.Callback callback)
	{
		SetGameState(GameState.Idle, true);
		if (processingTeammateIndex == 0)
		{
			StartCoroutine(ProcessAttack_TeamModifiers(teamIndex, abilityState, endTurn, callback));
		}
		else
		{
			ProcessAttack_Individual(teamIndex, abilityState, endTurn, callback);
		}
	}

	private IEnumerator ProcessAttack_TeamModifiers(int teamIndex, AbilityState abilityState, bool endTurn, EventDelegate.Callback callback)
	{
		// Waits until flying damage effects have landed, so the totals read below include every
		// matched gem.
		while (!Singleton<BattleHudVFXController>.Instance.isFlyDone || damageFlyFXCount > 0)
		{
			yield return null;
		}

		List<PlayerState> attackers = new List<PlayerState>(GetActiveAttackers(teamIndex, abilityState));
		List<PZGameBlock> powerGems = PZGameBoard.Instance.GetModifiedGems(GemModifier.Power, teamIndex);
		// Power gems belong to the attacking team and block gems to the defending team. Portrait
		// damage is recalculated only when at least one such gem exists.
		List<PZGameBlock> blockGems = PZGameBoard.Instance.GetModifiedGems(GemModifier.Block, 1 - teamIndex);
		if (powerGems.Count > 0 || blockGems.Count > 0)
		{
			Dictionary<PlayerState, int> damageByAttacker = new Dictionary<PlayerState, int>();
			foreach (PlayerState attacker in attackers)
			{
				int teammateIndex = GetTeammateIndex(attacker);
				CalculatedNumberComposite damage = PZGame.Instance.GetTotalGemDamage(teammateIndex);
				AdjustDamageForPowerAndBlockGems(attacker, ref damage, powerGems, blockGems);
				damageByAttacker[attacker] = damage.GetFinalValue();
			}
			yield return Singleton<BattleHUDControllerATL>.Instance.ATLDamageValueOnPortraits(damageByAttacker, false, null);
		}

		float comboMultiplier = GetComboMultiplier();
		// A combo multiplier above 1 scales both damage and healing of every attacker. Only damage
		// is shown on the portraits before the combo counter is hidden.
		if (comboMultiplier > 1f)
		{
			Dictionary<PlayerState, int> comboDamageByAttacker = new Dictionary<PlayerState, int>();
			foreach (PlayerState attacker in attackers)
			{
				int teammateIndex = GetTeammateIndex(attacker);
				CalculatedNumberComposite damage = PZGame.Instance.GetTotalGemDamage(teammateIndex);
				CalculatedNumberComposite healing = PZGame.Instance.GetTotalGemHealing(teammateIndex);
				damage.Multiply(CalculatedNumberType.ComboMultiplier.ToString(), comboMultiplier, false);
				healing.Multiply(CalculatedNumberType.ComboMultiplier.ToString(), comboMultiplier, false);
				comboDamageByAttacker[attacker] = damage.GetFinalValue();
			}
			yield return Singleton<BattleHUDControllerATL>.Instance.ATLDamageValueOnPortraits(comboDamageByAttacker, true, null);
			Singleton<BattleHUDControllerATL>.Instance.HideComboCounter(teamIndex);
		}

		CheckForIncrementExtraTurnCount();
		ProcessAttack_Individual(teamIndex, abilityState, endTurn, callback);
	}

	/// <summary>
	/// Resolves one attacker. With no ability, or a team-initiated one, the current teammate comes
	/// from the cursor; otherwise the ability owner attacks. With no attacker the callback runs at
	/// once.
	/// </summary>
	private void ProcessAttack_Individual(int teamIndex, AbilityState abilityState, bool endTurn, EventDelegate.Callback callback)
	{
		bool hasAbility = abilityState != null;
		PlayerState player = !hasAbility || abilityState.Item.Form.IsTeamInitiated ? SetProcessingTeammate(teamIndex, false) : abilityState.OwnerPlayer;
		if (player == null)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}

		PlayerState target = GetCurrentTarget(player);
		// Confusion and berserk re-targeting applies to gem attacks and to attackers other than
		// the owner of the ability being used. RPS damage is updated before the target changes, so
		// it compares the old and new targets.
		if (!hasAbility || (usingAbilityState.OwnerPlayer != null && player != usingAbilityState.OwnerPlayer))
		{
			PlayerState newTarget = SelectTargetFromConfuseOrBerserk(player);
			if (newTarget != null && target != newTarget)
			{
				TryUpdateGemDamageRPS(player, newTarget, target);
				player.SetTargetCharacter(newTarget, true);
				target = newTarget;
			}
		}

		int teammateIndex = GetTeammateIndex(player);
		CalculatedNumberComposite damage = PZGame.Instance.GetTotalGemDamage(teammateIndex);
		CalculatedNumberComposite healing = PZGame.Instance.GetTotalGemHealing(teammateIndex);
		// calcDmgState captures this attacker's final gem damage and healing for the damage
		// sequence that follows.
		calcDmgState = new CalculateDamageState(player, target, damage.GetFinalValue(), healing.GetFinalValue());

		if (target.Eliminated)
		{
			callback();
		}
		else
		{
			bool isShowingPortraitAttack = false;
			// The lambda captures isShowingPortraitAttack as a variable, so it sees the value set
			// after TriggerCombo when it runs later, and closes the portrait attack before calling
			// the callback.
			EventDelegate.Callback onComboDone = () =>
			{
				if (isShowingPortraitAttack)
				{
					Singleton<BattleHUDControllerATL>.Instance.ShowPortraitAttack(player, false, false, false);
				}
				if (callback != null)
				{
					callback();
				}
			};

			int animationTier = CalcAttackAnimationTier(player);
			int comboTier;
			// No matches gives tier -1. Gem attacks, or abilities with a positive animation tier,
			// use the animation tier. Other abilities use 1 if they have damage and -1 if not.
			// Example: an ability with animation tier 0 and 120 damage gets tier 1.
			if (matchList.Count == 0)
			{
				comboTier = -1;
			}
			else if (!hasAbility || animationTier > 0)
			{
				comboTier = animationTier;
			}
			else
			{
				comboTier = calcDmgState.origCalculatedDamage > 0 ? 1 : -1;
			}

			Singleton<BattleHUDControllerATL>.Instance.TriggerCombo(comboTier, player, (int)calcDmgState.origCalculatedDamage, onComboDone, target, hasAbility);
			if (!hasAbility || comboTier > 0)
			{
				if (!target.Eliminated)
				{
					Singleton<BattleHUDControllerATL>.Instance.ShowPortraitAttack(player, true, false, false);
					isShowingPortraitAttack = true;
				}
			}
		}
	}

	/// <summary>
	/// The coroutine starts only when counters are queued; otherwise the callback runs straight
	/// away.
	/// </summary>
	private void ProcessCounterAttacks(EventDelegate.Callback callback)
	{
		if (counterAttackQueue.Count > 0)
		{
			StartCoroutine(ProcessCounterAttacksCo(callback));
		}
		else if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator ProcessCounterAttacksCo(EventDelegate.Callback callback)
	{
		// Counters wait until the camera has finished moving for an ability.
		while (Singleton<MMFightCamera>.Instance.IsMovingForAbility)
		{
			yield return null;
		}

		// Iterates over a snapshot of the queue and skips counters whose target is null or
		// eliminated.
		AttackInfo[] counters = counterAttackQueue.ToArray();
		foreach (AttackInfo counter in counters)
		{
			if (counter.target == null || counter.target.Eliminated)
			{
				continue;
			}
			yield return ProcessCounterAttackCo(counter.initiator, counter.target);
			// If a counter ends the game, the ability in use is cleared and the coroutine stops
			// without clearing the queue or calling the callback.
			if (CheckForEndGame((int)counter.target.Type))
			{
				usingAbilityState = null;
				yield break;
			}
		}

		counterAttackQueue.Clear();
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// A counter needs two distinct, non-eliminated players on opposing teams, an attacker without
	/// a SkipNumberOfTurns effect, and a Counter recurring effect on the attacker.
	/// </summary>
	private IEnumerator ProcessCounterAttackCo(PlayerState counterAttacker, PlayerState target)
	{
		if (counterAttacker == null || target == null || counterAttacker == target || counterAttacker.Type == target.Type ||
			counterAttacker.Eliminated || target.Eliminated || counterAttacker.HasRecurringEffect(RecurringEffectInfo.Types.SkipNumberOfTurns))
		{
			yield break;
		}

		RecurringEffectInfo counterAttack = counterAttacker.FindRecurringEffect(RecurringEffectInfo.Types.Counter);
		if (counterAttack == null)
		{
			yield break;
		}

		yield return new WaitForSeconds(HEALTH_COUNTDOWN_NOTCH_CRACK_DELAY);

		// The Counter effect is consumed, and its callback parameter is the flat damage.
		// calcDmgState is swapped for the counter's values during the damage sequence and restored
		// afterwards, so the interrupted attack keeps its own numbers.
		counterAttacker.RemoveStatusEffect(counterAttack);
		CalculateDamageState oldDmgState = calcDmgState;
		int damage = Convert.ToInt32(counterAttack.effectCallbackParam);
		calcDmgState = new CalculateDamageState(counterAttacker, target, damage, 0);
		counterAttacker.SetTargetCharacter(target, false);
		Singleton<BattleHUDControllerATL>.Instance.ShowPortraitAttack(counterAttacker, true, false, false);

		bool wait = true;
		Animator animator = Singleton<WrestlerFightController>.Instance.GetAnimator(counterAttacker);
		AnimTriggerInfo info = new AnimTriggerInfo(animator, counterAttacker, string.Empty, -1, -1, false);
		// The coroutine polls a flag that the completion callback clears, turning the
		// callback-based damage sequence into something it can wait on.
		Singleton<WrestlerFightController>.Instance.PlayDamageSequence(info, target, () => { wait = false; }, null);
		while (wait)
		{
			yield return null;
		}

		Singleton<BattleHUDControllerATL>.Instance.ShowPortraitAttack(counterAttacker, false, false, false);
		calcDmgState = oldDmgState;

		wait = true;
		// The elimination check uses the same flag pattern, so the next counter starts only after
		// this target is resolved.
		CheckForTargetElimination(target, () => { wait = false; });
		while (wait)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Clears leftover counters and points the teammate cursor at slot 0. The outcome trigger is
	/// cleared only when neither side's Players entry is pinned or in submission, so an ongoing pin
	/// or submission keeps its trigger.
	/// </summary>
	private void OnBeginTurn(int playerIndex)
	{
		counterAttackQueue.Clear();
		processingTeammateIndex = 0;
		int otherIndex = playerIndex == 0 ? 1 : 0;
		if (!Players[playerIndex].pinned && !Players[playerIndex].inSubmission && !Players[otherIndex].pinned && !Players[otherIndex].inSubmission)
		{
			outcomeTrigger = OutcomeTrigger.none;
		}
		PZGame.Instance.OnBeginTurn();
		ResetCalculations(-1);
	}

	/// <summary>
	/// Applies start-of-turn health effects to each active player and advances the owner's
	/// countdown gems by -1. Ability charged-turn counts rise only after the first turn of the
	/// wave.
	/// </summary>
	private void OnBeginTurn_AfterStrikeGems(int playerIndex)
	{
		foreach (PlayerState player in GetActivePlayers(playerIndex))
		{
			OnBeginTurnForCharacter(player);
		}
		PZGameBoard.Instance.AddToCountdownGems(GemModifierData.AffectedPlayer.Owner, -1, false);
		takingExtraTurn = false;
		if (waveTurnCount > 1)
		{
			IncrementAbilityChargedTurnCount(playerIndex);
		}
		Singleton<TutorialModuleController>.Instance.CheckTrigger("battle");
	}

	private void IncrementAbilityChargedTurnCount(int playerIndex)
	{
		foreach (PlayerState player in GetActivePlayers(playerIndex))
		{
			if (player != null)
			{
				player.IncrementAbilityChargedTurnCount();
			}
		}
	}

	/// <summary>
	/// Health effect values are positive for healing and negative for damage, and the label shows
	/// the negated value. Healing is skipped under HealBlock. Example: poison -30 and regen +10
	/// apply 20 damage, or 30 under HealBlock.
	/// </summary>
	private void OnBeginTurnForCharacter(PlayerState player)
	{
		int totalHealthChange = 0;
		bool tookDamage = false;
		foreach (KeyValuePair<StatusEffectData.EffectType, int> healthEffect in player.CalculateHealthEffects())
		{
			if (healthEffect.Value == 0)
			{
				continue;
			}

			int damageValue = -healthEffect.Value;
			if (damageValue < 0 && player.HasRecurringEffect(RecurringEffectInfo.Types.HealBlock))
			{
				continue;
			}

			totalHealthChange += healthEffect.Value;
			if (damageValue > 0)
			{
				tookDamage = true;
			}

			string spriteTag = StatusEffectData.GetTMPSpriteTag(healthEffect.Key);
			Singleton<BattleMessagesController>.Instance.SpawnDamageLabel(null, player, damageValue, spriteTag);
		}

		if (totalHealthChange != 0)
		{
			// The net change is applied as one damage call. The hit reaction plays only if some
			// effect dealt damage, and a model at zero HP or below is readied to fade.
			ApplyDamage(null, player, -totalHealthChange, false, false);
			if (tookDamage)
			{
				Singleton<WrestlerFightController>.Instance.PlayDamageReactions(null, player, 1);
			}
			if (player.HP <= 0)
			{
				WrestlerModel model = Singleton<WrestlerFightController>.Instance.GetWrestlerModel(player);
				model.DeathState_ReadyToFade();
			}
		}

		// With the auto charge-up feature on, players who are not pinned, in submission or
		// skipping get a fixed fill on every ability, or only on finishers when that setting is
		// enabled.
		if (Feature_AutoAbilityChargeUp_Version >= 1 && !player.pinned && !player.inSubmission && !player.ShouldSkipTurn())
		{
			for (int i = 0; i < player.AbilitySet.Count; i++)
			{
				AbilityState ability = player.AbilitySet[i];
				if (ability != null)
				{
					if (!MiscParams.AutoAbilityChargeUpFinisherOnly || ability.IsFinisher())
					{
						Singleton<BattleHUDControllerATL>.Instance.FillAbilityMeter(ability, (float)MiscParams.AutoAbilityChargeUpAmount);
					}
				}
			}
		}
	}

	/// <summary>
	/// Every active player on both teams processes turn passage and its recurring, targeting and
	/// damage boost effects. The flag tells each player whether its own team just took the turn.
	/// </summary>
	private void OnEndTurn(int teamIndex)
	{
		for (int team = 0; team < 2; team++)
		{
			bool isActiveTeam = team == teamIndex;
			foreach (PlayerState player in GetActivePlayers(team))
			{
				player.SetTurnPassedForHealthEffects();
				player.ProcessRecurringEffects(isActiveTeam);
				player.ProcessTargetingEffects(isActiveTeam);
				player.ProcessDamageBoostEffects(isActiveTeam);
			}
		}
	}

	/// <summary>
	/// Clears the puzzle-side damage totals and the current damage state together.
	/// </summary>
	private void ResetCalculations(int teammateInd = -1)
	{
		PZGame.Instance.ResetCalculations(teammateInd);
		calcDmgState = null;
	}

	/// <summary>
	/// Builds a wrestler from the current AI-versus-AI match settings. Opponents, with player type
	/// 1, are offset by the player team size; for example, team size 2 and opponent index 0 give
	/// slot 2. Entries without abilities or trainers reuse the last ones seen, and entries that
	/// have them replace the remembered set.
	/// </summary>
	private WrestlerItem GetDebugWrestler(int playerType, int index)
	{
		if (useAIvsAISettings)
		{
			AIvsAISettings settings = Resources.Load("AIvsAISettings", typeof(AIvsAISettings)) as AIvsAISettings;
			if (settings != null && settings.matches != null && settings.matches.Length > 0 &&
				currentAIvsAIMatchIndex >= 0 && currentAIvsAIMatchIndex < settings.matches.Length)
			{
				int playerTeamSize = settings.matches[currentAIvsAIMatchIndex].matchType.playerTeamSize;
				int slot = index + (playerType == 1 ? playerTeamSize : 0);
				if (slot >= 0 && slot < settings.matches[currentAIvsAIMatchIndex].wrestlers.Length)
				{
					AIvsAISettings.WrestlerSetting setting = settings.matches[currentAIvsAIMatchIndex].wrestlers[slot];
					bool hasAbilities = setting.abilities != null && setting.abilities.Length > 0;
					bool hasTrainers = setting.trainers != null && setting.trainers.Length > 0;
					WrestlerItem wrestler = new WrestlerItem(setting, hasAbilities ? null : lastAbilities, hasTrainers ? null : lastTrainers);
					if (hasAbilities)
					{
						lastAbilities = setting.abilities;
					}
					if (hasTrainers)
					{
						lastTrainers = setting.trainers;
					}
					if (wrestler != null)
					{
						// Current HP is set from the item's HP before the wrestler is returned.
						// Outside AI-versus-AI mode, or with no valid match or slot, null is
						// returned.
						wrestler.SetCurrentHP(wrestler.HP);
						return wrestler;
					}
				}
			}
		}
		return null;
	}

	private WrestlerItem GetRandomWrestler()
	{
		// The integer Random.Range excludes its upper bound, so the index is always within the
		// data count.
		int randomIndex = UnityEngine.Random.Range(0, DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetDataCount());
		WrestlerData data = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(randomIndex);
		WrestlerItem wrestler = new WrestlerItem(data, 0);
		return wrestler;
	}

	public void SaveHP(int playerIndex)
	{
	}

	/// <summary>
	/// Stores an override and pushes the effective count to the pin meter. An override of 0 means
	/// the configured notch type is used.
	/// </summary>
	public void SetNotchCount(int count)
	{
		notchCountOverride = count;
		PinMeter.Instance.SetNotchCount(GetNotchCount());
	}

	public int GetNotchCount()
	{
		return notchCountOverride == 0 ? GetNotchCount(pinMeterNotchCount) : notchCountOverride;
	}

	/// <summary>
	/// Maps the notch type to a count through the array and returns 0 for a type outside it.
	/// </summary>
	public int GetNotchCount(PinMeterNotchCountType pinMeterNotchCount)
	{
		int index = (int)pinMeterNotchCount;
		if (index >= 0 && index < pinMeterNotchCountArray.Length)
		{
			return pinMeterNotchCountArray[index];
		}
		return 0;
	}

	public void SetPlayerControlType(int playerIndex, PlayerControlType t)
	{
		if (playerControlTypes != null && playerIndex >= 0 && playerIndex < playerControlTypes.Length)
		{
			playerControlTypes[playerIndex] = t;
		}
	}

	/// <summary>
	/// Without a configured entry, team 0 defaults to Human and any other index to CPU.
	/// </summary>
	public PlayerControlType GetPlayerControlType(int playerIndex)
	{
		if (playerControlTypes != null && playerIndex >= 0 && playerIndex < playerControlTypes.Length)
		{
			return playerControlTypes[playerIndex];
		}
		return playerIndex == 0 ? PlayerControlType.Human : PlayerControlType.CPU;
	}

	public bool IsHuman(int playerIndex)
	{
		return GetPlayerControlType(playerIndex) == PlayerControlType.Human;
	}

	public bool IsCPU(int playerIndex)
	{
		return GetPlayerControlType(playerIndex) == PlayerControlType.CPU;
	}

	/// <summary>
	/// Team 1 is always CPU, and team 0 becomes CPU only when AI-versus-AI is switched on.
	/// </summary>
	public void SetAIvsAI(bool b)
	{
		SetPlayerControlType(0, b ? PlayerControlType.CPU : PlayerControlType.Human);
		SetPlayerControlType(1, PlayerControlType.CPU);
	}

	/// <summary>
	/// Creates one stats entry per AllPlayers slot, adding null for empty slots, and one ability
	/// entry per AbilitySet slot, including nulls. This keeps the indices aligned for the two
	/// lookups below. pinHP entries start at -1, and every counter starts at zero.
	/// </summary>
	private void InitAIvsAILogging()
	{
		aivsaiLogInfo = new AIvsAILogInfo();
		for (int i = 0; i < AllPlayers.Length; i++)
		{
			if (AllPlayers[i] == null || AllPlayers[i].Wrestler == null)
			{
				aivsaiLogInfo.wrestlerStats.Add(null);
				continue;
			}

			AIvsAIWrestlerStats wrestlerStats = new AIvsAIWrestlerStats();
			wrestlerStats.ID = AllPlayers[i].Wrestler.Form.ID;
			wrestlerStats.level = AllPlayers[i].Wrestler.Level;
			foreach (AbilityState ability in AllPlayers[i].AbilitySet)
			{
				if (ability != null && ability.Item != null && ability.Item.Form != null)
				{
					AIvsAIAbilityStats abilityStats = new AIvsAIAbilityStats();
					abilityStats.ID = ability.Item.Form.ID;
					abilityStats.useCount = 0;
					abilityStats.fullChargeTurnCount = 0;
					abilityStats.gemMatchCount = 0;
					wrestlerStats.abilityStats.Add(abilityStats);
				}
				else
				{
					wrestlerStats.abilityStats.Add(null);
				}
			}
			wrestlerStats.turnCount = 0;
			wrestlerStats.win = false;
			wrestlerStats.pinnedCount = 0;
			wrestlerStats.pinnedKickoutCount = 0;
			wrestlerStats.submissionCount = 0;
			wrestlerStats.submissionBreakCount = 0;
			wrestlerStats.cascadeCount = 0;
			wrestlerStats.extraTurnsAwarded = 0;
			wrestlerStats.extraTurnsTaken = 0;
			wrestlerStats.fourMatchCount = 0;
			wrestlerStats.totalDamageDealt = 0;
			wrestlerStats.destroyedGemCount = 0;
			wrestlerStats.destroyedGemCountPerGemType.Clear();
			wrestlerStats.maxHP = AllPlayers[i].MaxHP;
			wrestlerStats.startingHP = AllPlayers[i].HP;
			for (int j = 0; j < wrestlerStats.pinHP.Length; j++)
			{
				wrestlerStats.pinHP[j] = -1;
			}
			aivsaiLogInfo.wrestlerStats.Add(wrestlerStats);
		}

		aivsaiLogInfo.matchId = matchIdForAIvsAI;
		aivsaiLogInfo.matchType = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.GetXvYMatchType(false);
		aivsaiLogInfo.gameStartTime_gametime = Time.time;
		aivsaiLogInfo.gameStartTime_realtime = Time.realtimeSinceStartup;
		aivsaiLogInfo.gameEndTime_gametime = 0f;
		aivsaiLogInfo.gameEndTime_realtime = 0f;
		aivsaiLogInfo.currentMatchIndex = currentAIvsAIMatchIndex;
		aivsaiLogInfo.currentMatchCount = currentAIvsAIMatchRunCount;
	}

	/// <summary>
	/// Finds the player's slot in AllPlayers and returns the stats at the same index, or null if
	/// the player is not listed.
	/// </summary>
	public AIvsAIWrestlerStats GetAIvsAIWrestlerStats(PlayerState player)
	{
		for (int i = 0; i < AllPlayers.Length; i++)
		{
			if (AllPlayers[i] == player)
			{
				return aivsaiLogInfo.wrestlerStats[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Searches every player's ability set by reference and uses the ability's position to index
	/// the aligned ability stats.
	/// </summary>
	public AIvsAIAbilityStats GetAIvsAIAbilityStats(AbilityState ability)
	{
		for (int i = 0; i < AllPlayers.Length; i++)
		{
			if (AllPlayers[i] == null)
			{
				continue;
			}
			for (int j = 0; j < AllPlayers[i].AbilitySet.Count; j++)
			{
				if (AllPlayers[i].AbilitySet[j] == ability)
				{
					return aivsaiLogInfo.wrestlerStats[i].abilityStats[j];
				}
			}
		}
		return null;
	}
}
