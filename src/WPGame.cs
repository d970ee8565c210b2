using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MisaFen;
using LoadingScreen_Config;

public partial class WPGame : MisaFen.Singleton<WPGame>
{
	#region Modify GameState of Game State Machine
	public void SetGameState( GameState state, bool processStateLogic = true ) {	
		
		// Gem info is hidden only when leaving a turn state for a different state. Re-entering the
		// same turn state keeps the popup.
		if(state != mGameState)
		{
			switch(mGameState)
			{
				case GameState.P1Turn:
				case GameState.P2Turn:
					AbilityHelp.Instance.HideGemInfo();
					break;
			}
		}
		
		mGameState = state;
		gameStateStartTime = Time.time;
		// State and start time are updated even when processStateLogic is false. Callers use that
		// to re-label the state without re-running its entry logic, e.g. when the next teammate
		// continues the same step.
		CleanupBroadcastExtraTurn();
		if (!processStateLogic) {
			return;
		} 
		
		switch(state)
		{
		case GameState.Idle:
			Show3DScene(true);
			break;
		
		// PLAYER 1 TURN ---
		case GameState.P1Cooldown:
			
			foreach (PlayerState player in GetActivePlayers(0))
			{
				CoolDownAbilities(player);
			}
			
			// Cooldowns are applied before the banner, so turn-start passives see the reduced
			// values.
			SetGameState(GameState.P1TurnBanner);
			
		break;
		
		case GameState.P1TurnBanner:
		
			// The turn counters advance only on the user's banner, so one count covers a user turn
			// and the opponent reply. A wave change sets waveTurnCount to 1 instead.
			totalTurnCount++;
			waveTurnCount++;

			SetPassiveAbilityState(AbilityBattlePhase.TurnStart,PlayerType.User);
		break;
		
		case GameState.P1TurnStart:
			OnStartTurn(PlayerType.User);
		break;
			
		case GameState.P1TurnContinue:
			// This overwrites the state directly, with no recursive call. Turn entry logic,
			// tutorials and OnStartTurn are skipped when play simply resumes.
			mGameState = GameState.P1Turn;
		break;
		
		case GameState.P1RandomColorGems:
			if( !PZGameBoard.Instance.ProcessRandomColorGems() )
				SetP1Turn();
		break;
		
		case GameState.P1CountdownGems:
			if( !PZGameBoard.Instance.ProcessNextCountdownGem() )
			{
				if(countdownGemsDoneCallback != null)
				{
					// The callback is cleared before it is invoked, so one that sets a new
					// countdown callback is not lost or called twice.
					OnCountdownGemsDoneCallback temp = countdownGemsDoneCallback;
					countdownGemsDoneCallback = null;
					temp();
				}
				else
				{
					SetP1Turn();
				}
			}
		break;
					
		case GameState.P1AI:
		case GameState.P1Turn:
			if (!IsWPGameInitDone)
			{
				IsWPGameInitDone = true;
			}
			
			if (state == GameState.P1Turn)
			{
				if (!TutorialController.Instance.IsFTUEComplete())
				{
					TutorialController.Instance.StartTutorialIfPrevStateComplete("Fight1_v2_UseAbility");
					TutorialController.Instance.StartTutorialIfPrevStateComplete("Fight1_v2_PlayMove1");
					TutorialController.Instance.StartTutorialIfPrevStateComplete("Fight1_v2_RefillAbilityMessage2");
					TutorialController.Instance.StartTutorialIfPrevStateComplete("Fight1_v2_UseAbility2");
					TutorialController.Instance.StartTutorialIfPrevStateComplete("Fight1_v2_TimerMessage");
				}
				BattleHUDControllerATL.Instance.ShowUserActiveTurn(true);
			}

			OnStartTurn(PlayerType.User);
		break;
		
		case GameState.P1PlayingMove:
			if( !PZGame.Instance.IsPuzzleStateInvalidMove() )
				BattleHUDControllerATL.Instance.ClosePopups(true);
		break;
		
		// PLAYER 1 TURN END ---
		
		// PLAYER 2 TURN ---
		case GameState.P2Cooldown:
			
			foreach (PlayerState player in GetActivePlayers(1))
			{
				CoolDownAbilities(player);
			}
			
			SetGameState(GameState.P2TurnBanner);
		
		break;
		
		case GameState.P2TurnBanner:
			// Turn-start passives are skipped while the opponent is pinned or in submission. The
			// user banner has no such check.
			if(Players[1].pinned == false && Players[1].inSubmission == false)
			{
				SetPassiveAbilityState(AbilityBattlePhase.TurnStart,PlayerType.Opponent);
			}
		break;
		
		case GameState.P2TurnStart:
			OnStartTurn(PlayerType.Opponent);
		break;
			
		case GameState.P2TurnContinue:
			mGameState = GameState.P2Turn;
		break;
			
		case GameState.P2RandomColorGems:
			if( !PZGameBoard.Instance.ProcessRandomColorGems() )
				SetP2Turn();
		break;
		
		case GameState.P2CountdownGems:
			if( !PZGameBoard.Instance.ProcessNextCountdownGem() )
			{
				if (countdownGemsDoneCallback != null)
				{
					OnCountdownGemsDoneCallback temp = countdownGemsDoneCallback;
					countdownGemsDoneCallback = null;
					temp();
				}
				else
				{
					SetP2Turn();
				}
			}
		break;
			
		case GameState.P2AI:
		case GameState.P2Turn:
			OnStartTurn(PlayerType.Opponent);
		break;
			
		case GameState.P2PlayingMove:
		break;
			
		// PLAYER 2 TURN END ---
			
		case GameState.P1Defeated:
		case GameState.P2Defeated:
			BattleHUDControllerATL.Instance.HideTargetReticle();
		break;
			
		case GameState.P1Ability:
			BattleHUDControllerATL.Instance.ShowUserActiveTurn(false);
			Show3DScene(true);
			CheckBroadcastAbilityEndTurn();
		break;
			
		case GameState.P2Ability:
			Show3DScene(true);
			CheckBroadcastAbilityEndTurn();
		break;
			
		case GameState.HealthCountdown:
			isInHealthCountdown = true;
			OnStartTurn(PlayerType.User);
		break;

		case GameState.P1Victory:

			isMatchOver = true;
			Show3DScene(true);
			WPAnalyticsManager.Instance.SetBattleDurationForBattleDataTrack ();
			CheckAIvsAISettings();
		break;
			
		case GameState.P2Victory:
			isMatchOver = true;
			Show3DScene(true);
			WPAnalyticsManager.Instance.SetBattleDurationForBattleDataTrack ();
			
			if (BattleMessagesController.HasInstance)
			{
				BattleMessagesController.Instance.HideAbilityBanner();
			}
			CheckAIvsAISettings();

		break;
			
		case GameState.P1WaveDefeated:
			BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
			// A wave change counts as a turn toward the total, and the new wave starts at turn 1.
			totalTurnCount++;
			waveTurnCount = 1;
			UpdateOpponents();
			
			StartCoroutine(WaveTransitionLoadModels());
		break;
			
		case GameState.PreWaveEvent:
			StartCoroutine(PreWaveEventHelper());
		break;
			
		case GameState.PostWaveP1DefeatedEvent:
			StartCoroutine(PostWaveEventHelper(GameState.P1Defeated));
		break;
			
		case GameState.PostWaveP2DefeatedEvent:
			StartCoroutine(PostWaveEventHelper(GameState.P2Defeated));
		break;

		case GameState.Intro:
			WPAnalyticsManager.Instance.SetLoadingTimeParametersForBattleDataTrack();
			WPAnalyticsManager.Instance.SetBattleStartTimeForBattleDataTrack();
			if ( LootGemCounter.HasInstance )
			{
				LootGemCounter.Instance.HACKFixLabel ();
			}
		break;
		}// end of switch
	}

