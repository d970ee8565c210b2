/*
 * Drives the battle HUD's match visuals: burst effects on matched cells, tinted particle objects
 * that fly from the board to HUD targets along a three-point path, and damage numbers on grid
 * cells. A match enters through TriggerMatchEffect, which staggers bursts over the matched cells,
 * tries to launch a flight for each unique gem type and fly target, and starts delayed damage
 * count-ups on hero portraits. Each flight runs in MoveFlyFX, which invokes a callback after the
 * tween time, so the arrival fills ability meters, advances loot counts or applies strike damage.
 * Gem colors are built once in Update after the session is ready, and mFlyCounter tracks pending
 * count-ups for isFlyDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// Awake is overridden so every prefab reference is passed through FixPrefab before base.Awake
/// runs.
/// </summary>
public class BattleHudVFXController : Singleton<BattleHudVFXController> {
	public iTween.EaseType FlyInterpolation = iTween.EaseType.linear;
	public GameObject GemMatchFXPrefab;
	public GameObject FlyFxPrefab;
	public GameObject FlyAddPrefab;
	public GameObject AttackFlyFXPrefab;
	public GameObject AttackFinishFXPrefab;
	public GameObject BlastMatchFXPrefab;
	public GameObject GemDamagePrefab;
	/// <summary>
	/// FlyTime sets the tween length, the wait before the arrival callback, the wait between
	/// stopping particles and destroying, and the count-up delay, so a delayed flight lives
	/// FlyStartDelay + 2 × FlyTime (0.5 + 1.0 = 1.5 s with defaults).
	/// </summary>
	public float FlyTime = 0.5f;
	public float FlyStartDelay = 0.5f;
	/// <summary>
	/// Component read from the prefab asset itself and used as a template for spawning; it stays
	/// null when FX are disabled, which turns ShowDamageOrHeal into a no-op.
	/// </summary>
	GemDamageIndicator gemDamageIndicator;

	/// <summary>
	/// Indexed by the position of a GemModifier value in Enum.GetValues order, as computed in
	/// InstantiateGemMatchFX.
	/// </summary>
	public GemModifierTriggerFXInfo[] GemModifierTriggerFXList;

	protected override void Awake()
	{
		// The result is cast with as, so a FixPrefab result that is not a GameObject leaves the
		// field null.
		FlyFxPrefab = LORNETIAPrefabManager.Instance.FixPrefab( FlyFxPrefab ) as GameObject;
		GemMatchFXPrefab = LORNETIAPrefabManager.Instance.FixPrefab( GemMatchFXPrefab ) as GameObject;
		FlyAddPrefab = LORNETIAPrefabManager.Instance.FixPrefab( FlyAddPrefab ) as GameObject;
		AttackFlyFXPrefab = LORNETIAPrefabManager.Instance.FixPrefab( AttackFlyFXPrefab ) as GameObject;
		AttackFinishFXPrefab = LORNETIAPrefabManager.Instance.FixPrefab( AttackFinishFXPrefab ) as GameObject;
		GemDamagePrefab = LORNETIAPrefabManager.Instance.FixPrefab( GemDamagePrefab ) as GameObject;
		// Walks both nesting levels, skipping null entries, and replaces each nested prefab in
		// place in its array.
		for(int gemModTriggerIdx = 0; gemModTriggerIdx < GemModifierTriggerFXList.Length; ++gemModTriggerIdx)
		{
			var modInfo = GemModifierTriggerFXList[gemModTriggerIdx];
			if(modInfo != null && modInfo.prefabs != null)
			{
				for(int prefabTypeIdx = 0; prefabTypeIdx < modInfo.prefabs.Length; ++prefabTypeIdx)
				{
					var gemPrefabInfo = modInfo.prefabs[prefabTypeIdx];
					if(gemPrefabInfo != null && gemPrefabInfo.prefabs != null)
					{
						for(int gemPrefabIdx = 0; gemPrefabIdx < gemPrefabInfo.prefabs.Length; ++gemPrefabIdx)
						{
							gemPrefabInfo.prefabs[gemPrefabIdx] = LORNETIAPrefabManager.Instance.FixPrefab( gemPrefabInfo.prefabs[gemPrefabIdx] ) as GameObject;
						}
					}
				}
			}
		}
		base.Awake ();
	}

	// Use this for initialization
	void Start () {
		// The indicator template is only taken when FX are enabled, so disabling FX suppresses
		// damage numbers too.
		if (GemDamagePrefab != null  && !Singleton<WPGame>.Instance.disableFX)
			gemDamageIndicator = GemDamagePrefab.GetComponent (typeof(GemDamageIndicator)) as GemDamageIndicator;
	}

	/// <summary>
	/// Filled by SetGemColors; until then every lookup falls back to white.
	/// </summary>
	private Dictionary<GemType, Color> gemColors = new Dictionary<GemType, Color>();
	/// <summary>
	/// Raised at the start of each portrait count-up and lowered when it finishes.
	/// </summary>
	int mFlyCounter = 0;
	public bool isFlyDone
	{
		get
		{
			// True once no count-up is waiting out its delay.
			return mFlyCounter <= 0;
		}
	}

	public void TriggerMatchEffect( GemMatch gemMatch, bool effectsOnly = false, PZGameBlock.DestroyType destroyType = PZGameBlock.DestroyType.ColorMatch, GemMatch gemMatchOverride = null , bool noFlyFX = false)
	{
		TriggerMatchEffectFlow( gemMatch, effectsOnly, destroyType, gemMatchOverride, noFlyFX);
	}

	private void TriggerMatchEffectFlow( GemMatch gemMatch, bool effectsOnly, PZGameBlock.DestroyType destroyType, GemMatch gemMatchOverride, bool noFlyFX = false )
	{
		// Reads matches[0] below, so the match must hold at least one cell.
		PZGameGridCell[] matches = gemMatch.matches.ToArray();
		var player = Singleton<WPGame>.Instance.CurrentPlayer;
		var matchDamage = matches[0].block.CalculateDamage( player, gemMatch );
		var firstGemType = gemMatch.GetGemType(0);
		var gemStat = player.GetStatForGemType(firstGemType);
		var boost = gemStat;
		// The first gem type's stat, cast to int, plus the first block's damage set the boost
		// level that the non-low-end burst path in InstantiateGemMatchFX reads.
		Singleton<VFXManager>.Instance.SetBoostLevel((int)boost, matchDamage);

		// Bursts run as a separate coroutine, so flights below start while bursts are still being
		// staggered.
		StartCoroutine(GemMatchFXCoroutine(matches, destroyType));

		// Collect Ability Gem FX GameObjects
		List<GameObject> flyObjects = new List<GameObject>();
		List<GemType> gemsInMatch = gemMatch.GetUniqueGemTypes();
		for ( int i = 0; i < gemsInMatch.Count; ++i )
		{
			// Rainbow is skipped unless an override match is supplied.
			var gemType = gemsInMatch[i];
			// handle rainbow gems
			if ( gemType == GemType.Rainbow && gemMatchOverride == null )
			{
				continue;
			}

			List<Component> targets = null;
			GameState gameState = Singleton<WPGame>.Instance.GetCurrentGameState();
			AbilityState abilityState = Singleton<WPGame>.Instance.currentAbilityState;
			// One flight is attempted per returned target; only the first is flagged to show gem
			// damage.
			targets = Singleton<BattleHUDControllerATL>.Instance.FindFlyTargets( gemType );
			int targetIndex = 0;
			foreach ( Component target in targets )
			{
				SpawnMatchFX( gemMatch, gemType, flyObjects, target, effectsOnly, null, targetIndex == 0, gemMatchOverride, noFlyFX );
				targetIndex++;
			}

			List<HUDCharacterUIController> listOfPortraits;

			// add any additional items for power matches
			if ( gameState == GameState.P1Ability || gameState == GameState.P2Ability )
			{
				// During an ability turn, a non-team ability counts up only on its owner's
				// portrait; a team ability uses the whole current team, as outside ability turns.
				if(!abilityState.Item.Form.IsTeamInitiated)
				{
					HUDCharacterUIController pors = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(abilityState.OwnerPlayer);
					listOfPortraits = new List<HUDCharacterUIController>();
					listOfPortraits.Add(pors);
				}
				else
				{
					listOfPortraits = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortraits(player.Type);
				}
			}
			else
			{
				listOfPortraits = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortraits(player.Type);
			}

			foreach(HUDCharacterUIController portrait in listOfPortraits)
			{
				if (portrait == null) continue;
				// Eliminated players and those who cannot act this turn get no count-up.
				if((portrait.mPlayer.Eliminated) || (!portrait.mPlayer.CanTakeActiveTurn()) || (portrait.mPlayer.ShouldSkipTurn()))
				{
					continue;
				}

				int damage = gemMatch.CalculateDamage(portrait.mPlayer, -1);
				// The count-up waits FlyTime so the number appears when the flights arrive.
				StartCoroutine( ATLDamageCountUpOnPortrait( portrait, damage, gemType ) );
			}
		}
	}

	/// <summary>
	/// For each gem with positive damage: shows the damage on its cell, flies a white effect to the
	/// target's health bar and applies the damage on arrival, launching one gem every 0.05 s. Three
	/// gems launch at 0, 0.05 and 0.10 s. The coroutine then waits until every arrival has applied
	/// its damage before calling doneCallback.
	/// </summary>
	public IEnumerator SpawnStrikeFX( PlayerState targetPlayer, List<Tuple<PZGameBlock, int> > gemsWithDamage, System.Action doneCallback = null )
	{
		List<OnSpawnStrikeFXMoveDoneData>	trackedFlyObjs = new List<OnSpawnStrikeFXMoveDoneData>();

		foreach(var gemWithDamage in gemsWithDamage)
		{
			var gem = gemWithDamage.Item1;
			var damage = gemWithDamage.Item2;

			// Skip this gem if it won't damage the target
			if (damage <= 0) continue;

			var gridCell = gem.gridCell;
			if (gridCell != null)
			{
				// Damage is passed negated, so the indicator label is white rather than green.
				ShowDamageOrHeal(gridCell, -damage);
			}

			Vector3	startPos = gem.transform.position;
			// With FX disabled flyObj is null, but MoveFlyFX still waits and fires the callback,
			// so damage is still applied.
			GameObject flyObj = Singleton<WPGame>.Instance.disableFX ? null : Singleton<ParticleCanvasController>.Instance.SpawnVFX(FlyFxPrefab, null);

			SetGemColor( flyObj, GemType.None );
			HUDCharacterUIController targetPortrait = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(targetPlayer);
			var target = targetPortrait.healthBarFill.transform as Component;

			var callbackData = new OnSpawnStrikeFXMoveDoneData(targetPlayer, damage);
			StartCoroutine( MoveFlyFX( flyObj, target, startPos, OnSpawnStrikeFXMoveDone, callbackData ) );
			trackedFlyObjs.Add(callbackData);
			yield return new WaitForSeconds( 0.05f );
		}

		// Wait to find out if damage is applied
		for(int i=0; i<trackedFlyObjs.Count; ++i)
		{
			// Polls each flag once per frame; the callback in OnSpawnStrikeFXMoveDone is what sets
			// it.
			while(!trackedFlyObjs[i].isDamagedApplied)
			{
				yield return null;
			}
		}

		if(doneCallback != null) doneCallback();
	}

	/// <summary>
	/// Carries one strike's target and damage to the arrival callback and reports back through
	/// isDamagedApplied, which starts false.
	/// </summary>
	class OnSpawnStrikeFXMoveDoneData
	{
		public PlayerState	target;
		public int			damage;
		public bool			isDamagedApplied;

		public OnSpawnStrikeFXMoveDoneData(PlayerState target, int damage)
		{
			this.target = target;
			this.damage = damage;
		}
	}

	private void OnSpawnStrikeFXMoveDone( object _param )
	{
		var param = _param as OnSpawnStrikeFXMoveDoneData;
		Singleton<WPGame>.Instance.ApplyDamage( null, param.target, param.damage, true, true );
		// Set after ApplyDamage returns, releasing the wait loop in SpawnStrikeFX.
		param.isDamagedApplied = true;
	}

	/// <summary>
	/// Both overloads forward to GemMatch.
	/// </summary>
	int CalcAbilityFillAmount( GemMatch gemMatch, GemType matchGemType )
	{
		return gemMatch.CalcAbilityFillAmount( matchGemType );
	}

	int CalcAbilityFillAmount( int matchIndex, GemMatch gemMatch, GemType matchGemType )
	{
		return gemMatch.CalcAbilityFillAmount( matchIndex, matchGemType );
	}

	/// <summary>
	/// Picks the first cell of matchGemType as origin, may redirect loot flights to the next loot
	/// slot, drops flights that cannot charge, then starts MoveFlyFX whose arrival calls
	/// OnSpawnMatchFXMoveDone.
	/// </summary>
	void SpawnMatchFX( GemMatch gemMatch, GemType matchGemType, List<GameObject> flyObjects, Component target, bool effectsOnly, Transform originOverride, bool showGemDamage, GemMatch gemMatchOverride, bool noFlyFX = false )
	{
		PlayerType curTeam = Singleton<WPGame>.Instance.CurrentTeam;
		LootGemIcon lootGemIcon = target as LootGemIcon;

		// Find the first gem in the match that damages the current player
		var gemIndices = gemMatch.GetGemIndices( matchGemType );

		bool pickRandomLoot = false;
		// Requires at least one gem of this type in the match.
		int matchIndex = gemIndices[0];

		PZGameGridCell gridCell = gemMatch.matches[matchIndex];

		int blockId = gemMatch.GetBlockInstanceID( matchIndex );

		// A loot icon target is kept only for a loot gem, or a multi-color gem counted among the
		// original matches of a match containing loot; any other gem loses the target and returns.
		if (lootGemIcon != null)
		{
			GemType originGemType = gemMatch.GetGemType( matchIndex );
			if ( originGemType == GemType.Loot || ( PZGameBlock.CanMatchMultipleColors(originGemType) && gemMatch.ContainsGemType( GemType.Loot ) && matchIndex < gemMatch.origMatchCount ) )
			{
				if ( pickRandomLoot == false || Singleton<WPGame>.Instance.GetCurrentGameState() == GameState.HealthCountdown_LootCascade )
				{
					target = Singleton<LootGemCounter>.Instance.GetNextLootGemTarget( Singleton<WPGame>.Instance.Teams[0].destroyedLootGemCount );
					// The count grows by the gem's multiplier so later gems get later slots: count
					// 2 and multiplier 3 target slot 2 and leave the count at 5.
					Singleton<WPGame>.Instance.Teams[0].destroyedLootGemCount += gemMatch.GetMultiplier(matchIndex);
				}
			}
			else
			{
				target = null;
			}
		}

		if (target == null)
		{
			return;
		}

		// Already handled/refund/fizzle
		if (target == this)
		{
			return;
		}

		GemModifier gemModifier = gemMatch.GetGemModifier( matchIndex, curTeam.IntValue );
		// These two checks apply only when the cell still holds a block; an empty cell skips both.
		if (gridCell.block != null && !PZGameBlock.CanChargeAbility(gemModifier))
		{
			return;
		}

		if ( gridCell.block != null && gridCell.block.Counter <= 0 )
		{
			return;
		}

		// Origin precedence: explicit override, then the block, then the cell itself.
		Vector3 originPos = ( originOverride != null ) ? originOverride.position : ( gridCell.block != null ) ? gridCell.block.transform.position : gridCell.transform.position;
		// Generate fly objects for the ability
		int fillAmount = CalcAbilityFillAmount( gemMatch, matchGemType );
		GameObject flyObj = null;
		// With noFlyFX nothing is spawned, but MoveFlyFX still runs with a null object, so the
		// meter fills after the same delay without a visible flight.
		if (!noFlyFX) 
		{
			flyObj = Singleton<WPGame>.Instance.disableFX ? null : Singleton<ParticleCanvasController>.Instance.SpawnVFX( FlyFxPrefab, null );
			if(flyObj != null)
			{
				flyObj.transform.position = originPos;
			}
			// A null entry is added when FX are disabled.
			flyObjects.Add( flyObj );
			SetGemColor( flyObj, matchGemType );
		}
		// The multiplier is read now and delivered to the arrival callback for the loot display
		// count.
		var moveCompleteData = new OnSpawnMatchFXMoveDoneData(target, fillAmount, gemMatch.GetMultiplier(matchIndex));
		StartCoroutine( MoveFlyFX( flyObj, target, originPos, OnSpawnMatchFXMoveDone, moveCompleteData ) );
	}
	
	class OnSpawnMatchFXMoveDoneData
	{
		public Component target;
		public int fillAmount;
		public int multiplier;

		public OnSpawnMatchFXMoveDoneData(Component target, int fillAmount, int multiplier)
		{
			this.target = target;
			this.fillAmount = fillAmount;
			this.multiplier = multiplier;
		}
	}

	/// <summary>
	/// Fills the ability meter of the target or its nearest parent HUD portrait, runs the battle
	/// tutorial check on every arrival, and for loot icons adds the multiplier to the current
	/// team's displayed loot count.
	/// </summary>
	private void OnSpawnMatchFXMoveDone( object _param )
	{
		var param = _param as OnSpawnMatchFXMoveDoneData;
		var target = param.target;
		HUDCharacterUIController hudController = target as HUDCharacterUIController ?? target.GetComponentInParent<HUDCharacterUIController>();
		if ( hudController != null )
		{
			hudController.PlayAbilityFillTween();
			Singleton<BattleHUDControllerATL>.Instance.FillAbilityMeter( hudController, param.fillAmount );
		}

		Singleton<TutorialModuleController>.Instance.CheckTrigger( "battle" );

		var lootGemIcon = target as LootGemIcon;
		if (lootGemIcon != null)
		{
			Singleton<WPGame>.Instance.Teams[Singleton<WPGame>.Instance.CurrentTeam.IntValue].displayedLootGemCount += param.multiplier;
		}
	}

	/// <summary>
	/// Timeline: optional hidden FlyStartDelay, a FlyTime tween, the callback, then particles stop
	/// and the object is destroyed FlyTime later. With a null object only the FlyTime wait and
	/// callback remain.
	/// </summary>
	private IEnumerator MoveFlyFX( GameObject flyObj, Component target, Vector3 startPos, FlyFXDoneCallback doneCallback = null, object doneCallbackParam = null )
	{
		if (flyObj != null)
		{
			flyObj.transform.position = startPos;

			// In the health countdown states the start delay is skipped, so those flights move at
			// once.
			if (Singleton<WPGame>.Instance.GetCurrentGameState() != GameState.HealthCountdown && Singleton<WPGame>.Instance.GetCurrentGameState() != GameState.HealthCountdown_LootGems)
			{
				// Hide the fly object and then show it after a delay,
				flyObj.SetActive( false );
				yield return new WaitForSeconds( FlyStartDelay );
				flyObj.SetActive( true );
			}

			// Tween the fly object
			var endPos = Singleton<BattleHUDControllerATL>.Instance.CalcTargetPosition( target, flyObj );
			// Three points: start, a midpoint whose x is pulled halfway back toward the start, and
			// end. From (0,0) to (4,2) the midpoint (2,1) becomes (1,1).
			int vnum = 3;
			Vector3[] spline = new Vector3[vnum];
			spline[0] = startPos;
			spline[1] = Vector3.Lerp( startPos, endPos, 0.5f );
			spline[1].x = Mathf.Lerp( spline[0].x, spline[1].x, 0.5f );//push out sideways a little
			spline[2] = endPos;

			// The end position is computed once here, so a target that moves during the tween is
			// not followed.
			iTween.MoveTo( flyObj, iTween.Hash( "path", spline, "time", FlyTime, "easeType", FlyInterpolation ) );
		}

		// Wait for the tween to be done
		yield return new WaitForSeconds( FlyTime );

		if ( doneCallback != null )
		{
			doneCallback( doneCallbackParam );
		}

		// Emission stops before destroy, and the extra FlyTime wait lets live particles fade out.
		if (flyObj != null)
		{
			// stop particles first
			var ps = flyObj.GetComponent<ParticleSystem>();
			if (ps != null)
			{
				ps.Stop();
			}
			yield return new WaitForSeconds( FlyTime );
			Destroy( flyObj );
		}
	}

	/// <summary>
	/// Returns false and spawns nothing when there is no prefab (falling back to FlyFxPrefab) or no
	/// target; otherwise starts a tinted flight and returns true.
	/// </summary>
	public bool GenericFlyFX( PlayerState player, Vector3 startPos, Transform target, GemType matchGemType, FlyFXDoneCallback doneCallback = null, object doneCallbackParam = null, GameObject flyFxPrefab = null )
	{
		if ( flyFxPrefab == null )
		{
			flyFxPrefab = FlyFxPrefab;
		}
		if ( flyFxPrefab != null && target != null )
		{
			List<GameObject> flyObjects = new List<GameObject>();
			GameObject flyObj = Singleton<ParticleCanvasController>.Instance.SpawnVFX( flyFxPrefab, null );
			flyObj.transform.position = startPos;
			flyObjects.Add( flyObj );
			SetGemColor( flyObj, matchGemType );
			StartCoroutine( MoveFlyFX( flyObj, target, startPos, doneCallback, doneCallbackParam ) );
			return true;
		}
		return false;
	}
	public delegate void FlyFXDoneCallback( object param );

	/// <summary>
	/// Spawns one burst per cell that still holds a block, 0.05 s apart; cells without a block add
	/// no delay, so four filled cells finish at 0.15 s.
	/// </summary>
	IEnumerator GemMatchFXCoroutine( PZGameGridCell[] gridCells, PZGameBlock.DestroyType destroyType )
	{
		foreach ( PZGameGridCell gridCell in gridCells )
		{
			if ( gridCell != null && gridCell.block != null )
			{
				InstantiateGemMatchFX( gridCell, destroyType );
				yield return new WaitForSeconds( 0.05f );
			}
		}
	}

    /// <summary>
    /// Tries the modifier-specific effects first and returns if any spawned; otherwise plays the
    /// ordinary burst, chosen by destroy type and device class.
    /// </summary>
    public void InstantiateGemMatchFX(PZGameGridCell gridCell, PZGameBlock.DestroyType destroyType)
	{
		if ( gridCell != null && gridCell.block != null )
		{
			if(gridCell.block.GetGemModifier() != GemModifier.None)
			{
				// Enum.GetValues lists values in ascending order, so this is the modifier's rank,
				// used as an index into GemModifierTriggerFXList.
				var index = System.Array.IndexOf( System.Enum.GetValues(typeof(GemModifier)), gridCell.block.GetGemModifier() );
				if(!Singleton<WPGame>.Instance.disableFX && GemModifierTriggerFXList != null && GemModifierTriggerFXList.Length > index
				   && GemModifierTriggerFXList[index] != null)
				{
					var board = PZGameBoard.Instance;
					bool success = false;
					var classFXList = GemModifierTriggerFXList[index];
					foreach(var gemFXList in classFXList.prefabs)
					{
						if(gemFXList != null && gemFXList.prefabs != null && gemFXList.prefabs.Length > 0)
						{
							GameObject gemModifierPrefab = null;
							// If there's only 1 prefab, there's no class-color specific FX for this modifier (only a placement type)
							if(gemFXList.prefabs.Length == 1)
							{
								gemModifierPrefab = gemFXList.prefabs[0];
							}
							else
							{
								// Assume we have a prefab for each possible gem type
								var colorIndex = System.Array.IndexOf( System.Enum.GetValues(typeof(GemType)), gridCell.block.gemType );
								// A gem type past the end of the array gets no effect from this
								// entry.
								if(colorIndex >= 0 && colorIndex < gemFXList.prefabs.Length)
								{
									gemModifierPrefab = gemFXList.prefabs[colorIndex];
								}
							}
							if(gemModifierPrefab != null)
							{
								Transform spawnParent = Singleton<ParticleCanvasController>.Instance.transform;
								// Prefabs on the board's layer are parented to the board; others
								// go under the particle canvas.
								if(gemModifierPrefab.layer == board.gameObject.layer)
								{
									spawnParent = board.transform;
								}

								GameObject modifierFX = Singleton<ParticleCanvasController>.Instance.SpawnVFX( gemModifierPrefab, spawnParent );
								if(modifierFX != null)
								{
									success = true;
									modifierFX.transform.position = gridCell.transform.position;
									switch(gemFXList.placement)
									{
									case GemModifierTriggerFXPrefabInfo.PlacementType.OnGem:
										break;
									case GemModifierTriggerFXPrefabInfo.PlacementType.OnRow:
										// Row effects take the board's x and keep the gem's
										// height.
										modifierFX.transform.position = new Vector3(board.transform.position.x, modifierFX.transform.position.y, modifierFX.transform.position.z);
										break;
									case GemModifierTriggerFXPrefabInfo.PlacementType.OnColumn:
										// Column effects take the board's y and keep the gem's x.
										modifierFX.transform.position = new Vector3(modifierFX.transform.position.x, board.transform.position.y, modifierFX.transform.position.z);
										break;
									case GemModifierTriggerFXPrefabInfo.PlacementType.Diagonal1:
									{
										// Walks to both ends of the column-minus/row-plus diagonal
										// and centers the effect between them: on a 7×7 board,
										// cell (2,3) yields ends (0,5) and (5,0).
										var col1 = gridCell.gridColumn;
									 	var row1 = gridCell.gridRow;
										while(col1 > 0 && row1 < board.gridHeight-1)
										{
											col1 -= 1;
											row1 += 1;
										}
										var point1 = board.GetGridCell(col1, row1);
										var col2 = gridCell.gridColumn;
										var row2 = gridCell.gridRow;
										while(col2 < board.gridWidth-1 && row2 > 0)
										{
											col2 += 1;
											row2 -= 1;
										}
										var point2 = board.GetGridCell(col2, row2);
										modifierFX.transform.position = point1.transform.position + (point2.transform.position-point1.transform.position) * 0.5f;
									}
									break;
									case GemModifierTriggerFXPrefabInfo.PlacementType.Diagonal2:
									{
										// Same for the diagonal where column and row change
										// together: on a 7×7 board, cell (2,3) yields ends (0,1)
										// and (5,6).
										var col1 = gridCell.gridColumn;
									 	var row1 = gridCell.gridRow;
										while(col1 > 0 && row1 > 0)
										{
											col1 -= 1;
											row1 -= 1;
										}
										var point1 = board.GetGridCell(col1, row1);
										var col2 = gridCell.gridColumn;
										var row2 = gridCell.gridRow;
										while(col2 < board.gridWidth-1 && row2 < board.gridHeight-1)
										{
											col2 += 1;
											row2 += 1;
										}
										var point2 = board.GetGridCell(col2, row2);
										modifierFX.transform.position = point1.transform.position + (point2.transform.position-point1.transform.position) * 0.5f;
									}
									break;
									}

									// The configured rotation is applied after placement.
									modifierFX.transform.localEulerAngles = gemFXList.eulerAngles;
								}
							}
						}
					}
					// Returns only if at least one modifier effect spawned; otherwise the ordinary
					// burst below still plays.
					if(success)
					{
						return;
					}
				}
			}

			// The gem type's rank in enum order selects the burst color from VFXManager.
			var gemIndex = System.Array.IndexOf( System.Enum.GetValues(typeof(GemType)), gridCell.block.gemType );

			GameObject FxPrefabToUse = GemMatchFXPrefab;

			// Blast swaps in BlastMatchFXPrefab; every other destroy type keeps GemMatchFXPrefab.
			switch (destroyType)
			{
			case PZGameBlock.DestroyType.ColorMatch:
				break;
			case PZGameBlock.DestroyType.Blast:
				FxPrefabToUse = BlastMatchFXPrefab;
				break;
			}

			// Low-end devices and blasts use a plain prefab burst; otherwise VFXManager supplies a
			// boost-level effect.
			if ( KFFLODManager.IsLowEndDevice() || destroyType == PZGameBlock.DestroyType.Blast )
			{
				// still use a prefab
				if(FxPrefabToUse == null)
				{
					// Falls back to the standard burst when no blast prefab is assigned.
					FxPrefabToUse = GemMatchFXPrefab;
				}
				if(Singleton<WPGame>.Instance.disableFX)
				{
					FxPrefabToUse = null;
				}
				if(FxPrefabToUse != null)
				{
					GameObject goEffect = Singleton<ParticleCanvasController>.Instance.SpawnVFX( FxPrefabToUse, null );
					goEffect.transform.position = gridCell.transform.position;
					SetVFXColor( goEffect, gemIndex );
				}
			}
			else
			{
				GameObject vfx = null;
				// Block Picking GemBoost FX
				if ( destroyType != PZGameBlock.DestroyType.ColorMatch )
				{
					// Non-color-match destroys reset the boost level first; color matches keep the
					// level set in TriggerMatchEffectFlow.
					Singleton<VFXManager>.Instance.SetBoostLevel(-1, -1);
				}
				vfx = Singleton<VFXManager>.Instance.BoostLevelGemMatch( gridCell.block.gemType );
				vfx.transform.position = gridCell.transform.position;
			}
		}
	}

	/// <summary>
	/// White is the fallback for any type not yet in gemColors.
	/// </summary>
	public Color GetGemColor( GemType gemType )
	{
		if ( gemColors.ContainsKey( gemType ) )
		{
			return gemColors[gemType];
		}
		return Color.white;
	}

	/// <summary>
	/// Tints the start color of every particle system under the object and both ends of the first
	/// trail renderer found; a null object is ignored.
	/// </summary>
	public void SetGemColor( GameObject vfxObj, GemType gemType )
	{
		if ( vfxObj == null )
		{
			return;
		}

		Color gemColor = Color.white;
		if ( gemColors.ContainsKey( gemType ) )
		{
			gemColor = gemColors[gemType];
		}

		var particleSystems = vfxObj.GetComponentsInChildren<ParticleSystem>();
		foreach ( ParticleSystem item in particleSystems )
		{
			var main = item.main;
			main.startColor = gemColor;
		}

		TrailRenderer trailRenderer = vfxObj.GetComponentInChildren<TrailRenderer>();
		if ( trailRenderer != null )
		{
			trailRenderer.startColor = gemColor;
			trailRenderer.endColor = gemColor;
		}
	}

	/// <summary>
	/// Like SetGemColor but takes its color from VFXManager by gem type rank and leaves trails
	/// untouched.
	/// </summary>
	private void SetVFXColor( GameObject vfxObj, int index )
	{
		if ( vfxObj == null )
		{
			return;
		}

		Color gemColor = Singleton<VFXManager>.Instance.GetGemFXColor( index );
		var particleSystems = vfxObj.GetComponentsInChildren<ParticleSystem>();
		foreach ( ParticleSystem item in particleSystems )
		{
			var main = item.main;
			main.startColor = gemColor;
		}
	}

	/// <summary>
	/// Maps each gem data entry that has a blank texture to a fixed slot of
	/// SharedSpritesHolder.GemColors; types outside the switch get white, and a later entry with
	/// the same BlockColor overwrites an earlier one.
	/// </summary>
	void SetGemColors()
	{
		int count = GemDataManager.Instance.GetDataCount();
		GemData gemData;
		for ( int i = 0; i < count; ++i )
		{
			gemData = GemDataManager.Instance.GetData( i );
			if ( gemData == null )
				continue;
			if ( string.IsNullOrEmpty( gemData.TexturePath_Blank ) )
				continue;
			// use the blank gems as a reference
			Color gemColor = Color.white;
			switch ( gemData.BlockColor )
			{
				case GemType.Black:
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[0];
					break;
				case GemType.Red:
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[1];
					break;
				case GemType.Blue:
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[2];
					break;
				case GemType.Green:
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[3];
					break;
				case GemType.Yellow:
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[4];
					break;
				case GemType.Purple:
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[5];
					break;
				case GemType.Loot:
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[6];
					break;
				case GemType.Rainbow:
					// Loot and Rainbow share slot 6 here, but Rainbow is reset to white after the
					// loop.
					gemColor = Singleton<SharedSpritesHolder>.Instance.GemColors[6];
					break;
			}
			gemColors[gemData.BlockColor] = gemColor;
		}

		gemColors[GemType.Rainbow] = Color.white;
	}

	bool isInitDone = false;
	void Init()
	{
		// StartCoroutine runs the body up to its first yield at once, so SetGemColors also runs
		// during this call on the else branch.
		if ( Singleton<SharedSpritesHolder>.HasInstance )
		{
			SetGemColors();
		}
		else
		{
			StartCoroutine( InitGemColors() );
		}

		// Set unconditionally, so Init runs only once from Update.
		isInitDone = true;
	}

	IEnumerator InitGemColors()
	{
		SetGemColors();
		yield return null;
	}

	/// <summary>
	/// Spawns a new indicator under the cell on each call, registers it with the cell, and shows
	/// the absolute amount: −25 shows "25" in white, +10 shows "10" in green.
	/// </summary>
	public void ShowDamageOrHeal( PZGameGridCell gridCell, int healthChange )
	{
		if ( gemDamageIndicator == null )
		{
			return;
		}

		string name = gemDamageIndicator.gameObject.name + "_" + ( healthChange > 0 ? " heal" : "damage" );
		GemDamageIndicator dmgIndicator = null;
		
		// Create the damage effect
		if ( dmgIndicator == null )
		{
			GameObject dmgIndicatorObj = Singleton<ParticleCanvasController>.Instance.SpawnVFX( gemDamageIndicator.gameObject, gridCell.transform );
			dmgIndicator = dmgIndicatorObj.GetComponent<GemDamageIndicator>();
			if ( dmgIndicator != null )
			{
				dmgIndicator.gameObject.name = name;
				gridCell.AddGemDamageIndicator(dmgIndicator);
			}
		}

		if ( dmgIndicator != null )
		{
			dmgIndicator.transform.position = gridCell.transform.position;
			var label = dmgIndicator.label;
			if ( label != null )
			{
				int amount = Mathf.Abs( healthChange );
				label.text = amount.ToString();
				label.color = ( healthChange > 0 ) ? Color.green : Color.white;
			}
		}
	}

	/// <summary>
	/// Waits until a SessionManager exists and reports ready, then initializes gem colors once.
	/// </summary>
	void Update()
	{
		if ( !Singleton<SessionManager>.HasInstance || !Singleton<SessionManager>.Instance.IsReady() )
		{
			return;
		}

		// Once the session is ready, initialize
		if ( isInitDone == false )
		{
			Init();
		}
	}

	//ATL damage countup
	IEnumerator ATLDamageCountUpOnPortrait( Component _target, int _damage, GemType matchGemType )
	{
		// Counted before the wait so isFlyDone is false during the delay; a null target still
		// decrements.
		mFlyCounter++;
		yield return new WaitForSeconds( FlyTime );

		if ( _target != null )
		{
			HUDCharacterUIController controller = _target as HUDCharacterUIController;
			controller.ATLDamageCountUpOnPortrait( _damage, matchGemType );
		}

		mFlyCounter--;
	}

	/// <summary>
	/// Inspector config for one modifier: each entry is a separate effect spawned together when
	/// that modifier triggers.
	/// </summary>
	[System.Serializable]
	public class GemModifierTriggerFXInfo
	{
		public GemModifierTriggerFXPrefabInfo[] prefabs;
	}

	[System.Serializable]
	public class GemModifierTriggerFXPrefabInfo
	{
		/// <summary>
		/// One prefab means a single effect for all gem types; more means one per GemType in enum
		/// order.
		/// </summary>
		public GameObject[] prefabs;
		public enum PlacementType
		{
			OnGem,
			OnRow,
			OnColumn,
			Diagonal1,
			Diagonal2,
		}
		/// <summary>
		/// Chooses how InstantiateGemMatchFX positions the spawned effect relative to the gem and
		/// board.
		/// </summary>
		public PlacementType placement;
		public Vector3 eulerAngles;
	}
}
