using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MisaFen;

/* Class Overview:
 *		The rest of the battle: the teams and their targets, the damage handed out during an
 *	attack, the end of a wave or match, the opponent's AI and the frame loop that moves the game
 *	state machine on when the board, the entrance and the attacks are done.
 */
public partial class WPGame : Singleton<WPGame>
{
	public const float HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION = 0.5f;
	public const float HEALTH_COUNTDOWN_NOTCH_CRACK_DELAY = 0.25f;
	public static int Feature_AutoAbilityChargeUp_Version = 0;
	public static int Feature_HealthCountdown_Version = 0;
	// gems in one line that earn an extra turn
	const int EXTRA_TURN_MATCH_COUNT = 4;

	// coroutines run before a new wave comes in and after a side is defeated
	public static PreWaveAction div;
	public static PostWaveAction diw;

	public AudioClip gemSwapSound;
	public bool disableFX;
	public bool fightCardMode;
	public bool enableAIvsAILogging;
	public bool useAIvsAISettings;
	public int currentAIvsAIMatchIndex;
	public int currentAIvsAIMatchRunCount;
	public string matchIdForAIvsAI;
	public int WeightedGemAmount = 2;
	public PinMeterNotchCountType pinMeterNotchCount = PinMeterNotchCountType.Notches_9;
	public int[] pinMeterNotchCountArray = new int[] { 9, 11, 21, 23, 25, 27, 29, 31, 41, 51 };
	public LoadTestPlacement mLoadPlacement;
	public LoadTestCharType mLoadCharType;
	public GameObject BattleTextureObject;
	public GameObject ArenaObject;

	public TeamInfo[] Teams = new TeamInfo[] { new TeamInfo(), new TeamInfo() };
	public PlayerState[] UserPlayers = new PlayerState[0];
	public PlayerState[] OpponentPlayers = new PlayerState[0];
	public PlayerState[] AllPlayers = new PlayerState[0];
	public TeamInfo NarrativeTeams;
	public PlayerState[] NarrativePlayers = new PlayerState[0];
	public List<WrestlerModel> NarrativeCharacterModels = new List<WrestlerModel>();
	public Globals globals = new Globals();

	public AbilityState currentAbilityState;
	public OutcomeTrigger outcomeTrigger = OutcomeTrigger.none;
	public bool isMatchOver;
	public bool isInHealthCountdown;
	public bool matchOverPauseLock;
	public bool disableUserInput;
	public static bool tutorialPause;
	public int abilityUsedCount;
	public int totalTurnCount;
	public int humanOpponentTurnCount;
	public int damageFlyFXCount;

	GameState mGameState = GameState.LoadingData;
	float gameStateStartTime;
	bool IsWPGameInitDone;
	bool IsDoneLoadingNarrativeAssets;
	int waveTurnCount;
	int extraTurnCount;
	bool takingExtraTurn;
	AbilityBattlePhase passiveBattlePhase = AbilityBattlePhase.None;
	Queue<AbilityState> passiveAbilityQueue = new Queue<AbilityState>();
	bool passiveAbilityIsPlayer;
	OnCountdownGemsDoneCallback countdownGemsDoneCallback;
	AbilityState usingAbilityState;
	PlayerState currentPlayer;
	PlayerType currentTeam = PlayerType.User;
	int processingTeammateIndex;
	CalculateDamageState calcDmgState;
	List<AttackInfo> counterAttackQueue = new List<AttackInfo>();
	List<GemMatch> matchList = new List<GemMatch>();
	public PlayerControlType[] playerControlTypes = new PlayerControlType[] { PlayerControlType.Human, PlayerControlType.CPU };
	AIvsAILogInfo aivsaiLogInfo;
	string[] lastAbilities;
	string[] lastTrainers;
	int notchCountOverride;
	int rainbowGemCount;
	List<int> forcedAIMoves = new List<int>();
	RuntimeAnimatorController camera_animator;
	int narrativeActorCount;
	bool runningAI;
	PZGameGridCell PlayerAI_SelectGridCellForChooseAndModify_selectedGridcell;
	// the state the frame loop saw last, to act once on entering a state
	GameState lastUpdateState = GameState.LoadingData;
	// set when the opponents fell and the post-wave handlers still run
	bool waitingForWaveResult;
	bool questCleared;

	#region Teams and targets

	public List<GemMatch> MatchList
	{
		get { return matchList; }
	}

	public bool usingAbility
	{
		get { return usingAbilityState != null; }
	}