	#region State Logic Helpers

	// helper for pre-wave events
	IEnumerator PreWaveEventHelper()
	{
		GameState nextState;
		if (PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play)
		{
			nextState = GameState.WaitForIntro;
		}
		else
		{
			nextState = GameState.Waiting;
		}

		if (!IsDoneLoadingNarrativeAssets)
		{
			NarrativeController.Instance.OnNarrativeAssetsLoaded += OnNarrativeAssetsLoaded;
		}

		if(div != null)
		{
			foreach(System.Delegate handler in div.GetInvocationList())
			{
				System.Collections.Generic.List<object> _parameters  = new System.Collections.Generic.List<object>();
				// Each pre-wave handler runs as its own coroutine, one after another, each
				// finishing before the next starts. Handlers must take no arguments and return
				// IEnumerator, or DynamicInvoke or the cast throws.
				yield return StartCoroutine((IEnumerator)handler.DynamicInvoke(_parameters.ToArray()));
			}
		}

		if (!TutorialController.Instance.IsFTUEComplete() && TutorialController.Instance.StartTutorialIfPrevStateComplete("Fight1_v2_IntroStart"))
		{
			NarrativeController.Instance.SetTutorialNarrativeActive();
			while (NarrativeController.Instance.IsNarrativeActive())
			{
				yield return null;
			}
		}

		// This is called directly so the wait indicator is hidden even if the narrative event
		// never fires. The flag makes a second call harmless, and it also removes the subscription
		// added above.
		OnNarrativeAssetsLoaded();
		SetGameState(nextState);
	}

