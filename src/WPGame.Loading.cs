/*
 * Loads fight levels and waves, spawns wrestler models, unloads their asset bundles, and also
 * holds some ability and puzzle-board helpers. LoadLevel runs Setup, starts the background and
 * camera transitions, assigns the fight camera animator, then waits on LoadNewWave. LoadNewWave
 * clears opponent models and unused bundles, builds one WrestlerModel per living player through
 * LoadWrestler, and waits on the animation package coroutines and the loading screen. Models are
 * added to the WrestlersByType lists of WrestlerFightController. The ability handlers move the
 * game into P1Ability or P2Ability and keep usingAbilityState until OnEndAbilitySequence clears
 * it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MisaFen;

public partial class WPGame : Singleton<WPGame> 
{
    /// <summary>
    /// Picks a random cell from matches that can take a rainbow gem: it must be non-null, have no
    /// block or a block that is not Rainbow with no respawn gem type, and be neither swapped cell.
    /// The caller's list is copied so it is not changed. Each rejected draw is removed, so there
    /// are at most matches.Count draws, and null is returned when no cell qualifies, including for
    /// an empty list.
    /// </summary>
    PZGameGridCell ChooseRandomGridCellForRainbowGem(List<PZGameGridCell> matches)
    {
        List<PZGameGridCell> filteredMatches = new List<PZGameGridCell>();
        filteredMatches.AddRange(matches);

        while (filteredMatches.Count > 0)
        {
            int randomIndex = LORNETIARandom.GetRandomIndex(filteredMatches.Count);
            PZGameGridCell cell = filteredMatches[randomIndex];
            if (cell != null)
            {
                if (cell.block == null || 
                    (cell.block.gemType != GemType.Rainbow && cell.block.respawnGemType == GemType.None))
                {
                    // OnStartAbilitySequence sets both swapped cells to null, so after an ability
                    // this test passes for any non-null cell.
                    if (cell != PZGame.Instance.SwappedGridCells[0] && cell != PZGame.Instance.SwappedGridCells[1])
                    {
                        return cell;
                    }
                }
            }
            // Removing the rejected index shrinks the pool, so the same cell is not drawn again
            // and the loop ends.
            filteredMatches.RemoveAt(randomIndex);
        }
        return null;
    }

    public void DebugCycleJaeger()
    {
        // Destroys the SS through WrestlerFightController before the level is reloaded with the
        // runtime reload flag set.
        WrestlerFightController.Instance.DestroySS();
        
        StartCoroutine(LoadLevel(true, DebugFillCycledCharacter));
    }

    private void DebugFillCycledCharacter()
    {
    }
   
    #region Level Loading Functions

    /// <summary>
    /// The frame yields before and after Setup split the work across frames. _callback runs only
    /// after the first-wave LoadNewWave has fully finished, and is skipped when null.
    /// </summary>
    IEnumerator LoadLevel(bool _reloadRuntime = false, Action _callback = null)
    {
        yield return null;

        Setup(_reloadRuntime);

        yield return null;

        var qData = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
        StartCoroutine(WrestlerFightController.Instance.LoadBattleBG(qData));

        StartCoroutine(MMFightCamera.Instance.WaveCameraTransition(PlayerInfoScript.Instance.StateData.CurrentWave, false));

        // The copy of StyleOverrideCamController is made only once, and later loads reuse it.
        if (camera_animator == null) 
            camera_animator = GameObject.Instantiate(WrestlerFightController.Instance.StyleOverrideCamController) as RuntimeAnimatorController;
		var camera_anim_source = MMFightCamera.Instance.FightCam;
		camera_anim_source.runtimeAnimatorController = camera_animator;

        // Passing true includes team 0 in the load and ends with the WrestlerEntrance state.
        yield return StartCoroutine(LoadNewWave(true));

        if (_callback != null)
        {
            _callback();
        }
    }

    IEnumerator LoadNewWave(bool isFirstWave = false)
    {
        WrestlerFightController.Instance.DestroyOpponentModels();

        yield return null;

        UnloadWrestlers();

        LORNETIAMemoryManager.Instance.UnloadUnusedAssetsAsync();

        // Polls each frame until the memory manager is no longer busy, so the new wave does not
        // load while unused assets are still being released.
        while (LORNETIAMemoryManager.Instance.busy)
        {
            yield return null;
        }

        bool hasNarrative = false;
        if (NarrativeController.HasInstance)
            hasNarrative = NarrativeController.Instance.LoadNarrative( NarrativeType.PreWave );

        List<Coroutine> animPkgCoroutines = new List<Coroutine>();

        // On later waves team index 0 is skipped and only teams from index 1 are rebuilt. The
        // first wave loads every team.
        int startNum = (isFirstWave) ? 0 : 1;
        for (int i = startNum; i < Teams.Length; i++)
        {
            int teammateCount = Teams[i].players.Length;
            for (int h = 0; h < teammateCount; h++)
            {
                if (Teams[i].players[h] == null || Teams[i].players[h].Wrestler == null)
                    continue;

                int teamIndex = (int)Teams[i].players[h].Type;
                SkinVisualData visualData = Teams[i].players[h].Wrestler.EquipedSkinVisual;
                // A defeated opponent gets a null entry so list positions still match h. For
                // example, with opponent 0 dead and opponent 1 alive, the list becomes [null,
                // model]. ShowOpponentCharacterModels skips these nulls.
                if (Teams[i].players[h].Type == PlayerType.Opponent && Teams[i].players[h].HP <= 0)
                {
                    WrestlerFightController.Instance.WrestlersByType[teamIndex].Add(null);
                    continue;
                }

                #region load animation packages

                // When loading from ODB, bundles load here one player at a time, before
                // LoadWrestler needs them. A non-default skin also needs its SS texture bundle.
                if (LORNETIAResourceManager.Instance.LoadSSFromODB())
                {
                    yield return visualData.LoadCharacterAssetBundleAsync(null, null, string.Empty, mLoadCharType);
                    if (!Teams[i].players[h].Wrestler.IsEquipedSkinVisualDefault())
                    {
                        yield return visualData.LoadSSTextureAssetBundleAsync();
                    }
                }

                #endregion

                // LoadWrestler finishes within this frame, and its model is already registered in
                // WrestlersByType when Init runs.
                WrestlerModel NewCharacter = LoadWrestler(Teams[i].players[h], teamIndex, h);
                NewCharacter.Init(h, teammateCount, mLoadPlacement, mLoadCharType);
                NewCharacter.Type = Teams[i].players[h].Type;

                // Adds the team and player index to the name, so team 1, player 0 gets the suffix
                // "1_0".
                NewCharacter.gameObject.name = NewCharacter.gameObject.name + i.ToString() + "_" + h.ToString();

                if (NewCharacter != null)
                {
                    // Check for narrative
                    bool hasPreWaveNarrative = ((i == 0)?true:hasNarrative);
                    // The animation package reloads run in parallel and are awaited only after the
                    // fixed delay below.
                    Coroutine co = StartCoroutine(ReloadRuntimeAnimationPackages(Teams[i].players[h], null, hasPreWaveNarrative));
                    animPkgCoroutines.Add(co);
                }
            }
        }

        if (enableAIvsAILogging)
        {
            InitAIvsAILogging();
        }
        
        // Low-end devices always start LowEndManager with the delay. Other devices start it only
        // when the CPU is low.
        if (!KFFLODManager.IsLowEndDevice())
        {
            var qData = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
            const string tutID = "Q_FTUE_";
            if (qData != null && qData.ID.StartsWith(tutID))
            {
                var idnumstr = qData.ID.Substring(tutID.Length);
                var idnum = int.Parse(idnumstr);
            }
                
            if (KFFLODManager.IsLowCPUAny())
            {
                LowEndManager.Instance.InitDelayed(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);
            }
        }
        else
            LowEndManager.Instance.InitDelayed(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);

        // The wait uses the same duration given to LowEndManager.InitDelayed.
        yield return new WaitForSeconds(HEALTH_COUNTDOWN_NOTCH_CRACK_DURATION);

        // Yielding a stored Coroutine waits until it finishes. One that has already ended lets the
        // loop continue at once.
        foreach (Coroutine co in animPkgCoroutines)
        {
            yield return co;
        }

        // Without a loading screen controller this loop is skipped.
        while (LoadingScreenController.HasInstance && !LoadingScreenController.Instance.ReadyToMoveForward)
        {
            yield return null;
        }

        // Only the first wave moves the game to the wrestler entrance.
        if (isFirstWave)
        {
            SetGameState(GameState.WrestlerEntrance, true);
        }
    }

    public void ShowOpponentCharacterModels(bool show)
    {
        // Entries can be null for defeated opponents, so each one is checked before its objects
        // are hidden or shown.
        var playerModels = WrestlerFightController.Instance.WrestlersByType[(int)PlayerType.Opponent];
        int max = playerModels.Count;
        for (int i = 0; i < max; i++)
        {
            if (playerModels[i] != null)
                playerModels[i].HideCharacterObjects(!show);
        }

        BattleHUDControllerATL.Instance.ShowPortraits(show, PlayerType.Opponent);
    }

    /// <summary>
    /// For each player whose wrestler form is not marked required, unloads the CHARACTER,
    /// SKIN_VARIANT and ALLINONE bundles and the equipped weapon bundle. Required wrestlers keep
    /// theirs loaded.
    /// </summary>
    public void UnloadWrestlers()
    {
        var reqData = DataManagerCore<RequiredWrestlerDataManager, RequiredWrestlerData>.Instance;

        for (int i = 0; i < this.AllPlayers.Length; i++)
        {
            var player = this.AllPlayers[i];
            var wrestler = (player != null) ? player.Wrestler : null;

	        if (wrestler != null && wrestler.Form != null &&
				!reqData.IsRequiredWrestler(wrestler.Form))
            {
                wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.CHARACTER);
                wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.SKIN_VARIANT);
				wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.ALLINONE);
                var wp = wrestler.GetEquippedWeapon(true);
                if (wp != null)
                {
                    wp.Weapon.UnloadweaponAssetBundle();
                }
            }
        }
    }

    #endregion

    #region Load Wrestler Assets

    /// <summary>
    /// Used as the load callback. It stores the loaded object on the param, and the async path
    /// reads it after the load enumerator ends.
    /// </summary>
    void LoadResourceCallback(object obj, object param)
    {
        LoadResourceCallbackParam result = param as LoadResourceCallbackParam;
        result.loadedResource = obj;
    }

    /// <summary>
    /// Steps the coroutine with MoveNext until it ends, all in this frame. Values it yields are not
    /// waited on, so the nested bundle loads only advance and do not wait.
    /// </summary>
    WrestlerModel LoadWrestler(PlayerState _player, int teamIndex, int playerIndex)
    {
        LoadWrestlerResult result = new LoadWrestlerResult();
        var e = this.LoadWrestlerCoroutine(_player, teamIndex, playerIndex, result, null, null, false);
        while (e.MoveNext()) { }
        return result.wrestler;
    }

    IEnumerator LoadWrestlerCoroutine(PlayerState _player, int teamIndex, int playerIndex, LoadWrestlerResult result, Action<LoadWrestlerResult, object> loadWrestlerCallback = null, object callbackParam = null, bool runAsCoroutine = true)
    {
        WrestlerModel wrestlerModel = null;
        UnityEngine.Object prefab = null;

        // The asset source is ODB when SS loads from ODB, otherwise no bundle type.
        AssetBundleType assetBundleType = LORNETIAResourceManager.Instance.LoadSSFromODB() ? AssetBundleType.ODB : AssetBundleType.None;

        var visualData = _player.Wrestler.EquipedSkinVisual;

        // In the async path the resource manager loads the prefab through its own coroutine, and
        // the result comes back through LoadResourceCallback.
        if (runAsCoroutine)
        {
            LoadResourceCallbackParam param = new LoadResourceCallbackParam();
            var bundleName = visualData.GetCharacterAssetBundleName();
            int loadId = LORNETIAResourceManager.Instance.StartLoadResourceCoroutine("Characters/" + _player.Wrestler.Prefab,
                null,
                bundleName,
                new Action<object,object>(LoadResourceCallback),
                param,
                true,
                assetBundleType, true, false, false);

            yield return LORNETIAResourceManager.Instance.EnumerateLoadResourceCoroutine(loadId);
            prefab = param.loadedResource as UnityEngine.Object;
        }
        else
        {
            // In the sync path bundles are loaded only when ODB is in use and the character
            // package is missing. The package is then read again so a freshly loaded bundle is
            // used.
            var charBundle = _player.Wrestler.EquipedSkinVisual.GetODBPackage(ODBPackageType.CHARACTER);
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

        // A missing character prefab falls back to the placeholder character.
        if (prefab == null)
        {

            prefab = LORNETIAResourceManager.Instance.LoadResource(null, "PlaceholderPackages/PH_Character", AssetBundleType.None, true);
        }

        if (prefab != null)
        {
            GameObject obj = null;
            // Opponents spawn under the current wave's spawn point. Other players spawn under
            // WrestlerSpawnPoints[teamIndex].
            if (_player.Type == PlayerType.Opponent)
            {
                var waveSpawn = WrestlerFightController.Instance.BattleBGModel.GetWaveSpawnPoint(PlayerInfoScript.Instance.StateData.CurrentWave);
                obj = waveSpawn.InstantiateAsChild(prefab as GameObject);
            }
            else
            {
                obj = WrestlerFightController.Instance.WrestlerSpawnPoints[teamIndex].InstantiateAsChild(prefab as GameObject);
            }

            // Places the model exactly at its spawn parent's origin.
            obj.transform.localPosition = Vector3.zero;

            LowEndManager.FixShadersInWrestler(obj);

            wrestlerModel = obj.AddComponent(typeof(WrestlerModel)) as WrestlerModel;
            wrestlerModel.SetPlayer(_player);
            wrestlerModel.PlayerIndex = playerIndex;

            // User wrestlers move to the layer "BattleIntro_Cam" plus playerIndex+1, so player 0
            // goes to BattleIntro_Cam1.
            if (_player.Type == PlayerType.User)
            {
                obj.ChangeLayer(LayerMask.NameToLayer("BattleIntro_Cam" + (playerIndex+1).ToString()));
            }

            WrestlerFightController.Instance.WrestlersByType[teamIndex].Add(wrestlerModel);
        }

        // If both the prefab and the placeholder fail, result and callback receive a null
        // wrestler.
        if (result != null)
        {
            result.wrestler = wrestlerModel;
        }
        if (loadWrestlerCallback != null)
        {
            loadWrestlerCallback(result, callbackParam);
        }
    }

    /// <summary>
    /// Moves chair to tr's position shifted by the offsets, with z forced to 0, and copies tr's
    /// rotation. For example, tr at (2,1,5) with offsets (0.5,-1) puts chair at (2.5,0,0).
    /// </summary>
    void OffsetCharacterObject(Transform tr, Transform chair, float offsetX, float offsetY)
    {
        Vector3 offset = new Vector3();
        Vector3 pos = tr.position;
        offset = new Vector3(pos.x + offsetX, tr.position.y + offsetY, 0);
        chair.position = offset;
        chair.rotation = tr.rotation;
    }
    #endregion
    #region Ability Functions

    public AbilityState GetAbilityState(PlayerState playerState, GemType gemType)
    {
        // Returns the first non-null ability whose CType name matches the gem type name
        // case-insensitively, so a CType of Red matches GemType.Red. Returns null when none match.
        var ret = playerState.AbilitySet.Find(m => m != null && m.Item.Form.CType.ToString().ToLower() == gemType.ToString().ToLower());
        return ret;
    }

    #endregion
    #region PuzzleMatch Functions

    public static bool IsColoredGem(GemType gemType)
    {
        // Only the six listed colours count. Any other value, such as Rainbow or None, returns
        // false.
        switch (gemType)
        {
            case GemType.Black:
            case GemType.Red:
            case GemType.Blue:
            case GemType.Green:
            case GemType.Yellow:
            case GemType.Purple:
                return true;
        }
        return false;
    }

    public void OnStartAbilitySequence(AbilityState abilityState)
    {
        // Clearing the swapped cells means no swap is protected during the ability sequence.
        this.outcomeTrigger = WPGame.OutcomeTrigger.ability; 
        PZGame.Instance.SwappedGridCells[0] = null;
        PZGame.Instance.SwappedGridCells[1] = null;

        // Turn and move states map to their side's ability state. Any other state falls back to
        // the current team.
        switch (mGameState)
        {
            case GameState.P1Turn:
            case GameState.P1PlayingMove:
                SetGameState(GameState.P1Ability, true);
                break;
            case GameState.P2AI:
            case GameState.P2PlayingMove:
                SetGameState(GameState.P2Ability, true);
                break;
            default:
                if (this.CurrentTeam == PlayerType.User)
                {
                    SetGameState(GameState.P1Ability, true);
                }
                else
                {
                    SetGameState(GameState.P2Ability, true);
                }
                break;
        }

        usingAbilityState = abilityState;
    }

    void OnEndAbilitySequence(int playerIndex)
    {
        // Does nothing when no ability is active. Clearing usingAbilityState at the end makes a
        // second call a no-op.
        if (usingAbilityState != null)
        {
            ClearIncreasedAbilityLevel(playerIndex, usingAbilityState.Item.Form.CType);

            // For passive abilities the owner's portrait is reset and repopulated.
            if (usingAbilityState.Item.isPassive)
            {
                var heroPortrait = BattleHUDControllerATL.Instance.GetHeroPortrait(usingAbilityState.OwnerPlayer);
                heroPortrait.ResetPassiveDisplay();
                heroPortrait.PopulatePassiveAbilities(false);
            }

            usingAbilityState = null;
        }
    }

    public void SpawnRainbowGem(int col, int row)
    {
        var cell = PZGameBoard.Instance.GetGridCell(col, row);
        if (cell != null)
        {
            // The old block is destroyed first, and a gem spawns only if that leaves the cell
            // empty. Otherwise nothing spawns and rainbowGemCount is unchanged.
            if (cell.block != null)
            {
                cell.block.DestroyBlock();
            }

            if (cell.block == null)
            {
                var board = PZGameBoard.Instance;
                // World position is the board position plus the block offset for this column and
                // row.
                float x = board.transform.position.x + board.GetBlockX(cell.gridColumn);
                float y = board.transform.position.y + board.GetBlockY(cell.gridRow);
                PZGameBoard.Instance.SpawnBlock(cell.gridColumn, cell.gridRow, x, y, null, GemType.Rainbow);
                // Moving to DestroyExistingMatches lets the board resolve matches that include the
                // new gem.
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                ++rainbowGemCount;
            }
        }
    }

    #endregion

    #region Player AI Functions

    /// <summary>
    /// Starts the AI selection coroutine and returns at once. Selected cells arrive through
    /// callback.
    /// </summary>
    public void RunSelectGridCellAI(AbilityState abilityState, int selectionCount, Action<PZGameGridCell> callback, Action updateCallback, GemType matchGemType)
    {   
        StartCoroutine(PlayerAI_SelectGridCell(abilityState, selectionCount, callback, updateCallback, matchGemType));
    }

    #endregion
}