	/// <summary>
	/// The first player of each team still in the fight (or the first of the team when all are
	/// out), by team index.
	/// </summary>
	public PlayerState[] Players
	{
		get { return new PlayerState[] { GetLeadPlayer(0), GetLeadPlayer(1) }; }
	}

	PlayerState GetLeadPlayer(int teamIndex)
	{
		PlayerState[] players = Teams[teamIndex] != null ? Teams[teamIndex].players : null;
		if (players == null || players.Length == 0)
		{
			return null;
		}
		PlayerState alive = Array.Find(players, p => p != null && !p.Eliminated);
		return alive ?? players[0];
	}

	// The side whose turn it is; states outside the two turn blocks keep the last side.
	public PlayerType CurrentTeam
	{
		get
		{
			if (mGameState >= GameState.P1Cooldown && mGameState <= GameState.P1AbilityUserInput)
			{
				currentTeam = PlayerType.User;
			}
			else if (mGameState >= GameState.P2Cooldown && mGameState <= GameState.P2AbilityUserInput)
			{
				currentTeam = PlayerType.Opponent;
			}
			return currentTeam;
		}
	}

	public PlayerState CurrentPlayer
	{
		get { return currentPlayer != null && currentPlayer.Type == CurrentTeam ? currentPlayer : GetLeadPlayer(CurrentTeam); }
	}

	public GameState GetCurrentGameState()
	{
		return mGameState;
	}

	public TeamInfo GetTeam(PlayerType team)
	{
		return Teams[(int)team];
	}

	public PlayerState GetPlayer(int index)
	{
		return index >= 0 && index < UserPlayers.Length ? UserPlayers[index] : null;
	}

	/* Function Overview:
	 *		Builds AllPlayers from the user's players and then the opponents', and gives each its index.
	 */
	void UpdateAllPlayer()
	{
		AllPlayers = UserPlayers.Concat(OpponentPlayers).ToArray();
		for (int i = 0; i < AllPlayers.Length; ++i)
		{
			if (AllPlayers[i] != null)
			{
				AllPlayers[i].allPlayersIndex = i;
			}
		}
	}

	/// <summary>
	/// The players of the team that the attacker may hit: the taunting ones if any taunt, and
	/// stealthy ones only when all are stealthy.
	/// </summary>
	List<PlayerState> GetTargetableCharacters(PlayerType targetTeam, PlayerState attacker)
	{
		List<PlayerState> alive = Teams[(int)targetTeam].players.Where(p => p != null && !p.Eliminated && p != attacker).ToList();
		List<PlayerState> taunting = alive.FindAll(p => p.HasTargetingEffect(TargetingEffectInfo.Types.Taunt));
		if (taunting.Count > 0)
		{
			return taunting;
		}
		List<PlayerState> visible = alive.FindAll(p => !p.HasTargetingEffect(TargetingEffectInfo.Types.Stealth));
		return visible.Count > 0 ? visible : alive;
	}

	public TargetAttemptResponse CanTargetCharacter(PlayerState target)
	{
		if (target == null)
		{
			return TargetAttemptResponse.unexpected_error;
		}
		if (target.Eliminated)
		{
			return TargetAttemptResponse.cannot_target_dead;
		}
		List<PlayerState> targetable = GetTargetableCharacters(target.Type, null);
		if (targetable.Contains(target))
		{
			return TargetAttemptResponse.allowed;
		}
		return targetable.Exists(p => p.HasTargetingEffect(TargetingEffectInfo.Types.Taunt)) ? TargetAttemptResponse.must_target_taunt : TargetAttemptResponse.cannot_target_stealth;
	}

	// The enemy that the team attacks; a fallen or untargetable one is replaced first.
	public PlayerState GetTeamTarget(PlayerType team)
	{
		TeamInfo info = Teams[(int)team];
		if (info.intendedTarget == null || info.intendedTarget.Eliminated || !GetTargetableCharacters(!team, null).Contains(info.intendedTarget))
		{
			SelectTeamTarget(team);
		}
		return info.intendedTarget ?? GetLeadPlayer(!team);
	}

	public void SetTeamTarget(PlayerType team, PlayerState target)
	{
		Teams[(int)team].intendedTarget = target;
		foreach (PlayerState player in Teams[(int)team].players)
		{
			if (player != null)
			{
				player.SetTargetCharacter(target, false);
			}
		}
	}