	void OnNarrativeAssetsLoaded()
	{
		NarrativeController.Instance.OnNarrativeAssetsLoaded -= OnNarrativeAssetsLoaded;
		if (!IsDoneLoadingNarrativeAssets)
		{
			IsDoneLoadingNarrativeAssets = true;
			LoadingScreenController.HideWaitIndicator();
		}
	}

	// helper for post-wave events
	IEnumerator PostWaveEventHelper(GameState nextState)
	{
		if(diw != null)
		{
			foreach(System.Delegate handler in diw.GetInvocationList())
			{
				System.Collections.Generic.List<object> _parameters  = new System.Collections.Generic.List<object>();
				// The only argument is true when the wave ended with P1 defeated.
				_parameters.Add(nextState == GameState.P1Defeated);
				yield return StartCoroutine((IEnumerator)handler.DynamicInvoke(_parameters.ToArray()));
			}
		}
		// Handlers can set their own state while running. This final call still overrides whatever
		// they set.
		SetGameState(nextState); // allow post-wave behaviors to set a new state in their event handlers first
	}

	// helper for loading next wave 
	// NOTE: try not to show loadingScreen2 and then re-show loadingScreen1; new models show automatically on arrival
	IEnumerator WaveTransitionLoadModels() {

		// Start loading, but don't show it
		Coroutine loadWaveCo = StartCoroutine(LoadNewWave(false));

		// since wave state has already updated, need to kludge current one
		int currentWave = PlayerInfoScript.Instance.StateData.CurrentWave;
		
		// we must take care not to signal other behaviors until after new models are asset bundles are loaded
		// otherwise things like FaceSnippet animations will look deformed
		
		WrestlerFightController.Instance.BattleBGModel.ShowComingWaveProps (currentWave);

		// show cool new background animations while new objects are already loading
		yield return StartCoroutine ( MMFightCamera.Instance.WaveCameraTransition(currentWave) );

		// hide the props we conjured for the animations
		// NOTE: state for fought and skipped waves is handled in showModels (called in CreateCharacter)
		WrestlerFightController.Instance.BattleBGModel.HideInactiveWaves (currentWave);

		// now wait for new models to be loaded (which should be quick since the cam translation takes about 4 seconds)
		yield return loadWaveCo;

		// update HUD
		BattleHUDControllerATL.Instance.Populate();
		
		// yield to callbacks if they have been set; then resume
		if(WPGame.div != null)
		{
			SetGameState(GameState.PreWaveEvent);
		}
		else
		{
			SetGameState(GameState.Waiting);
		}

	}
	#endregion //State Logic Helpers
	#endregion // Modify Game State
	
	#region Passive Ability Handling
	
	public bool isInPassiveBattlePhase() {
		return passiveBattlePhase != AbilityBattlePhase.None;
	}
	
	private void SetPassiveAbilityState(AbilityBattlePhase battlePhase, PlayerType playerType)
	{	
		// The queue is cleared even when the phase is None. Setting None therefore also cancels
		// any passives still waiting.
		passiveAbilityQueue.Clear();
		passiveBattlePhase = battlePhase;
		passiveAbilityIsPlayer = (playerType == PlayerType.User);
		if (!isInPassiveBattlePhase()) {
			return;
		}

		// At battle start cooldowns are ignored and reset to 0, so every BattleStart passive fires
		// once. In later phases only abilities whose cooldown has run out (<= 0) are queued.
		bool checkCooldown = (battlePhase != AbilityBattlePhase.BattleStart);


		foreach (PlayerState player in GetActivePlayers(playerType.IntValue))
		{
			// handle passive abilities
			if (!player.ShouldSkipTurn() && !player.HasRecurringEffect(RecurringEffectInfo.Types.AbilityBlock))
			{
				// collect the passive skills
				foreach (AbilityState abilityState in player.PassiveAbilitySet)
				{
					// This assumes every entry in PassiveAbilitySet has a PassiveAbilityData form.
					// Any other form casts to null and throws on the BattlePhase read.
					PassiveAbilityData passiveData = abilityState.Item.Form as PassiveAbilityData;
					if (passiveData.BattlePhase == battlePhase)
					{
						// don't do any checks if we're at battle start
						if (!checkCooldown || abilityState.CurrentCooldown <= 0)
						{
							if (!checkCooldown)
							{
								abilityState.CurrentCooldown = 0;
							}

							passiveAbilityQueue.Enqueue( abilityState );
						}
					}
				}
			}
		}
	}

