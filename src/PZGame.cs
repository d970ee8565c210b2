/*
 * Runs one match-three board as a state machine and turns player or AI input into gem swaps.
 * Update measures real frame time, replays a queued press or continues a drag, then advances
 * PuzzleState through UpdatePuzzleState. SetPuzzleState runs an entry action for each new state,
 * so one state change can chain into several within a single call. A swap that makes a match goes
 * SwapBlocks → DestroyExistingMatches → DestroyBlocks → WaitForBlocksToDrop and loops on cascades
 * until no match remains; a swap with no match is animated and then swapped back. Destruction runs
 * in coroutines counted by destroyBlockCount and directionalGemCount, and the states that depend
 * on it wait until both counters reach zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using MisaFen;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Expects blockPrefabs to be filled in the inspector. In Awake it reads an AudioSource on the same
/// object, which may be missing.
/// </summary>
public class PZGame : MonoBehaviour 
{
	/// <summary>
	/// FindMatches tests puzzleState &lt; Play, so every member listed before Play counts as not
	/// yet playable. Inserting or reordering members changes that test.
	/// </summary>
	public enum PuzzleState
	{
		None,
		Init,
		SetupBoard,
		FillBoard,
		FillingBoard,
		StartGame,
		Ready,
		Play,
		
		SwapBlocks,
		InvalidMove_SwapBlocks,
		InvalidMove_Swapped,
		InvalidMove_UndoSwap,
		
		DestroyExistingMatches,
		DestroyBlocks,
		WaitForBlocksToDrop,
		FindPotentialMatches,
		
		NextTurn,
		EndTurn,
		ReloadLevel,
		UsingAbility,
		
		Reshuffling,
		Stopped,
	}
	
	/// <summary>
	/// SwapBlocks lets presses and drags move gems. SelectGridCell sends the next pressed cell to
	/// the callback registered through SelectGridCell instead.
	/// </summary>
	public enum InputMode
	{
		None,
		SwapBlocks,
		SelectGridCell,
	}
	
	public PZGameBlock[] blockPrefabs;
	
	public GameObject blockDestroyFX;
	
	/// <summary>
	/// Seconds each match gem's destroy coroutine waits after its damage is applied and
	/// DestroyBlock is called. Only after this wait does it spawn the block's respawn gem, if it
	/// has one, and release its count.
	/// </summary>
	public float DESTROY_BLOCK_DELAY = 0.4f;
	public const int STANDARD_MATCH_COUNT = 3;
	/// <summary>
	/// Stagger within one match: gem i waits DESTROY_BLOCK_DELAY_INCREMENT * (i + 1) before its
	/// damage applies, so at 0.05 the third gem (i = 2) waits 0.15 s.
	/// </summary>
	public const float DESTROY_BLOCK_DELAY_INCREMENT = 0.05f;
	
	public float FALL_GRAVITY = 2800.0f;
	public float SWAP_GEM_SPEED = 0.5f;

	/// <summary>
	/// Real seconds between the last two Update calls, taken from realtimeSinceStartup so it keeps
	/// counting while Time.timeScale is 0. It is 0 on the first frame and is static, so every
	/// PZGame shares it.
	/// </summary>
	public static float guiDelta { get; private set; }
	/// <summary>
	/// Same measurement taken from FixedUpdate calls, also in real time.
	/// </summary>
	public static float fixedGuiDelta { get; private set; }
	
	/// <summary>
	/// Set while a drop is still owed. EndTurn and the NextTurn entry action drop blocks instead of
	/// advancing normally, and WaitForBlocksToDrop drops again before refilling.
	/// </summary>
	public static bool needToDropBlocks { get; set; }
	
	/// <summary>
	/// True while DestroyExistingMatchesCoroutine runs. When that coroutine does not yield, the
	/// flag is true only for the length of the call.
	/// </summary>
	public static bool destroyingExistingMatches = false;

	// singleton pattern
	private static PZGame the_instance;
	public static PZGame Instance
	{
		get
		{
			// The first read finds the scene's PZGame if Awake has not yet stored one, and caches
			// it.
			if (the_instance == null)
			{
				the_instance = GameObject.FindObjectOfType<PZGame>();
			}
			return the_instance;
		}
	}
	public static bool HasInstance
	{
		// Checks only the cached field, so this is false until Awake runs or Instance is read.
		get	{ return (the_instance != null);	}
	}
	
	public PuzzleState GetPuzzleState()
	{
		return puzzleState;
	}
	
	public bool IsPuzzleStateInvalidMove()
	{
		return puzzleState == PuzzleState.InvalidMove_SwapBlocks ||
			   puzzleState == PuzzleState.InvalidMove_Swapped || 
			   puzzleState == PuzzleState.InvalidMove_UndoSwap;
	}
	
	public bool Dragging
	{
		get {	return dragging;	}
	}
	
	public int CascadeCount
	{
		get { return cascadeCount; }
	}
	
	public PZGameGridCell[] SwappedGridCells
	{
		get { return swappedGridCells; }
	}
	
	public InputMode inputMode { get; set; }
	
	/// <summary>
	/// teammateInd indexes a five-slot array. DestroyBlockCoroutine accumulates into it and
	/// ResetCalculations clears it.
	/// </summary>
	public CalculatedNumberComposite GetTotalGemDamage(int teammateInd)
	{
		return totalGemDamage[teammateInd];
	}
	
	public CalculatedNumberComposite GetTotalGemHealing(int teammateInd)
	{
		return totalGemHealing[teammateInd];
	}
	
	PZGameBoard board;
	PZGameCamera gameCamera;
	
	PuzzleState puzzleState = PuzzleState.None;
	
	PZGameBlock draggedBlock = null;
	PZGameGridCell draggedGridCell = null;
	bool dragging = false;
	
	PZGameGridCell selectedGridCell = null;
	
	bool turnEnded = false;
	
	PZGameGridCell lastTouchedGridCell = null;
	/// <summary>
	/// A press that arrived while WPGame refused input. Update replays it once input is allowed,
	/// but only if the cell still holds queuedTouchedBlock.
	/// </summary>
	PZGameGridCell queuedTouchedGridCell = null;
	PZGameBlock queuedTouchedBlock = null;
	Vector2 queuedTouchPos;
	/// <summary>
	/// Sentinel for no touch. Any other negative ID stands for a mouse button (-1 is button 0, -2
	/// is button 1), and a non-negative ID indexes Input.GetTouch.
	/// </summary>
	const int INVALID_TOUCH_ID = -1234;

	static float lastGUIUpdate;
	static bool lastGUIUpdateValid;
	
	static float lastFixedGUIUpdate;
	static bool lastFixedGUIUpdateValid;
	
	bool reshuffling = false;
	
	/// <summary>
	/// One-shot receiver of the cell chosen in SelectGridCell mode; the second callback runs every
	/// frame from Update while that mode is active.
	/// </summary>
	System.Action<PZGameGridCell> selectGridCellCallback = null;
	System.Action selectGridCellUpdateCallback = null;
	
	EventSystem eventSystem = null;
	
	/// <summary>
	/// Blocks in the current drag selection; BeginDrag puts only the held block here. Directional
	/// clears skip any block in this list.
	/// </summary>
	List<PZGameBlock> connectedBlocks = new List<PZGameBlock>();

	/// <summary>
	/// When not None, FindPotentialMatchesCallback enters this state instead of ending the turn.
	/// Shuffle stores it and the callback resets it to None.
	/// </summary>
	PuzzleState nextStateAfterShuffle = PuzzleState.None;
	
	int lastTouchID = INVALID_TOUCH_ID;
	
	List<SpawnBlockQueueItem> spawnBlockQueue = new List<SpawnBlockQueueItem>();
	
	/// <summary>
	/// Handles of counted destroy and directional coroutines, kept so that a shuffle can stop all
	/// of them.
	/// </summary>
	List<Coroutine> pendingDestroyCoroutines = new List<Coroutine>();
	
	public AudioClip matchSound;
	public AudioClip gemFallSound;
    public AudioClip GemsDropSound;

    public AudioClip BlastSound;

	AudioSource audioSource = null;

	/// <summary>
	/// Stored as ObscuredInt, which keeps the value encoded in memory but is used like an int here.
	/// turnCount stays 0 until the first NextTurn, and FillBoard receives turnCount == 0 to mark
	/// the first fill of a game.
	/// </summary>
	ObscuredInt turnCount = 0;
	/// <summary>
	/// Number of destroy coroutines still running, plus any IncrementDestroyBlockCount calls not
	/// yet matched by a decrement. The DestroyBlocks state waits for it to reach zero.
	/// </summary>
	ObscuredInt destroyBlockCount = 0;
	/// <summary>
	/// Number of directional and clear coroutines still running; it holds the DestroyBlocks state
	/// open in the same way.
	/// </summary>
	ObscuredInt directionalGemCount = 0;
	ObscuredInt cascadeCount = 0;
	
	int queuedTouchID = INVALID_TOUCH_ID;
	
	/// <summary>
	/// The two cells of the most recent swap, kept so UndoSwap can move the same pair back.
	/// </summary>
	PZGameGridCell[] swappedGridCells = new PZGameGridCell[2];
	
	/// <summary>
	/// One damage total and one healing total per teammate slot. There are five slots, so a team
	/// must have at most five players for the per-player loop in DestroyBlockCoroutine.
	/// </summary>
	CalculatedNumberComposite[] totalGemDamage = new CalculatedNumberComposite[5];
	CalculatedNumberComposite[] totalGemHealing = new CalculatedNumberComposite[5];
	
    public int ChargeCount = 3;

    /// <summary>
    /// Negative until InitGUIScale runs. It is static, so it is computed once from the screen
    /// height at that moment.
    /// </summary>
    static float guiScale = -1.0f;
	
	void Awake()
	{
		// The first PZGame to wake becomes the singleton. Later instances still run, but Instance
		// keeps returning the first one.
		if (the_instance == null)
		{
			the_instance = this;
		}
		
		for (int i = 0; i < totalGemDamage.Length; ++i)
		{
			totalGemDamage[i] = new CalculatedNumberComposite(CalculatedNumberType.AllGemsTotal.ToString(), true);
			totalGemHealing[i] = new CalculatedNumberComposite(CalculatedNumberType.AllGemsTotal.ToString(), true);
		}
		
		for (int i = 0; i < blockPrefabs.Length; i++)
		{
			// Each entry is replaced by the prefab that FixPrefab returns, so later spawns and
			// GetBlockPrefabs see the fixed version.
			blockPrefabs[i] = LORNETIAPrefabManager.Instance.FixPrefab(blockPrefabs[i], false) as PZGameBlock;
			LORNETIAResourceManager.ApplyFastUIShaderToChildren(blockPrefabs[i].gameObject);
		}
		
		if (guiScale < 0.0f)
		{
			InitGUIScale();
		}
		
		gameCamera = PZGameCamera.Instance;
		
		if (gameCamera != null)
		{
			gameCamera.enabled = false; // activated after board is created
		}
		
		board = PZGameBoard.Instance;
		
		// Swapping is the default input mode until SelectGridCell changes it.
		inputMode = InputMode.SwapBlocks;
		
		eventSystem = FindObjectOfType(typeof(EventSystem)) as EventSystem;
		
		audioSource = GetComponent(typeof(AudioSource)) as AudioSource;
	}
	
	void Start() 
	{
		Reset();
	}
	
	/// <summary>
	/// Clears per-game turn state and resets the board. It runs from Start and again each time the
	/// Init state runs.
	/// </summary>
	void Reset()
	{
		turnEnded = false;
		turnCount = 0;
		
		needToDropBlocks = false;
		
        board.Reset();

		reshuffling = false;
		cascadeCount = 0;
		
		nextStateAfterShuffle = PuzzleState.None;
	}
	
	void Update() 
	{
		WPGame game = WPGame.Instance;
		
		// The delta is measured before the pause check below, so the timing stays current while
		// the game is paused.
		if (lastGUIUpdateValid)
		{
			guiDelta = Time.realtimeSinceStartup - lastGUIUpdate;
		}
		else
		{
			guiDelta = 0.0f;
		}
		
		lastGUIUpdate = Time.realtimeSinceStartup;
		lastGUIUpdateValid = true;
		
		// While paused, no queued input is replayed and the state machine does not advance.
		if (Time.timeScale <= 0.0f)
		{
			return;
		}
		
		// A queued press is replayed only on player 1's human turn in Play with swap input.
		// Nothing may be in the way: no forced board move, input lock, active tutorial state or
		// gem flip.
		if (game.IsHuman(0) && game.GetCurrentGameState() == GameState.P1Turn && GetPuzzleState() == PuzzleState.Play && inputMode == InputMode.SwapBlocks && queuedTouchedGridCell != null && queuedTouchID != INVALID_TOUCH_ID && !board.IsForcingMove() && !InputLock.IsLocked() && TutorialController.GetActiveState() == null && !PZGameBoard.Instance.IsFlippingGems())
		{
			// If the cell now holds a different block, for example after a drop moved gems, the
			// press is discarded rather than acting on a gem the player did not touch.
			if (queuedTouchedGridCell.block == queuedTouchedBlock)
			{
				eventSystem.SetSelectedGameObject(queuedTouchedGridCell.gameObject);
				OnGridCellPress(queuedTouchedGridCell, true, queuedTouchID);
				ProcessCellDragOver();
			}
			
			// Only the cell is cleared. queuedTouchID stays set so that ProcessCellDragOver keeps
			// reading the same touch or mouse button on later frames.
			queuedTouchedGridCell = null;
		}
		else if (dragging)
		{
			ProcessCellDragOver();
		}

		UpdatePuzzleState();
		
		switch (inputMode)
		{
		case InputMode.SelectGridCell:
			// In cell-selection mode the caller's update callback runs once per frame until a cell
			// is chosen or the callbacks are cancelled.
			if (selectGridCellUpdateCallback != null)
			{
				selectGridCellUpdateCallback();
			}
			break;
		}
	}

	/// <summary>
	/// Finds the grid cell under the active pointer and forwards it. It calls OnGridCellDragOver
	/// when a cell is hit and OnGridCellDrag when none is.
	/// </summary>
	private void ProcessCellDragOver()
	{
		Camera screenCamera = gameCamera.theCamera;
		PZGameGridCell draggedGridcell = queuedTouchedGridCell;

		Vector2 touchPos = Vector2.zero;
		bool istouchmade = false;

		// for mouse
		if (queuedTouchID != INVALID_TOUCH_ID && queuedTouchID < 0)
		{
			// Converts the negative ID to a mouse button: -1 reads button 0 and -3 reads button 2.
			istouchmade = Input.GetMouseButton(-queuedTouchID-1);
			touchPos = Input.mousePosition;
		}
		// for touch
		else if (queuedTouchID != INVALID_TOUCH_ID && queuedTouchID < Input.touchCount)
		{
			Touch touch = Input.GetTouch(queuedTouchID);
			// Only Began, Moved and Stationary supply a position. For an ended or cancelled touch,
			// touchPos stays at zero.
			switch (touch.phase)
			{
				case TouchPhase.Began:
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
				{
					istouchmade = true;
					touchPos = touch.position;
				}
				break;
			}
		}
		// for button
		else if (draggedGridCell != null)
		{
			// With no usable touch or mouse ID, the held cell's own screen position stands in for
			// the pointer, and the held cell becomes the dragged cell.
			Vector2 pos = screenCamera.WorldToScreenPoint(draggedGridCell.transform.position);
			touchPos = new Vector3(pos.x, pos.y);
			draggedGridcell = draggedGridCell;
		}

		if (screenCamera != null)
		{
			PZGameGridCell cell = null;
			Vector3 adjustedTouchPos;
			adjustedTouchPos = touchPos;
			adjustedTouchPos.z = screenCamera.nearClipPlane;
			
			PointerEventData raycastEvent = new PointerEventData(eventSystem);
			raycastEvent.position = touchPos;
			
			List<RaycastResult> raycastResults = new List<RaycastResult>();
			eventSystem.RaycastAll(raycastEvent, raycastResults);
			// Hits are read in EventSystem order, and the loop stops at the first cell other than
			// the held one. If only the held cell is under the pointer, cell stays that cell, and
			// OnGridCellDragOver returns without a swap because both distances are zero.
			foreach(RaycastResult goRaycast in raycastResults)
			{
				if (goRaycast.gameObject != null)
				{
					PZGameGridCell raycastCell = FindInParents<PZGameGridCell>(goRaycast.gameObject);
					
					if (raycastCell != null)
					{
						cell = raycastCell;
						
						if (cell != draggedGridCell)
						{
							break;
						}
					}
				}
			}
			
			if (cell != null)
			{
				OnGridCellDragOver(draggedGridcell, cell, queuedTouchID);
			}
			// since raycasting isn't working well in a granular view cell-to-cell manner
			// we have manual bounds check to determine when the user is dragging outside
			// of the originating cell
			else 
			{
				OnGridCellDrag(draggedGridcell, queuedTouchID);
			}
		}
	}
	
	void FixedUpdate() 
	{
		if (lastFixedGUIUpdateValid)
		{
			// Uses real time rather than the fixed timestep, so the value reflects how often
			// FixedUpdate actually ran.
			fixedGuiDelta = Time.realtimeSinceStartup - lastFixedGUIUpdate;
		}
		else
		{
			fixedGuiDelta = 0.0f;
		}
		
		lastFixedGUIUpdate = Time.realtimeSinceStartup;
		lastFixedGUIUpdateValid = true;
	}
	
	void UpdatePuzzleState()
	{
		// Per-frame work for the current state. States with no case here (FillingBoard, Ready,
		// FindPotentialMatches, EndTurn, UsingAbility, Stopped and others) wait for a callback or
		// an outside call to move on.
		switch (puzzleState)
		{
		case PuzzleState.Init:
		{
			// A full restart takes Init → SetupBoard → FillBoard → FillingBoard over successive
			// frames, because none of these states has an entry action.
			Reset();
			SetPuzzleState(PuzzleState.SetupBoard);
		}
		break;
			
		case PuzzleState.SetupBoard:
		{	
			Singleton<WPGame>.Instance.OnSetupBoard();
			
			if (board != null)
			{
				board.Setup();
			}
			
			if (gameCamera != null)
			{
				gameCamera.enabled = true;
				gameCamera.Setup();
			}
			
			SetPuzzleState(PuzzleState.FillBoard);
		}
		break;
			
		case PuzzleState.FillBoard:
		{
			if (board != null)
			{
				Singleton<WPGame>.Instance.UpdateDropRate(true);
				// The state moves to FillingBoard before FillBoard is called. If the done-callback
				// fires during the call, its WaitForBlocksToDrop is therefore not overwritten
				// afterward.
				SetPuzzleState(PuzzleState.FillingBoard);
				
				board.FillBoard(
					turnCount == 0
					, true
					, FillBoardDoneCallback
				);
			}
			else
			{
				SetPuzzleState(PuzzleState.WaitForBlocksToDrop);
			}
		}
		break;
			
		case PuzzleState.Play:
		{
			//nothing, BeginPuzzleGameplay will be called externally			
		}
		break;
		
		case PuzzleState.SwapBlocks:
		{
			// Matches are checked only after both swap tweens have finished.
			if (board == null || board.IsDoneMovingBlocks())
			{
				SetPuzzleState(PuzzleState.DestroyExistingMatches);
				LORNETIASoundPlayer.Instance.PlaySound(matchSound, true /* sfx */, false /* random pitch */, true /* fix pitch */);
			}
		}
		break;
		case PuzzleState.InvalidMove_SwapBlocks:
		{
			if (board == null || board.IsDoneMovingBlocks())
			{
				SetPuzzleState(PuzzleState.InvalidMove_Swapped);
			}
		}
		break;
		
		// the gems of a move that made no match go back
		case PuzzleState.InvalidMove_Swapped:
			UndoSwap();
		break;
		
		case PuzzleState.InvalidMove_UndoSwap:
		{
			if (board == null || board.IsDoneMovingBlocks())
			{
				SetPuzzleState(PuzzleState.Play);
			}
		}
		break;
			
		case PuzzleState.DestroyExistingMatches:
		{
			// The coroutine switches to DestroyBlocks or WaitForBlocksToDrop before its first
			// yield, so it starts only once per entry into this state.
			DestroyExistingMatches(false /* !silent */);
		}
		break;
			
		case PuzzleState.DestroyBlocks:
		{
			// Gems fall only after every counted destroy and directional coroutine has finished.
			if (IsDoneDestroyingBlocks())
			{
                // check if dropgems tutorial should be activated
                MisaFen.Singleton<TutorialController>.Instance.StartTutorialIfPrevStateComplete(TutorialController.Names.Fight1_ExplainLineClear);

                DropBlocks();
				
				if (audioSource != null)
				{
					audioSource.PlayOneShot(gemFallSound);
				}
			}
		}
		break;
		
		case PuzzleState.WaitForBlocksToDrop:
		{
			// Each pass pays any owed drop, refills empty cells, and then either starts another
			// cascade or searches for a possible next move.
			if (board == null || board.IsDoneDroppingBlocks())
			{
				if (needToDropBlocks)
				{
					DropBlocks();
					
					// If the owed drop is still animating, the rest of this pass waits for a later
					// frame.
					if (!board.IsDoneDroppingBlocks())
					{
						return;
					}
				}
				
				if (board != null && board.NeedsToBeFilled())
				{
					// The refill keeps the state at WaitForBlocksToDrop, so these checks run again
					// after the new gems land.
					board.FillBoard();
				}
				else if (board != null)
				{
					if (board.AreThereAnyMatches())
					{
						// Counts follow-up matches within one turn: the swap's own match leaves it
						// at 0, and each further wave adds 1.
						++cascadeCount;
						SetPuzzleState(PuzzleState.DestroyExistingMatches);
						LORNETIASoundPlayer.Instance.PlaySound(matchSound, true /* sfx */, false /* random */, true /* pitch */);
					}
					else 
					{
						// check cascade tutorial should be shown
						MisaFen.Singleton<TutorialController>.Instance.StartTutorialIfPrevStateComplete(TutorialController.Names.Fight1_Cascade);

						// A pending reshuffle flag is only cleared here. The state stays
						// WaitForBlocksToDrop, so the potential-match search starts on the next
						// frame.
						if (reshuffling)
						{
							reshuffling = false;
						}
						else
						{
							SetPuzzleState(PuzzleState.FindPotentialMatches);
							// The search runs as a coroutine and reports through
							// FindPotentialMatchesCallback, which either enters
							// nextStateAfterShuffle or ends the turn.
							StartCoroutine(board.AreThereAnyPotentialMatchesCoroutine(false /* !dontcreatematches */, false /* ensurepotentialmatch */, true /* showstamp */, FindPotentialMatchesCallback));
						}
					}
				}
			}
		}
		break;
			
		case PuzzleState.Reshuffling:
		{
			// nothing unless canceled
		}
		break;
		
		case PuzzleState.NextTurn:
			break;
			
		case PuzzleState.ReloadLevel:
		{
			if (board == null || board.IsDoneDroppingBlocks())
			{
				// Refills once all drops are done and hands back to WaitForBlocksToDrop for the
				// usual cascade checks.
				board.FillBoard();
				SetPuzzleState(PuzzleState.WaitForBlocksToDrop);
			}
		}
		break;
		}
	}
	
	void FindPotentialMatchesCallback()
	{
		// After CheckForShuffle shuffles from Play, the stored state is Play, so the same turn
		// resumes instead of ending.
		if (nextStateAfterShuffle != PuzzleState.None)
		{
			SetPuzzleState(nextStateAfterShuffle);
			nextStateAfterShuffle = PuzzleState.None;
		}
		else
		{
			EndTurn();
		}
	}
	
	void FillBoardDoneCallback()
	{
		// Sends the freshly filled board through the cascade check, so matches created by the fill
		// are cleared before play.
		SetPuzzleState(PuzzleState.WaitForBlocksToDrop);			
		LORNETIASoundPlayer.Instance.PlayOneShot(GemsDropSound);
		WPGame.Instance.UpdateDropRate();
	}
	
	public void DestroyBlock(PZGameBlock block, GemMatch match, CalculatedDamageAndHealingGroups damageGroup, PZGameBlock.BlockDestroyedCallback callback = null, PZGameBlock.DestroyType destroyType = PZGameBlock.DestroyType.Ability, float delay1 = 0f, float delay2 = 0f, bool silent = false, int matchIndex = -1, bool canMatchMultipleColors = false)
	{
		// Starts a counted destroy coroutine and keeps its handle so that a shuffle can stop it.
		// When silent, the coroutine never yields, so all its work is done before this returns.
		pendingDestroyCoroutines.Add(StartCoroutine(DestroyBlockCoroutine(block, match, damageGroup, callback, destroyType, delay1, delay2, silent, matchIndex, canMatchMultipleColors)));
	}
	
	IEnumerator DestroyBlockCoroutine(PZGameBlock block, GemMatch match, CalculatedDamageAndHealingGroups damageGroup, PZGameBlock.BlockDestroyedCallback callback, PZGameBlock.DestroyType destroyType, float delay1, float delay2, bool silent, int matchIndex, bool canMatchMultipleColors)
	{
		if (block != null) 
		{
			// The block is marked at once, so AddToGemMatch and DestroyBlockDirectional skip it
			// while its delay runs.
			block.isBeingDestroyed = true;
			block.UpdateSpriteColor();

            // remove ability stamps when gems destroyed
            MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.DestroyStampsOnBoard(block);
		}
		
		if (matchIndex < 0 && match != null)
		{
			// A matchIndex of -1 means the last gem of the match: a match holding 4 cells gives
			// index 3.
			matchIndex = match.matches.Count - 1;
		}
		
		// The count rises before the first wait, so IsDoneDestroyingBlocks treats the block as
		// pending through both delays. The matching decrement is the coroutine's last statement.
		++destroyBlockCount;
		
		if (!silent)
		{
			yield return new WaitForSeconds(delay1);
		}

		WPGame game = Singleton<WPGame>.Instance;
		PZGameGridCell gc = null;
		GemType respawnGemType = GemType.None;
		PlayerType attackerType = game.CurrentTeam;
		
		// With a null block, damage and healing are still added when canMatchMultipleColors is
		// set, but nothing is destroyed or respawned.
		if (block != null || canMatchMultipleColors)
		{
			// If destroying gem explodes, apply it first.
			if (block != null)
			{
				ProcessGemModifierOnDestroyedGem(block, silent, match, damageGroup);
			}
			
			// j advances on every iteration, including for eliminated players, so it always equals
			// i. Each player's totals therefore land in the slot for their position on the team.
			for (int i = 0, j = 0; i < WPGame.Instance.Teams[(int)attackerType].players.Length; ++i)
			{
				PlayerState currentPlayer = WPGame.Instance.Teams[(int)attackerType].players[i];
				
				if (currentPlayer.Eliminated == true)
				{
					++j;
					continue;
				}
				
				CalculatedNumberComposite currentDamage = new CalculatedNumberComposite(string.Concat(CalculatedNumberType.GemGroup.ToString(), "_", destroyType.ToString()), true);
				PZGameBlock.CalculateDamage(currentPlayer, match, matchIndex, null, currentDamage);
				// With a damage group, the per-gem value passes through that group's Apply for
				// slot j. Without one, the per-gem value itself is added to the running total.
				CalculatedNumberComposite totalGroupDamage = damageGroup == null ? currentDamage : damageGroup.damage.Apply(j, currentDamage);
				totalGemDamage[j].Apply(totalGroupDamage, false);
				
				CalculatedNumberComposite currentHealing = new CalculatedNumberComposite(string.Concat(CalculatedNumberType.GemGroup.ToString(), "_", destroyType.ToString()), true);
				PZGameBlock.CalculateHealing(currentPlayer, match, matchIndex, null, currentHealing);
				CalculatedNumberComposite totalGroupHealing = damageGroup == null ? currentHealing : damageGroup.healing.Apply(j, currentHealing);
				totalGemHealing[j].Apply(totalGroupHealing, false);						

				++j;
			}

			if (block != null)
			{
				gc = block.gridCell;
	
				// this is the ONLY place we should use this variable
				respawnGemType = block.respawnGemType;
				// The field is cleared before DestroyBlock, so a later destroy of the same block
				// finds None and cannot spawn a second gem.
				block.respawnGemType = GemType.None;
				block.DestroyBlock(match, matchIndex, callback, destroyType, silent);
			}
		}
		
		if (!silent)
		{
			yield return new WaitForSeconds(delay2);
		}
		
		// have to wait til end of DESTROY_BLOCK_DELAY to respawn the gem
		if (respawnGemType != GemType.None && gc != null && gc.block == null)
		{
			// The new gem is placed at the cell's own position in board space. This happens only
			// if the cell is still empty after delay2.
			float blockSpawnX = board.transform.position.x + board.GetBlockX(gc.gridColumn); 
			float blockSpawnY = board.transform.position.y + board.GetBlockY(gc.gridRow);
			board.SpawnBlock(gc.gridColumn, gc.gridRow, blockSpawnX, blockSpawnY, null, respawnGemType);
		}

		// Releases this block's hold on the DestroyBlocks state.
		--destroyBlockCount;
	}
	
	void EndTurn()
	{
		// With a drop owed, NextTurn runs and the turn goes to Ready; the flag is cleared only
		// afterward. Otherwise DoEndTurn enters NextTurn, whose entry action either drops the owed
		// blocks or calls NextTurn, which ends in Ready with turnCount one higher.
		if (needToDropBlocks)
		{
			NextTurn();
			needToDropBlocks = false;
		}
		else
		{
			DoEndTurn(PuzzleState.NextTurn);
		}
	}
	
	void DoEndTurn(PuzzleState nextState)
	{
		// turnEnded makes the end-of-turn work run once per turn; a second call goes straight to
		// nextState.
		if (!turnEnded)
		{
			if (Singleton<WPGame>.Instance.enableAIvsAILogging)
			{
				WPGame.AIvsAIWrestlerStats wrestlerStats = Singleton<WPGame>.Instance.GetAIvsAIWrestlerStats(Singleton<WPGame>.Instance.CurrentPlayer);
				
				if (wrestlerStats != null)
				{
					// Adds this turn's cascades to the current player's AI-vs-AI log entry before
					// the count is zeroed below.
					wrestlerStats.cascadeCount += cascadeCount;
				}
			}			
			
			turnEnded = true;
            cascadeCount = 0;
            SetPuzzleState(PuzzleState.EndTurn);
			
			
            if (board != null)
            {
                board.OnEndTurn();
            }
			
			// Entering EndTurn updates the ability-charge counters, and board.OnEndTurn may change
			// the state itself. If it did, nextState is not applied.
			if (GetPuzzleState() != PuzzleState.EndTurn)
			{
				return;
			}
		}
		
		SetPuzzleState(nextState);
	}
	

	
	void NextTurn() 
	{
		// Raised before DoEndTurn, so the next FillBoard no longer counts as the first fill.
		++turnCount;
				
		DoEndTurn(PuzzleState.Ready);
	}
	
	
	public void SetPuzzleState(PuzzleState s, bool allowShuffle = true)
	{
		// Nothing happens if s is already current, so entry actions run only on a real change.
		// Entry actions can call SetPuzzleState again (StartGame goes straight to FillBoard), so
		// the state after this returns may differ from s.
		if (puzzleState != s)
		{
			puzzleState = s;
			
			if (puzzleState == PuzzleState.Play)
			{
				EnableUI(true);
			}
			else
			{
				EnableUI(false);
			}
							
			switch (puzzleState)
			{
			case PuzzleState.StartGame:
			{				
				SetPuzzleState(PuzzleState.FillBoard);
			}
			break;
			case PuzzleState.Play:
			{
				turnEnded = false;
				
                cascadeCount = 0;
				
				// When no move is possible, CheckForShuffle starts a shuffle that later returns to
				// Play. The rest of the Play setup is skipped for now.
				if (allowShuffle && CheckForShuffle()) // if shuffling, then don't proceed
				{
				}
				else
				{
					if (lastTouchedGridCell != null && lastTouchID != INVALID_TOUCH_ID)
					{
						lastTouchedGridCell = null;
					}
					
					// NOTE: at this point, GetCurrentPlayer() already represents the team who will take the next turn
					if (Singleton<TutorialController>.HasInstance && !Singleton<TutorialController>.Instance.IsAllTutorialComplete())
					{
						CheckForPotentialMatchForUserTeamAbilityCharge();
					}
				}
			}
			break;
			case PuzzleState.EndTurn:
			{
				// Settles the team's missed-charge-match count for the turn that just ended.
				ProcessTurnCountPotentialMatchForUserTeamAbilityChargeIgnored();
			}
			break;
			case PuzzleState.NextTurn:
			{
                // An owed drop takes priority: it sends the board back to WaitForBlocksToDrop
                // instead of advancing the turn.
                if (needToDropBlocks)
				{
					DropBlocks();
				}
                else
                {
                    NextTurn();
                }
			}
			break;
			case PuzzleState.DestroyExistingMatches:
			{
				// NOTE: at this point, GetCurrentPlayer() already represents the team who will take the next turn
				if (Singleton<TutorialController>.HasInstance && !Singleton<TutorialController>.Instance.IsAllTutorialComplete())
				{
					// Runs while the matched gems are still on the board, so FindMatches can see
					// whether a charge colour is being matched.
					CheckPotentialMatchForUserTeamAbilityChargeIgnored();
				}
			}
			break;
			}
		}
	}
	
	public void OnGridCellPress(PZGameGridCell draggedGridcell, bool pressed, int touchID)
	{
		WPGame game = Singleton<WPGame>.Instance;		
		
		// Handles both presses and releases; pressed tells which one this is.
		if (ShouldIgnoreGridCellInput(draggedGridcell))
		{
			return;
		}
		
		// While input is refused, only the first press is queued for Update to replay. A release
		// with the same touch ID drops the queued press.
		if (!Singleton<WPGame>.Instance.CanAcceptUserInput(false /* !ignore player turn */, true /* ignore turn start/end phase */))
		{
			if (pressed)
			{
				if (queuedTouchedGridCell == null)
				{
					queuedTouchedGridCell = draggedGridcell;
					queuedTouchedBlock = draggedGridcell == null ? null : draggedGridcell.block;
					queuedTouchID = touchID;
				}
			}
			else if (queuedTouchID == touchID)
			{
				queuedTouchedGridCell = null;
				queuedTouchID = INVALID_TOUCH_ID;
			}
			return;
		}
		
		// A release of the queued touch also clears the queue once input is accepted again.
		if (!pressed && queuedTouchID == touchID)
		{
			queuedTouchedGridCell = null;
			queuedTouchID = INVALID_TOUCH_ID;
		}
		
		switch (inputMode)
		{
		case InputMode.SwapBlocks:
		{
			if (pressed)
			{
				lastTouchedGridCell = draggedGridcell;
				lastTouchID = touchID;
			}
			else if (lastTouchedGridCell == draggedGridcell)
			{
				lastTouchedGridCell = null;
				lastTouchID = INVALID_TOUCH_ID;
			}
			
			// The touch tracking above happens in any state, but drags start and cancel only in
			// Play.
			if (puzzleState != PuzzleState.Play)
			{
				return;
			}
			
			if (pressed)
			{
				if (draggedBlock == null)
				{
					if (draggedGridcell != null && draggedGridcell.CanBeSwapped())
					{
						// A press selects the gem, but dragging stays false until OnGridCellDrag
						// reports movement on the same cell.
						BeginDrag(draggedGridcell, touchID);
						dragging = false;
					}
				}
			}
			else
			{
				// Any release ends the current drag and puts the gem back.
				CancelDrag();
			}
		}
		break;
		case InputMode.SelectGridCell:
		{
			if (pressed)
			{
				if (draggedGridcell != null)
				{
					// Both callbacks are cleared before the selection callback runs, so it can
					// register new ones through SelectGridCell without having them wiped.
					selectGridCellUpdateCallback = null;
					
					if (selectGridCellCallback != null)
					{
						System.Action<PZGameGridCell> callback = selectGridCellCallback;
						selectGridCellCallback = null;
						
						callback(draggedGridcell);
					}
				}
			}
		}
		break;
		}
	}
	
	public void OnGridCellClick(PZGameGridCell clickedGridcell, int touchID)
	{
		// Shows the name and description of the tapped gem. It does nothing for empty cells,
		// during a forced move, when input is refused, or while a tutorial is active.
		if (clickedGridcell == null || clickedGridcell.block == null)
		{
			return;
		}

		if (board.IsForcingMove())
		{
			return;
		}
		
		if (Singleton<WPGame>.Instance.CanAcceptUserInput())
		{
			if (Singleton<TutorialController>.Instance.IsAnyTutorialActive())
			{
				return;
			}
			
            if (clickedGridcell.block != null)
            {
                string name = clickedGridcell.block.GetDisplayName();
                string description = clickedGridcell.block.GetDescription(WPGame.Instance.CurrentTeam);
                Singleton<AbilityHelp>.Instance.ShowGemInfo(name, description);
            }
		}
	}

	public void UpdateDraggedCellPosition(PZGameGridCell draggedGridcell, Vector2 _delta, Vector2 _pos)
	{

		// Moves the dragged cell with the pointer at the block's original depth. It cancels the
		// drag once the pointer passes more than half a cell beyond the board's outer cells.
		if (!dragging)
		{
			return;
		}
		Camera screenCamera = PZGameCamera.Instance.theCamera;

		Vector3 dragPos = screenCamera.ScreenToWorldPoint(new Vector3(_pos.x, _pos.y, draggedGridcell.block.OriginPos.z));
		draggedGridcell.transform.position = dragPos;

		// bounds check
		PZGameGridCell boundGridCellLeft = board.GetGridCell(0, 0);
		// When the dragged cell is itself the corner used as a bound, a neighbour in the same
		// column or row replaces it, because the dragged cell's position now follows the pointer.
		if (draggedGridcell == boundGridCellLeft) {
			boundGridCellLeft = board.GetGridCell(0, 1);
		}
		PZGameGridCell boundGridCellRight = board.GetGridCell(board.gridWidth-1, 0);
		if (draggedGridcell == boundGridCellRight) {
			boundGridCellRight = board.GetGridCell(board.gridWidth-1, 1);
		}

		PZGameGridCell boundGridCellTop = board.GetGridCell(0, 0);
		if (draggedGridcell == boundGridCellTop) {
			boundGridCellTop = board.GetGridCell(1, 0);
		}
		PZGameGridCell boundGridCellBottom = board.GetGridCell(0, board.gridHeight-1);
		if (draggedGridcell == boundGridCellBottom) {
			boundGridCellBottom = board.GetGridCell(1, board.gridHeight-1);
		}
		// Half a cell of slack on each side; with 100-unit cells, the drag survives up to 50 units
		// past the outermost cell centre.
		float halfWidth = board.GridCellWidth  / 2;
		float halfHeight = board.GridCellHeight  / 2;

		bool shouldCancelDrag = false;
		if (dragPos.x < boundGridCellLeft.transform.position.x - halfWidth ||
		    dragPos.x > boundGridCellRight.transform.position.x + halfWidth ||
		    dragPos.y < boundGridCellBottom.transform.position.y - halfHeight ||
		    dragPos.y > boundGridCellTop.transform.position.y + halfHeight)
		{
			shouldCancelDrag = true;
		}

		if (shouldCancelDrag)
		{
			CancelDrag();
		}
	}
	
	public void OnGridCellDrag(PZGameGridCell draggedGridcell, int touchID)
	{
		// Called while the pointer moves without a target cell. If the press already selected this
		// cell, dragging is switched on; if nothing is held, a drag starts here, or the cell
		// shakes when its gem cannot move.
		if (ShouldIgnoreGridCellInput(draggedGridcell))
		{
			return;
		}
		
		WPGame game = Singleton<WPGame>.Instance;
		// Only the human side whose turn it is may act: player 1 during P1Turn or player 2 during
		// P2Turn.
		if ((!game.IsHuman(0) || game.GetCurrentGameState() != GameState.P1Turn) &&
		    (!game.IsHuman(1) || game.GetCurrentGameState() != GameState.P2Turn))
		{
			return;
		}
		
		// Recorded before the state check, so the last-touched cell stays current even outside
		// Play.
		lastTouchedGridCell = draggedGridcell;
		lastTouchID = touchID;

		if (puzzleState != PuzzleState.Play)
		{
			return;
		}
		
		if (!dragging)
		{
			if (draggedGridcell == draggedGridCell)
			{
				dragging = true;
			}
			else if (draggedGridCell == null && draggedBlock == null && draggedGridcell != null)
			{
				if (draggedGridcell.CanBeSwapped())
				{
					BeginDrag(draggedGridcell, touchID);
					dragging = true;
				}
				else
				{
					draggedGridcell.Shake();
				}
			}
		}
	}

	void BeginDrag(PZGameGridCell draggedGridcell, int touchID)
	{
		// Records the held block and cell, makes the block the only entry of the selection, and
		// shows the cell as held.
		draggedBlock = draggedGridcell.block;
		draggedGridCell = draggedGridcell;
		
		connectedBlocks.Clear();
		connectedBlocks.Add(draggedGridcell.block);

		draggedGridcell.Select(connectedBlocks.Count);
		
		SetSelectedGridCell(draggedGridcell);
	}
	
	void CancelDrag(bool resetSprings = false)
	{
		// Puts the dragged cell back and unselects each selected block, through its cell when it
		// has one. It then clears all drag and last-touch state. resetSprings is passed to each
		// block's CancelDrag.
		int oldConnectedCount = connectedBlocks.Count;
		
		// drop drag gem back to original position
		if (draggedGridCell != null)
		{
			draggedGridCell.ResetPosition();

			draggedGridCell.CancelDrag();
		}

		SetSelectedGridCell(null);
		
		dragging = false;
		for (int i = 0, j = oldConnectedCount; i < j; ++i)
		{
			if (i < oldConnectedCount)
			{
				PZGameBlock block = connectedBlocks[i];
				
				if (block != null)
				{
					block.CancelDrag(resetSprings);
					
					if (block.gridCell != null)
					{
						block.gridCell.Unselect();
					}
					else
					{
						block.Unselect();
					}
				}
			}
		}
		
		lastTouchedGridCell = null;
		lastTouchID = INVALID_TOUCH_ID;
		
		connectedBlocks.Clear();
		draggedBlock = null;
		draggedGridCell = null;
		
		if (board != null)
		{
			board.EndDrag();
		}
	}
	
	public void OnGridCellDragOver(PZGameGridCell draggedGridcell, PZGameGridCell targetGridcell, int touchID)
	{
		if (ShouldIgnoreGridCellInput(draggedGridcell))
		{
			return;
		}
		
		WPGame game = Singleton<WPGame>.Instance;		
		if ((!game.IsHuman(0) || game.GetCurrentGameState() != GameState.P1Turn) &&
		    (!game.IsHuman(1) || game.GetCurrentGameState() != GameState.P2Turn))
		{
			return;
		}

		
		// The previous target is kept so an unswappable target shakes only when the pointer first
		// reaches it, not on every frame.
		PZGameGridCell prevTouchedGridcell = lastTouchedGridCell;
		
		lastTouchedGridCell = targetGridcell;
		lastTouchID = touchID;
			
		if (puzzleState != PuzzleState.Play)
		{
			return;
		}
		
		if (draggedGridcell == null)
		{
			return;
		}
		
		if (targetGridcell == null)
		{
			return;
		}
		
		// Drag-over reports from any cell other than the held one are ignored.
		if (draggedGridcell != draggedGridCell)
		{
			return;
		}
		// dragged block cant be moved for some reason
		if (!draggedGridcell.CanBeSwapped())
		{
			draggedGridcell.Shake();
			return;
		}
		// cant be swapped for some reason, then exit
		if (!targetGridcell.CanBeSwapped())
		{
			if (prevTouchedGridcell != targetGridcell)
			{
				targetGridcell.Shake();
			}
			return;
		}

		if (Singleton<TutorialController>.Instance.IsFullScreenColliderActive())
		{
			return;
		}		
		
		if (targetGridcell.block != null)
		{
			if (targetGridcell.block == draggedGridcell)
			{
				// do nothing here, prevents double swaps when touch up canceled it out instead of touch down
				return;
			}
			
			// Diagonal or distant targets give a sum above 1 and cancel the drag: from column 2
			// row 3 to column 3 row 4 the sum is 2.
			int horizDist = Mathf.Abs(draggedGridcell.gridColumn - targetGridcell.gridColumn);
			int vertDist = Mathf.Abs(draggedGridcell.gridRow - targetGridcell.gridRow);
			if (horizDist + vertDist > 1)
			{
				CancelDrag(true);
				return;
			}
			
			if ((vertDist > 0) == (horizDist > 0)) // exactly one should be > 0, other should be 0, never both >0 or both == 0
			{
				// nothing should happen if user drags on the same space
				return;
			}

			// The blocks are exchanged only in the cell references to test whether the swap would
			// make a match, then put back before SwapBlocks reads them. Left exchanged, SwapBlocks
			// would move each block back into its own cell.
			PZGameBlock draggedBlock = draggedGridcell.block;
			PZGameBlock targetBlock = targetGridcell.block;
			draggedGridcell.block = targetBlock;
			targetGridcell.block = draggedBlock;
			
			bool hasMatches = board.AreThereAnyMatches();
			
			draggedGridcell.block = draggedBlock;
			targetGridcell.block = targetBlock;
			
			// The drag is cancelled first so the held cell is back in place before the swap tweens
			// start.
			CancelDrag(true);	
			
			// A swap with no match is still animated. InvalidMove_Swapped then reverses it through
			// UndoSwap.
			SwapBlocks(draggedGridcell, targetGridcell, hasMatches ? PuzzleState.SwapBlocks : PuzzleState.InvalidMove_SwapBlocks);
			
			// A forced tutorial move counts as done only when the swap makes a match.
			if (hasMatches && board.IsForcingMove())
			{
				board.CancelForcedMove();
				Singleton<TutorialController>.Instance.AdvanceTutorialState();
			}				

			
			// Tutorial hand will hide once a match is made.
			if (hasMatches)
			{
				Singleton<TutorialController>.Instance.SetHandVisible(false);
			}
			
			if (hasMatches)
			{
				WPAnalyticsManager.Instance.TrackBattleAction("make match");
			} else {
				WPAnalyticsManager.Instance.TrackBattleAction("attempt invalid match");
			}
		}
		else
		{
			// Dragging onto an empty cell only removes the held highlight.
			SetSelectedGridCell(null);
		}
	}
	
	public IEnumerator SwapBlocksWithAISelectedTween(GemMatch gemMatch)
	{
		// Highlights each gem of the AI's chosen match at 0.2 s intervals and then waits 0.3 s
		// more. For three gems the swap starts after 0.9 s, using the default SwapBlocks state, so
		// the move is treated as valid.
		foreach (PZGameGridCell cell in gemMatch.matches)
		{
			if (cell == null || cell.block == null)
			{
				continue;
			}
			
			cell.block.PlayAISelectedTween();
			
			yield return new WaitForSeconds(0.2f);			
		}
		
		yield return new WaitForSeconds(0.3f);

		SwapBlocks(gemMatch.SwappedGridCells[0], gemMatch.SwappedGridCells[1]);
	}

	public void SwapBlocks(PZGameGridCell gc1, PZGameGridCell gc2, PuzzleState nextState = PuzzleState.SwapBlocks)
	{
		// Does nothing, not even a state change, unless both cells hold blocks. The cells are
		// remembered for UndoSwap, and each block is tweened into the other cell at
		// SWAP_GEM_SPEED.
		if (gc1 != null && gc1.block != null && gc2 != null && gc2.block != null)
		{
			PlaySwapBlocksSound();
			
			board.OnSwapBlocks(gc1, gc2);
			
			swappedGridCells[0] = gc1;
			swappedGridCells[1] = gc2;
			
			PZGameBlock swappedBlock = gc1.block;
			PZGameBlock swappedBlock2 = gc2.block;
			
			board.MoveBlockTo(swappedBlock, gc2, SWAP_GEM_SPEED);
			board.MoveBlockTo(swappedBlock2, gc1, SWAP_GEM_SPEED);
			
			SetPuzzleState(nextState);
		}
	}
	
	public void PlaySwapBlocksSound()
	{
		AudioClip clip = Singleton<WPGame>.Instance.gemSwapSound;
		if (clip != null)
		{
			LORNETIASoundPlayer.Instance.PlayOneShot(clip);
		}
	}
	
	public void OnGridCellDragEnd(PZGameGridCell draggedGridcell, int touchID)
	{
		// Ends the drag when the held cell is released from a drag; releases on other cells are
		// ignored.
		if (ShouldIgnoreGridCellInput(draggedGridcell))
		{
			return;
		}
		
		WPGame game = Singleton<WPGame>.Instance;		
		if ((!game.IsHuman(0) || game.GetCurrentGameState() != GameState.P1Turn) &&
		    (!game.IsHuman(1) || game.GetCurrentGameState() != GameState.P2Turn))
		{
			return;
		}
		
		if (lastTouchedGridCell == draggedGridcell)
		{
			lastTouchedGridCell = null;
			lastTouchID = INVALID_TOUCH_ID;
		}
			
		if (puzzleState != PuzzleState.Play)
		{
			return;
		}

		if (draggedGridcell == null)
		{
			return;
		}
		
		if (draggedGridcell != draggedGridCell)
		{
			return;
		}
		
		CancelDrag();
	}
	
	public void QueueSpawnBlock(int col, int row, float x, float y, string gemID, GemType? blockColors = null)
	{
		// The spawn waits in the list until SpawnQueuedBlocks runs.
		spawnBlockQueue.Add(new SpawnBlockQueueItem(col, row, x, y, gemID, blockColors));
	}
	
	void BlockDestroyedCallback(PZGameBlock block)
	{

	}

	void BlockDestroyedCallback2(PZGameBlock block)
	{
	}
        
	public bool AreGridCellsConnected(PZGameGridCell cell1, PZGameGridCell cell2)
	{
		// True only for two distinct, orthogonally adjacent cells whose blocks match under
		// MatchAny. Row 2 column 3 and row 2 column 4 qualify; row 2 column 3 and row 3 column 4
		// do not.
		if (cell1 == null)
		{
			return false;
		}
		
		if (cell2 == null)
		{
			return false;
		}
		
		if (cell1 == cell2)
		{
			return false;
		}
		
		if (cell1.block == null)
		{
			return false;
		}
		
		if (cell2.block == null)
		{
			return false;
		}
		
		if (!PZGameBlock.DoBlockColorsMatch(cell1.block.gemType, cell2.block.gemType, PZGameBlock.BlockColorMatchType.MatchAny))
		{
			return false;
		}
		
		int vertDist = Mathf.Abs(cell1.gridRow - cell2.gridRow);
		int horizDist = Mathf.Abs(cell1.gridColumn - cell2.gridColumn);
		
		// if it connects both vertical and horizontal, that means those gems are diagonally connected
		// which shouldn't count towards a match
		
		if (vertDist > 1)
		{
			return false;
		}
		
		if (horizDist > 1)
		{
			return false;
		}
		
		if ((vertDist > 0) == (horizDist > 0)) // exactly one of these should be > 0
		{
			return false;
		}
		
		return true;
	}

	
	void SetSelectedGridCell(PZGameGridCell gridcell)
	{
		// During a non-human team's turn this returns at once and leaves the highlight unchanged.
		if (!MisaFen.Singleton<WPGame>.Instance.IsHuman((int)MisaFen.Singleton<WPGame>.Instance.CurrentTeam)) { return; }
		if (selectedGridCell != null)
		{
			// Only one cell is shown as held at a time; passing null just clears the old one.
			selectedGridCell.SetHeld(false);
		}
		
		selectedGridCell = gridcell;
		
		if (selectedGridCell != null)
		{
			selectedGridCell.SetHeld(true);
		}
	}
	
	public bool IsPlayerDrawing()
	{
		return draggedBlock != null;
	}
	
	bool CheckForShuffle()
	{
		// While tutorials are unfinished, the potential-match test is told not to create matches.
		// If no move exists, the board is shuffled with the current state as the state to return
		// to, and true is returned.
		bool dontCreateMatches = Singleton<TutorialController>.HasInstance && !Singleton<TutorialController>.Instance.IsAllTutorialComplete();
		if (board != null && !board.AreThereAnyPotentialMatches(dontCreateMatches))
		{
			Shuffle(GetPuzzleState());
			return true;
		}		
		
		return false;
	}

	/// <summary>
	/// Gets a list of all gem colors that all active abilities use.
	/// This is used to check if HIDE and AVALANCHE ability should be available.
	/// </summary>
	/// <param name="_teamIndex">team index.</param>
	/// <returns>list of gemtypes.</returns>
	List<GemType> GetAllColorsForAbilityCharge(int _teamIndex)
	{
		List<GemType> gemTypeList = new List<GemType>();

		for (int i = 0; i < Singleton<WPGame>.Instance.Teams[_teamIndex].players.Length; ++i)
		{
			if (Singleton<WPGame>.Instance.Teams[_teamIndex].players != null)
			{
				// Each colour is listed once, even when several abilities share it.
				foreach (AbilityState abilityState in Singleton<WPGame>.Instance.Teams[_teamIndex].players[i].AbilitySet)
				{
					if (abilityState != null && !gemTypeList.Contains(abilityState.Item.Form.CType))
					{
						gemTypeList.Add(abilityState.Item.Form.CType);
					}
				}
			}
		}
		return gemTypeList;
	}

	/// <summary>
	/// Checks the grid if there are any same gem colors that an active ability uses.
	/// if the grid has it, a flag is set that there is a potential match for ability.
	/// </summary>
	void CheckForPotentialMatchForUserTeamAbilityCharge()
	{
		// Stops at the first possible match containing any charge colour. The flag is set to true
		// only; it is never cleared here.
		int teamIndex =(int) Singleton<WPGame>.Instance.CurrentTeam;
		List<GemType> gemTypeList = GetAllColorsForAbilityCharge(teamIndex);

		List<List<GemMatch>> potentialMatchList = board.GetPossibleMatchList();
		foreach (List<GemMatch> gemMatchList in potentialMatchList)
		{
			foreach (GemMatch gemMatch in gemMatchList)
			{
				foreach(GemType gemType in gemTypeList)
				{
					if (gemMatch.ContainsGemType(gemType))
					{
						Singleton<WPGame>.Instance.Teams[teamIndex].PotentialMatchForAbility = true;
						return;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// this is called after a potential match is found.
	/// if there are no match after a match,
	/// and if no matches are made from the potential match,
	/// increment the turn count, which is used to determine if the AI would
	/// allow the player to use ability.
	/// </summary>
	void ProcessTurnCountPotentialMatchForUserTeamAbilityChargeIgnored()
	{
		// A team that had a charge match available and ignored it on three turns in a row reaches
		// WrongMatchTurnCount 3. Any turn in which it was not ignored resets the count to 0.
		int teamIndex =(int) Singleton<WPGame>.Instance.CurrentTeam;
		
		if (Singleton<WPGame>.Instance.Teams[teamIndex].PotentialMatchForAbility &&
		    Singleton<WPGame>.Instance.Teams[teamIndex].PotentialMatchIgnored)
		{
			Singleton<WPGame>.Instance.Teams[teamIndex].WrongMatchTurnCount++;
		}

		if (!Singleton<WPGame>.Instance.Teams[teamIndex].PotentialMatchIgnored)
		{
			Singleton<WPGame>.Instance.Teams[teamIndex].WrongMatchTurnCount = 0;
		}

		Singleton<WPGame>.Instance.ClearWrongMatchParameters(teamIndex);
	}

	/// <summary>
	/// Finds forming matches, and checks if it matches any of the gem colors that the ability uses.
	/// If it does, PotentialMatchIgnored is set to false.
	/// </summary>
	void CheckPotentialMatchForUserTeamAbilityChargeIgnored()
	{
		// Clears PotentialMatchIgnored as soon as any match about to be destroyed contains one of
		// the team's charge colours.
		int teamIndex =(int) Singleton<WPGame>.Instance.CurrentTeam;
		List<GemType> gemTypeList = GetAllColorsForAbilityCharge(teamIndex);

		List<GemMatch> gemMatchList = board != null ? board.FindMatches() : null;
		if (gemMatchList != null)
		{
			foreach (GemMatch gemMatch in gemMatchList)
			{
				foreach(GemType gemType in gemTypeList)
				{
					if (gemMatch.ContainsGemType(gemType))
					{
						Singleton<WPGame>.Instance.Teams[teamIndex].PotentialMatchIgnored = false;
						return;
					}
				}
			}
		}
	}
	
	public void OnBlockDestroyed(PZGameBlock block, PZGameBlock.DestroyType destroyType, bool silent)
	{
        board.OnBlockDestroyed(block, destroyType, silent);
	}
    
    public void StartGame()
	{
		SetPuzzleState(PuzzleState.Init);
    }

    public void PauseGame(bool paused)
    {
        // Unpausing restores the HUD's preferred time scale, but never less than 1: 2 stays 2, and
        // 0.5 becomes 1.
        if (paused)
        {
            Time.timeScale = 0.0f;
        }
        else 
        {
            if (BattleHUDControllerATL.HasInstance)
            {
                Time.timeScale = Mathf.Max(1.0f, BattleHUDControllerATL.Instance.preferredTimeScale);
            }
            else
            {
                Time.timeScale = 1.0f;
            }
        }
    }

    public void StopGame()
    {
        // Stops ability coroutines before the state leaves the play loop; Stopped has no per-frame
        // work.
        BattleHUDControllerATL.Instance.StopAllAbilityCoroutines();
        SetPuzzleState(PuzzleState.Stopped);
    }
	
	public void DropBlocks(bool silent = false, bool dontSwitchTurns = false, bool runAsCoroutine = false, bool spawnAboveBoard = false)
	{
		// Unless silent, the state becomes WaitForBlocksToDrop. dontSwitchTurns sets reshuffling,
		// which holds back the potential-match search for one pass of that state.
		board.DropBlocks(silent, runAsCoroutine, spawnAboveBoard, spawnAboveBoard);
		
		if (!silent)
		{
			if (dontSwitchTurns)
			{
				reshuffling = true;
			}
			
			SetPuzzleState(PuzzleState.WaitForBlocksToDrop);
		}		
	}

    public void WaitAndDropBlocks()
    {
        // Blocks then drop as soon as every counted destroy coroutine has finished.
        SetPuzzleState(PuzzleState.DestroyBlocks);
    }
	
	public static string GetResourcePath(string path)
	{
		// Strips everything up to and including /Resources/ and the extension:
		// Assets/Resources/Gems/Red.prefab becomes Gems/Red, the form Resources.Load expects.
		string resourceDirName = "/Resources/";
		
		if (path.Contains(resourceDirName))
		{
			path = path.Substring(path.IndexOf(resourceDirName) + resourceDirName.Length);
		}
		
		return System.IO.Path.GetDirectoryName(path) + "/" + System.IO.Path.GetFileNameWithoutExtension(path);
	}
	
	public PZGameBlock[] GetBlockPrefabs()
	{
		// Returns a copy, so callers can reorder or replace entries without touching blockPrefabs.
		PZGameBlock[] prefabs = new PZGameBlock[blockPrefabs.Length];
		blockPrefabs.CopyTo(prefabs, 0);
		return prefabs;
	}
	
	public PZGameBlock GetBlockPrefab(string name)
	{
		PZGameBlock[] prefabs = GetBlockPrefabs();
		foreach (PZGameBlock prefab in prefabs)
		{
			// Exact, case-sensitive name match; null when no prefab has that name.
			if (prefab != null && prefab.name == name)
			{
				return prefab;
			}
		}
		
		return null;
	}
	
	public void Shuffle(PuzzleState nextState = PuzzleState.None, int areaStartColumn = -1, int areaStartRow = -1, int areaWidth = -1, int areaHeight = -1, bool dontCreateMatches = true, bool ensurePotentialMatch = true, AbilityState showStampAbility = null)
	{
        // A nextState of None means the turn ends after the shuffled board settles; any other
        // state is entered instead. The area and option arguments go to board.Shuffle unchanged.
        Singleton<BattleMessagesController>.Instance.PlayReshuffle();

		// Every pending counted coroutine is stopped. The counters are then zeroed, so
		// IsDoneDestroyingBlocks cannot keep a reshuffled board stuck in DestroyBlocks.
		StopPendingDestroyCoroutines();
		
		destroyBlockCount = 0;
		directionalGemCount = 0;
		
		// ShuffleDoneCallback clears reshuffling and sends the board to WaitForBlocksToDrop.
		reshuffling = true;
		SetPuzzleState(PuzzleState.Reshuffling);
		
		nextStateAfterShuffle = nextState;

		board.Shuffle(ShuffleDoneCallback, areaStartColumn, areaStartRow, areaWidth, areaHeight, dontCreateMatches, ensurePotentialMatch, showStampAbility);
	}
	
	void ShuffleDoneCallback()
	{
		reshuffling = false;
		
		SetPuzzleState(PuzzleState.WaitForBlocksToDrop);
	}
	
	private void StopPendingDestroyCoroutines()
	{
		foreach (Coroutine c in pendingDestroyCoroutines)
		{
			if (c != null)
			{
				StopCoroutine(c);
			}
		}
		pendingDestroyCoroutines.Clear();
	}
	
	public void Reshuffle()
	{
		// Same preparation as Shuffle, but through board.Reshuffle. It leaves
		// nextStateAfterShuffle as it was and plays no reshuffle message.
		StopPendingDestroyCoroutines();
		
		destroyBlockCount = 0;
		directionalGemCount = 0;

		reshuffling = true;
		SetPuzzleState(PuzzleState.Reshuffling);
		
		board.Reshuffle(true, ReshuffleDoneCallback);
	}

	void ReshuffleDoneCallback()
	{
		reshuffling = false;
		
		SetPuzzleState(PuzzleState.WaitForBlocksToDrop);
	}
	
	public bool IsBlockSelected(PZGameBlock block)
	{
		return connectedBlocks.Contains(block);
	}
	
	public int GetConnectedBlockCount()
	{
		return connectedBlocks.Count;
	}
	
	public void PlayMove(GemMatch gemMatch)
	{
		// AI entry point. A move plays after the highlight delays; a null move shuffles instead,
		// with nextState None, so the turn ends once the board settles.
		if (gemMatch != null)
		{
			StartCoroutine(SwapBlocksWithAISelectedTween(gemMatch));
		}
		else
		{
			Shuffle();
		}
	}
	
	void SpawnQueuedBlocks()
	{
		PZGameGridCell gc;
		foreach (var queueItem in spawnBlockQueue)
		{
			// Coordinates outside the board are skipped. An empty cell spawns now; an occupied
			// cell queues the gem as a respawn for that cell.
			gc = board.GetGridCell(queueItem.col, queueItem.row);
            if (gc != null)
            {
                if (gc.block == null)
                {
				    board.SpawnBlock(queueItem.col, queueItem.row, queueItem.x, queueItem.y, queueItem.gemID, queueItem.blockColors);
                }
                else
                {
                    board.QueueBlockRespawn(queueItem.gemID, 0, queueItem.blockColors, queueItem.col, queueItem.row);
                }
            }
		}
		
		// The queue is emptied after one pass, so each queued spawn is handled once.
		spawnBlockQueue.Clear();
	}
	
	class SpawnBlockQueueItem
	{
		/// <summary>
		/// Holds one queued spawn's arguments until SpawnQueuedBlocks reads them.
		/// </summary>
		public SpawnBlockQueueItem(int c, int r, float xx, float yy, string gemid, GemType? blockcolors)
		{
			col = c;
			row = r;
			x = xx;
			y = yy;
			gemID = gemid;
			blockColors = blockcolors;
		}
		
		public int col;
        public int row;
		public float x, y;
		public string gemID;
		public GemType? blockColors;
	}
	
	public void RunParticleSystems(List<ParticleSystem> particleSystems)
	{
		// Steps the systems by hand with guiDelta each frame, so they advance even while
		// Time.timeScale is 0.
		StartCoroutine(RunParticleSystemsCoroutine(particleSystems));
	}

	IEnumerator RunParticleSystemsCoroutine(List<ParticleSystem> particleSystems)
	{
		bool done = false;
		// Runs while at least one entry is non-null and stops once the list is null or empty or
		// every entry is null, for example after all of them are destroyed.
		while (particleSystems != null && particleSystems.Count > 0 && !done)
		{
			int count = 0;
			foreach (var ps in particleSystems)
			{
				if (ps != null)
				{
					ps.Simulate(guiDelta, true, false);
					++count;
				}
			}
			yield return null;
			
			if (count <= 0)
			{
				done = true;
			}
		}
	}

	public static void SetLayerRecursive(GameObject obj, int l)
	{
		LORNETIAUtils.SetLayerRecursive(obj, l);
	}
	
	public static bool WildcardMatch(string s, string pattern)
	{
		// '*' matches any run of characters and '?' matches one character, anchored at both ends:
		// "gem_*" matches "gem_red" but not "my_gem_red".
		string matchPattern = "^" + System.Text.RegularExpressions.Regex.Escape(pattern)
							.Replace("\\*", ".*")
							.Replace("\\?", ".") + "$";

		System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(matchPattern);
		return reg.IsMatch(s);
	}

	public static Bounds GetBoundsRecursive(Transform t, bool includeInactiveChildren = false)
	{
		// Merges the world bounds of every enabled collider with positive size on all three axes.
		// With none, it returns a zero-size box at the transform's position.
		bool first = true;
		
		Bounds ret = new Bounds(t.position, new Vector3(0, 0, 0));
		
		var cs = t.GetComponentsInChildren(typeof(Collider), includeInactiveChildren);

		if (cs != null)
		{
			foreach (var c_ in cs)
			{
				Collider c = c_ as Collider;
				
				if (c != null && c.enabled && c.bounds.size.x > 0 && c.bounds.size.y > 0 && c.bounds.size.z > 0)
				{
					if (first)
					{
						ret = c.bounds;
						first = false;
					}
					else
					{
						ret.Encapsulate(c.bounds);
					}
				}
			}
		}
		
		return ret;
	}
	
	public static Bounds GetRendererBoundsRecursive(Transform t)
	{
		return GetRendererBoundsRecursive(t, null, false);
	}
	
	public static Bounds GetRendererBoundsRecursive(Transform t, HashSet<System.Type> ignoreRendererTypes, bool includeInactiveChildren)
	{
		// Like GetBoundsRecursive but for renderers. Ignored types match on the exact runtime
		// type, so listing a base type does not skip its subclasses.
		bool first = true;
		
		Bounds ret = new Bounds(t.position, new Vector3(0, 0, 0));
		
		var rs = t.GetComponentsInChildren(typeof(Renderer), includeInactiveChildren);
		
		if (rs != null)
		{
			foreach (var r_ in rs)
			{
				Renderer r = r_ as Renderer;
				
				if (r == null)
				{
					continue;
				}
				
				if (ignoreRendererTypes != null && ignoreRendererTypes.Contains(r.GetType()))
				{
					continue;
				}
				
				if (r != null && r.bounds.size.x > 0 && r.bounds.size.y > 0 && r.bounds.size.z > 0)
				{
					if (first)
					{
						ret = r.bounds;
						first = false;
					}
					else
					{
						ret.Encapsulate(r.bounds);
					}
				}
			}
		}
		
		return ret;
	}
	
	private static void InitGUIScale()
	{
		// Scales from screen height in three bands. At or below 480 it is height/480*0.5 (320
		// gives 0.333); at or above 1800 it is height/1920*2 (1920 gives 2.0); otherwise
		// height/1024 (768 gives 0.75).
		guiScale = 1.0f;
		
		if (Screen.height <= 480)
		{
			guiScale = (float)Screen.height/480.0f*0.5f;
		}
		else if (Screen.height >= 1800)
		{
			guiScale = (float)Screen.height/1920.0f*2.0f;
		}
		else
		{
			guiScale = (float)Screen.height/1024.0f;
		}
	}
	
	public static float GUIScale
	{
		get {
			if (guiScale < 0)
			{
				InitGUIScale();
			}
			return guiScale;
		}
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;

		// Checks the object first, then each ancestor in turn, and returns the nearest component
		// found, or null.
		T comp = go.GetComponent<T>();
		
		// search thru the parents of the go
		if (comp == null)
		{
			// The loop body is empty. Each step reads the component from t and then moves t to its
			// parent, stopping when a component is found or the root is passed.
			for (Transform t = go.transform.parent; t != null && comp == null; comp = t.gameObject.GetComponent<T>(), t = t.parent) ;
		}
		
		return comp;
	}
	
	public void DestroyExistingMatches(bool silent = false, bool runAsCoroutine = false, bool spawnAboveBoard = false)
	{
		// Finds every current match and starts a destroy for each gem. Visible passes hand off to
		// DestroyBlocks; silent ones drop blocks at once.
		StartCoroutine(DestroyExistingMatchesCoroutine(silent, runAsCoroutine, spawnAboveBoard));
	}
	
	public IEnumerator DestroyExistingMatchesCoroutine(bool silent, bool runAsCoroutine, bool spawnAboveBoard)
	{
		destroyingExistingMatches = true;
		
		List<GemMatch> matches = board != null ? board.FindMatches() : null;
		
		// With nothing to destroy, the pass goes straight to dropping. With runAsCoroutine, it
		// also waits until the drop has finished.
		if (matches == null || matches.Count == 0)
		{
			DropBlocks(silent, false, runAsCoroutine, spawnAboveBoard);
			
			if (runAsCoroutine)
			{
				while (!board.IsDoneDroppingBlocks())
				{
					yield return null;
				}
			}
		}
		else
		{
			// Counters are zeroed only for a visible pass; a silent pass leaves counts from
			// running coroutines untouched.
			if (!silent)
			{
				destroyBlockCount = 0;
				directionalGemCount = 0;
			}
			
			List<PZGameGridCell> processed = new List<PZGameGridCell>();
			foreach (GemMatch gemMatch in matches)
			{
				gemMatch.origMatchCount = gemMatch.matches.Count;
				
				// Each match gets its own damage group, shared by all of its gems.
				CalculatedDamageAndHealingGroups damageGroup = new CalculatedDamageAndHealingGroups(CalculatedNumberType.GemMatch.ToString());
				
				if (!silent)
				{
					WPGame.Instance.OnDestroyMatch(gemMatch, matches, damageGroup);
				}

				TutorialModuleController.Instance.CheckTrigger("battle");
				
				// i counts every entry, nulls included, so it stays aligned with GetGemType(i) and
				// the per-gem delay.
				int i = 0;
				foreach (PZGameGridCell gc in gemMatch.matches)
				{
					bool canMatchMultipleColors = PZGameBlock.CanMatchMultipleColors(gemMatch.GetGemType(i));
					if (gc != null)
					{
						// A cell is destroyed once across all matches. The exception is a gem that
						// can match several colours: DestroyBlock is called for it again in each
						// match it belongs to.
						if (canMatchMultipleColors || !processed.Contains(gc))
						{
							if (!processed.Contains(gc))
							{
								processed.Add(gc);
							}
						
							float delay1 = DESTROY_BLOCK_DELAY_INCREMENT * (i+1); // delay can't be in DestroyBlock because that doesn't apply to exploding gems
							float delay2 = DESTROY_BLOCK_DELAY;
						
							DestroyBlock(gc.block, gemMatch, damageGroup, BlockDestroyedCallback2, PZGameBlock.DestroyType.ColorMatch, delay1, delay2, silent, i, canMatchMultipleColors);
						}
					}
					
					++i;
				}
				
				if (!silent)
				{
					BattleHudVFXController.Instance.TriggerMatchEffect(gemMatch);
				}
			}
			
			if (!silent)
			{
                // show cascade counter
				int comboCount = Singleton<WPGame>.Instance.GetComboCount();
				// The combo counter is shown only for two or more.
				if (comboCount > 1)
				{
					BattleHUDControllerATL.Instance.ShowComboCounter(comboCount, (int)WPGame.Instance.CurrentTeam);
				}
				SetPuzzleState(PuzzleState.DestroyBlocks);
			}
			else
			{
				DropBlocks(silent, false, runAsCoroutine, spawnAboveBoard);
				
				if (runAsCoroutine)
				{
					while (!board.IsDoneDroppingBlocks())
					{
						yield return null;
					}
				}
			}
			
			processed.Clear();
			matches.Clear();
		}
		
		destroyingExistingMatches = false;
	}

	public bool IsReady()
	{
		return puzzleState == PuzzleState.Ready;
	}
	
	public void BeginPuzzleGameplay(bool allowShuffle = true) 
	{
		SetPuzzleState(PuzzleState.Play, allowShuffle);
	}

	public float GetCascadeMultiplier()
	{
		return GetCascadeMultiplier(cascadeCount);
	}
	
	public float GetCascadeMultiplier(int cascadeLevel)
	{
		return 1;
	}
	
	public void EnableUI(bool e)
	{
	}

	public void SelectGridCell(System.Action<PZGameGridCell> callback, System.Action updateCallback = null)
	{
		// Ignored once the match is over. The next pressed cell goes to callback once;
		// updateCallback runs every frame until a cell is chosen or CancelSelectGridCell clears
		// it.
		if (Singleton<WPGame>.Instance.isMatchOver) { return; }
		
		inputMode = InputMode.SelectGridCell;
		
		selectGridCellCallback = callback;
		selectGridCellUpdateCallback = updateCallback;
	}
	
	public void CancelSelectGridCell()
	{
		// Only the callbacks are cleared; inputMode is not changed here.
		selectGridCellCallback = null;
		selectGridCellUpdateCallback = null;
	}
	
	void ProcessGemModifierOnDestroyedGem(PZGameBlock gem, bool silent, GemMatch match, CalculatedDamageAndHealingGroups damageGroup)
	{
		if (gem != null)
		{
			// Directional and blast gems start their area clear as a tracked coroutine, so that a
			// shuffle can stop it. Other modifiers do nothing here.
			switch (gem.GetGemModifier())
			{
				case GemModifier.Directional_Horizontal:
				case GemModifier.Directional_Vertical:
				case GemModifier.Directional_Cross:
				case GemModifier.Directional_X:
				case GemModifier.Blast:
					pendingDestroyCoroutines.Add(StartCoroutine(TriggerDirectionalGemCoroutine(gem, silent, match, damageGroup)));
					break;
			}
		}
	}
	
	IEnumerator TriggerDirectionalGemCoroutine(PZGameBlock block, bool silent, GemMatch match, CalculatedDamageAndHealingGroups damageGroup)
	{
		// Clears cells outward from the gem in rings. Ring i reaches distance i in each direction
		// whose count is above i, with a 0.1 s wait after any ring that destroyed something.
		// directionalGemTriggered makes each gem fire once, even when another blast reaches it.
		if (block != null && block.gridCell != null && !block.directionalGemTriggered)
		{
			GemModifier modifier = block.GetGemModifier();
			block.directionalGemTriggered = true;
			++directionalGemCount;
			
			int count = 0;
			int gridRow = block.gridCell.gridRow;
			int gridColumn = block.gridCell.gridColumn;
			
			int leftCount = 0;
			int rightCount = 0;
			int aboveCount = 0;
			int belowCount = 0;
			int diagonalCount = 0;
			
			PZGameBlock.DestroyType destroyType = PZGameBlock.DestroyType.None;
	
			// A gem not on the grid (negative row or column) keeps count 0 and clears nothing.
			if (gridRow >= 0 && gridColumn >= 0)
			{
				switch (modifier)
				{
				case GemModifier.Directional_Horizontal:
				{
					// Counts include the gem's own column. On a board 7 wide, column 2 gives
					// leftCount 3 (columns 2, 1, 0) and rightCount 5 (columns 2 to 6).
					leftCount = gridColumn+1;
					rightCount = board.gridWidth - leftCount+1;
					
					count = Mathf.Max(count, leftCount);
					count = Mathf.Max(count, rightCount);
					
					destroyType = PZGameBlock.DestroyType.Directional;
				}
				break;
				case GemModifier.Directional_Vertical:
				{
					// Measured from topRow. With topRow 0, 7 visible rows and row 3, aboveCount is
					// 4 (rows 3 to 0) and belowCount is 4 (rows 3 to 6).
					aboveCount = gridRow - board.topRow + 1;
					belowCount = board.VisibleGridHeight - aboveCount + 1;
					
					count = Mathf.Max(count, aboveCount);
					count = Mathf.Max(count, belowCount);
					
					destroyType = PZGameBlock.DestroyType.Directional;
				}
				break;
				case GemModifier.Directional_Cross:
				{
					aboveCount = gridRow - board.topRow + 1;
					belowCount = board.VisibleGridHeight - aboveCount + 1;
					leftCount = gridColumn+1;
					rightCount = board.gridWidth - leftCount+1;
					
					count = Mathf.Max(count, aboveCount);
					count = Mathf.Max(count, belowCount);
					count = Mathf.Max(count, leftCount);
					count = Mathf.Max(count, rightCount);
					count = Mathf.Max(count, diagonalCount);
					
					destroyType = PZGameBlock.DestroyType.Directional;
				}
				break;
				case GemModifier.Directional_X:
				{
					int tmp = gridRow - board.topRow + 1;
					if (tmp > diagonalCount) diagonalCount = tmp;
			
					tmp = board.VisibleGridHeight - aboveCount + 1;
					if (tmp > diagonalCount) diagonalCount = tmp;
					
					tmp = gridColumn+1;
					if (tmp > diagonalCount) diagonalCount = tmp;
			
					tmp = board.gridWidth - leftCount+1;
					if (tmp > diagonalCount) diagonalCount = tmp;
					
					count = Mathf.Max(count, diagonalCount);
					
					destroyType = PZGameBlock.DestroyType.Directional;
				}
				break;
				case GemModifier.Blast:
				{
					// A count of 2 gives the centre plus one ring: four orthogonal and four
					// diagonal neighbours, a 3 by 3 square.
					aboveCount = 2;
					belowCount = 2;
					diagonalCount = 2;
					leftCount = 2;
					rightCount = 2;
					
					count = Mathf.Max(count, aboveCount);
					count = Mathf.Max(count, belowCount);
					count = Mathf.Max(count, leftCount);
					count = Mathf.Max(count, rightCount);
					count = Mathf.Max(count, diagonalCount);
					
					destroyType = PZGameBlock.DestroyType.Blast;
					
                    LORNETIASoundPlayer.Instance.PlayOneShot(BlastSound);
                }
				break;
				}
			}
			
            // This first pass puts the whole reachable area into the match before any destroy
            // coroutine from this sweep starts.
            for (int i = 0; i < count; ++i)
			{
				if (i == 0)
				{
					AddToGemMatch(gridColumn, gridRow, match);
				}
				else
				{
					if (i < leftCount)
					{
						AddToGemMatch(gridColumn - i, gridRow, match);
					}
					
					if (i < rightCount)
					{
						AddToGemMatch(gridColumn + i, gridRow, match);
					}
					
					if (i < aboveCount)
					{
						AddToGemMatch(gridColumn, gridRow - i, match);
					}
					
					if (i < belowCount)
					{
						AddToGemMatch(gridColumn, gridRow + i, match);
					}
					
					if (i < diagonalCount)
					{
						AddToGemMatch(gridColumn - i, gridRow - i, match);
						AddToGemMatch(gridColumn - i, gridRow + i, match);
						AddToGemMatch(gridColumn + i, gridRow - i, match);
						AddToGemMatch(gridColumn + i, gridRow + i, match);
					}
				}
			}
			
			// The second pass destroys ring by ring; ring 0 is the gem's own cell.
			for (int i = 0; i < count; ++i)
			{
				bool destroyed = false;
				if (i == 0)
				{
					destroyed |= DestroyBlockDirectional(destroyType, gridColumn, gridRow, silent, match, damageGroup);
				}
				else
				{                      
					if (i < leftCount)
					{
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn - i, gridRow,	   silent, match, damageGroup);
					}
					if (i < rightCount)
					{
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn   + i, gridRow,   silent, match, damageGroup);
					}
					if (i < aboveCount)
					{
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn,	   gridRow - i, silent, match, damageGroup);
					}
					if (i < belowCount)
					{
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn,	   gridRow   + i, silent, match, damageGroup);
					}
					if (i < diagonalCount)
					{
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn - i, gridRow   - i, silent, match, damageGroup);
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn - i, gridRow   + i, silent, match, damageGroup);
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn + i, gridRow   - i, silent, match, damageGroup);
						destroyed |= DestroyBlockDirectional(destroyType, gridColumn + i, gridRow   + i, silent, match, damageGroup);
					}
				}
				
				if (destroyed)
				{
					yield return new WaitForSeconds(0.1f);
				}
			}
	
			// Released only after the last ring, so the state machine stays in DestroyBlocks for
			// the whole sweep.
			--directionalGemCount;
		}
	}
	
	public void ClearGems(PZGameBlock.DestroyType destroyType, PZGameBlock gem, int xdir, int ydir, bool silent, GemMatch match, float delay, CalculatedDamageAndHealingGroups damageGroup)
	{
		// Clears cells in one direction from gem, not including the gem itself, after delay. xdir
		// -1 or 1 picks left or right; with xdir 0, ydir -1 or 1 picks up or down; any other
		// values clear nothing.
		if (gem != null)
		{
			StartCoroutine(ClearGemsCoroutine(destroyType, gem, xdir, ydir, silent, match, delay, damageGroup));
		}
	}
	
	IEnumerator ClearGemsCoroutine(PZGameBlock.DestroyType destroyType, PZGameBlock block, int xdir, int ydir, bool silent, GemMatch match, float delay, CalculatedDamageAndHealingGroups damageGroup)
	{
		if (block != null && block.gridCell != null)
		{
			++directionalGemCount;
			
			int count = 0;
			int gridColumn = block.gridCell.gridColumn;
			int gridRow = block.gridCell.gridRow;
			
			int leftCount = 0;
			int rightCount = 0;
			int aboveCount = 0;
			int belowCount = 0;
			
			if (gridRow >= 0 && gridColumn >= 0)
			{
				switch (xdir)
				{
					case -1:
						// From column 3, leftCount is 3, so columns 2, 1 and 0 are cleared.
						leftCount = gridColumn;
						rightCount = 0;
						count = Mathf.Max(count, leftCount);
						break;
					case 1:
						leftCount = 0;
						rightCount = board.gridWidth - gridColumn;
						count = Mathf.Max(count, rightCount);
						break;
					case 0:
						switch (ydir)
						{
							case -1:
								// Measured from topRow: row 4 with topRow 1 gives 3, clearing rows
								// 3, 2 and 1.
								aboveCount = gridRow - board.topRow;
								belowCount = 0;
								count = Mathf.Max(count, aboveCount);
								break;
							case 1:
								aboveCount = 0;
								belowCount = board.VisibleGridHeight - (gridRow - board.topRow);
								count = Mathf.Max(count, belowCount);
								break;
						}
						break;
				}
			}
			
			// The count already covers this coroutine during the delay, so the DestroyBlocks state
			// waits for it.
			yield return new WaitForSeconds(delay);
			
            for (int i = 0; i < count; ++i)
			{
				if (i < leftCount)
				{
					AddToGemMatch(gridColumn - i - 1, gridRow, match);
				}
				
				if (i < rightCount)
				{
					AddToGemMatch(gridColumn + i + 1, gridRow, match);
				}
				
				if (i < aboveCount)
				{
					AddToGemMatch(gridColumn, gridRow - i - 1, match);
				}
				
				if (i < belowCount)
				{
					AddToGemMatch(gridColumn, gridRow + i + 1, match);
				}
			}
			
			for (int i = 0; i < count; ++i)
			{				
				bool destroyed = false;
				if (i < leftCount)
				{
					destroyed |= DestroyBlockDirectional(destroyType, gridColumn - i - 1, gridRow, silent, match, damageGroup);
				}
				
				if (i < rightCount)
				{
					destroyed |= DestroyBlockDirectional(destroyType, gridColumn + i + 1, gridRow, silent, match, damageGroup);
				}
				
				if (i < aboveCount)
				{
					destroyed |= DestroyBlockDirectional(destroyType, gridColumn, gridRow - i - 1, silent, match, damageGroup);
				}
				
				if (i < belowCount)
				{
					destroyed |= DestroyBlockDirectional(destroyType, gridColumn, gridRow + i + 1, silent, match, damageGroup);
				}
								
				// No wait follows the last step, so the count is released as soon as the final
				// cells are started.
				if (destroyed && i < count - 1)
				{
					yield return new WaitForSeconds(0.1f);
				}
			}
	
			--directionalGemCount;
		}
	}
	
	private void AddToGemMatch(int col, int row, GemMatch match)
	{
		PZGameGridCell gc = board.GetGridCell(col, row);
		
		// Adds the cell only if it exists and holds a block that is not in the drag selection, not
		// already being destroyed, and not yet in match.
		if (gc != null && gc.block != null && !connectedBlocks.Contains(gc.block) && !gc.block.isBeingDestroyed && match != null && !match.Contains(gc))
		{
			match.Add(gc);
		}
	}
	
	private bool DestroyBlockDirectional(PZGameBlock.DestroyType destroyType, int col, int row, bool silent, GemMatch match, CalculatedDamageAndHealingGroups damageGroup, float delay1 = 0.0f, float delay2 = 0.0f)
	{
		// Returns true only when it started a destroy; the sweeps use this to decide whether to
		// pause. When not silent, each cell gets its own one-cell effect. Its index in match is
		// passed so the damage is computed for that position.
		PZGameGridCell gc = board.GetGridCell(col, row);
		
		if (gc != null && gc.block != null && !connectedBlocks.Contains(gc.block) && !gc.block.isBeingDestroyed)
		{
			if (match != null && !match.Contains(gc))
			{
				match.Add(gc);
			}
			
			if (!silent)
			{
				GemMatch skullMatch = new GemMatch();
				skullMatch.Add(gc);
				BattleHudVFXController.Instance.TriggerMatchEffect(skullMatch, false, destroyType, match);
			}
			
			DestroyBlock(gc.block, match, damageGroup, null, destroyType, delay1, delay2, silent, match != null ? match.GetMatchIndex(gc.block) : -1);
			
			return true;
		}

		return false;
	}
	
	public bool IsDoneDestroyingBlocks()
	{
		// Both counters must be at or below zero: destroy coroutines and directional sweeps.
		return destroyBlockCount <= 0 && directionalGemCount <= 0;
	}
	
	public static GemType GetRandomGemType(GemType gemTypeToExclude)
	{		
		// GemType.None means exclude nothing.
		GemType[] gemTypesToExclude = gemTypeToExclude == GemType.None ? null : new GemType[]{gemTypeToExclude};
		
		return GetRandomGemType(gemTypesToExclude);
	}

	/// <summary>
	/// Returns a random gem color
	/// </summary>
	/// <param name="gemTypesToExclude">Gems to exclude.</param>
	public static GemType GetRandomGemType(GemType[] gemTypesToExclude = null)
	{
		GemData gemData =
			PZGameBoard.ChooseRandomGemData(
				false,
				false, 
				false,
				gemTypesToExclude);

		// Returns None when the board chooses no gem data.
		return gemData != null ? gemData.BlockColor : GemType.None;
	}

	public void OnBeginTurn()
	{
		// All per-teammate totals are cleared before the board's own turn start runs.
		ResetCalculations();
		board.OnBeginTurn();
	}

	/// <summary>
	/// Resets the gem damage & healing calculation per player or team.
	/// </summary>
	/// <param name="teammateInd">Teammate ind.</param>
	public void ResetCalculations(int teammateInd = -1)
	{
		if (teammateInd >= 0)
		{
			// A non-negative index clears one teammate's slot; -1 clears all five.
			totalGemDamage[teammateInd].Reset();
			totalGemHealing[teammateInd].Reset();
		}
		else
		{
			foreach (CalculatedNumberComposite num in totalGemDamage)
			{
				num.Reset();
			}
			
			foreach (CalculatedNumberComposite num in totalGemHealing)
			{
				num.Reset();
			}
		}
	}

	public void IncrementDestroyBlockCount()
	{
		// Lets other code hold the DestroyBlocks state open. Each increment needs exactly one
		// decrement, or the state machine keeps waiting.
		destroyBlockCount++;
	}
	
	public void DecrementDestroyBlockCount()
	{
		destroyBlockCount--;
	}
	
	public void UndoSwap()
	{
		// Moves the last swapped pair back. The state becomes InvalidMove_UndoSwap, which returns
		// to Play once the blocks stop.
		SwapBlocks(swappedGridCells[0], swappedGridCells[1], PuzzleState.InvalidMove_UndoSwap);
	}
	
	private bool ShouldIgnoreGridCellInput(PZGameGridCell gc)
	{
		// During a gem flip all cell input is dropped.
		if (PZGameBoard.Instance.IsFlippingGems())
		{
			return true;
		}
		
		// With a forced move set, only forced cell 1 is accepted, plus forced cell 2 unless
		// onlyAllowTappingOnFirstGridCell is set. Without a forced move, every cell is accepted.
		return (board.forcedPlayGridCell1 != null && (gc != board.forcedPlayGridCell1 && (board.onlyAllowTappingOnFirstGridCell || gc != board.forcedPlayGridCell2)));
	}
	
	/// <summary>
	/// when this game is paused/unpaused.
	/// </summary>
	/// <param name="_focus">if set to <c>true</c> _focus.</param>
	public void OnApplicationFocus(bool _focus)
	{
		// Unity passes false when the app loses focus, which pauses; regaining focus unpauses and
		// then opens the pause menu. Nothing happens before the first-time tutorial is complete,
		// during a loading screen, or when WPGame says pausing is not OK.
		bool pause = !_focus;
		
		if (!TutorialController.Instance.IsFTUEComplete() ||
			(LoadingScreenController.HasInstance || (WPGame.HasInstance && !WPGame.Instance.OKToPause())))
		{

		}
		else
		{
			PauseGame(pause);

			if (!pause && BattlePauseController.HasInstance)
			{
				BattlePauseController.Instance.ShowPauseMenu();
			}
		}
	}
	
	public void FillAllAbilities(int playerIndex)
	{
	}
	
	public List<GemMatch> FindMatches()
	{
		List<GemMatch> match = new List<GemMatch>();
		
		if (board == null)
		{
			return match;
		}
		
		// Relies on enum order: any state declared before Play yields an empty list.
		if (puzzleState < PuzzleState.Play)
		{
			return match;
		}
		
		return board != null ? board.FindMatches() : match;
	}
}