	/* Function Overview:
	 *		Chooses the team's target: for the AI's side by the targeting rules of its lead's AI
	 *	level, in their order (a tie goes to the next rule, then to the team's order); the first for
	 *	the user. False when no enemy is left.
	 */
	public bool SelectTeamTarget(PlayerType team)
	{
		List<PlayerState> targetable = GetTargetableCharacters(!team, null);
		if (targetable.Count == 0)
		{
			Teams[(int)team].intendedTarget = null;
			return false;
		}
		IOrderedEnumerable<PlayerState> ordered = targetable.OrderBy(p => 0);
		List<AITargetingPriority> rules = IsCPU(team) ? GetLeadPlayer((int)team).GetAITargetingPriorityList() : null;
		foreach (AITargetingPriority rule in rules ?? new List<AITargetingPriority>())
		{
			switch (rule)
			{
				case AITargetingPriority.LowestHP:
					ordered = ordered.ThenBy(p => (int)p.HP);
					break;
				case AITargetingPriority.HighestHP:
					ordered = ordered.ThenByDescending(p => (int)p.HP);
					break;
				case AITargetingPriority.HighestDamageDealt:
					ordered = ordered.ThenByDescending(p => (int)p.totalDamageDealt);
					break;
				case AITargetingPriority.Lead:
					ordered = ordered.ThenBy(p => Array.IndexOf(Teams[(int)p.Type].players, p));
					break;
			}
		}
		PlayerState target = ordered.First();
		SetTeamTarget(team, target);
		return true;
	}

	// The attacker's own target is kept while it may still be hit.
	public bool SelectTeamTarget(PlayerState attacker)
	{
		if (attacker == null)
		{
			return false;
		}
		PlayerState target = attacker.targetCharacter;
		if (target != null && target.Type != attacker.Type && GetTargetableCharacters(target.Type, null).Contains(target))
		{
			SetTeamTarget(attacker.Type, target);
			return true;
		}
		return SelectTeamTarget(attacker.Type);
	}

	public PlayerState GetCurrentTarget(PlayerState attacker)
	{
		if (attacker == null)
		{
			return null;
		}
		PlayerState target = attacker.targetCharacter;
		if (target != null && !target.Eliminated && (attacker.isTargetLocked || target == Teams[(int)attacker.Type].intendedTarget))
		{
			return target;
		}
		return GetTeamTarget(attacker.Type);
	}

	public PlayerState GetCurrentTarget(AbilityState abilityState)
	{
		if (abilityState == null)
		{
			return null;
		}
		return abilityState.OwnerPlayer != null ? GetCurrentTarget(abilityState.OwnerPlayer) : GetTeamTarget(abilityState.Owner);
	}

	// The ability's target on the enemy side, or its owner on its own side.
	public List<PlayerState> GetCurrentTargets(AbilityState abilityState, bool enemySide)
	{
		List<PlayerState> targets = new List<PlayerState>();
		PlayerState target = enemySide ? GetCurrentTarget(abilityState) : abilityState.OwnerPlayer;
		if (target != null)
		{
			targets.Add(target);
		}
		return targets;
	}

	public void SetFTUECantLoseFlag(PlayerType team, bool cantLose)
	{
		foreach (PlayerState player in Teams[(int)team].players)
		{
			if (player != null)
			{
				player.cantLose = cantLose;
			}
		}
	}

	public static int CompareAbilitiesByPriority(AbilityState a, AbilityState b)
	{
		return a.Item.AbilityPriority.CompareTo(b.Item.AbilityPriority);
	}

	#endregion

	#region Setup

	/* Function Overview:
	 *		Makes the players of both teams from the user's wrestlers and the current wave (or the
	 *	AI vs AI settings) and picks the first targets.
	 */
	void Setup(bool reloadRuntime)
	{
		GameStateData stateData = PlayerInfoScript.Instance.StateData;
		UserPlayers = CreatePlayers(PlayerType.User, stateData.PlayerWrestlers);
		// A PVP match is fought against the opponent's team that the pre-match set, not quest waves.
		OpponentPlayers = CreatePlayers(PlayerType.Opponent, stateData.IsPVP ? stateData.OpponentWrestlers : stateData.GetCurrentWaveWrestlers() ?? stateData.OpponentWrestlers);
		Teams = new TeamInfo[] { new TeamInfo(), new TeamInfo() };
		Teams[0].players = UserPlayers;
		Teams[1].players = OpponentPlayers;
		UpdateAllPlayer();
		SelectTeamTarget(PlayerType.User);
		SelectTeamTarget(PlayerType.Opponent);
		isMatchOver = false;
		totalTurnCount = 0;
		waveTurnCount = 0;
		extraTurnCount = 0;
		outcomeTrigger = OutcomeTrigger.none;
	}