	private bool ProcessPassiveAbilityState()
	{
		if (!isInPassiveBattlePhase())
		{
			return false;
		}

		// process the one off abilities first
		if (passiveAbilityQueue.Count > 0)
		{

			// Passive abilities only fire from the owning side's TurnStart state, so any other
			// state first hops back there and returns; the queue is kept, and the next call from
			// TurnStart drains it.
			if (passiveAbilityIsPlayer && mGameState != GameState.P1TurnStart)
			{
				// move back to pretty much the start state
				SetGameState(GameState.P1TurnStart);
				return true;
			}
			else if (!passiveAbilityIsPlayer && mGameState != GameState.P2TurnStart)
			{
				// move back to pretty much the start state
				SetGameState(GameState.P2TurnStart);
				return true;
			}
			
			// Abilities that can no longer be used are dropped from the queue silently. Only the
			// first usable one is triggered per call, and its animation callback re-enters this
			// method for the rest.
			while (passiveAbilityQueue.Count > 0)
			{
				AbilityState abilityState = passiveAbilityQueue.Dequeue();

				if (abilityState.CanBeUsed())
				{
					PZGame.Instance.BeginPuzzleGameplay(false);
					BattleHUDControllerATL.Instance.TriggerAbilitySequence(abilityState, true);
					return true;
				}
			}
		}

		// now handle the cleanup
		if (passiveBattlePhase == AbilityBattlePhase.BattleStart)
		{
			if(passiveAbilityIsPlayer)
			{
				// Battle-start passives chain user first, then opponent, then the user's
				// turn-start passives. Each phase change clears the queue, so it must come before
				// the state change that drains it.
				SetPassiveAbilityState(AbilityBattlePhase.BattleStart,PlayerType.Opponent);
				SetGameState(GameState.P2TurnStart);
			}
			else
			{
				// now do the turn start state
				SetPassiveAbilityState(AbilityBattlePhase.TurnStart,PlayerType.User);
				SetGameState(GameState.P1TurnStart);
			}
			return true;
		}
		else if (passiveBattlePhase == AbilityBattlePhase.TurnEnd)
		{
			// TurnEnd is cleared before the next cooldown state. Otherwise the callers that test
			// isInPassiveBattlePhase would route back to TurnStart instead of ending the turn.
			passiveBattlePhase = AbilityBattlePhase.None;

			// Here 0 means the user goes next and 1 the opponent. An extra turn flips the value
			// back to the side that just ended, e.g. the user ends with extraTurnCount 1 and gets
			// 0 again.
			int nextTurnState = (passiveAbilityIsPlayer) ? 1 : 0;
			
			if (extraTurnCount > 0)
			{
				DecrementExtraTurnCount();
				BattleHUDControllerATL.Instance.HideExtraTurnTween();

				nextTurnState = 1 - nextTurnState;
			}

			if (nextTurnState == 0)
			{
				SetP1Cooldown();
			}
			else
			{
				SetP2Cooldown();
			}
			return true;
		}

		passiveBattlePhase = AbilityBattlePhase.None;
		return false;
	}
	#endregion

	#region AI vs AI
	
	private void CheckAIvsAISettings()
	{

	}
	#endregion
	
	#region Pre-Animation work
	// This function handles any work that needs to be done at the START of a turn - which is different from being at the start of an animation

	// Need to have this check so passive abilities do not cool down when team is tagging out.
	private void CoolDownAbilities(PlayerState player)
	{
		// Users skip their first cooldown, while turn count is 0. Opponents always cool down.
		if((int) player.TurnCount > 0 || player.Type == PlayerType.Opponent)
		{
			if (player.pinned == false && player.inSubmission == false)
			{
				if (!player.ShouldSkipTurn())
				{
					bool passiveChanged = false;

					// count down ability cooldowns
					foreach (AbilityState as1 in player.AbilitySet)
					{
						if (as1 != null)
						{
							as1.DecrementCooldown();
						}
					}
					foreach (AbilityState as2 in player.PassiveAbilitySet)
					{
						if (as2 != null)
						{
							// Portraits are repopulated only when some passive cooldown reported a
							// change.
							if (as2.DecrementCooldown())
							{
								passiveChanged = true;
							}
						}
					}
					
					// don't update the tweens unless we absolutely need to
					if (passiveChanged)
					{
						HUDCharacterUIController portrait = BattleHUDControllerATL.Instance.GetHeroPortrait(player);
						portrait.PopulatePassiveAbilities(true);
					}
				}
			}
		}
	}
	#endregion
	#region Post-Animation work
	// This function handles any work that needs to be done after an animation (PZGame, HP update animation, etc)
	
	#region P1 Land
	