	PlayerState[] CreatePlayers(PlayerType team, WrestlerItem[] wrestlers)
	{
		List<PlayerState> players = new List<PlayerState>();
		for (int i = 0; wrestlers != null && i < wrestlers.Length; ++i)
		{
			WrestlerItem wrestler = useAIvsAISettings ? (GetDebugWrestler(team, i) ?? wrestlers[i]) : wrestlers[i];
			if (wrestler == null)
			{
				continue;
			}
			PlayerState player = PlayerState.Create(-1);
			player.OnStatusEffectAddOrRemove += OnStatusEffectAddOrRemove;
			player.Init(team, wrestler);
			players.Add(player);
		}
		return players.ToArray();
	}

	// The next wave's wrestlers take the opponents' places.
	void UpdateOpponents()
	{
		OpponentPlayers = CreatePlayers(PlayerType.Opponent, PlayerInfoScript.Instance.StateData.GetCurrentWaveWrestlers());
		Teams[1] = new TeamInfo();
		Teams[1].players = OpponentPlayers;
		UpdateAllPlayer();
		SelectTeamTarget(PlayerType.User);
		SelectTeamTarget(PlayerType.Opponent);
	}

	void OnStatusEffectAddOrRemove(PlayerState player)
	{
		if (BattleHUDControllerATL.HasInstance)
		{
			BattleHUDControllerATL.Instance.UpdateHealthBar(player, -1, -1, false);
		}
	}

	void Start()
	{
		SetGameState(GameState.LoadingLevel);
		StartCoroutine(LoadLevel(false, null));
	}

	#endregion

	#region Damage

	/* Function Overview:
	 *		Takes the amount off the target (a negative amount heals it) and returns what was done.
	 *	Immunity stops damage, a dodge stops the other side's hits (not bleeding or burning, which
	 *	have no attacker), heal block stops healing, a player who can't lose keeps 1 HP, and a
	 *	target with a counter effect queues its counter on the attacker.
	 */
	public int ApplyDamage(PlayerState attacker, PlayerState target, int amount, bool isAbility, bool updateHealthBar = true)
	{
		if (target == null || amount == 0)
		{
			return 0;
		}
		int hp = target.HP;
		if (amount > 0)
		{
			if (target.HasRecurringEffect(RecurringEffectInfo.Types.Immunity)
				|| (attacker != null && attacker.Type != target.Type && target.HasRecurringEffect(RecurringEffectInfo.Types.Dodge)))
			{
				return 0;
			}
			amount = Mathf.Min(amount, target.cantLose ? Mathf.Max(0, hp - 1) : hp);
			if (attacker != null && attacker != target)
			{
				attacker.totalDamageDealt = attacker.totalDamageDealt + amount;
				AIvsAIWrestlerStats stats = enableAIvsAILogging ? GetAIvsAIWrestlerStats(attacker) : null;
				if (stats != null)
				{
					stats.totalDamageDealt += amount;
				}
				if (attacker.Type != target.Type && target.HasRecurringEffect(RecurringEffectInfo.Types.Counter) && !counterAttackQueue.Exists(c => c.initiator == target))
				{
					counterAttackQueue.Add(new AttackInfo(target, attacker));
				}
			}
		}
		else
		{
			if (target.HasRecurringEffect(RecurringEffectInfo.Types.HealBlock))
			{
				return 0;
			}
			amount = -Mathf.Min(-amount, target.MaxHP - hp);
		}
		target.HP = hp - amount;
		if (updateHealthBar && BattleHUDControllerATL.HasInstance)
		{
			BattleHUDControllerATL.Instance.UpdateHealthBar(target, -1, -1, true);
		}
		return amount;
	}

	/* Function Overview:
	 *		One hit of the attack animation: its percent of the calculated damage (the parts left
	 *	over are carried to the next hit) goes to the target and the same part of the healing to
	 *	the attacker.
	 */
	public int OnAttackAnimationEvent(PlayerState attacker, int percent, bool isFinalHit)
	{
		CalculateDamageState state = calcDmgState;
		if (state == null)
		{
			return 0;
		}
		double damage = state.origCalculatedDamage * percent / 100.0 + state.damageRemainingFractionalPart;
		int wholeDamage = (int)Math.Min(Math.Floor(damage), state.damageRemaining);
		state.damageRemainingFractionalPart = damage - wholeDamage;
		double healing = state.origCalculatedHealing * percent / 100.0 + state.healingRemainingFractionalPart;
		int wholeHealing = (int)Math.Min(Math.Floor(healing), state.healingRemaining);
		state.healingRemainingFractionalPart = healing - wholeHealing;
		if (isFinalHit)
		{
			wholeDamage = (int)state.damageRemaining;
			wholeHealing = (int)state.healingRemaining;
		}
		state.damageRemaining = state.damageRemaining - wholeDamage;
		state.healingRemaining = state.healingRemaining - wholeHealing;
		ApplyDamage(state.player, state.player, -wholeHealing, false, true);
		return ApplyDamage(state.player != null ? state.player : attacker, state.targetPlayer, wholeDamage, false, true);
	}