	private void AnimationDone_P1RandomColorGems() {
		
		PlayerState damagedCharacter = ApplyCalculatedDamage();

		// Check for target elimination before proceeding to random color gems
		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P1RandomColorGems_AfterEliminations);
		});
	}

	private void AnimationDone_P1RandomColorGems_AfterEliminations() {
		
		PlayerState nextTeammate = SetProcessingTeammate(0, true);
		if (nextTeammate != null)
		{
			SetGameState(GameState.P1RandomColorGems, false);
			return;
		}
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(1)) {
			return;
		}
		
		SetP1Turn();
	}
	
	private void AnimationDone_P1CountdownGems() {
		
		PlayerState damagedCharacter = ApplyCalculatedDamage();
		
		// Check for target elimination before countdown gems
		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P1CountdownGems_AfterEliminations);
		});
	}
	
	private void AnimationDone_P1CountdownGems_AfterEliminations() {

		PlayerState nextTeammate = SetProcessingTeammate(0, true);
		if (nextTeammate != null)
		{
			SetGameState(GameState.P1CountdownGems, false);
			return;
		}
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(1)) {
			return;
		}
		
		SetGameState(GameState.P1CountdownGems);
	}

	public void CheckForTargetElimination(PlayerState _damagedCharacter, EventDelegate.Callback callback = null) {
		
		// Check if the HP is less than 0, if so kill the wrestler and set as the new target
		if (_damagedCharacter.HP <= 0) {
			_damagedCharacter.Eliminate();

			// set the health bar to 0
			BattleHUDControllerATL.Instance.UpdateHealthBar(_damagedCharacter, -1, -1, true);

			//Toggle the big circle behind
			WrestlerFightController.Instance.DimBackgroundDefeat (false);

			WrestlerModel wrestlerModel = WrestlerFightController.Instance.GetWrestlerModel(_damagedCharacter);
			
			if (wrestlerModel != null)
			{
				wrestlerModel.DeathState_ReadyToFade();
			}
			
			// If the damaged character is the current player, use previously selected player as next target
			PlayerState passThisAsParam = CurrentTeam == _damagedCharacter.Type ? null : currentPlayer;
			bool isNextTargetSelected = false;

			// Use the already selected player as the next target
			if (passThisAsParam != null && passThisAsParam.HP > 0)
			{
				isNextTargetSelected = SelectTeamTarget(passThisAsParam);
			}
			else
			{
				isNextTargetSelected = SelectTeamTarget (!_damagedCharacter.Type);
			}
			
			if (!isNextTargetSelected)
			{
				// Hide the indicator that shows who the current wrestler is targeting
				if (_damagedCharacter.Type == PlayerType.Opponent) {
					BattleHUDControllerATL.Instance.HideTargetReticle();
				}
				
				// With no opponent left to target, the continuation waits until every dying
				// opponent model has faded. Clearing callback stops it from also running right
				// away below.
				if (_damagedCharacter.Type == PlayerType.Opponent && callback != null)
				{
					// delay executing callback until all dying CPUs have faded away
					StartCoroutine(WaitForAllCharacterDeletions((int)_damagedCharacter.Type, callback));
					callback = null;  // clear out the callback so that we don't execute it again in a second
				}
			}
		}

		if (callback != null)
		{
			callback();
		}
	}

	IEnumerator WaitForAllCharacterDeletions(int teamIndex, EventDelegate.Callback callback)
	{
		var models = WrestlerFightController.Instance.WrestlersByType[teamIndex];
		// Null model slots are ignored, and the wait lasts as long as any model is in a death
		// state.
		while (models.Any(wm => wm != null && wm.deathState != WrestlerModel.DeathState.none))
		{
			yield return null; 
		}
		if (callback != null)
		{
			callback();
		}
	}
	
	private void AnimationDone_P1PlayingMove()
	{
		StartCoroutine( AnimationDone_P1PlayingMoveCoroutine() );
	}
	
	private IEnumerator AnimationDone_P1PlayingMoveCoroutine()
	{
		// Wait for damage to complete
		while( damageFlyFXCount > 0)
		{
			yield return null;
		}
		
		// Update health and gain ability gems
		PlayerState damagedCharacter = ApplyCalculatedDamage();
		
		// Add a little extra time to let the crack animation to play in 
		yield return new WaitForSeconds(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);
		
		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P1PlayingMove_AfterEliminations);
		});
	}
	
	private void AnimationDone_P1PlayingMove_AfterEliminations()
	{
		// Team moves are resolved one teammate at a time. Each following teammate re-enters the
		// same state until SetProcessingTeammate returns null.
		PlayerState nextTeammate = SetProcessingTeammate(0, true);
		if (nextTeammate != null) {
			SetGameState(GameState.P1PlayingMove);
			return;
		}
		IncrementTurnCount(0);
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(1)) {
			return;
		}
		
		// If a passive phase was opened during the move, play returns to TurnStart to drain it
		// before the turn ends.
		if (isInPassiveBattlePhase()) {
			SetP1TurnStart();
		} else {
			SetP1EndTurn();
		}
	}
	
	private void AnimationDone_P1Ability() {
		StartCoroutine( AnimationDone_P1AbilityCoroutine() );
	}
	
	private IEnumerator AnimationDone_P1AbilityCoroutine()
	{
		// Wait for the activation sequence to complete
		while ((IsHuman(0) && PZGame.Instance.GetPuzzleState() != PZGame.PuzzleState.Ready) || BattleHUDControllerATL.Instance.IsInAbilitySequence())
		{
			yield return null;
		}
		
		BattleMessagesController.Instance.HideAbilityBanner();
		// The opponents' portraits, hidden for the ability's animation, come back as after the opponent's ability.
		BattleHUDControllerATL.Instance.ShowPortraits(true, PlayerType.Opponent);
		
		// Update health and gain ability gems
		PlayerState damagedCharacter = ApplyCalculatedDamage();
		
		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P1Ability_AfterEliminations);
		});
	}
	
	private void AnimationDone_P1Ability_AfterEliminations() {		
		// Item.Form is read here without a null check, while the EndTurn test below does check for
		// null. A null ability therefore throws before that test is reached.
		AbilityState _userAbility = usingAbilityState;

		if (_userAbility.Item.Form.IsTeamInitiated)
		{
			PlayerState nextTeammate = SetProcessingTeammate(0, true);
			if (nextTeammate != null) {
				SetGameState(GameState.P1Ability);
				return;
			}
		}
		
		OnEndAbilitySequence(0);
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(1)) {
			return;
		}
		
		if (isInPassiveBattlePhase()) {
			SetP1TurnStart();
		}
		else if(_userAbility != null && _userAbility.Item != null && _userAbility.Item.Form != null && _userAbility.Item.Form.EndTurn)
		{
			IncrementTurnCount(0);
			SetP1EndTurn();
		}
		else
		{
			// Abilities that do not end the turn run the countdown gems and then give the same
			// player control again.
			SetP1CountdownGems(SetP1Turn);
		}
	}
	#endregion
	
	#region P2 Land
	
	private void AnimationDone_P2RandomColorGems() {
		
		PlayerState damagedCharacter = ApplyCalculatedDamage();

		// Check for target elimination before random color gems
		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P2RandomColorGems_AfterEliminations);
		});
	}
	
	private void AnimationDone_P2RandomColorGems_AfterEliminations() {
		
		PlayerState nextTeammate = SetProcessingTeammate(1, true);
		if (nextTeammate != null)
		{
			SetGameState(GameState.P2RandomColorGems, false);
			return;
		}
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(0)) {
			return;
		}
		
		SetP2Turn();
	}
	
	private void AnimationDone_P2CountdownGems() {
		
		PlayerState damagedCharacter = ApplyCalculatedDamage();

		// Check for target elimination before countdown gems
		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P2CountdownGems_AfterEliminations);
		});
	}

	private void AnimationDone_P2CountdownGems_AfterEliminations() {

		PlayerState nextTeammate = SetProcessingTeammate(1, true);
		if (nextTeammate != null)
		{
			SetGameState(GameState.P2CountdownGems, false);
			return;
		}
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(0)) {
			return;
		}
		
		SetGameState(GameState.P2CountdownGems);
	}
	
	private void AnimationDone_P2PlayingMove() {
		StartCoroutine(AnimationDone_P2PlayingMoveCoroutine());
	}
	
	private IEnumerator AnimationDone_P2PlayingMoveCoroutine()
	{
		// Wait for damage to complete
		while( damageFlyFXCount > 0)
		{
			yield return null;
		}
		
		// Update health and gain ability gems
		PlayerState damagedCharacter = ApplyCalculatedDamage();

		// Add a little extra time to let the crack animation to play in 
		yield return new WaitForSeconds(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);

		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P2PlayingMove_AfterEliminations);
		});
	}
	
	private void AnimationDone_P2PlayingMove_AfterEliminations() {
		
		PlayerState nextTeammate = SetProcessingTeammate(1, true);
		if (nextTeammate != null) {
			SetGameState(GameState.P2PlayingMove);
			return;
		}

		IncrementTurnCount(1);
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(0)) {
			return;
		}
		
		if (isInPassiveBattlePhase()) {
			SetP2TurnStart();
		}
		else {
			SetP2EndTurn();
		}
	}
	
	private void AnimationDone_P2Ability() {
		StartCoroutine(AnimationDone_P2AbilityCoroutine() );
	}
	
	private IEnumerator AnimationDone_P2AbilityCoroutine()
	{
		// Wait for the activation sequence to complete
		while ((IsHuman(1) && PZGame.Instance.GetPuzzleState() != PZGame.PuzzleState.Ready) || BattleHUDControllerATL.Instance.IsInAbilitySequence())
		{
			yield return null;
		}
		
		BattleMessagesController.Instance.HideAbilityBanner();
		BattleHUDControllerATL.Instance.ShowPortraits(true, PlayerType.Opponent); 
		
		// Update health and gain ability gems
		PlayerState damagedCharacter = ApplyCalculatedDamage();
		
		CheckForTargetElimination(damagedCharacter, delegate {
			ProcessCounterAttacks(AnimationDone_P2Ability_AfterEliminations);
		});
	}
	
	private void AnimationDone_P2Ability_AfterEliminations() {
		AbilityState _opponentAbility = usingAbilityState;
		if (_opponentAbility.Item.Form.IsTeamInitiated)
		{
			PlayerState nextTeammate = SetProcessingTeammate(1, true);
			if (nextTeammate != null) {
				SetGameState(GameState.P2Ability);
				return;
			}
		}
		
		OnEndAbilitySequence(1);
		
		BattleHUDControllerATL.Instance.ATLDamageCountClearOnPortraits();
		
		if(CheckForEndGame(0)) {
			return;
		}
		
		if (isInPassiveBattlePhase()) {
			SetP2TurnStart();
		}
		else if(_opponentAbility != null && _opponentAbility.Item != null && _opponentAbility.Item.Form != null && _opponentAbility.Item.Form.EndTurn)
		{
			IncrementTurnCount(1);
			SetP2EndTurn();
		}
		else
		{
			SetP2CountdownGems(SetP2Turn);
		}
	}
	
	#endregion
	
	#region Set Gamestate
	
	// Player 1 turn logic --
	private void SetP1EndTurn() {
		
		OnEndTurn(0);
		// Any pending damage is applied before the TurnEnd passives are collected, so eliminations
		// are settled first. TurnStart then drains them or falls through to cooldown.
		ApplyCalculatedDamage();

		SetPassiveAbilityState(AbilityBattlePhase.TurnEnd,PlayerType.User);
		SetGameState(GameState.P1TurnStart);
	}
	
	// Player 2 turn logic --
	private void SetP2EndTurn() {
		
		OnEndTurn(1);
		ApplyCalculatedDamage();
		
		SetPassiveAbilityState(AbilityBattlePhase.TurnEnd,PlayerType.Opponent);
		SetGameState(GameState.P2TurnStart);
	}
	
	// PLAYER 1 TURN --
	
	private void SetP1Cooldown() {
		
		ApplyCalculatedDamage();
		SetGameState (GameState.P1Cooldown);
	}
	
	// PLAYER 2 TURN --
	
	private void SetP2Cooldown() {
		
		ApplyCalculatedDamage();
		SetGameState (GameState.P2Cooldown);
	}

	private void SetP1TurnBanner() {
		
		ApplyCalculatedDamage();
		SetGameState(GameState.P1TurnBanner);

	}

	private void SetP2TurnBanner() {
		
		ApplyCalculatedDamage();
		SetGameState(GameState.P2TurnBanner);
	}
	
	// PLAYER 1 TURN START --
	
	private void SetP1TurnStart() {
		
		ApplyCalculatedDamage();
		SetGameState(GameState.P1TurnStart);
	}

	// PLAYER 2 TURN START --
	
	private IEnumerator SetP2TurnStartAfterDelay(float delay) {
		yield return new WaitForSeconds(delay);
		SetP2TurnStart();
	}
	
	private void SetP2TurnStart() {

		ApplyCalculatedDamage();
		SetGameState(GameState.P2TurnStart);
	}
	  
	// PLAYER 1 TURN COUNTDOWN GEMS ---
	
	private void SetP1CountdownGems(OnCountdownGemsDoneCallback callback)
	{
		ApplyCalculatedDamage();
		countdownGemsDoneCallback = callback;
		SetGameState(GameState.P1CountdownGems);
	}

	// PLAYER 1 TURN CHANGE THE COLORS ---
	
	private void SetP1RandomColorGems() {
		
		ApplyCalculatedDamage();
		SetGameState(GameState.P1RandomColorGems);
	}

	// PLAYER 1 AI ---

	private IEnumerator FinishSetP1AI()
	{
		SetGameState(GameState.Idle);
		while (PZGame.Instance.GetPuzzleState() != PZGame.PuzzleState.Play)
		{
			yield return null;
		}

		SetGameState(GameState.P1AI);

		// don't let the AI use moves if they're pinned
		bool isPinned = Players[0].pinned && (int)Players[0].HP <= 0;
		if (!isPinned)
		{
			StartCoroutine(PlayerAI(0));
		}
	}
		
	private void SetP1Turn() {
	
		ApplyCalculatedDamage();
		PZGame.Instance.BeginPuzzleGameplay(true);

		if (IsCPU(0))
		{
			StartCoroutine(FinishSetP1AI());
		}
		else
		{
			StartCoroutine(FinishSetP1Turn());
		}
	}

	IEnumerator FinishSetP1Turn()
	{
		// The state sits at Idle until the puzzle board reports Play, so the turn logic never
		// starts on a board that is not ready.
		SetGameState(GameState.Idle);
		while (PZGame.Instance.GetPuzzleState() != PZGame.PuzzleState.Play)
		{
			yield return null;
		}
		SetGameState(GameState.P1Turn);
	}
	// ---------------------------------------------------------------------------------------
	
	// PLAYER 2 TURN COUNTDOWN GEMS ---
	private void SetP2CountdownGems(OnCountdownGemsDoneCallback callback)
	{
		ApplyCalculatedDamage();
		countdownGemsDoneCallback = callback;
		SetGameState(GameState.P2CountdownGems);
	}
	
	// PLAYER 2 TURN CHANGE THE COLORS ---
	private void SetP2RandomColorGems() {
		
		ApplyCalculatedDamage();
		SetGameState(GameState.P2RandomColorGems);
	}

	// COPY P1 AI
	private IEnumerator FinishSetP2AI()
	{
		SetGameState(GameState.Idle);
		while (PZGame.Instance.GetPuzzleState() != PZGame.PuzzleState.Play)
		{
			yield return null;
		}
		SetGameState(GameState.P2AI);

		// don't let the AI use moves if they're pinned
		bool isPinned = Players[1].pinned && (int)Players[1].HP <= 0;
		if (!isPinned)
		{
			StartCoroutine(PlayerAI(1));
		}
	}

	// COPY P1 TURN
	private void SetP2Turn() {
	
		ApplyCalculatedDamage();
		PZGame.Instance.BeginPuzzleGameplay(true);
	
		if (IsCPU(1))
		{
			StartCoroutine(FinishSetP2AI());
		}
		else
		{
			StartCoroutine(FinishSetP2Turn());
		}
	}
	#endregion // Set Gamestate
	
	#endregion // Post-Animation
}