	/* Function Overview:
	 *		Hands out what is left of the attack's damage and healing, and returns the player who
	 *	was (or would have been) hit.
	 */
	PlayerState ApplyCalculatedDamage()
	{
		CalculateDamageState state = calcDmgState;
		if (state == null)
		{
			return GetTeamTarget(CurrentTeam);
		}
		int damage = (int)Math.Round(state.damageRemaining);
		int healing = (int)Math.Round(state.healingRemaining);
		state.damageRemaining = 0.0;
		state.healingRemaining = 0.0;
		ApplyDamage(state.player, state.player, -healing, false, true);
		ApplyDamage(state.player, state.targetPlayer, damage, false, true);
		return state.targetPlayer ?? GetTeamTarget(CurrentTeam);
	}

	// Strike gems of the other side hit the target at the start of its team's turn.
	void ApplyStrikeDamageOverTime(PlayerState target, EventDelegate.Callback callback)
	{
		if (target != null && !target.Eliminated)
		{
			int damage = 0;
			foreach (PZGameBlock block in PZGameBoard.Instance.GetModifiedGems(GemModifier.Strike, (int)!target.Type))
			{
				if (block.ownerPlayerIndex == (int)!target.Type)
				{
					damage += Mathf.Max(1, (int)block.GetInterpolatedParamsValue());
				}
			}
			ApplyDamage(null, target, damage, false, true);
		}
		if (callback != null)
		{
			callback();
		}
	}

	// Each power gem of the attacker's side raises, each block gem of the other side lowers, the
	// attack by its strength in percent.
	void AdjustDamageForPowerAndBlockGems(PlayerState attacker, ref CalculatedNumberComposite damage, List<PZGameBlock> powerGems, List<PZGameBlock> blockGems)
	{
		float percent = 0f;
		foreach (PZGameBlock block in powerGems)
		{
			percent += block.GetInterpolatedParamsValue();
		}
		foreach (PZGameBlock block in blockGems)
		{
			percent -= block.GetInterpolatedParamsValue();
		}
		if (percent != 0f)
		{
			damage.Multiply(CalculatedNumberType.PowerGem.ToString(), Mathf.Max(0f, 1f + percent / 100f));
		}
	}

	// 1 for a line of three, 2 for four, 3 for five or more; 0 without a match this turn.
	int CalcAttackAnimationTier(PlayerState player)
	{
		int longest = 0;
		foreach (GemMatch match in matchList)
		{
			longest = Mathf.Max(longest, match.origMatchCount > 0 ? match.origMatchCount : match.matches.Count);
		}
		return longest == 0 ? 0 : Mathf.Clamp(longest - PZGame.STANDARD_MATCH_COUNT + 1, 1, 3);
	}

	void CheckForIncrementExtraTurnCount()
	{
		if (matchList.Exists(m => (m.origMatchCount > 0 ? m.origMatchCount : m.matches.Count) >= EXTRA_TURN_MATCH_COUNT))
		{
			IncrementExtraTurnCount();
		}
	}

	/* Function Overview:
	 *		PZGame tells of each line it destroys: it counts for the combo, the team's long lines
	 *	and the AI vs AI stats.
	 */
	public void OnDestroyMatch(GemMatch gemMatch, List<GemMatch> matches, CalculatedDamageAndHealingGroups damageGroup)
	{
		matchList.Add(gemMatch);
		TeamInfo team = Teams[(int)CurrentTeam];
		if (gemMatch.matches.Count == 4)
		{
			team.fourMatchCount = team.fourMatchCount + 1;
		}
		else if (gemMatch.matches.Count >= 5)
		{
			team.fiveMatchCount = team.fiveMatchCount + 1;
		}
		team.lootGemCount = team.lootGemCount + gemMatch.GetGemCount(GemType.Loot, GemModifier.None, -1);
		AIvsAIWrestlerStats stats = enableAIvsAILogging ? GetAIvsAIWrestlerStats(CurrentPlayer) : null;
		if (stats != null)
		{
			stats.destroyedGemCount += gemMatch.matches.Count;
			stats.fourMatchCount += gemMatch.matches.Count >= 4 ? 1 : 0;
			foreach (GemType t in gemMatch.GetUniqueGemTypes())
			{
				int count;
				stats.destroyedGemCountPerGemType.TryGetValue(t, out count);
				stats.destroyedGemCountPerGemType[t] = count + gemMatch.GetGemIndices(t).Count;
			}
		}
	}

	#endregion

	#region End of wave and match

	/* Function Overview:
	 *		When a team has fallen: the user's team is offered the resurrection, the opponents'
	 *	team brings the next wave or the victory. True when the battle can't go on.
	 */
	bool CheckForEndGame(int teamIndex)
	{
		if (isMatchOver)
		{
			return true;
		}
		for (int i = 0; i < 2; ++i)
		{
			int team = i == 0 ? teamIndex : 1 - teamIndex;
			if (IsTeamAlive(team))
			{
				continue;
			}
			if (team == 0)
			{
				SetP1Defeated();
				return true;
			}
			GameStateData stateData = PlayerInfoScript.Instance.StateData;
			questCleared = stateData.CurrentActiveQuest == null || stateData.WaveCleared();
			if (diw != null)
			{
				waitingForWaveResult = true;
				SetGameState(GameState.PostWaveP2DefeatedEvent);
			}
			else
			{
				SetGameState(GameState.P2Defeated);
				FinishWave();
			}
			return true;
		}
		return false;
	}

	void FinishWave()
	{
		SetGameState(questCleared ? GameState.P1Victory : GameState.P1WaveDefeated);
	}

	// A human who may still fight on gets the resurrection popup; else the opponent wins.
	void SetP1Defeated()
	{
		SetGameState(GameState.P1Defeated);
		if (isMatchOver || !IsHuman(0) || PlayerInfoScript.Instance.StateData.IsPVP)
		{
			SetGameState(GameState.P2Victory);
			return;
		}
		matchOverPauseLock = true;
		Singleton<UIManager>.Instance.QueuePush(ResurrectionPopup.prefabName, new UIScreen.ScreenInfo());
	}

	public bool OKToPause()
	{
		return !isMatchOver && !matchOverPauseLock && mGameState > GameState.WaitForLevelLoad;
	}

	public PZGameGridCell ChooseHealthCountdownLootGem()
	{
		List<PZGameGridCell> cells = PZGameBoard.Instance.GetGridCells().FindAll(c => c.block != null && !c.block.isBeingDestroyed && c.block.gemType != GemType.Loot);
		return cells.Count > 0 ? cells[LORNETIARandom.GetRandomIndex(cells.Count)] : null;
	}

	void OnMatchOver(bool userWon)
	{
		if (enableAIvsAILogging && aivsaiLogInfo != null)
		{
			SetAIvsAIWin(userWon ? PlayerType.User : PlayerType.Opponent);
			for (int i = 0; i < AllPlayers.Length; ++i)
			{
				Debug.Log("AIvsAI " + GetWrestlerColumnHeadings(i) + "\n" + GetWrestlerColumnValues(i));
			}
		}
		if (IsHuman(0))
		{
			BattleServerController.OnMatchOver(userWon);
		}
	}

	#endregion

	#region Turns

	/* Function Overview:
	 *		At the turn start state the passive abilities are run first, then the turn begins; in
	 *	the turn itself the idle fidget restarts.
	 */
	void OnStartTurn(PlayerType team)
	{
		if (mGameState == GameState.P1TurnStart || mGameState == GameState.P2TurnStart)
		{
			if (!ProcessPassiveAbilityState())
			{
				ProcessTurnStart(team);
			}
			return;
		}
		ResetIdleFidgit();
	}

	IEnumerator FinishSetP2Turn()
	{
		SetGameState(GameState.Idle);
		while (PZGame.Instance.GetPuzzleState() != PZGame.PuzzleState.Play)
		{
			yield return null;
		}
		SetGameState(GameState.P2Turn);
	}

	static bool IsMoveState(PZGame.PuzzleState state)
	{
		return state == PZGame.PuzzleState.SwapBlocks || state == PZGame.PuzzleState.DestroyExistingMatches ||
			state == PZGame.PuzzleState.DestroyBlocks || state == PZGame.PuzzleState.WaitForBlocksToDrop;
	}

	/* Function Overview:
	 *		Moves the state machine on from the states that wait for something: the entrance, the
	 *	board's start, the banner, a move or an ability that has finished on the board, and the
	 *	end of a wave or match.
	 */
	void Update()
	{
		bool entered = mGameState != lastUpdateState;
		lastUpdateState = mGameState;
		PZGame.PuzzleState puzzleState = PZGame.HasInstance ? PZGame.Instance.GetPuzzleState() : PZGame.PuzzleState.None;
		switch (mGameState)
		{
			case GameState.WrestlerEntrance:
				// the first wave's assets are in: the loading screen's wait indicator goes
				OnNarrativeAssetsLoaded();
				// The quest's pre-wave narrative, loaded with the wave, plays before the intro.
				if (NarrativeController.HasInstance && ((entered && NarrativeController.Instance.PlayLoadedNarrative()) || NarrativeController.Instance.IsNarrativeActive()))
				{
					break;
				}
				WrestlerEntranceDoneCallback();
				break;
			case GameState.Intro:
				// the battle starts: the live boosts need both teams and their portraits, and the
				// portraits then show the boosted health
				BattleHUDControllerATL.Instance.Populate();
				UpdateFightBoost(true, PlayerInfoScript.Instance.StateData.GetMatchMode());
				BattleHUDControllerATL.Instance.Populate();
				PZGame.Instance.StartGame();
				SetGameState(GameState.WaitForIntro);
				break;
			case GameState.WaitForIntro:
				if (puzzleState == PZGame.PuzzleState.Ready)
				{
					SetGameState(GameState.Waiting);
				}
				break;
			case GameState.Waiting:
				// the first wave runs every battle-start passive; a new wave only the opponents'
				bool firstWave = totalTurnCount == 0;
				if (firstWave)
				{
					totalTurnCount = 1;
					waveTurnCount = 1;
				}
				else
				{
					// the new wave's opponents get their live boosts
					UpdateFightBoost(false, PlayerInfoScript.Instance.StateData.GetMatchMode());
				}
				SetPassiveAbilityState(AbilityBattlePhase.BattleStart, firstWave ? PlayerType.User : PlayerType.Opponent);
				SetGameState(firstWave ? GameState.P1TurnStart : GameState.P2TurnStart);
				break;
			case GameState.P1TurnBanner:
				SetGameState(GameState.P1TurnStart);
				break;
			case GameState.P2TurnBanner:
				SetGameState(GameState.P2TurnStart);
				break;
			case GameState.P1Turn:
			case GameState.P1AI:
			case GameState.P2Turn:
			case GameState.P2AI:
				if (entered)
				{
					matchList.Clear();
					humanOpponentTurnCount += mGameState == GameState.P2Turn ? 1 : 0;
				}
				if (IsMoveState(puzzleState))
				{
					SetGameState(mGameState == GameState.P1Turn || mGameState == GameState.P1AI ? GameState.P1PlayingMove : GameState.P2PlayingMove);
				}
				break;
			case GameState.P1PlayingMove:
				if (puzzleState == PZGame.PuzzleState.Ready)
				{
					ProcessAttack(0, null, true, AnimationDone_P1PlayingMove);
				}
				break;
			case GameState.P2PlayingMove:
				if (puzzleState == PZGame.PuzzleState.Ready)
				{
					ProcessAttack(1, null, true, AnimationDone_P2PlayingMove);
				}
				break;
			case GameState.P1Ability:
			case GameState.P2Ability:
				if (usingAbilityState != null && !BattleHUDControllerATL.Instance.IsInAbilitySequence() &&
					(puzzleState == PZGame.PuzzleState.Ready || puzzleState == PZGame.PuzzleState.Play))
				{
					bool user = mGameState == GameState.P1Ability;
					ProcessAttack(user ? 0 : 1, usingAbilityState, usingAbilityState.Item.Form.EndTurn, user ? new EventDelegate.Callback(AnimationDone_P1Ability) : AnimationDone_P2Ability);
				}
				break;
			case GameState.P1CountdownGems:
			case GameState.P2CountdownGems:
			case GameState.P1RandomColorGems:
			case GameState.P2RandomColorGems:
				// a gem that acted is done once the board has settled
				PZGameBoard board = PZGameBoard.Instance;
				if (board.isProcessingGems && board.IsDoneMovingBlocks() && !board.NeedsToBeFilled())
				{
					board.isProcessingGems = false;
					switch (mGameState)
					{
						case GameState.P1CountdownGems: AnimationDone_P1CountdownGems(); break;
						case GameState.P2CountdownGems: AnimationDone_P2CountdownGems(); break;
						case GameState.P1RandomColorGems: AnimationDone_P1RandomColorGems(); break;
						default: AnimationDone_P2RandomColorGems(); break;
					}
				}
				break;
			case GameState.P2Defeated:
				if (waitingForWaveResult)
				{
					waitingForWaveResult = false;
					FinishWave();
				}
				break;
			case GameState.P1Victory:
			case GameState.P2Victory:
				if (entered)
				{
					OnMatchOver(mGameState == GameState.P1Victory);
				}
				break;
		}
	}

	#endregion

	#region AI

	/* Function Overview:
	 *		The AI's turn: a forced move queued by the tutorial, else the ability it rates highest
	 *	when one is ready, else the best swap on the board.
	 */
	IEnumerator PlayerAI(int teamIndex)
	{
		runningAI = true;
		yield return new WaitForSeconds(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);
		PZGameBoard board = PZGameBoard.Instance;
		GemMatch move = null;
		if (forcedAIMoves.Count >= 4)
		{
			move = new GemMatch(true);
			move.SwappedGridCells[0] = board.GetGridCell(forcedAIMoves[0], forcedAIMoves[1]);
			move.SwappedGridCells[1] = board.GetGridCell(forcedAIMoves[2], forcedAIMoves[3]);
			forcedAIMoves.RemoveRange(0, 4);
		}
		else
		{
			AbilityState ability = null;
			int bestPriority = int.MinValue;
			foreach (PlayerState player in GetActivePlayers(teamIndex))
			{
				foreach (AbilityState a in player.AbilitySet)
				{
					if (a != null && a.CanBeUsed() && CalcAIAbilityPriority(a) > bestPriority)
					{
						ability = a;
						bestPriority = a.Priority;
					}
				}
			}
			if (ability != null)
			{
				runningAI = false;
				IncrementAbilityUsedCount();
				AIvsAIAbilityStats stats = enableAIvsAILogging ? GetAIvsAIAbilityStats(ability) : null;
				if (stats != null)
				{
					stats.useCount++;
				}
				BattleHUDControllerATL.Instance.TriggerAbilitySequenceAI(ability);
				yield break;
			}
			PlayerState current = CurrentPlayer;
			yield return StartCoroutine(board.AreThereAnyPotentialMatchesCoroutine(false, true, false, null, current.GetAILookaheadLevel(), current.pinned, current.inSubmission, PZGame.STANDARD_MATCH_COUNT, current));
			List<List<GemMatch>> moves = board.GetPossibleMatchList();
			move = moves.Count > 0 ? moves[0][0] : null;
			// the AI level's chance to play the line that deals the most damage instead of the one it rates highest
			if (move != null && LORNETIARandom.GetRandomIndex(100) < current.GetAIHighestDamageChancePercent())
			{
				move = moves.SelectMany(m => m).OrderByDescending(m => m.CalculateDamage(current, -1)).First();
			}
		}
		runningAI = false;
		PZGame.Instance.PlayMove(move);
	}

	/* Function Overview:
	 *		The moves that the other side would have after the AI's own best move, for the modifier
	 *	being weighed; the board's list of moves is left as it was.
	 */
	IEnumerator GetOpponentMatchList(GemModifier modifier, object param1, object param2, AbilityState ability, int playerIndex, List<List<GemMatch>> opponentMatches, List<PZGameBlock> destroyedBlocks)
	{
		PZGameBoard board = PZGameBoard.Instance;
		List<List<GemMatch>> ownMatches = board.GetPossibleMatchList();
		PlayerState opponent = GetCurrentTarget(ability);
		int lookahead = opponent != null ? opponent.GetAILookaheadLevel() : 0;
		yield return StartCoroutine(board.AreThereAnyPotentialMatchesCoroutine(false, false, false, null, lookahead, false, false, PZGame.STANDARD_MATCH_COUNT, opponent));
		foreach (List<GemMatch> matches in board.GetPossibleMatchList())
		{
			opponentMatches.Add(matches);
			foreach (GemMatch match in matches)
			{
				destroyedBlocks.AddRange(match.destroyedGems.Where(b => !destroyedBlocks.Contains(b)));
			}
		}
		board.SetPossibleMatchList(ownMatches);
	}

	// How many gems of its colour touch the cell: a gem that is one short of a line rates higher.
	int Calc2MatchPriority(PZGameGridCell gridCell)
	{
		if (gridCell == null || gridCell.block == null)
		{
			return 0;
		}
		int priority = 0;
		int[,] steps = new int[,] { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
		for (int i = 0; i < 4; ++i)
		{
			PZGameGridCell next = PZGameBoard.Instance.GetGridCell(gridCell.gridColumn + steps[i, 0], gridCell.gridRow + steps[i, 1]);
			if (next != null && next.block != null && PZGameBlock.DoBlockColorsMatch(next.block.gemType, gridCell.block.gemType, PZGameBlock.BlockColorMatchType.MatchAny))
			{
				++priority;
			}
		}
		return priority;
	}

	int CompareSortItems(SortItem a, SortItem b)
	{
		return b.priority.CompareTo(a.priority);
	}

	#endregion
}
