/*
 * Runs a data-driven tutorial as a per-state phase machine. States come from TutorialDataManager
 * by ID or by index, and the active one is kept in PlayerInfoScript's StateData.
 * EnterTutorialState puts a state into Awake; SetState makes each phase change at once and can
 * chain through several, while Update calls ProcessState every frame to poll the phases that wait
 * on targets, start conditions or a delay. State data names functions as "Name(param)" strings:
 * entry and exit calls reach "Func_" methods through SendMessage, and start and skip checks are
 * invoked by reflection. PassCurrentState runs the exit calls, and AdvanceTutorialState completes
 * the state and picks the next one. GetTargetObject and FindTargetObj find on-screen objects for
 * hands, arrows and highlights, and a name-entry flow checks a player name locally and then with
 * the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using MisaFen;
using Multiplayer;

public partial class TutorialController : Singleton<TutorialController>
{
    /// <summary>
    /// Read by Func_IsNonFinisherAbilitySelected and stays null until board setup assigns it; being
    /// static, it is shared by every controller instance.
    /// </summary>
    private static List<AbilityState> Fight2NonFinisherAbilities;

    /// <summary>
    /// Seconds spent in the StartDelay phase. SetState sets it to zero when a state with a positive
    /// StartDelay enters that phase, and ProcessState adds each frame's delta until it reaches the
    /// delay.
    /// </summary>
    private float mStartDelayTimer = -1f;
    private static int waitFrameCount = 0;

    /// <summary>
    /// Looked up through TutorialPopupLoader on every access instead of being cached, so each use
    /// gets whatever panel the loader returns at that moment.
    /// </summary>
    public TutorialPanel TutPanel
    {
        get
        {
            return Singleton<TutorialPopupLoader>.Instance.GetController();
        }
    }

    //------------------------------------------------------------- Public Methods -------------------------------------------------------------//

    /// <summary>
    /// Loads the initial tutorial block.
    /// </summary>
    public void LoadInitialTutorialQuest()
    {
        // IgnoreEnergyCosts checks this same "Intro" block ID, so energy costs are waived for as
        // long as a state of this block is active.
        StartTutorialBlock("Intro");
    }

    /// <summary>
    /// Used to register Tutorial objects into TutorialState data.
    /// </summary>
    /// <param name="tutObject">Tut object.</param>
    public void AddStateObject(TutorialObject tutObject)
    {
        // The object is registered with the state named by its own TutorialState field; objects
        // whose state the data manager does not know are dropped.
        TutorialState data = TutorialDataManager.Instance.GetData(tutObject.TutorialState, true);
        if (data == null)
        {
            return;
        }

        // Destroyed entries are pruned first, so the Contains checks below compare only against
        // objects that still exist.
        data.ClearOutDestroyedTutorialObjects();

        // Drag objects go to DragTargetList and every other TutorialObject goes to ObjectList,
        // whose first entry Func_ForceLevelUp later treats as the button to lock and unlock.
        // Registering the same object twice changes nothing in either list.
        if (tutObject is TutorialDragObject)
        {
            TutorialDragObject dragTarget = tutObject as TutorialDragObject;

            if (!data.DragTargetList.Contains(dragTarget))
            {
                data.DragTargetList.Add(dragTarget);
            }
        }
        else if (!data.ObjectList.Contains(tutObject))
        {
            data.ObjectList.Add(tutObject);
        }
    }

    public void ResetTutorialBlockProgress(string blockId)
    {
        // Only the block's Completed flag is cleared; the Completed and Passed flags of its states
        // stay as they are. An unknown block ID does nothing.
        TutorialDataManager.TutorialBlock block = TutorialDataManager.Instance.GetBlock(blockId);
        if (block != null)
        {
            block.Completed = false;
        }
    }

    /// <summary>
    /// Starts the tutorial block.
    /// </summary>
    /// <returns><c>true</c>, if tutorial block was started, <c>false</c> otherwise.</returns>
    /// <param name="blockId">Block identifier.</param>
    public bool StartTutorialBlock(string blockId)
    {
        // Only one tutorial runs at a time, so any active state makes this return false before the
        // block is even looked up.
        if(GetActiveState() != null)
        {
            return false;
        }

        TutorialDataManager.TutorialBlock block = TutorialDataManager.Instance.GetBlock(blockId);
        if (block != null)
        {
            // Completion is reset before StartTutorial because that method refuses any state whose
            // block is already complete; this is what lets a finished block start again from its
            // StartState.
            TutorialDataManager.Instance.ResetBlockCompletion(block);

            return StartTutorial(block.StartState);
        }
        // Reached for an unknown block ID.
        return false;
    }

    /// <summary>
    /// Determines whether the main menu manager is ready.
    /// </summary>
    /// <param name="param"></param>
    /// <returns><c>true</c> if the menu is ready  <c>false</c> otherwise.</returns>
    public static bool IsStackMenuReady(string param)
    {
        // Only the "frontEnd_event" key is recognised, and it is ready once the UI manager can
        // return a PVEPrepScreenController. Any other key, or that screen not being open yet,
        // gives false.
        switch (param)
        {
            case "frontEnd_event":
                PVEPrepScreenController pveHub = Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>();
                if (pveHub != null)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Determines whether the topmost UIScreen is ready.
    /// </summary>
    /// <param name="param"></param>
    /// <returns><c>true</c> if the menu is ready  <c>false</c> otherwise.</returns>
    public static bool IsUIScreenExist(string param)
    {
        // A missing UI counts as a match: with no UIManager or no top screen this returns true, so
        // a check against a UI that is not there never stalls. Otherwise the top screen's prefab
        // short name must equal param exactly; a top screen named "A" checked against "B" gives
        // false.
        UIScreen screen = null;
        if (!Singleton<UIManager>.HasInstance)
        {
            return true;
        }
        screen = Singleton<UIManager>.Instance.TopScreen();
        if (screen == null)
        {
            return true;
        }
        else if (screen.m_PrefabShortName == param)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops the current tutorial and removes it from the player's SaveData.
    /// </summary>
    public void StopTutorial()
    {
        if (!IsAnyTutorialActive())
        {
            return;
        }

        // The active state is captured before PassCurrentState, which marks it passed and runs its
        // exit calls but leaves it active until the assignment below.
        TutorialState state = GetActiveState();

        PassCurrentState();

        // Walks backward from the active state and clears each earlier state, stopping at the
        // previous block's end state or at the start of the data.
        while (state != null)
        {
            // Example: with the active state at index 12 and the state at index 10 flagged
            // EndState, the loop clears 12 and 11, then reads 10, sees EndState and stops, so the
            // previous block keeps its progress. A walk that reaches index 0 stops when GetData
            // finds nothing below it.
            state.ClearState();
            state = TutorialDataManager.Instance.GetData(state.Index - 1);
            if (state != null && state.EndState == true)
            {
                state = null;
            }
        }
        // Clearing the active state is what ends the tutorial: GetActiveState then returns null,
        // so ProcessState does nothing and IsAnyTutorialActive reports false.
        Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState = null;

        // The button lock is released before CancelTutorial, which resets the hand display and the
        // board's forced gem and cell queues.
        InputLock.StopButtonLock();

        CancelTutorial();
    }

    /// <summary>
    /// Starts the tutorial with the given ID.
    /// </summary>
    /// <returns>True if there are no conflicts and the tutorial was started immediately,
    /// false if there is a conflict or if the tutorial cannot be started for some other reason</returns>
    /// <param name="tutorialID">Tutorial ID.</param>
    public bool StartTutorial(string tutorialID)
    {
        // A state starts only if it exists, its block is not complete and the state itself is not
        // complete. IsBlockComplete counts an unknown block as complete, so a state whose block ID
        // is missing never starts.
        TutorialState data = TutorialDataManager.Instance.GetData(tutorialID, true);

        if (data != null && !IsBlockComplete(data.Block) && !data.Completed)
        {
            bool canStart = false;
            // An empty QuestID places no quest restriction; otherwise the player's current active
            // quest must have exactly that ID.
            if (string.IsNullOrEmpty(data.QuestID) || (data.QuestID == Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.ID))
            {
                canStart = true;
                // Every listed prerequisite block has to be complete. Because IsBlockComplete
                // treats an unknown block ID as complete, a prerequisite that names no known block
                // does not hold the start back.
                if (data.PrerequisiteBlocks != null)
                {
                    foreach (string block in data.PrerequisiteBlocks)
                    {
                        if (!IsBlockComplete(block))
                        {
                            canStart = false;
                            break;
                        }
                    }
                }
            }
            if (canStart)
            {
                // EnterTutorialState replaces any active state without passing it; unlike
                // StartTutorialBlock, no active-state check happens here.
                EnterTutorialState(data);
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Starts the tutorial with the given ID only if the state prior to it has been passed.
    /// </summary>
    /// <returns>True if there are no conflicts and the tutorial was started immediately,
    /// false if there is a conflict or if the tutorial cannot be started for some other reason</returns>
    /// <param name="tutorialID">Tutorial ID.</param>
    public bool StartTutorialIfPrevStateComplete(string tutorialID)
    {
        TutorialState currentState = TutorialDataManager.Instance.GetData(tutorialID, true);
        if (currentState != null)
        {
            // The state at index 0 has no predecessor, and a predecessor from another block sets
            // no requirement; only a previous state in the same block has to be completed.
            // Example: states 7 and 8 in one block mean starting 8 needs 7 completed, but if 7
            // belongs to another block, 8 only faces StartTutorial's own checks.
            TutorialState prevState = (currentState.Index >= 1 ? TutorialDataManager.Instance.GetData(currentState.Index - 1) : null);
            if (prevState == null || prevState.Block != currentState.Block || prevState.Completed)
            {
                return StartTutorial(tutorialID);
            }
        }

        return false;
    }

    /// <summary>
    /// Sends the tutorial into the given state.
    /// </summary>
    /// <param name="state">State.</param>
    public void EnterTutorialState(TutorialState state)
    {
        // Stored in the shared game state data, where GetActiveState, IsBlockActive and Update
        // read it; passing null ends the tutorial because ProcessState ignores a null state.
        Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState = state;
        // The previous state's display record is dropped; DisplayState sets it again when the new
        // state reaches Active.
        mDisplayedState = null;

        // The tap offset is reset on every entry, so an offset set by Func_SetTapObjectOffset
        // lasts only for the state that set it.
        TutPanel.ResetTapObjectOffset();

    	if (state != null)
    	{
            // Recorded so DebugCompleteCurrentTutorialBlock can mark the block of the state that
            // was entered.
            Singleton<PlayerInfoScript>.Instance.StateData.currentTutorialBlock = TutorialDataManager.Instance.GetBlock(state.Block);

            // ClearState runs before Awake is requested; SetState returns without doing anything
            // when the state's phase already equals the one requested.
            state.ClearState();

            // Awake locks input and runs TutorialStepAwakeProcess, which can chain straight
            // through StartWait, StartDelay and PreActive within this call.
            SetState(state, TutorialPhase.Awake);
        }
    }

    /// <summary>
    /// Name the convert to low end device.
    /// </summary>
    /// <returns>"low_": Filter this string value in resource URLs. </returns>
    /// <param name="_name">Name.</param>
    public string NameConvertToLowEndDevice(string _name)
    {
        // Only names that contain "(Clone)" after their first character are changed; anything else
        // comes back as given. The loop walks backward from that index and inserts "low_" after
        // every '/', which keeps the lower indices valid because each insertion lands to the right
        // of i. Example: "UI/Panel/Button(Clone)" becomes "UI/low_Panel/low_Button(Clone)", and
        // "Button(Clone)" with no '/' becomes "low_Button(Clone)".
        bool isNonPath = false;
        string pathName = _name;
        int idx = pathName.LastIndexOf("(Clone)");
        if (0 < idx)
        {
            for (int i = idx; 0 <= i; i--)
            {
                if (pathName[i] == '/')
                {
                    pathName = pathName.Insert(i + 1, "low_");
                    isNonPath = true;
                }
            }
            if (!isNonPath)
            {
                pathName = pathName.Insert(0, "low_");
            }
        }     
        return pathName;
    }

    /// <summary>
    /// Gets the name of the target by keyword.
    /// </summary>
    /// <returns>The target name by keyword.</returns>
    /// <param name="state">State.</param>
    /// <param name="_keyword">Keyword.</param>
    public string GetTargetNameByKeyworkd(TutorialState state, string _keyword)
    {
        // Returns the value of the first target entry whose key equals _keyword, or an empty
        // string when nothing matches or the state has no targets.
        int count = state.TargetCount;
        for (int i = 0; i < count; ++i)
        {
            string keyword = string.Empty;
            string value = string.Empty;
            state.GetTargetStrings(i, out keyword, out value);

            if (_keyword == keyword)
            {
                return value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the target object.
    /// </summary>
    /// <returns>The target object.</returns>
    /// <param name="state">State.</param>
    /// <param name="_highlight">If set to <c>true</c> highlight.</param>
    public GameObject[] GetTargetObject(TutorialState state, bool _highlight = false)
    {
        // Each target or highlight entry is a type key plus a name; the type chooses how the
        // object is found, and several cases keep the object only if it is active in the
        // hierarchy. Returns null rather than an empty array when nothing is found, which
        // ProcessState, AttachTutorialObjects and Func_IsTargetObjectExist check for.
        List<GameObject> rt_objs = new List<GameObject>();
        int count = 0;
        if (_highlight)
        {
            count = state.HighlightCount;
        }
        else
        {
            count = state.TargetCount;
        }
        for (int i = 0; i < count; ++i)
        {
            string type = string.Empty;
            string objName = string.Empty;
            if (_highlight)
            {
                state.GetHighlightStrings(i, out type, out objName);
            }
            else
            {
                state.GetTargetStrings(i, out type, out objName);
            }
            
            // A comma-separated name keeps only its first part as targetName, while objName keeps
            // the whole string for cases that read further parts. Example: "A,B" gives targetName
            // "A"; "A" with no comma stays "A".
            string[] splitStrings = objName.Split(new char[] { ',' });
            string targetName = objName;
            if (1 < splitStrings.Length)
            {
                targetName = splitStrings[0];
            }

            switch (type)
            {
                // Circuit and Tour both look up an event tile by name on the PVE mode select
                // screen; nothing is added while that screen is not open.
                case "Circuit":
                    {
                        ModeSelectPVEController _pve = Singleton<UIManager>.Instance.TryGetScreen<ModeSelectPVEController>();
                        if (_pve != null)
                        {
                            GameObject go = _pve.GetEventTileGameObject(targetName);
                            if (go != null && go.activeInHierarchy)
                            {
                                rt_objs.Add(go);
                            }
                        }
                    }
                    break;
                case "Tour":
                    {
                        ModeSelectPVEController _pve = Singleton<UIManager>.Instance.TryGetScreen<ModeSelectPVEController>();
                        if (_pve != null)
                        {
                            GameObject go = _pve.GetEventTileGameObject(targetName);
                            if (go != null && go.activeInHierarchy)
                            {
                                rt_objs.Add(go);
                            }
                        }
                    }
                    break;
                case "Quest":
                    {
                        // Looks the quest object up by targetName on the map cylinder.
                        GameObject go = Singleton<MapCylinderController>.Instance.GetQuestObject(targetName);
                        if (go != null && go.activeInHierarchy)
                        {
                            rt_objs.Add(go);
                        }
                    }
                    break;
                case "PlayerWrestler":
                    {
                        // Both wrestler cases take the first wrestler of a side, index 0 of
                        // WrestlersByType for the player case and index 1 for the opponent case,
                        // and target that wrestler's head object.
                        WrestlerModel playerWrestlers = Singleton<WrestlerFightController>.Instance.WrestlersByType[0][0];
                        GameObject go = playerWrestlers.head;
                        if (go != null && go.activeInHierarchy)
                        {
                            rt_objs.Add(go);
                        }
                    }
                    break;
                case "OpponentWrestler":
                    {
                        WrestlerModel oppWrestlers = Singleton<WrestlerFightController>.Instance.WrestlersByType[1][0];
                        GameObject go = oppWrestlers.head;
                        if (go != null && go.activeInHierarchy)
                        {
                            rt_objs.Add(go);
                        }
                    }
                    break;
                case "Gacha":
                    {
                        GachaMainController _gacha = Singleton<UIManager>.Instance.TryGetScreen<GachaMainController>();
                        if (_gacha != null)
                        {
                            // Every active gacha tile whose gacha ID equals targetName adds the
                            // object carrying its Button; a tile without a Button adds nothing.
                            GachaTileScript[] tiles = _gacha.gameObject.GetComponentsInChildren<GachaTileScript>();
                            foreach (GachaTileScript tile in tiles)
                            {
                                if (tile != null
                                    && tile.gameObject.activeInHierarchy
                                    && tile.GetGachaID() == targetName)
                                {
                                    UnityEngine.UI.Button _button = tile.gameObject.GetComponent<UnityEngine.UI.Button>();
                                    if (_button != null)
                                    {
                                        rt_objs.Add(_button.gameObject);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "Wrestler":
                    {
                        // Wrestler cells are searched only while the roster inventory tab is the
                        // active tab of the roster hub.
                        RosterInventoryController _inven = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
                        if (_inven != null)
                        {
                            GameObject go = _inven.GetWrestlerCell(targetName);
                            if (go != null && go.activeInHierarchy)
                            {
                                rt_objs.Add(go);
                            }
                        }
                    }
                    break;
                case "InjuredSS":
                    {
                        FactionRequestHelpController frhc = Singleton<UIManager>.Instance.TryGetScreen<FactionRequestHelpController>();
                        if (frhc != null)
                        {
                            // The name plays no part here: the injured entry at index 0 is always
                            // the target, and TrainerSlot and TrainerSlotSet likewise ask for slot
                            // 0.
                            GameObject go = frhc.GetInjuredSS(0);
                            if (go != null && go.activeInHierarchy)
                            {
                                rt_objs.Add(go);
                            }
                        }
                    }
                    break;
                case "TrainerSlot":
                    {
                        RosterSuperstarHubController rsHub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
                        if (rsHub != null)
                        {
                            GameObject go = rsHub.GetTrainerSlotGameObject(0);
                            if (go != null && go.activeInHierarchy)
                            {
                                rt_objs.Add(go);
                            }
                        }
                    }
                    break;
                case "Trainer":
                    {
                        RosterSuperstarTrainersSelectController rsTrainer = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarTrainersSelectController>();
                        if (rsTrainer != null)
                        {
                            // Trainer expects at least two comma-separated parts and joins the
                            // first two with a colon, so "A,B" becomes "A:B". The lookup also
                            // writes mTrainerSSName, which
                            // GetLORNETIALocalizationAndReplaceUserName later puts into a
                            // "<trainer_ss_name>" token once.
                            string[] idx = objName.Split(new char[] { ',' });
                            string new_targetName = idx[0] + ":" + idx[1];
                            GameObject go = rsTrainer.GetOnBoardingTrainerTarget(new_targetName, out mTrainerSSName);
                            if (go != null && go.activeInHierarchy)
                            {
                                rt_objs.Add(go);
                            }
                        }
                    }
                    break;
                case "TrainerSlotSet":
                    {
                        RosterSuperstarHubController rsHub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
                        if (rsHub != null)
                        {
                            GameObject go = rsHub.GetTrainerSetButtonGameObject(0);
                            if (go != null && go.activeInHierarchy)
                            {
                                rt_objs.Add(go);
                            }
                        }
                    }
                    break;
                case "MissionGo":
                    {
                        if (1 <= splitStrings.Length)
                        {
                            // The three mission cases find the mission tile whose condition equals
                            // the trimmed first part; MissionGo and MissionClaim then take its go
                            // or claim button, and Mission takes the tile itself. These cases do
                            // not check activeInHierarchy.
                            MissionTileController tile = GetMissionTile(splitStrings[0].Trim());
                            if (tile != null)
                            {
                                GameObject go = tile.GetGoButton();
                                if (go != null)
                                {
                                    rt_objs.Add(go);
                                }
                            }
                        }
                    }
                    break;
                case "MissionClaim":
                    {
                        if (1 <= splitStrings.Length)
                        {
                            MissionTileController tile = GetMissionTile(splitStrings[0].Trim());
                            if (tile != null)
                            {
                                GameObject go = tile.GetClaimButton();
                                if (go != null)
                                {
                                    rt_objs.Add(go);
                                }
                            }
                        }
                    }
                    break;
                case "Mission":
                    {
                        if (1 <= splitStrings.Length)
                        {
                            MissionTileController tile = GetMissionTile(splitStrings[0].Trim());
                            if (tile != null)
                            {
                                rt_objs.Add(tile.gameObject);
                            }
                        }
                    }
                    break;
                case "Prematch":
                    {
                        if (1 <= splitStrings.Length)
                        {
                            // Prematch reads a blade index from the first part, and text that does
                            // not parse gives 0. The index must fall inside playerBlades, and the
                            // first Button found under that blade is the target.
                            int idx = 0;
                            int.TryParse(splitStrings[0], out idx);
                            PVEPrepScreenController _PVEPrep = Singleton<UIManager>.Instance.GetScreen<PVEPrepScreenController>();
                            if (_PVEPrep != null
                                && _PVEPrep.playerBlades != null
                                && _PVEPrep.playerBlades.Count > idx
                                && _PVEPrep.playerBlades[idx] != null)
                            {
                                UnityEngine.UI.Button _button = _PVEPrep.playerBlades[idx].GetComponentInChildren<UnityEngine.UI.Button>();
                                if (_button != null)
                                {
                                    rt_objs.Add(_button.gameObject);
                                }
                            }
                        }
                    }
                    break;
                case "PlayerTeam":
                    // PlayerTeam is accepted as a type but never yields an object.
                    break;
                default:
                    // Names that start with '<' are commands handled by FindTargetObj. Any other
                    // name is searched as given and then in its low-end form, so a "(Clone)" path
                    // can also match an object whose path segments start with "low_".
                    if (!string.IsNullOrEmpty(objName) && objName[0] == '<')
                    {
                        GameObject[] gos = FindTargetObj(objName);
                        if (0 < gos.Length)
                        {
                            rt_objs.AddRange(gos);
                        }
                    }
                    else
                    {
                        GameObject go = null;
                        go = GameObject.Find(targetName);
                        if(go == null)
                        {
                            go = GameObject.Find(NameConvertToLowEndDevice(targetName));
                        }

                        if (go != null && go.activeInHierarchy)
                        {
                            rt_objs.Add(go);
                        }
                    }
                    break;
            }
        }

        // An empty result becomes null, not an empty array.
        if (rt_objs.Count <= 0)
        {
            return null;
        }

        return rt_objs.ToArray();
    }

    public MissionTileController GetMissionTile(string _type)
    {
        // Returns the first tile under the open mission screen whose condition equals _type
        // exactly (the callers trim it), or null when that screen is closed or no tile matches.
        MissionMainController _mission = Singleton<UIManager>.Instance.TryGetScreen<MissionMainController>();
        if (_mission != null)
        {
            MissionTileController[] tiles = _mission.GetComponentsInChildren<MissionTileController>();
            foreach (MissionTileController tile in tiles)
            {
                if (tile.GetCondition() == _type)
                {
                    return tile;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Attaches the highlight objects.
    /// </summary>
    /// <param name="state">State.</param>
    void AttachHighlightObjects(TutorialState state)
    {
        // Each highlight entry is handled on its own, so a state with two highlight entries can
        // show highlights for both.
        for(int i = 0; i < state.HighlightCount; ++i)
        {
            string highlightKey = string.Empty;
            string highlightValue = string.Empty;
            state.GetHighlightStrings(i, out highlightKey, out highlightValue);

            if (!string.IsNullOrEmpty(highlightValue))
            {
                // Falls back to GetTargetObject when the command lookup finds nothing; that call
                // can return null, which the loop below treats as no objects.
                GameObject[] objs = FindTargetObj(highlightValue);
                if (objs.Length <= 0)
                {
                    objs = GetTargetObject(state, true);
                }
                for (int k = 0; objs != null && k < objs.Length; k++)
                {
                    if (objs[k] != null)
                    {
                        TutPanel.ShowHighlight(objs[k], state);
                    }
                    else
                    {
                        // A null entry in the found set starts a coroutine that keeps retrying the
                        // same highlight value every frame until FindTargetObj returns objects,
                        // and then shows those.
                        StartCoroutine(AttachHighlightObjects_Process(highlightValue, state));
                    }
                }
            }
        }
    }

    private IEnumerator AttachHighlightObjects_Process(string _target, TutorialState _ts)
    {
        // Starting from an empty array makes the loop wait one frame before its first lookup; it
        // ends only once FindTargetObj returns at least one object.
        GameObject[] objs = new GameObject[0];
        while(objs.Length <= 0)
        {
            yield return null;
            objs = FindTargetObj(_target);
        }

        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i] != null)
            {
                TutPanel.ShowHighlight(objs[i], _ts);
            }
        }
    }

    /// <summary>
    /// Attaches the arrow objects.
    /// </summary>
    /// <param name="state">State.</param>
    void AttachArrowObjects(TutorialState state)
    {
        // check popup type
        if (state.PopupType != TutorialState.PopupTypeEnum.Dialog)
        {
            return;
        }

        // Each target entry's value is resolved through FindTargetObj; when that finds nothing,
        // the fallback asks GetTargetObject for the state's highlight entries.
        for(int i = 0; i < state.TargetCount; ++i)
        {
            string targetKey = string.Empty;
            string targetValue = string.Empty;
            state.GetTargetStrings(i, out targetKey, out targetValue);

            if (!string.IsNullOrEmpty(targetValue))
            {
                GameObject[] objs = FindTargetObj(targetValue);
                if (objs.Length <= 0)
                {
                    objs = GetTargetObject(state, true);
                }
                for (int k = 0; objs != null && k < objs.Length; k++)
                {
                    if (objs[k] != null)
                    {
                        // Every arrow is placed with a zero offset vector and index 0.
                        TutPanel.ShowArrows(Vector3.zero, objs[k], 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Attaches the tutorial objects.
    /// </summary>
    /// <param name="state">State.</param>
    void AttachTutorialObjects(TutorialState state)
    {
        // Destroyed registered objects are pruned even when the state is not a Finger popup and
        // returns below.
        state.ClearOutDestroyedTutorialObjects();

        // Hand animation
        string[] _handAnimations = new string[]
        {
            "TapEnhancedBottomToTop", "TapEnhancedTopToBottom"
        };

        // check popup type
        if (state.PopupType != TutorialState.PopupTypeEnum.Finger)
        {
            return;
        }

        // Each target is attached as a TutorialObject for this state, and the hand animation slot
        // matches its position i in the target array. The screen height picks the animation: below
        // 20% of the tutorial canvas height chooses index 1, otherwise index 0. Example: on a
        // 1080-pixel canvas the cut is 216, so a target at y 150 gets "TapEnhancedTopToBottom" and
        // one at y 500 gets "TapEnhancedBottomToTop".
        GameObject[] objs = GetTargetObject(state);
        if(objs != null)
        {
            for (int i = 0; i < objs.Length; ++i)
            {
                Vector3 targetPos = objs[i].transform.position;
                Camera _camera = TutPanel.mUICam;
                // Without a UI camera the world position is compared as if it were already in
                // screen pixels.
                if(_camera != null)
                {
                    targetPos = _camera.WorldToScreenPoint(targetPos);
                }
                float cameraHeight = TutPanel.TUTORIAL_CANVAS.pixelRect.height;
                int case_target = (targetPos.y < cameraHeight * 0.2f) ? 1 : 0;

                TutorialObject.Attach(objs[i], state.ID);
                SetHandAnimation(_handAnimations[case_target], i);
            }
        }
    }

    /// <summary>
    /// Sets the hand animation according to _param name.
    /// </summary>
    /// <param name="_param">Param.</param>
    /// <param name="_index">Index.</param>
    void SetHandAnimation(string _param, int _index)
    {
        TutPanel.SetHandAnimation(_param, _index);
    }

    /// <summary>
    /// Returns true while the initial tutorial block is active.
    /// </summary>
    /// <returns></returns>
    public bool IgnoreEnergyCosts()
    {
        // Reads the active state directly, so this turns false as soon as the Intro block ends or
        // the tutorial is stopped.
        return IsBlockActive("Intro");
    }

    private void TutorialBlockCompleteSaveCallBack()
    {
        //save WP call back
    }

    public void CompleteSimpleIndicatorBlock(TutorialState _state)
    {
        // Marks the given state and its whole block complete and saves, without passing that state
        // or entering another; the active tutorial state is left as it is. Analytics receives the
        // same flow event that AdvanceTutorialState sends.
        if (_state == null)
        {
            return;
        }

        _state.Completed = true;

        TutorialDataManager.TutorialBlock block = TutorialDataManager.Instance.GetBlock(_state.Block);
        if (block != null)
        {
            block.Completed = true;
        }

        Singleton<PlayerInfoScript>.Instance.SaveWPForTutorialBlockComplete(null);
		
 		int _index = GetTutorialIndex(_state);
        TrackFteFlow(_index, _state);
    }

    /// <summary>
    /// Advances the current tutorial to the next state.
    /// </summary>
    public void AdvanceTutorialState()
    {
        // The outgoing state's arrows, highlights and forced board objects are removed first, even
        // when no tutorial turns out to be active.
        Func_HideArrows();
        ResetForceObjects();

        // The jump target is cleared before PassCurrentState runs the exit calls, so only a
        // Func_JumpIfGateIsActive call made during this advance can redirect it; a jump set
        // earlier, such as from an entry call, is discarded here.
        OverwriteNextState = null;

        GameStateData gameState = Singleton<PlayerInfoScript>.Instance.StateData;

        waitFrameCount++;
        if (gameState.ActiveTutorialState == null)
        {
            return;
        }

        // If name entry hid the background elements, the next advance shows them again and clears
        // the flag.
        if (this.name_entry_hide_backstage)
        {
            name_entry_hide_backstage = false;
            this.ShowNameEntryBackgroundElements(true);
        }

        // A state already passed through PassCurrentState or PassIfOnState is not passed again, so
        // its exit calls run once.
        if (!gameState.ActiveTutorialState.Passed)
        {
            PassCurrentState();
        }
        gameState.ActiveTutorialState.Completed = true;

        TutorialDataManager.TutorialBlock block = TutorialDataManager.Instance.GetBlock(gameState.ActiveTutorialState.Block);
        // Only an EndState closes the block and saves; from then on IsBlockComplete and
        // IsTutorialComplete report every state of the block as done.
        if (gameState.ActiveTutorialState.EndState)
        {
            block.Completed = true;
            Singleton<PlayerInfoScript>.Instance.SaveWPForTutorialBlockComplete(TutorialBlockCompleteSaveCallBack);
        }

        // The candidate is simply the next index in the data, whatever block it belongs to.
        TutorialState nextState = TutorialDataManager.Instance.GetData(gameState.ActiveTutorialState.Index + 1);

        if (OverwriteNextState != null) //can be set by Func_JumpIfGateIsActive
        {
            nextState = OverwriteNextState;
            OverwriteNextState = null;
        }

        if (nextState != null)
        {
            // ContinueThrough decides whether the tutorial goes on: True keeps the next state even
            // across a block boundary, False always stops, and Default continues only while the
            // next state is in the same block. Example: leaving the last state of block A under
            // Default, when index+1 belongs to block B, ends the tutorial instead of entering B. A
            // jump target set by Func_JumpIfGateIsActive goes through the same filter.
            switch (gameState.ActiveTutorialState.ContinueThrough)
            {
                case TutorialState.ContinueThroughType.True:
                    break;
                case TutorialState.ContinueThroughType.False:
                    nextState = null;
                    break;
                case TutorialState.ContinueThroughType.Default:
                    if (nextState.Block != block.ID)
                    {
                        nextState = null;
                    }
                    break;
            }
        }

        // Completed was set just above, so every advance sends a flow event with the state's index
        // counted from the first tutorial state.
        if (gameState.ActiveTutorialState.Completed)
        {
            int _index = GetTutorialIndex(gameState.ActiveTutorialState);
            TrackFteFlow(_index, gameState.ActiveTutorialState);
        }

        // Entering null clears the active state, which is how a block end or a False
        // ContinueThrough ends the tutorial.
        EnterTutorialState(nextState);
    }


    /// <summary>
    /// Gets the index of the given state relative to the first tutorial state.
    /// </summary>
    /// <param name="_ts">_ts.</param>
    private int GetTutorialIndex(TutorialState _ts)
    {
        // Example: if MiscParams.TutorialFirstID resolves to index 40 and _ts is at index 45, the
        // result is 5; if that ID is not found, the raw index 45 is returned. A null state gives
        // -1.
        if (_ts == null)
        {
            return -1;
        }
        TutorialState firstID = TutorialDataManager.Instance.GetData(MiscParams.TutorialFirstID, true);
        if (firstID != null)
        {
            return _ts.Index - firstID.Index;
        }
        else
        {
            return _ts.Index;
        }
    }

    public void TriggerTutorialSkipEvent()
    {
        // Reports the skip from the active state, then scans the database list from position
        // _index for the first FTUE end state and reports it as reached through TrackFteFlow,
        // which also resets the session counter. Setting i to Count ends the loop after that first
        // match. Nothing happens when no tutorial is active.
        TutorialState _currentTS = GetActiveState();
        if (_currentTS != null)
        {
            int _index = GetTutorialIndex(_currentTS);
            WPAnalyticsManager.Instance.TrackFteSkip(_index, _currentTS.ID);

            List<TutorialState> _ls = TutorialDataManager.Instance.GetDatabase();
            for (int i = _index; i < _ls.Count; i++)
            {
                if (_ls[i] != null && _ls[i].FTUE_EndState)
                {
                    TutorialState _lastState = _ls[i];
                    TrackFteFlow(i, _lastState);
                    i = _ls.Count;						
                }
            }
        }
    }

    /// <summary>
    /// Tracks the FTE flow & session progress.
    /// </summary>
    /// <param name="_index">_index.</param>
    /// <param name="_ts">_ts.</param>
    private void TrackFteFlow(int _index, TutorialState _ts)
    {
        // log FTUE session flow.
        WPAnalyticsManager.Instance.TrackFteFlow(_index, _ts.ID, _ts.FTUE_EndState, _ts.Block, _ts.BlockIndex);
        // Reaching an FTUE end state sets the tutorial session count in the saved player data to
        // 1, so counting starts again from this point.
        if (_ts.FTUE_EndState)
        {
            // track ftue completion from this point.
            Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SessionCountForTutorial = 1;
        }
    }

    /// <summary>
    /// Marks the current tutorial state as passed, but the system will not advance past this point until AdvanceTutorialState is called.
    /// </summary>
    public void PassCurrentState()
    {
        TutorialState state = GetActiveState();
        if (state == null)
        {
            return;
        }

        // The panel is told first, then the displayed state is cleared and Passed is set before
        // any exit call runs, so an exit call that checks IsStateActiveAndNotPassed already sees
        // this state as passed.
        TutPanel.PassCurrentState(state);
        mDisplayedState = null;
        state.Passed = true;

        // Exit calls run in data order through Unity's SendMessage on this GameObject, which
        // reaches private and public "Func_" methods alike and by default logs an error when no
        // component has a method of that name. Example: "HideArrows" parses to func "HideArrows"
        // with a null param and calls Func_HideArrows.
        for (int i = 0; i < state.ExitFunctionCalls.Count; ++i)
        {
            string func = null;
            string param = null;

            ParseFunctionCall(state.ExitFunctionCalls[i], out func, out param);
            SendMessage("Func_" + func, param);
        }

        OnExitTutorialState(state.ID);
    }

    public void PassIfOnState(string stateId)
    {
        // Passing only when the named state is active means an event meant for another state is
        // ignored; AdvanceIfOnState below follows the same rule.
        if (IsStateActive(stateId))
        {
            PassCurrentState();
        }
    }

    public void AdvanceIfOnState(string stateId)
    {
        if (IsStateActive(stateId))
        {
            AdvanceTutorialState();
        }
    }

    public void AdvanceIfNextStateIs(string stateId)
    {
        TutorialState state = GetActiveState();
        if (state == null)
        {
            return;
        }

        // Compares against the state at the next index, not against where AdvanceTutorialState
        // actually goes after a gate jump or the ContinueThrough rule.
        TutorialState nextState = TutorialDataManager.Instance.GetData(state.Index + 1);
        if (nextState.ID != stateId)
        {
            return;
        }

        AdvanceTutorialState();
    }

    /// <summary>
    /// Sets the active tutorial state to the state with the given stateId,
    /// first completing any tutorial steps that are between the current state and the new state,
    /// and passing the new state.
    /// </summary>
    /// <param name="stateId"></param>
    public void AdvanceToState(string stateId)
    {
        // Nothing happens when the target state was already passed or is itself active. Otherwise
        // any active state is passed, running its exit calls, an active end state also completes
        // its block, and the target is entered directly. The active state is marked Completed here
        // only when it is an EndState.
        TutorialState toState = TutorialDataManager.Instance.GetData(stateId, true);
        if (toState.Passed)
        {
            return;
        }

        TutorialState activeState = GetActiveState();

        if (activeState != null)
        {
            if (activeState.ID == stateId)
            {
                return;
            }

            if (!activeState.Passed)
            {
                PassCurrentState();
            }
            if (activeState.EndState)
            {
                CompleteActiveBlock();
            }
        }
        EnterTutorialState(toState);
    }

    public void CompleteActiveBlock()
    {
        // Needs an active state whose block is known; it marks the state and its whole block
        // complete and saves, but leaves the state active.
        TutorialState activeState = GetActiveState();
        TutorialDataManager.TutorialBlock block = TutorialDataManager.Instance.GetBlock(activeState.Block);

        activeState.Completed = true;
        block.Completed = true;
        Singleton<PlayerInfoScript>.Instance.SaveWPForTutorialBlockComplete(TutorialBlockCompleteSaveCallBack);
    }

    public void CompleteTutorial(string tutorialID)
    {
        // Marks a single state complete without touching its block or the active state; unknown
        // IDs are ignored.
        TutorialState state = TutorialDataManager.Instance.GetData(tutorialID, true);
        if (state != null)
        {
            state.Completed = true;
        }
    }

    /// <summary>
    /// Completes all preceding tutorials (in the same tutorial block) for which their conditions are met.
    /// </summary>
    /// <param name="tutorialID"></param>
    public void CompletePrevTutorialsInBlock(string tutorialID)
    {
        // Walks backward from the given state and marks each earlier state of the same block
        // complete, stopping at the first one that is in another block, already complete, or below
        // index 0. The given state itself is not marked. Example: with states 3 to 6 in one block
        // and 4 already complete, calling with 6 marks 5 and stops at 4, so 3 stays as it was.
        TutorialState state = TutorialDataManager.Instance.GetData(tutorialID, true);
        if (state != null)
        {
            int stateIndex = state.Index;

            while (true)
            {
                TutorialState prevstate = (stateIndex >= 1 ? TutorialDataManager.Instance.GetData(stateIndex - 1) : null);
                if (prevstate == null || prevstate.Block != state.Block || prevstate.Completed)
                {
                    break;
                }
                prevstate.Completed = true;
            
                --stateIndex;
            }
        }
    }

    /// <summary>
    /// Returns whether or not a tutorial is currently active.
    /// </summary>
    /// <returns></returns>
    public bool IsAnyTutorialActive()
    {
        return (GetActiveState() != null);
    }

    /// <summary>
    /// Determines if FTUE Last Block is Complete.
    /// </summary>
    /// <returns><c>true</c> if is ft ue complete; otherwise, <c>false</c>.</returns>
    public bool IsFTUEComplete()
    {
        TutorialDataManager.TutorialBlock block = null;

        // Any one of the configured last blocks being complete is enough; empty entries and
        // unknown block IDs are skipped, and a null list gives false.
        if (MiscParams.FtueLastBlocks != null)
        {
            for (int i = 0; i < MiscParams.FtueLastBlocks.Length; i++)
            {
                if (!string.IsNullOrEmpty(MiscParams.FtueLastBlocks[i]))
                {
                    block = TutorialDataManager.Instance.GetBlock(MiscParams.FtueLastBlocks[i]);
                    if (block != null && block.Completed)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Determines if the last tutorial quest has been cleared.
    /// </summary>
    /// <returns><c>true</c> if the quest has at least one star; <c>false</c> if not.</returns>
    public bool IsAllTutorialComplete()
    {
        // The star count starts at -1, and only a positive count written by GetQuestStarCount
        // counts as the quest being cleared.
        QuestData questOb = QuestDataManager.Instance.GetData(MiscParams.LastTutorialQuest, true);
        int out_value = -1;
        Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(0, questOb, out out_value);

        return (out_value > 0);
    }

    /// <summary>
    /// Returns true if the active state has the given stateId.
    /// </summary>
    /// <param name="stateId"></param>
    /// <returns></returns>
    public bool IsStateActive(string stateId)
    {
        TutorialState state = GetActiveState();
        return (state != null && state.ID == stateId);
    }

    /// <summary>
    /// Returns true if the given state matches the active state, and it has not been passed.
    /// </summary>
    /// <param name="stateId"></param>
    /// <returns></returns>
    public bool IsStateActiveAndNotPassed(string stateId)
    {
        TutorialState state = GetActiveState();
        return (state != null && !state.Passed && state.ID == stateId);
    }

    /// <summary>
    /// Returns true if the current tutorial block  is active.
    /// </summary>
    /// <param name="blockId"></param>
    /// <returns></returns>
    public bool IsBlockActive(string blockId)
    {
        // Reads the same stored value that GetActiveState returns.
        TutorialState activeState = Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState;
        return (activeState != null && activeState.Block == blockId);
    }

    /// <summary>
    /// Returns true if the given tutorial block is complete.
    /// </summary>
    /// <param name="blockId"></param>
    /// <returns></returns>
    public bool IsBlockComplete(string blockId)
    {
        // An unknown block counts as complete; StartTutorial relies on this for prerequisites, and
        // it also means no state of an unknown block can start.
        TutorialDataManager.TutorialBlock block = TutorialDataManager.Instance.GetBlock(blockId);
        return (block == null || block.Completed);
    }

    /// <summary>
    /// Returns true if the given tutorial is complete.
    /// </summary>
    /// <param name="tutorialID"></param>
    /// <returns></returns>
    public bool IsTutorialComplete(string tutorialID)
    {
        // A complete block makes all of its states count as complete even if their own flags were
        // never set; an unknown tutorial ID is never complete.
        TutorialState state = TutorialDataManager.Instance.GetData(tutorialID, true);
        if (state != null)
        {
            if (IsBlockComplete(state.Block))
            {
                return true;
            }
            return state.Completed;
        }
        return false;
    }

    /// <summary>
    /// Completes all tutorial blocks, and clears out any active tutorial.  Only valid in debug scene.
    /// </summary>
    public void DebugCompleteAllTutorials(bool ftueOnly = false)
    {
        // After the data manager marks tutorials complete, any active state is passed so its exit
        // calls still run, and the tutorial is then ended the same way StopTutorial ends it.
        TutorialDataManager.Instance.DebugCompleteAllTutorials(ftueOnly);
        if (Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState != null)
        {
            PassCurrentState();
        }
        Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState = null;
        InputLock.StopButtonLock();
        CancelTutorial();
    }

    /// <summary>
    /// Completes all states of the current tutorial block, and clears out any active tutorial.  Only valid in debug scene.
    /// </summary>
    public void DebugCompleteCurrentTutorialBlock()
    {
        // Uses the block recorded by EnterTutorialState rather than looking up the active state's
        // block; unlike the method above, this one also saves.
        TutorialDataManager.TutorialBlock block = Singleton<PlayerInfoScript>.Instance.StateData.currentTutorialBlock;
        if (block != null)
        {
            block.Completed = true;
        }
        if (Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState != null)
        {
            PassCurrentState();
        }
        Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState = null;
        InputLock.StopButtonLock();
        CancelTutorial();
        Singleton<PlayerInfoScript>.Instance.SaveWPForTutorialBlockComplete(TutorialBlockCompleteSaveCallBack);
    }

    //------------------------------------------------------------- Private/Protected Methods -------------------------------------------------------------//

    #region Private and protected methods

    private void CancelTutorial()
    {
        // SetHandVisible does nothing when no tutorial is active.
        SetHandVisible(false);

        // 튜토리얼 종료 시, 설정되었던 보드 강제설정 초기화
        if (PZGameBoard.Instance != null)
        {
            PZGameBoard.Instance.ClearGemSpawnQueue();
            PZGameBoard.Instance.ClearForcePickedGridCells();
            PZGameBoard.Instance.ClearForcedGemsAfterMoveList();
        }
    }

    /// <summary>
    /// Gets a reference to the currently displayed tutorial state.
    /// </summary>
    /// <returns></returns>
    public static TutorialState GetActiveState()
    {
        // Static, so other code can read the active state without going through the singleton
        // instance.
        return Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState;
    }

    /// <summary>
    /// Returns true if the tutorial should be skipped.  Reads the static function calls from
    /// tutorial data.
    /// </summary>
    private bool ShouldSkip(TutorialState _ts)
    {
        // Each entry in ShouldSkipFunctionCalls is found by reflection with default binding, which
        // finds only public methods, and is invoked with a null target, so the method has to be a
        // public static bool taking one string. The first call returning true skips the state;
        // names that do not resolve are ignored, and an empty list never skips. Example:
        // "ScreenFadeWait()" parses to func "ScreenFadeWait" and param "", and invokes
        // Func_ScreenFadeWait("").
        MethodInfo info = null;

        for (int i = 0; i < _ts.ShouldSkipFunctionCalls.Count; ++i)
        {
            string func = null;
            string param = null;

            ParseFunctionCall(_ts.ShouldSkipFunctionCalls[i], out func, out param);

            info = typeof(TutorialController).GetMethod("Func_" + func);
            if (info != null)
            {
                object[] parameters = new object[1];
                parameters[0] = param;

                bool bResult = (bool)info.Invoke(null, parameters);
                if (bResult == true)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether or not the given tutorial should start.  Reads the static function calls from
    /// tutorial data.
    /// </summary>
    private bool ShouldStart(TutorialState _ts)
    {
        // Uses the same lookup as ShouldSkip, but every call must return true: the first false
        // result, or the first name that does not resolve to a public method, keeps the state from
        // starting. An empty list allows the start.
        MethodInfo info = null;

        for (int i = 0; i < _ts.ShouldStartFunctionCalls.Count; ++i)
        {
            string func = null;
            string param = null;

            ParseFunctionCall(_ts.ShouldStartFunctionCalls[i], out func, out param);

            info = typeof(TutorialController).GetMethod("Func_" + func);
            if (info != null)
            {
                object[] parameters = new object[1];
                parameters[0] = param;

                bool bResult = (bool)info.Invoke(null, parameters);
                if (bResult == false)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    private void OnTutorialStateEntryFunctions(TutorialState _ts)
    {
        // Entry calls go through SendMessage in data order, like exit calls. An entry call can
        // itself pass or advance the tutorial, which is why the PreActive branch of SetState
        // checks the phase again right after this runs.
        for (int i = 0; i < _ts.EntryFunctionCalls.Count; ++i)
        {
            string func = null;
            string param = null;

            ParseFunctionCall(_ts.EntryFunctionCalls[i], out func, out param);
            SendMessage("Func_" + func, param);
        }
    }

    /// <summary>
    /// Transitions happen at once and may chain recursively within one call, for example Awake to
    /// StartWait to StartDelay to PreActive to Active when nothing has to wait. Asking for the
    /// phase the state already has returns at once, so repeated calls do not re-run a phase's entry
    /// work.
    /// </summary>
    private void SetState(TutorialState _ts, TutorialPhase _state)
    {
        if (_ts == null)
        {
            return;
        }

        if (_ts.State == _state)
        {
            return;
        }

        _ts.State = _state;
        switch (_ts.State)
        {
            case TutorialPhase.Awake:
                // Input stays locked while the state prepares; the Active and Done branches unlock
                // it again.
                if (!InputLock.IsLocked(false))
                {
                    InputLock.Lock();
                }

                // The flag is read only by the StartWait branch below, which locks input again if
                // the start conditions hold at the moment StartWait is entered.
                if (!ShouldStart(_ts))
                {
                    _ts.bNeedInputLockWhenTutorialStarted = true;
                }

                TutorialStepAwakeProcess(_ts);
                break;
            case TutorialPhase.StartWait:
                // On entry to StartWait the state moves on at once only when it needs no target
                // and its start conditions already hold; otherwise ProcessState keeps polling
                // targets and conditions every frame.
                if ((_ts.IsTargetRequired() == false)
                    && ShouldStart(_ts))
                {
                    if (_ts.bNeedInputLockWhenTutorialStarted)
                    {
                        InputLock.Lock();
                    }

                    // The skip check comes after the start conditions, so a skipped state still
                    // waits for ShouldStart before it goes to Done and advances.
                    if (!ShouldSkip(_ts))
                    {
                        SetState(_ts, TutorialPhase.StartDelay);
                    }
                    else
                    {
                        SetState(_ts, TutorialPhase.Done);
                    }
                }
                break;
            case TutorialPhase.StartDelay:
                // A delay of zero or less goes straight to PreActive; otherwise the timer restarts
                // from zero for ProcessState to count up.
                if (_ts.StartDelay <= 0.0f)
                {
                    SetState(_ts, TutorialPhase.PreActive);
                }
                else
                {
                    mStartDelayTimer = 0.0f;
                }
                break;
            
            case TutorialPhase.PreActive:
                // A state that advances immediately goes to Done here without running its entry
                // calls in this branch.
                if (_ts.ShouldAdvanceImmediately())
                {
                    SetState(_ts, TutorialPhase.Done);
                }
                else
                {
                    OnTutorialStateEntryFunctions(_ts);
                    if (_ts.State == TutorialPhase.Done)
                    {
                        // no need ot wait for or verify condition, it has lead to PassCurrentState and AdvanceTutorialState
                        return;
                    }
                    else if (_ts.IsTargetReady())
                    {// move to active
                        // Finger hands, dialog arrows and highlights are attached in that order
                        // before the state is displayed, on this path where the target is already
                        // ready when PreActive is entered.
                        AttachTutorialObjects(_ts);
                        AttachArrowObjects(_ts);
                        AttachHighlightObjects(_ts);
                        SetState(_ts, TutorialPhase.Active);                        
                    }
                }
                break;
            case TutorialPhase.Active:
                // Reaching Active releases the preparation lock and hands the state to the panel
                // for display.
                InputLock.Unlock();
                DisplayState(_ts);
                break;
            case TutorialPhase.Done:
                // Done always advances, so anything that sets the active state to Done moves the
                // tutorial on within that call.
                InputLock.Unlock();
                AdvanceTutorialState();
                break;
        }
    }

    // Awake phase: runs the entry logic, then moves to start wait or straight to done.
    private void TutorialStepAwakeProcess(TutorialState _ts)
    {
        // Until the panel is ready the state stays in Awake, and ProcessState calls this again
        // every frame.
        if (!TutPanel.IsReady)
        {
            return;
        }
        // The target requirement is computed once here and stored on the state.
        _ts.TargetRequired = _ts.IsTargetRequired();

        // The per-state scripted setup in OnEnterTutorialState runs once the panel is ready and
        // before the skip checks.
        OnEnterTutorialState(_ts.ID);

        bool shouldSkip = ShouldSkip(_ts);
        // A skipped state, or one that advances immediately and has no start conditions, still
        // runs its entry calls and then goes straight to Done, which advances the tutorial within
        // this call.
        if (shouldSkip
            || (_ts.ShouldAdvanceImmediately() && _ts.ShouldStartFunctionCalls.Count == 0))
        {
            OnTutorialStateEntryFunctions(_ts);
            SetState(_ts, TutorialPhase.Done);
        }
        else
        {// move to start wait
            SetState(_ts, TutorialPhase.StartWait);
        }
    }

    /// <summary>
    /// Processes the given tutorial state.  This is a state machine.
    /// </summary>
    /// <param name="_ts"></param>
    private void ProcessState(TutorialState _ts)
    {
        // Called every frame from Update with the active state. Awake retries the panel-readiness
        // step, StartWait waits for targets and start conditions, StartDelay counts time,
        // PreActive waits for the target, and Active and Done do nothing here.
        if (_ts == null)
        {
            return;
        }

        switch (_ts.State)
        {
            case TutorialPhase.Awake:
                TutorialStepAwakeProcess(_ts);
                break;
            case TutorialPhase.StartWait:
                // In the waiting phases input is locked again if something unlocked it, unless a
                // narrative is playing.
                UpdataInputLockState();

                if (_ts.IsTargetRequired())
                {
                    GameObject[] objs = GetTargetObject(_ts);
                    // A target counts as ready once at least TargetCount objects are found.
                    // Example: with two target entries and only one object found, the state keeps
                    // waiting and tries again next frame.
                    if (objs != null && objs.Length >= _ts.TargetCount)
                    {
                        _ts.TargetReady = true;
                    }

                    if (!_ts.IsTargetReady())
                    {
                        // continue waiting until we have our target
                        break;
                    }
                }

                if (ShouldStart(_ts))
                {
                    if (!ShouldSkip(_ts))
                    {
                        SetState(_ts, TutorialPhase.StartDelay);
                    }
                    else
                    {
                        SetState(_ts, TutorialPhase.Done);
                    }
                }
                break;
            case TutorialPhase.StartDelay:
                UpdataInputLockState();
                // Uses the game's GUI delta when a PZGame exists and Unity's frame delta
                // otherwise. Example: a StartDelay of 0.5 at a steady 60 frames per second of
                // Unity time passes after about 30 frames.
                mStartDelayTimer += (PZGame.Instance != null ? PZGame.guiDelta : Time.deltaTime);
                if (mStartDelayTimer >= _ts.StartDelay)
                {
                    SetState(_ts, TutorialPhase.PreActive);
                }
                break;
            case TutorialPhase.PreActive:
                // From here the state moves to Active only once its target is ready.
                if (_ts.IsTargetReady())
                {
                    SetState(_ts, TutorialPhase.Active);
                }
                break;
            case TutorialPhase.Active:
                break;
        }
    }

    private void UpdataInputLockState()
    {
        // Locks only when input is unlocked, a NarrativeController exists and no narrative is
        // playing, so the lock stays off during a narrative; without a NarrativeController nothing
        // is locked.
        if (!InputLock.IsLocked(false)
            && Singleton<NarrativeController>.HasInstance
            && !Singleton<NarrativeController>.Instance.IsNarrativeActive())
        {
            InputLock.Lock();
        }
    }

    /// <summary>
    /// Updates the tutorial.
    /// </summary>
    private void Update()
    {
        // Unity calls Update every frame; with no active tutorial ProcessState returns at once.
        TutorialState ts = GetActiveState();
        ProcessState(ts);
    }

    /// <summary>
    /// Displays the given tutorial state.
    /// </summary>
    /// <param name="stateToDisplay"></param>
    private void DisplayState(TutorialState stateToDisplay)
    {
        // mDisplayedState is static, so the displayed state is visible to code outside this
        // instance.
        mDisplayedState = stateToDisplay;
        TutPanel.DisplayState(stateToDisplay);
    }

    /// <summary>
    /// Checks to see if a player name is valid. Must not be empty and name's characters
    /// are within the accepted list of characters.
    /// </summary>
    /// <returns>True if valid; false elsewise.</returns>
    bool IsValidPlayerName(string name)
    {
        // Rejects null, empty, and any name containing a character whose code is above 255; every
        // other character, including spaces, is accepted.
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        for (int i = 0; i < name.Length; i++)
        {
            if (name[i] > 255)
            {
                return false;
            }
        }

        return true;
    }

    IEnumerator ShowMessageCoroutine(string title, string message)
    {
        // The popup's close callback clears the local flag, and the loop waits a frame at a time
        // until then, so a caller that yields on this coroutine resumes only after the message is
        // dismissed.
        bool popupOpen = true;
        Singleton<SimplePopupController>.Instance.ShowMessage(title, message,
            () => { popupOpen = false; },
            SimplePopupController.PopupPriority.Normal, false);

        while (popupOpen)
        {
            yield return null;
        }
    }

    private void UnlockButtonInput()
    {
        InputLock.StopButtonLock();
    }

    /// <summary>
    /// Called when entering a tutorial state.  Custom tutorial code should be placed here.
    /// </summary>
    /// <param name="tutorialID"></param>
    private void OnEnterTutorialState(string tutorialID)
    {
        OnEnterTutorialStateV2(tutorialID);
    }

    private void OnEnterTutorialStateV1(string tutorialID)
    {
        switch (tutorialID)
        {
            case "Fight1_LoadBattleScene":
                LORNETIASingleton<SceneFlowManager>.Instance.LoadBattleScene(false, false);
                break;
            case "Fight1_SetupBoard":
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.User, true);
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.Opponent, true);
                //Spawn Queue
                GemType[] spawnOrder = new GemType[] {
                    GemType.Blue, GemType.Yellow, GemType.Purple, GemType.Red, GemType.Black, GemType.Green, GemType.Yellow, GemType.Red, GemType.Blue, GemType.Yellow,
                    GemType.Blue, GemType.Red, GemType.Purple, GemType.Black, GemType.Yellow, GemType.Green, GemType.Purple, GemType.Purple, GemType.Black, GemType.Blue,
                    GemType.Red, GemType.Purple, GemType.Red, GemType.Black, GemType.Yellow, GemType.Red, GemType.Yellow, GemType.Purple, GemType.Green, GemType.Green,
                    GemType.Red, GemType.Yellow, GemType.Green, GemType.Black, GemType.Green, GemType.Purple, GemType.Blue, GemType.Green, GemType.Red, GemType.Black,
                    GemType.Black, GemType.Purple, GemType.Green, GemType.Green, GemType.Purple, GemType.Red, GemType.Black, GemType.Yellow, GemType.Yellow, GemType.Black,
                    GemType.Black, GemType.Red, GemType.Blue, GemType.Red, GemType.Green, GemType.Purple, GemType.Purple, GemType.Blue, GemType.Purple, GemType.Red,
                    GemType.Green, GemType.Yellow, GemType.Black, GemType.Black, GemType.Black, GemType.Green, GemType.Red, GemType.Red, GemType.Yellow, GemType.Green,
                    GemType.Red, GemType.Red, GemType.Blue, GemType.Red, GemType.Blue, GemType.Red, GemType.Blue, GemType.Red, GemType.Purple, GemType.Yellow,
                    GemType.Green, GemType.Blue, GemType.Blue, GemType.Blue, GemType.Blue, GemType.Blue, GemType.Blue, GemType.Purple, GemType.Purple, GemType.Purple,
                    GemType.Green, GemType.Blue, GemType.Green, GemType.Black, GemType.Blue, GemType.Black, GemType.Purple, GemType.Blue, GemType.Black, GemType.Purple,
                    GemType.Green, GemType.Black, GemType.Green, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Purple, GemType.Red, GemType.Purple, GemType.Green,
                    GemType.Blue, GemType.Black, GemType.Blue, GemType.Blue, GemType.Yellow, GemType.Green, GemType.Yellow, GemType.Blue, GemType.Black, GemType.Green,
                    GemType.Purple, GemType.Yellow, GemType.Blue, GemType.Purple, GemType.Black, GemType.Purple, GemType.Yellow, GemType.Black, GemType.Blue, GemType.Red,
                    GemType.Yellow, GemType.Red, GemType.Blue, GemType.Yellow, GemType.Blue, GemType.Red, GemType.Black, GemType.Black, GemType.Black, GemType.Green,
                    GemType.Green, GemType.Green, GemType.Red, GemType.Green, GemType.Yellow, GemType.Purple, GemType.Purple, GemType.Purple, GemType.Green, GemType.Purple,
                    GemType.Yellow, GemType.Purple, GemType.Purple, GemType.Purple, GemType.Green, GemType.Green, GemType.Green, GemType.Purple, GemType.Yellow, GemType.Green,
                    GemType.Black, GemType.Black, GemType.Black, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Black, GemType.Black, GemType.Black, GemType.Yellow,
                    GemType.Yellow, GemType.Yellow, GemType.Red, GemType.Black, GemType.Purple, GemType.Yellow, GemType.Green, GemType.Green, GemType.Black, GemType.Red,
                    GemType.Purple, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow, GemType.Yellow
                };
                foreach (GemType whatGem in spawnOrder)
                {
                    PZGameBoard.Instance.QueueSpawnedGemType(whatGem);
                }

                //Force moves
                int[] forcedAIIntegerPairs = new int[] {
                    3, 2, 2, 2,
                    2, 0, 2, 1,
                    4, 3, 4, 2,
                    1, 3, 2, 3,
                    6, 2, 5, 2,
                    4, 2, 4, 3,
                    4, 2, 4, 1,
                    3, 4, 4, 4,
                    4, 4, 5, 4,

                };
                int pairCount = forcedAIIntegerPairs.Length / 4;
                for (int i = 0; i < pairCount; i++)
                {
                    Singleton<WPGame>.Instance.QueueForcedAIMove(
                            forcedAIIntegerPairs[i * 4],
                            forcedAIIntegerPairs[i * 4 + 1],
                            forcedAIIntegerPairs[i * 4 + 2],
                            forcedAIIntegerPairs[i * 4 + 3]);
                }

                int[] forcedGridCellPicks = new int[] {
                    4, 3,
                    4, 6,
                    0, 0,
                    6, 6,
                    1, 2,
                    6, 2
                };
                pairCount = forcedGridCellPicks.Length / 2;
                for (int i = 0; i < pairCount; i++)
                {
                    PZGameBoard.Instance.QueueForcePickGridCell(
                        forcedGridCellPicks[i * 2],
                        forcedGridCellPicks[i * 2 + 1]);
                }
                break;
            case "Fight1_PlayMove3":
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.Opponent, false);
                GemType revealGemType = PZGame.GetRandomGemType(new GemType[] { GemType.Loot, GemType.Rainbow });
                PZGameBoard.Instance.ForceSpawnGemType(revealGemType, IsOpponentPinned, 1, 0);
                break;
            case "Fight1_UseAbility1":
                break;
            case "Fight1_UseAbility2":
                break;
            case "Fight2_SetupBoard":
                // set forced gems and positions
                //leave ability bars normally filled
                Singleton<BattleHUDControllerATL>.Instance.abilityFillAmountScale = 2.0f;
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.User, true);

                List<AbilityState> ftueAbilities = new List<AbilityState>();
                AbilityState chosenAbility = ftueAbilities.Count > 0 ? ftueAbilities[LORNETIARandom.GetRandomIndex(ftueAbilities.Count)] : null;
                GemType fc = chosenAbility != null ? (GemType)chosenAbility.Item.Form.CType : GemType.None;
                PZGameBoard.Instance.forcePotentialMatchGemType = fc;   

                Fight2GemType = fc;
                Fight2Ability = chosenAbility;
                Fight2AbilityName = (Fight2Ability != null && Fight2Ability.Item != null && Fight2Ability.Item.Form != null && Fight2Ability.Item.Form.Name != null) ?
                    Fight2Ability.Item.Form.Name : string.Empty;
                Fight2NonFinisherAbilities = ftueAbilities;
                break;
            case "Fight2_AbilityDone":
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.Opponent, false);
                GemType revealGemType2 = PZGame.GetRandomGemType(new GemType[] { GemType.Loot, GemType.Rainbow });
                PZGameBoard.Instance.ForceSpawnGemType(revealGemType2, IsOpponentPinned, 1, 0);
                break;
            case "Fight3_Init":
                break;
            case "Fight3_SetupBoard":
                Singleton<BattleHUDControllerATL>.Instance.abilityFillAmountScale = 2.0f;
                foreach (PlayerState player in Singleton<WPGame>.Instance.OpponentPlayers)
                {
                    player.cantLose = true;
                }
                foreach (PlayerState player in Singleton<WPGame>.Instance.UserPlayers)
                {
                    player.cantLose = true;
                }
                break;
            case "Fight3_Tagged1":
                break;
            case "Fight3_UseFinisher1":
                PZGameBoard.Instance.ForceSpawnGemType(GemType.None, null, null, -1);
                break;
            case "Fight3_ExplainPartnerSave":
                break;
            case "Fight3_Tagged2":
                break;
            case "Fight4_SetupBoard":
                //leave ability bars normally filled
                Singleton<BattleHUDControllerATL>.Instance.abilityFillAmountScale = 2.0f;
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.Opponent, true);
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.User, true);
                break;
            case "Fight4_ExplainPinMeter":
                break;
            case "Fight4_OpponentsTurn":
                GemType revealGemType3 = PZGame.GetRandomGemType(new GemType[] { GemType.Loot, GemType.Rainbow });
                PZGameBoard.Instance.ForceSpawnGemType(revealGemType3, IsOpponentPinned, 0, 1);
                break;
            case "Fight4_PlayerPinned":
                PZGameBoard.Instance.ForceBreakPin();
                break;
            case "Fight4_PlayerKickout":
                break;
            case "Fight4_UseFinisher":
                PZGameBoard.Instance.ForceSpawnGemType(GemType.None, null, null, -1);
                break;
        }
    }

    private void OnEnterTutorialStateV2(string tutorialID)
    {
        // Scripted setup keyed by state ID; states not listed here need no setup on entry.
        switch (tutorialID)
        {
            case "Fight1_v2_LoadBattleScene":
                // Battle-tracking analytics parameters are set before the battle scene load is
                // requested.
                WPAnalyticsManager.Instance.SetParametersForBattleDataTrack();
                LORNETIASingleton<SceneFlowManager>.Instance.LoadBattleScene(false, false);
                break;
            case "Fight1_v2_SetupBoard":
                // The user gets the cannot-lose flag for this fight, and the board receives a
                // fixed gem spawn queue, a fixed list of forced cell picks and a fixed list of
                // forced AI moves, each queued in array order.
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.User, true);
                //Spawn Queue
                GemType[] gemSpawnQueue = new GemType[]
                {
                    GemType.Green, GemType.Yellow, GemType.Blue, GemType.Yellow, GemType.Red, GemType.Yellow, GemType.Purple, GemType.Blue, GemType.Blue, GemType.Red,
                    GemType.Purple, GemType.Green, GemType.Red, GemType.Yellow, GemType.Green, GemType.Purple, GemType.Purple, GemType.Yellow, GemType.Green, GemType.Yellow,
                    GemType.Blue, GemType.Red, GemType.Red, GemType.Green, GemType.Blue, GemType.Green, GemType.Blue, GemType.Red, GemType.Red, GemType.Green,
                    GemType.Purple, GemType.Blue, GemType.Yellow, GemType.Green, GemType.Blue, GemType.Purple, GemType.Yellow, GemType.Purple, GemType.Blue, GemType.Yellow,
                    GemType.Yellow, GemType.Red, GemType.Red, GemType.Red, GemType.Red, GemType.Red, GemType.Red, GemType.Yellow, GemType.Red,
                };
                foreach (GemType whatGem in gemSpawnQueue)
                {
                    PZGameBoard.Instance.QueueSpawnedGemType(whatGem);
                }

                int[] forcedGridCellPicks = new int[] {
                    1, 0,                    3, 0,                    2, 3,                    3, 1
                };
                // Cell picks are read two numbers at a time, so 8 numbers give 4 picks.
                int pairCount = forcedGridCellPicks.Length / 2;
                for (int i = 0; i < pairCount; i++)
                {
                    PZGameBoard.Instance.QueueForcePickGridCell(
                        forcedGridCellPicks[i * 2],
                        forcedGridCellPicks[i * 2 + 1]);
                }

                //Force moves
                int[] forcedMoves = new int[]
                {
                    4, 0, 5, 0,
                    2, 1, 2, 0,
                    -1, 0, 0, 0,
                    3, 3, 3, 4,
                };
                // Moves are read four numbers at a time in the order noted inside the loop, so 16
                // numbers give 4 moves; the integer division drops any trailing numbers short of a
                // full group.
                pairCount = forcedMoves.Length / 4;
                for (int i = 0; i < pairCount; i++)
                {
                    // <fromX, fromY, toX, toY>
                    Singleton<WPGame>.Instance.QueueForcedAIMove(
                            forcedMoves[i * 4],
                            forcedMoves[i * 4 + 1],
                            forcedMoves[i * 4 + 2],
                            forcedMoves[i * 4 + 3]);
                }
                break;
            case "Fight1_v2_ExplainOpponentAbility":
                // The opponent's cannot-lose flag is cleared when this state is entered.
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.Opponent, false);
                break;
            case "Fight1_v2_ExplainAbilityEffect":
                break;
            case "Fight1_v2_ExplainAbility":
                break;
            case "Fight2_v2_SetupBoard":
                // The second fight sets the user's cannot-lose flag and a fixed gem spawn queue,
                // with no forced picks or moves.
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.User, true);
                //Spawn Queue
                GemType[] gemSpawn2Queue = new GemType[]
                {
GemType.Red,GemType.Yellow,GemType.Blue,GemType.Loot,GemType.Yellow,GemType.Green,GemType.Purple,GemType.Loot,GemType.Black,GemType.Blue,
GemType.Yellow,GemType.Red,GemType.Green,GemType.Black,GemType.Loot,GemType.Blue,GemType.Green,GemType.Loot,GemType.Black,GemType.Red,
GemType.Purple,GemType.Yellow,GemType.Yellow,GemType.Blue,GemType.Black,GemType.Purple,GemType.Loot,GemType.Yellow,GemType.Loot,GemType.Green,
GemType.Blue,GemType.Green,GemType.Yellow,GemType.Green,GemType.Black,GemType.Red,GemType.Loot,GemType.Loot,GemType.Yellow,GemType.Black,
GemType.Green,GemType.Purple,GemType.Yellow,GemType.Black,GemType.Black,GemType.Purple,GemType.Green,GemType.Loot,GemType.Black,GemType.Green,
GemType.Green,GemType.Purple,GemType.Purple,GemType.Purple,GemType.Yellow,GemType.Purple,GemType.Yellow
                };
                foreach (GemType whatGem in gemSpawn2Queue)
                {
                    PZGameBoard.Instance.QueueSpawnedGemType(whatGem);
                }
                break;
            case "Fight3_v2_SetupBoard":
                Singleton<WPGame>.Instance.SetFTUECantLoseFlag(PlayerType.User, true);
                break;
            case "Fight2_v2_Win":
                // consume the battle scene pack if a pack was missed during FTUE; don't need to gain charges or hints, so skip
                Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.ConsumeCurrencyFromInventoryLocal(MiscParams.TutorialConsumable, 1, WPAnalyticsTransaction.IGNORE);
                break;
            case "Meta2_v2_Outro":
                // The first FTUE wrestler is found in the owned list, its current HP is set to its
                // HP value, and it becomes the current wrestler and team slot 0. The second FTUE
                // wrestler is created with a 0 argument and added to the owned list when missing,
                // then placed in team slot 1.
                WPResourceData resourceData = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
                List<WrestlerItem> wrestlerList = resourceData.Wrestlers;
                WrestlerItem ftueWrestler = wrestlerList.Find(m => m.Form.ID == MiscParams.FtueCharacter1);
                int wHP = ftueWrestler.HP;
                ftueWrestler.SetCurrentHP(wHP);
                resourceData.SetCurrentWrestler(ftueWrestler, 0);
                Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers[0] = ftueWrestler;
                ftueWrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(MiscParams.FtueCharacter2);
                if (ftueWrestler == null)
                {
                    ftueWrestler = new WrestlerItem(MiscParams.FtueCharacter2, 0);
                    Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Add(ftueWrestler);
                }
                Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers[1] = ftueWrestler;
                break;
            case "Meta3_v2_ShowBottomMenu":
                WPResourceData resourceData2 = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
                // Makes the second FTUE wrestler the current wrestler and puts it in team slot 0.
                WrestlerItem secondWrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(MiscParams.FtueCharacter2);
                resourceData2.SetCurrentWrestler(secondWrestler, 0);
                Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers[0] = secondWrestler;
                break;
        }
    }

    private bool IsAbilityCharged(object param)
    {
        // Used as a predicate passed to ForceSpawnGemType; true only for an AbilityState with an
        // item whose filled cost, truncated to int, reaches its link-based cost. Example:
        // CostFilled 7.9 against a cost of 8 gives false.
        AbilityState ability = param as AbilityState;
        return ((ability != null) && (ability.Item != null) && (((int)ability.CostFilled >= ability.GetLinkBasedCost())));
    }

    private bool IsOpponentPinned(object param)
    {
        // The object must be a boxed int, because the cast unboxes it; that value is passed to the
        // pin meter check.
        int gemType = (int)param;
        return PinMeter.Instance.IsPlayerPinned(gemType);
    }

    /// <summary>
    /// Called when exiting a tutorial state.  Custom tutorial code should be placed here.
    /// </summary>
    /// <param name="tutorialID"></param>
    private void OnExitTutorialState(string tutorialID)
    {

    }

    /// <summary>
    /// Parses a function call string.
    /// </summary>
    /// <param name="call"></param>
    /// <param name="func"></param>
    /// <param name="param"></param>
    public void ParseFunctionCall(string call, out string func, out string param)
    {
        // Splits "Name(args)" at the first '(' and the last ')'. Example: "CheckCondition( a, b )"
        // gives func "CheckCondition" and param "a, b"; "HideArrows" gives func "HideArrows" and
        // param null; "Foo(" gives func "Foo" and param null because there is no closing
        // parenthesis. The name is trimmed only when a '(' exists.
        int firstPar = call.IndexOf("(");
        int lastPar = call.LastIndexOf(")");

        if (firstPar >= 0)
        {
            func = call.Substring(0, firstPar).Trim();
        }
        else
        {
            func = call;
        }

        if ((firstPar >= 0) && (lastPar >= 0) && (lastPar > firstPar))
        {
            param = call.Substring(firstPar + 1, lastPar - firstPar - 1).Trim();
        }
        else
        {
            param = null;
        }
    }

    /// <summary>
    /// Returns true if the full screen collider barrier is active.
    /// </summary>
    /// <returns></returns>
    public bool IsFullScreenColliderActive()
    {
        // With no tutorial active this answers false without asking the panel.
        if (!IsAnyTutorialActive())
        {
            return false;
        }

        return TutPanel.IsFullScreenColliderActive();
    }

    /// <summary>
    /// 틀 튜토리얼 중 figer sign을 보여주는 함수;
    /// </summary>
    /// <param name="tutorialGridCells"></param>
    public void ShowChevron(List<PZGameGridCell> tutorialGridCells, bool onlyallowTappingOnFirstGridCell = true)
    {
        TutPanel.ShowChevron(tutorialGridCells, onlyallowTappingOnFirstGridCell);
    }

    /// <summary>
    /// 틀 튜토리얼 중 figer sign을 보여주는 함수;
    /// </summary>
    /// <param name="goTargets"></param>
    public void ShowChevron(List<GameObject> goTargets, bool move_1_way)
    {
        TutPanel.ShowChevron(goTargets, move_1_way);
    }

    /// <summary>
    /// Sets the visibility of the chevron object.
    /// </summary>
    /// <param name="b"></param>
    public void SetHandVisible(bool b)
    {
        // Ignored when no tutorial is active.
        if (!IsAnyTutorialActive())
        {
            return;
        }

        TutPanel.SetChevronVisible(b);
    }

    public GameObject[] FindTargetObj(string name)
    {
        // Handles "<command>" names: the text between the first '<' and the last '>' is the
        // command, matched case-insensitively after any "(...)" part is cut off. Unknown commands
        // fall through to the name lookup at the end. This never returns null; an empty array
        // means nothing was found.
        GameObject go = null;

        List<GameObject> results = new List<GameObject>();
        int first = name.IndexOf('<');
        int last = name.LastIndexOf('>');

        if ((first >= 0) && (last >= 0) && (first < last))
        {
            string specialCommand = name.Substring(first + 1, last - first - 1);

            string funcParams = null;

            first = specialCommand.IndexOf('(');
            last = specialCommand.LastIndexOf(')');

            // Example: "<Find_Claimable_Gacha(x)>" gives the command "Find_Claimable_Gacha", which
            // ToLower turns into "find_claimable_gacha".
            if ((first >= 0) && (last >= 0) && (first < last))
            {
                funcParams = specialCommand.Substring(first + 1, last - first - 1);
                specialCommand = specialCommand.Substring(0, first);
            }

            switch (specialCommand.ToLower())
            {
                case "find_lowest_health_group":
                    {
                        PVEPrepScreenController pvePrep =
                            Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>();

                        if (pvePrep != null)
                        {
                            // Picks the blade with the lowest ratio of CalculateCurrentHP to HP.
                            // The start value of 100 is above any ratio up to 1, so the first
                            // blade with a wrestler always counts, and a tie keeps the earlier
                            // blade. Example: ratios 0.8, 0.3 and 0.3 pick the second blade, whose
                            // heal button root becomes the target.
                            float lowestPercent = 100f;
                            CharacterBladeScript lowestHealthSS = null;

                            foreach (CharacterBladeScript blade in pvePrep.playerBlades)
                            {
                                if (blade.Wrestler != null)
                                {
                                    float currentPercent = ((float)blade.Wrestler.CalculateCurrentHP()) / ((float)blade.Wrestler.HP);
                                    if (currentPercent < lowestPercent)
                                    {
                                        lowestPercent = currentPercent;
                                        lowestHealthSS = blade;
                                    }
                                }
                            }

                            if (lowestHealthSS != null && lowestHealthSS.healthInfoGroup != null)
                            {
                                go = lowestHealthSS.healthInfoGroup.GetHealButtonRoot();
                                if (go != null)
                                {
                                    results.Add(go);
                                }
                            }
                        }
                    }
                    break;
                case "find_ready_to_use_non_finisher":
                    {
                        // Each team-0 member that is not eliminated adds its HUD portrait once, on
                        // the first usable non-finisher ability found; the break stops at one
                        // portrait per member.
                        PlayerState[] members = Singleton<WPGame>.Instance.Teams[0].players;
                        foreach (PlayerState member in members)
                        {
                            if (member.Eliminated)
                            {
                                continue;
                            }

                            foreach (AbilityState ability in member.AbilitySet)
                            {
                                if (ability != null && !ability.IsFinisher() && member.CanUseAbility(ability))
                                {
                                    HUDCharacterUIController uiControl = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(member);
                                    go = uiControl.gameObject;
                                    if (go != null)
                                    {
                                        results.Add(go);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case "find_upgradable_ability":
                    {
                        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
                        if (hub != null)
                        {
                            UITabScreen tabScr = hub.tabManager.activeTabScreen;
                            if (tabScr != null)
                            {
                                RosterSuperstarMovesController movesTab = tabScr as RosterSuperstarMovesController;
                                if (movesTab != null)
                                {
                                    // On the moves tab, every tile whose ability has an upgrade
                                    // cost entry that the current wrestler can afford is a target.
                                    WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrentWrestler();
                                    foreach (RosterMovesTileScript ability in movesTab.moveTileList)
                                    {
                                        AbilityItem ai = ability.mAbility;
                                        if (ai != null)
                                        {
                                            AbilityUpgradeCostData costs = AbilityUpgradeCostDataManager.Instance.GetEntry(ai.Form.Pattern, ai.AbilityLevel);
                                            if (costs != null && costs.hasEnoughCurrencyForUpgrade(wrestler))
                                            {
                                                go = ability.gameObject;
                                                if (go != null)
                                                {
                                                    results.Add(go);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "find_characters_upgradable_active_ability":
                    // The three upgrade commands differ only in which ability kinds
                    // GetAbilityUpgradeReadyTiles checks.
                    results = GetAbilityUpgradeReadyTiles(true, false);
                    break;
                case "find_characters_upgradable_passive_ability":
                    results = GetAbilityUpgradeReadyTiles(false, true);
                    break;
                case "find_characters_upgradable_all_ability":
                    results = GetAbilityUpgradeReadyTiles(true, true);
                    break;
                case "find_equippable_gear":
                    {
                        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
                        if (hub != null)
                        {
                            UITabScreen tabScr = hub.tabManager.activeTabScreen;
                            if (tabScr != null)
                            {
                                RosterSuperstarGearController gearTab = tabScr as RosterSuperstarGearController;
                                if (gearTab != null)
                                {
                                    // Every gear slot in the READY state on the gear tab is a
                                    // target.
                                    foreach (RosterSuperstarGearSlotController slot in gearTab.GearSlotControllers)
                                    {
                                        if (slot.State == SSGearSlotState.READY)
                                        {
                                            go = slot.gameObject;
                                            if (go != null)
                                            {
                                                results.Add(go);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "find_character_most_equippable_gear":
                    {
                        RosterHubController _Hub = Singleton<UIManager>.Instance.TryGetScreen<RosterHubController>();
                        if (_Hub != null)
                        {
                            UITabScreen _tabScr = _Hub.tabManager.activeTabScreen;
                            if (_tabScr != null)
                            {
                                // An active tab only has to exist; the tiles are gathered from the
                                // whole roster hub.
                                WrestlerTileScript[] tiles = _Hub.gameObject.GetComponentsInChildren<WrestlerTileScript>();
                                GameObject biggest = null;
                                int equipCount = 0;
                                foreach (WrestlerTileScript tile in tiles)
                                {
                                    if (tile.Wrestler != null)
                                    {
                                        WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(tile.Wrestler.Form.ID);
                                        if (wrestler != null)
                                        {
                                            // The first tile with a wrestler is always taken and
                                            // then replaced only by a strictly larger count. If no
                                            // tile qualifies, nothing is added and the name
                                            // fallback below runs.
                                            if ((wrestler.GetEquippableGearCount() > equipCount) || (biggest == null))
                                            {
                                                biggest = tile.gameObject;
                                                equipCount = wrestler.GetEquippableGearCount();
                                            }
                                        }
                                    }
                                }
                                if (biggest != null)
                                {
                                    results.Add(biggest);
                                }
                            }
                        }
                    }
                    break;
                case "find_gear_level_upgradable_characters":
                    {
                        PVEPrepScreenController pvePrep =
                            Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>();

                        if (pvePrep != null)
                        {
                            // With the prep screen open, each blade whose wrestler can upgrade
                            // gear adds its "Button_Blade" child. Without it, the active roster
                            // inventory tab supplies its own list, which replaces the results
                            // list.
                            foreach (CharacterBladeScript blade in pvePrep.playerBlades)
                            {
                                if (blade.Wrestler != null && blade.Wrestler.CanUpgradeGear())
                                {
                                    go = UnityExtensions.FindInChildren(blade.gameObject, "Button_Blade");
                                    if (go != null)
                                    {
                                        results.Add(go);
                                    }
                                }
                            }
                        }
                        else
                        {
                            RosterInventoryController _Hub = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
                            if (_Hub != null)
                            {
                                results = _Hub.GetGearLevelUpgradableTargets();
                            }
                        }
                    }
                    break;
                case "find_claimable_gacha":
                    {
                        GachaMainController _gacha = Singleton<UIManager>.Instance.TryGetScreen<GachaMainController>();
                        if (_gacha != null)
                        {
                            GachaTileScript[] tiles = _gacha.gameObject.GetComponentsInChildren<GachaTileScript>();

                            // Active tiles with at least one claimable spin add their Button
                            // object.
                            foreach (GachaTileScript tile in tiles)
                            {
                                if (tile != null
                                    && tile.gameObject.activeInHierarchy
                                    && tile.GetClaimableSpinCount() > 0)
                                {
                                    UnityEngine.UI.Button _button = tile.gameObject.GetComponent<UnityEngine.UI.Button>();
                                    if (_button != null)
                                    {
                                        results.Add(_button.gameObject);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "find_ready_to_use_ability":
                    {
                        // Same search as the non-finisher command, but any usable ability counts.
                        PlayerState[] members = Singleton<WPGame>.Instance.Teams[0].players;
                        foreach (PlayerState member in members)
                        {
                            if (member.Eliminated)
                            {
                                continue;
                            }

                            foreach (AbilityState ability in member.AbilitySet)
                            {
                                if (ability != null && member.CanUseAbility(ability))
                                {
                                    HUDCharacterUIController uiControl = Singleton<BattleHUDControllerATL>.Instance.GetHeroPortrait(member);
                                    go = uiControl.gameObject;
                                    if (go != null)
                                    {
                                        results.Add(go);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case "find_weapon_equipped_characters":
                    {
                        RosterInventoryController _Hub = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
                        if (_Hub != null)
                        {
                            // A roster tile counts when the saved wrestler has at least one weapon
                            // in its WeaponSet.
                            WrestlerTileScript[] tiles = _Hub.gameObject.GetComponentsInChildren<WrestlerTileScript>();
                            foreach (WrestlerTileScript tile in tiles)
                            {
                                if (tile.Wrestler != null)
                                {
                                    WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(tile.Wrestler.Form.ID);
                                    if (wrestler != null && wrestler.WeaponSet != null && wrestler.WeaponSet.Length > 0)
                                    {
                                        results.Add(tile.gameObject);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "find_level_upgradable_characters":
                    {
                        RosterInventoryController _Hub = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
                        if (_Hub != null)
                        {
                            WrestlerTileScript[] tiles = _Hub.gameObject.GetComponentsInChildren<WrestlerTileScript>();
                            foreach (WrestlerTileScript tile in tiles)
                            {
                                if (tile.Wrestler != null)
                                {
                                    WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(tile.Wrestler.Form.ID);
                                    // A roster tile counts when the saved wrestler can level up.
                                    if (wrestler != null && wrestler.CanLevelup())
                                    {
                                        results.Add(tile.gameObject);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "find_weapon_equippable_characters":
                    {
                        RosterInventoryController _Hub = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
                        if (_Hub != null)
                        {
                            // First gathers the distinct colors of all owned weapons. A tile then
                            // counts when its wrestler has no weapon and its character class is
                            // one of those colors. Example: owning weapons of two colors makes a
                            // weaponless wrestler whose class is one of them a target, and one
                            // whose class matches neither is not.
                            List<GemType> validWeaponColor = new List<GemType>();
                            foreach (KeyValuePair<string, WeaponItem> item in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
                            {
                                if (item.Value == null)
                                {
                                    continue;
                                }
                                GemType vw = item.Value.Weapon.Color;
                                if (!validWeaponColor.Contains(vw))
                                {
                                    validWeaponColor.Add(vw);
                                }
                            }
                            WrestlerTileScript[] tiles = _Hub.gameObject.GetComponentsInChildren<WrestlerTileScript>();
                            foreach (WrestlerTileScript tile in tiles)
                            {
                                if (tile.Wrestler != null)
                                {
                                    WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(tile.Wrestler.Form.ID);
                                    if (wrestler != null)
                                    {
                                        if (wrestler.WeaponSet == null || wrestler.WeaponSet.Length == 0)
                                        {
                                            if (validWeaponColor.Contains(wrestler.Form.GetCharacterClass()))
                                            {
                                                results.Add(tile.gameObject);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "find_active_characters":
                    {
                        // Every roster tile whose wrestler is found in the saved resources counts.
                        RosterInventoryController _Hub = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
                        if (_Hub != null)
                        {
                            WrestlerTileScript[] tiles = _Hub.gameObject.GetComponentsInChildren<WrestlerTileScript>();
                            foreach (WrestlerTileScript tile in tiles)
                            {
                                if (tile.Wrestler != null)
                                {
                                    WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(tile.Wrestler.Form.ID);
                                    if (wrestler != null)
                                    {
                                        results.Add(tile.gameObject);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "find_equippable_weapons":
                    {
                        // The weapon commands read the active weapon tab or weapon cache tab, and
                        // add nothing when that tab is not the active one.
                        RosterWeaponController _Hub = UITabManager.GetActiveTab<RosterWeaponController, RosterSuperstarHubController>();
                        if (_Hub != null)
                        {
                            results.AddRange(_Hub.GetNonEquippedWeaponTiles());
                        }
                    }
                    break;
                case "find_selected_weapons":
                    {
                        RosterWeaponController _Hub = UITabManager.GetActiveTab<RosterWeaponController, RosterSuperstarHubController>();
                        if (_Hub != null)
                        {
                            GameObject slots = _Hub.GetSelectedWeaponTile();
                            if (slots != null)
                            {
                                results.Add(slots);
                            }
                        }
                    }
                    break;
                case "find_weapons_materials":
                    {
                        WeaponCacheTabController _Hub = UITabManager.GetActiveTab<WeaponCacheTabController, RosterHubController>();
                        if (_Hub != null)
                        {
                            results.AddRange(_Hub.GetWeaponTiles());
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        // A plain name, an unknown command, or a command that found nothing is tried as a
        // GameObject name, first as given and then in its low-end form; for a command, this means
        // the whole "<...>" text is searched as a name.
        if (results.Count <= 0)
        {
            go = GameObject.Find(name);

            if (go == null)
            {
                go = GameObject.Find(NameConvertToLowEndDevice(name));
            }

            if (go != null)
            {
                results.Add(go);
            }
        }

        return results.ToArray();
    }

    private List<GameObject> GetAbilityUpgradeReadyTiles(bool _checkActive, bool _checkPassive)
    {
        // Uses the PVE prep screen's blades when that screen is open; otherwise the active roster
        // inventory tab's list replaces the empty one. Returns an empty list when neither is
        // available.
        List<GameObject> results = new List<GameObject>();
        PVEPrepScreenController pvePrep = Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>();

        if (pvePrep != null)
        {
            foreach (CharacterBladeScript blade in pvePrep.playerBlades)
            {
                if (blade.Wrestler != null && blade.Wrestler.IsMoveUpgradeAvailable(_checkActive, _checkPassive))
                {
                    GameObject button = UnityExtensions.FindInChildren(blade.gameObject, "Button_Blade");
                    if (button != null)
                    {
                        results.Add(button);
                    }
                }
            }
        }
        else
        {
            RosterInventoryController _Hub = UITabManager.GetActiveTab<RosterInventoryController, RosterHubController>();
            if (_Hub != null)
            {
                results = _Hub.GetAbilityUpgradableTargets(_checkActive, _checkPassive);
            }
        }

        return results;
    }

    // forced spawn과 같이 움직이는 대상들을 리셋
    private void ResetForceObjects()
    {
        TutPanel.ResetForceObjects();
    }

    private GameObject GetAbilityPopupTutorialTargetObject(GameObject _obj)
    {
        // Returns the first Button found on _obj or its children, or null.
        if (_obj != null)
        {
            UnityEngine.UI.Button button = _obj.GetComponentInChildren<UnityEngine.UI.Button>();
            if (button != null)
            {
                return button.gameObject;
            }
        }
        return null;
    }

    #endregion

    //------------------------------------------------------------- Tutorial Functions --------------------------------------------------------------//

    public static bool Func_IsStillSSInjured(string _param)
    {
        // True once the help screen reports the tutorial wrestler as no longer injured, and also
        // true when that screen is not open.
        FactionRequestHelpController _helpCtrl = Singleton<UIManager>.Instance.TryGetScreen<FactionRequestHelpController>();
        if(_helpCtrl != null)
        {
            return !_helpCtrl.IsTUT_SS_StillInjured();
        }
        return true;
    }

    /// <summary>
    /// Tutorial trigger : start(-1) point when the sequence performed for full screen.
    /// </summary>
    /// <param name="param">Param.</param>
    public static bool Func_IsRecruitPresentationStart(string param)
    {
        // The Start and End checks read the same flag with opposite results, so one state can wait
        // for the sequence to begin and the next for it to end.
        return Singleton<EvoSequenceController>.Instance.IsEvoActive();
    }

    /// <summary>
    /// Tutorial trigger : end(-1) point when the sequence performed for full screen.
    /// </summary>
    /// <returns><c>true</c> if this instance is recruit presentation end; otherwise, <c>false</c>.</returns>
    public static bool Func_IsRecruitPresentationEnd(string param)
    {
        return !Singleton<EvoSequenceController>.Instance.IsEvoActive();
    }

    /// <summary>
    /// Tutorial trigger : wait presentationsequence for screen tapping.
    /// </summary>
    /// <returns><c>true</c>, if not waiting for advance was funced, <c>false</c> otherwise.</returns>
    /// <param name="param">Parameter.</param>
    public static bool Func_PresentationNotWaitingForAdvance(string param)
    {
        // True while the presentation sequence is not waiting for a tap.
        return !(Singleton<EvoSequenceController>.Instance.mWaitingForAdvance);
    }

    public static bool Func_HomeButtonNotActive(string param)
    {
        // True while the top menu's home button is not active.
        return !(Singleton<TopMenuTitleBarController>.Instance.IsHomeButtonActive());
    }

    /// <summary>
    /// Func_JumpIfGateIsActive.
    /// </summary>
    /// <param name="param">Param. Terminal tutorial state id</param>
    private void Func_JumpIfGateIsActive(string param)
    {
        // Takes "gateId, stateId". When the gate is active and the state ID is known,
        // OverwriteNextState is set and AdvanceTutorialState uses it instead of the next index.
        // AdvanceTutorialState clears the field before running exit calls, so this takes effect
        // only as an exit call, and the ContinueThrough rule still applies to the chosen state.
        // With fewer than two parts nothing happens.
        string[] splitStrings = param.Split(new char[] { ',' });
        if (Singleton<UIManager>.HasInstance
            && (1 < splitStrings.Length)
            && Singleton<UIManager>.Instance.IsGateActive(splitStrings[0].Trim()))
        {
            string dest = splitStrings[1].Trim();
            if (!string.IsNullOrEmpty(dest))
            {
                TutorialState destState = TutorialDataManager.Instance.GetData(dest, true);
                if (destState != null)
                {
                    OverwriteNextState = TutorialDataManager.Instance.GetData(destState.Index);
                    // continues through the rest of the code, not to jump immediately
                }
            }
        }
    }

    public bool Func_IsTargetObjectExist(string param)
    {
        // True when at least one target object of the named state can be found right now.
        TutorialState state = TutorialDataManager.Instance.GetData(param, true);
        GameObject[] go = GetTargetObject(state);

        if (go != null && 0 < go.Length)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Open rankup-up popup current rank + 1 
    /// </summary>
    /// <param name="param">Param.</param>
    private void Func_OpenRankupPopup(string param)
    {
        // The parameter is parsed as the integer handed to the rankup popup.
        int _point = 1;
        int.TryParse(param, out _point);
        PlayerRankupController.Show(_point, null);
    }

    private void Func_CloseRankupPopup()
    {
        PlayerRankupController.Close();
    }

    private void Func_ShowBackStage()
    {
        // Hides the current screen and opens the backstage; Func_HideBackStage below reverses both
        // steps.
        Singleton<UIManager>.Instance.DisplayCurrentScreen(false);
        Singleton<GachaSequenceController>.Instance.OpenBackstage();

    }
    private void Func_HideBackStage()
    {
        Singleton<UIManager>.Instance.DisplayCurrentScreen(true);
        Singleton<GachaSequenceController>.Instance.CloseBackstage();
    }

    private void Func_CenteringMapNode(string param)
    {
        // An empty parameter does nothing; otherwise the map cylinder animates to the named node.
        if (!string.IsNullOrEmpty(param))
        {
            Singleton<MapCylinderController>.Instance.StartCylinderMoveAnimation(param, 0f);
        }
    }

    /// <summary>
    /// Func_CheckCondition. If fail the condition, 
    /// 1. jump to terminal state id (optional)
    /// 2. show warning text
    /// </summary>
    /// <param name="param">Param. "%conditions%,%text_id%,%terminal_ID%" </param>
    private void Func_CheckCondition(string param)
    {
        // The first comma part is wrapped in a throwaway TutorialState and checked through
        // TutorialModuleData; a passing check leaves the loop and nothing else happens. When it
        // fails, the second part is shown as a localized tooltip, then the tutorial is stopped and
        // the saved state is sent to Done. Example: "cond, TEXT_ID" shows the localized text for
        // TEXT_ID only when cond does not hold.
        if (!string.IsNullOrEmpty(param))
        {
            string[] splitStrings = param.Split(new char[] { ',' });
            for (int i = 0; i < splitStrings.Length; i++)
            {
                splitStrings[i] = splitStrings[i].Trim();
                if (i == 0)
                {
                    TutorialState state = new TutorialState();
                    state.Condition = splitStrings[i];
                    state.Dependency = string.Empty;
                    TutorialModuleData _data = new TutorialModuleData(state);
                    if (_data.CheckTrigger( _data.Conditions))
                    {
                        break;
                    }
                }
                else if (i == 1)
                {
                    // The static toolTipRoot is used once as the tooltip anchor and then cleared,
                    // so later failures anchor on this controller's own object.
                    if (toolTipRoot != null)
                    {
                        TutPanel.ShowToolTip(toolTipRoot, LORNETIALocalization.Get(splitStrings[i]));
                        toolTipRoot = null;
                    }
                    else
                    {
                        TutPanel.ShowToolTip(this.gameObject, LORNETIALocalization.Get(splitStrings[i]));
                    }

                    TutorialState tS = GetActiveState();
                    // StopTutorial clears the active state, so the saved state is sent to Done,
                    // which advances from the cleared state.
                    Singleton<TutorialController>.Instance.StopTutorial();
                    SetState(tS, TutorialPhase.Done);
                }
            }
        }
    }

    /// <summary>
    /// Screen Fade Animation wait
    /// </summary>
    public static bool Func_ScreenFadeWait(string _param)
    {
        // True once no screen fade animation is running.
        if (!Singleton<ScreenFadeController>.Instance.IsAnimationActive())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Locks the button input.
    /// </summary>
    public void Func_LockButtonInput()
    {
        // Passes the static ColliderRestrictionList to the lock; Func_ShowNameEntry adds the
        // popup's OK button to that list.
        InputLock.LockButtonInput(ColliderRestrictionList);
    }

    /// <summary>
    /// Func_HighlightGridCells
    /// </summary>
    private void Func_HighlightGridCells(string param = "")
    {
        // Parses "x,y,x,y,..." pairs; an odd trailing number is ignored, and positions for which
        // GetGridCell returns null are skipped. Example: "1,2,3,4,5" highlights cells (1,2) and
        // (3,4). The default empty string gives no pairs and highlights an empty list, while a
        // non-numeric part makes int.Parse throw.
        string[] splitStrings = param.Split(new char[] { ',' });
        int count = splitStrings.Length / 2;
        List<PZGameGridCell> toBrighten = new List<PZGameGridCell>();
        PZGameBoard _board = PZGameBoard.Instance;

        for (int i = 0; i < count; ++i)
        {
            int x = int.Parse(splitStrings[i * 2]);
            int y = int.Parse(splitStrings[i * 2 + 1]);

            PZGameGridCell cell = _board.GetGridCell(x, y);
            if (cell != null)
            {
                toBrighten.Add(cell);
            }
        }

        _board.HighlightTutorialGridCells(true, toBrighten);
    }

    private void Func_DisplayAgeGate()
    {
        AgeGateController.ShowAgeGatePopup(false);
    }

    private void Func_UnhighlightGridCells()
    {
        // Passing false with a null list turns the tutorial cell highlight off.
        PZGameBoard.Instance.HighlightTutorialGridCells(false, null);
    }

    public void Func_ForcePlayMove(string param)
    {
        TutorialState activeState = GetActiveState();
        // Expects "x1,y1,x2,y2" with an optional fifth part; invert is set only when that part,
        // trimmed and lowered, equals "true". Example: "2,1,2,0, True" sets invert and "2,1,2,0"
        // does not. int.Parse accepts surrounding spaces, so " 1" parses.
        string[] splitStrings = param.Split(new char[] { ',' });
        const int REQUIRED_STRING_COUNT = 4;

        int x1 = int.Parse(splitStrings[0]);
        int y1 = int.Parse(splitStrings[1]);
        int x2 = int.Parse(splitStrings[2]);
        int y2 = int.Parse(splitStrings[3]);
        bool invert = (REQUIRED_STRING_COUNT < splitStrings.Length) &&
                (splitStrings[4].Trim().ToLower() == "true");

        PZGameBoard.Instance.ForcePlayMove(x1, y1, x2, y2, invert);
    }

    public void Func_ForceSetSlider(string param)
    {
        TutorialState activeState = GetActiveState();
        // Expects "targetA, targetB, value": the two names are trimmed and resolved by
        // FindTargetForSlider, and value is the slider position that ends the state.
        string[] splitStrings = param.Split(new char[] { ',' });

        List<string> target_tags = new List<string>();
        target_tags.Add( splitStrings[0].Trim());
        target_tags.Add(splitStrings[1].Trim());
        int target = int.Parse(splitStrings[2]);

        StartCoroutine(FindTargetForSlider(target_tags, target));
    }

    private IEnumerator FindTargetForSlider(List<string> list, int target)
    {
        List<GameObject> objs = new List<GameObject>();
        // Each name is looked up once per frame until FindTargetObj finds it, in list order, so
        // the chevron appears only after both targets exist.
        foreach (string target_name in list)
        { 
            GameObject[] _objs = Singleton<TutorialController>.Instance.FindTargetObj(target_name);
            while (_objs.Length <= 0)
            {
                _objs = Singleton<TutorialController>.Instance.FindTargetObj(target_name);
                yield return null;
            }

            objs.AddRange(_objs);
        }

        Singleton<TutorialController>.Instance.ShowChevron(objs, true);

        UIScreen scr = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        while (scr == null)
        {
            scr = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
            yield return null;
        }

        UnityEngine.UI.Slider slider = scr.gameObject.GetComponentInChildren<UnityEngine.UI.Slider>();
        while (slider == null)
        {
            slider = scr.gameObject.GetComponentInChildren<UnityEngine.UI.Slider>();
            yield return null;
        }

        // The slider has to carry an IgnoreButtonInput; clearing its Lock lets the player drag the
        // slider.
        IgnoreButtonInput ignore = slider.GetComponent<IgnoreButtonInput>();
        ignore.Lock = false;

        // Waits for an exact match between the float slider value and the integer target, so a
        // target of 5 needs a value of exactly 5.0.
        while (slider.value != target)
        {
            yield return null;
        }

        // Once the value matches, the slider is frozen, the hand hidden and the active state sent
        // to Done, which advances the tutorial.
        slider.interactable = false;
        Singleton<TutorialController>.Instance.SetHandVisible(false);

        TutorialState ts = GetActiveState();
        SetState(ts, TutorialPhase.Done);
    }

    public void Func_ForceLevelUp(string param)
    {
        TutorialState activeState = GetActiveState();
        // Takes two target names like Func_ForceSetSlider but no value; the sequence runs until
        // the active state is completed.
        string[] splitStrings = param.Split(new char[] { ',' });

        List<string> target_tags = new List<string>();
        target_tags.Add(splitStrings[0].Trim());
        target_tags.Add(splitStrings[1].Trim());
        StartCoroutine(ForceLevelUp_Sequence(target_tags));
    }

    private IEnumerator ForceLevelUp_Sequence(List<string> list)
    {
        List<GameObject> objs = new List<GameObject>();
        foreach (string target_name in list)
        {
            GameObject[] _objs = Singleton<TutorialController>.Instance.FindTargetObj(target_name);
            while (_objs.Length <= 0)
            {
                _objs = Singleton<TutorialController>.Instance.FindTargetObj(target_name);
                yield return null;
            }

            objs.AddRange(_objs);
        }

        Singleton<TutorialController>.Instance.ShowChevron(objs, true);

        UIScreen scr = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        while (scr == null)
        {
            scr = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
            yield return null;
        }

        RosterSuperstarHubController cntr = scr as RosterSuperstarHubController;
        WrestlerItem w = cntr.CURRENT_WRESTLER;
        int startLevel = w.Level;

        UnityEngine.UI.Slider slider = scr.gameObject.GetComponentInChildren<UnityEngine.UI.Slider>();
        while (slider == null)
        {
            slider = scr.gameObject.GetComponentInChildren<UnityEngine.UI.Slider>();
            yield return null;
        }

        IgnoreButtonInput sliderIgnore = slider.GetComponent<IgnoreButtonInput>();
        sliderIgnore.Lock = false;

        TutorialState ts = GetActiveState();
        // The first TutorialObject registered through AddStateObject is used as the button to
        // gate. Without one, or without an IgnoreButtonInput on it, the coroutine ends right after
        // unlocking the slider.
        if (ts != null && ts.ObjectList != null && ts.ObjectList.Count > 0)
        {
            IgnoreButtonInput targetButton = ts.ObjectList[0].GetComponent<IgnoreButtonInput>();
            if (targetButton != null)
            {
                // Every frame until the state is Completed: when the slider is above its minimum,
                // or its minimum equals its maximum, the pointer shows and the button unlocks; at
                // the minimum the button locks and the chevron returns. Example: with min 1 and
                // max 10, value 1 locks and value 3 unlocks; with min and max both 5 it unlocks at
                // once. Values are truncated to int before comparing.
                while (ts.Completed != true)
                {
                    int value = (int)slider.value;
                    int min = (int)slider.minValue;
                    int max = (int)slider.maxValue;
                    if (value > min || min == max)
                    {// unlocked!
                        TutPanel.PointerObject.gameObject.SetActive(true);
                        targetButton.Lock = false;
                        TutPanel.SetChevronVisible(false);
                    }
                    else
                    {
                        TutPanel.PointerObject.gameObject.SetActive(false);
                        targetButton.Lock = true;
                        if (!TutPanel.IsChevronVisible())
                        {
                            Singleton<TutorialController>.Instance.ShowChevron(objs, true);
                        }
                        TutPanel.SetChevronVisible(true);
                    }

                    // This last call leaves the chevron visible exactly when the button is locked.
                    TutPanel.SetChevronVisible(targetButton.Lock);

                    yield return null;
                }
            }
        }
    }

    public static bool Func_IsLevelUpPresentationStart(string param)
    {
        // On the roster hub's details tab, Start reads isAnimating and End its inverse; without
        // that tab, Start gives false and End gives true, so an end condition does not hold a
        // state back once the screen is gone.
        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        if (hub != null)
        {
            UITabScreen tabScr = hub.tabManager.activeTabScreen;
            if (tabScr != null)
            {
                RosterSuperstarDetailsController detailsTab = tabScr as RosterSuperstarDetailsController;
                if (detailsTab != null)
                {
                    return detailsTab.isAnimating;
                }

            }
        }
        return false;
    }

    public static bool Func_IsLevelUpPresentationEnd(string param)
    {
        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        if (hub != null)
        {
            UITabScreen tabScr = hub.tabManager.activeTabScreen;
            if (tabScr != null)
            {
                RosterSuperstarDetailsController detailsTab = tabScr as RosterSuperstarDetailsController;
                if (detailsTab != null)
                {
                    return !detailsTab.isAnimating;
                }

            }
        }
        return true;
    }

    public static bool Func_IsEnhancePresentationStart(string param)
    {
        // Start and End read the evo sequence's active flag with opposite results.
        return Singleton<EvoSequenceController>.Instance.mEvoSequenceActive;
    }

    public static bool Func_IsEnhancePresentationEnd(string param)
    {
        return !Singleton<EvoSequenceController>.Instance.mEvoSequenceActive;
    }

    public static bool Func_IsCurrentAbilityUpgradable(string param)
    {
        // True only when the moves tab is active, an ability is selected, a cost entry exists for
        // its pattern and level, and the hub's current wrestler can pay it.
        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        if (hub != null)
        {
            UITabScreen tabScr = hub.tabManager.activeTabScreen;
            if (tabScr != null)
            {
                RosterSuperstarMovesController movesTab = tabScr as RosterSuperstarMovesController;
                if (movesTab != null)
                {
                    AbilityItem ai = movesTab.SelectedAbilityItem;
                    if (ai != null)
                    {
                        AbilityUpgradeCostData costs = AbilityUpgradeCostDataManager.Instance.GetEntry(ai.Form.Pattern, ai.AbilityLevel);
                        if (costs != null)
                        {
                            return costs.hasEnoughCurrencyForUpgrade(hub.CURRENT_WRESTLER);
                        }
                    }
                }
            }
        }
        return false;
    }

    public static bool Func_IsAbilityUpgradePresentationStart(string param)
    {
        // Same pattern as the level-up checks: Start is false and End is true when the moves tab
        // is not the active tab.
        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        if (hub != null)
        {
            UITabScreen tabScr = hub.tabManager.activeTabScreen;
            if (tabScr != null)
            {
                RosterSuperstarMovesController movesTab = tabScr as RosterSuperstarMovesController;
                if (movesTab != null)
                {
                    return movesTab.IsUpgradePresentation;
                }
            }
        }
        return false;
    }

    public static bool Func_IsAbilityUpgradePresentationEnd(string param)
    {
        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        if (hub != null)
        {
            UITabScreen tabScr = hub.tabManager.activeTabScreen;
            if (tabScr != null)
            {
                RosterSuperstarMovesController movesTab = tabScr as RosterSuperstarMovesController;
                if (movesTab != null)
                {
                    return !movesTab.IsUpgradePresentation;
                }
            }
        }
        return true;
    }

    public static bool Func_IsNoEquippableGear(string param)
    {
        RosterSuperstarHubController hub = Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>();
        if (hub != null)
        {
            // True when the hub is not open or the current wrestler's equippable gear count is
            // zero or less.
            return (hub.CURRENT_WRESTLER.GetEquippableGearCount() <= 0);
        }
        return true;
    }

    public static bool Func_NoEquipPopup(string param)
    {
        // True while the gear equip screen is not open.
        GearEquipController ge = Singleton<UIManager>.Instance.TryGetScreen<GearEquipController>();
        return (ge == null);
    }

    private void Func_PauseTime()
    {
        // Setting Unity's global time scale to zero freezes everything driven by scaled time, not
        // only the battle.
        Time.timeScale = 0.0f;
    }

    private void Func_UnpauseTime()
    {
        // Resumes at the battle HUD's preferred time scale when that is at least 1, otherwise at
        // 1; without a HUD it resumes at 1. Example: a preferred scale of 2 resumes at 2, and 0.5
        // resumes at 1.
        Time.timeScale = Singleton<BattleHUDControllerATL>.HasInstance ? Mathf.Max(1.0f, Singleton<BattleHUDControllerATL>.Instance.preferredTimeScale) : 1.0f;
    }

    private void Func_PauseBattle()
    {
        // A static flag on WPGame, so the pause applies to the game class as a whole rather than
        // to one instance.
        WPGame.tutorialPause = true;
    }

    private void Func_UnpauseBattle()
    {
        WPGame.tutorialPause = false;
    }

    private void Func_ChargeAllPlayerAbility()
    {
        // Every ability of every user player is filled by its max fill amount, truncated to int.
        foreach (PlayerState us in Singleton<WPGame>.Instance.UserPlayers)
        {
            if (us != null)
            {
                for (int i = 0; i < us.AbilitySet.Count; i++)
                {
                    AbilityState ability = us.AbilitySet[i];
                    ability.FillAbilityMeter((int)ability.MaxFillAmount);
                }
            }
        }
    }

    private void Func_PlayNarrative(string param)
    {
        // An empty parameter is ignored; otherwise the trimmed parameter is the narrative key, and
        // Func_IsNarrativeDone below can gate the next state on it.
        if (!string.IsNullOrEmpty(param))
        {
            string key = param.Trim();
            Singleton<NarrativeController>.Instance.StartNarrativeForTutorial(key);
        }
    }

    public static bool Func_IsNarrativeDone(string param)
    {
        return !Singleton<NarrativeController>.Instance.IsNarrativeActive();
    }

    public static bool Func_IsEventInfoReady(string param)
    {
        // False while the map stack screen is not open. With it open, an empty parameter is ready
        // at once; otherwise the info tile's last selected quest must have the trimmed ID and none
        // of its tweens may be running.
        MapCylinderStackController _stack = Singleton<UIManager>.Instance.TryGetScreen<MapCylinderStackController>();
        if (_stack != null)
        {
            PVEQuestInfoTileScript _info = _stack.eventInfoScreen;
            if (string.IsNullOrEmpty(param))
            {
                return true;
            }

            string questId = param.Trim();
            QuestData quest = _info.GetLastSelectedQuest();

            if (quest != null
                && quest.ID == questId
                && !_info.IsAnyTweenActive())
            {
                return true;
            }
        }

        return false;
    }

    private void Func_SetTapObjectOffset(string param)
    {
        // EnterTutorialState resets the offset, so this lasts only until the next state is
        // entered.
        TutPanel.SetTapObjectOffset(param);
    }

    private void Func_ShowArrowOnBuff(string param)
    {
        // The panel's coroutine runs on this controller, so it stops if this object is disabled or
        // destroyed.
        StartCoroutine(TutPanel.AttachTutorialObjectToBuffedItem(param));
    }

    private void Func_HideArrows()
    {
        // AdvanceTutorialState calls this first, so arrows and highlights never carry over into
        // the next state.
        TutPanel.HideArrows();
        TutPanel.HideHighlight();
    }

    private void Func_ForceTapButton(string param)
    {
        // Plain force-tap takes the same path as the spawn-wait variant.
        Func_ForceTapButtonWithSpawnWait(param);
    }

    private void Func_ForceTapButtonWithSpawnWait(string param)
    {
        // Info popups in the battle scene are closed before the tap target is attached.
        HideSSInfoPopupsInBattleScene();
        StartCoroutine(TutPanel.AttachTutorialObjectToTapTarget(param));
    }

    private void HideSSInfoPopupsInBattleScene()
    {
        if (LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene() && Singleton<BattleHUDControllerATL>.HasInstance)
        {
            Singleton<BattleHUDControllerATL>.Instance.ClosePopups(true);
        }
    }

    public static bool IsAbilityReady(string param)
    {
        // Takes "teamIndex, abilityId", with a missing ability ID treated as an empty string. The
        // loop body returns on its first pass, so only the first player of the team is checked:
        // false if it lacks the ability, otherwise whether it can use it. An empty team gives
        // false.
        string[] splitStrings = param.Split(new char[] { ',' });
        int playerIndex = (1 <= splitStrings.Length) ? int.Parse(splitStrings[0]) : 0;
        string check_ability = (2 <= splitStrings.Length) ? splitStrings[1].Trim() : string.Empty;

        for (int i = 0; i < Singleton<WPGame>.Instance.Teams[playerIndex].players.Length; i++)
        {
            PlayerState ps = Singleton<WPGame>.Instance.Teams[playerIndex].players[i];
            AbilityState abState = ps.GetAbilityState(check_ability);
            if (abState == null)
            {
                return false;
            }

            return ps.CanUseAbility(abState);
        }

        return false;
    }

    public static bool IsAbilitySelected(string param)
    {
        string[] splitStrings = param.Split(new char[] { ',' });
        string check_ability = (1 <= splitStrings.Length) ? splitStrings[0].Trim() : string.Empty;

        return _IsAbilitySelected(check_ability);
    }

    private static bool _IsAbilitySelected(string abilityID)
    {
        bool result = false;
        return result;
    }

    public static bool Func_IsFinisherSelected(string param)
    {
        return true;
    }

    public static bool IsReachedTargetLevel(string param)
    {
        // Reads the target level from the first comma part; text that does not parse becomes 0,
        // which any wrestler reaches. Returns false when there is no current wrestler. Example:
        // "5" with a level 6 wrestler gives true.
        string[] splitStrings = param.Split(new char[] { ',' });
        int targetLv = 1;
        try
        {
            int.TryParse(splitStrings[0], out targetLv);
        }
        catch
        {
            return true;
        }


        WrestlerItem item = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrentWrestler();
        if (item != null && item.Level >= targetLv)
        {
            return true;
        }

        return false;
    }

    #region RECENTLY ADDED

    private void JumpToMenu(string param)
    {
        // Only the first comma part is used, as the name of the bottom menu to force open.
        string[] splitStrings = param.Split(new char[] { ',' });

        Singleton<BottomMenuController>.Instance.MenuForceOpen(splitStrings[0]);
    }

    public static bool Func_IsMenuReady(string param)
    {
        // The whole parameter, commas included, is passed on as the menu key.
        return Singleton<BottomMenuController>.Instance.IsMenuReady(param);
    }

    public static bool IsBottomMenuAnimationFinished()
    {
        return Singleton<BottomMenuController>.Instance.IsAnimationActiveForCurrentFocusedMenu();
    }

    public static bool IsTagging(string param)
    {
        // True for every game state other than P1Turn.
        bool isTagging = !(Singleton<WPGame>.Instance.GetCurrentGameState() == GameState.P1Turn);

        return isTagging;
    }

    private void HideAbilityPopup(string param = "")
    {
    }

    private void EnableAbilityPopup(string param)
    {
        // Any value other than "false", compared case-insensitively, enables the popup.
        EnableAbilityPopup(param.ToLower() != "false");
    }

    private void EnableAbilityPopup(bool b)
    {
        if (b)
        {
            // Enabling lets user input back in only after two frames, while disabling blocks it at
            // once.
            StartCoroutine(EnableAbilityPopupCoroutine());
        }
        else
        {
            Singleton<WPGame>.Instance.disableUserInput = true;
        }
    }

    private IEnumerator EnableAbilityPopupCoroutine()
    {
        yield return null;
        yield return null;
        Singleton<WPGame>.Instance.disableUserInput = false;
    }

    private void Func_ShowFrontEndMenu(string param)
    {
        // Queues the prefab named by param with default screen info.
        UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
        Singleton<UIManager>.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>(param), info);
    }

    private void Func_ShowNewFtueMissionPresentation(string param)
    {
        // Starts the banner for the given key, marks that presentation complete in the saved
        // player data, then saves.
        NewMissionBannerController.StartPresentation(param, 2f);
        Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetNewFtueMissionPresentationComplete(param);
        Singleton<PlayerInfoScript>.Instance.SaveWP(null);
    }

    private bool Func_IsFrontEndMenuActive(string param)
    {
        // Returns false while the top screen's prefab short name equals param, and true otherwise,
        // including when there is no top screen.
        UIScreen screen = Singleton<UIManager>.Instance.TopScreen();
        if (screen != null && screen.m_PrefabShortName == param)
        {
            return false;
        }

        return true;
    }

    private void Func_CloseFrontEndTopMenu()
    {
        // Closes whatever screen is on top, if any.
        UIScreen screen = Singleton<UIManager>.Instance.TopScreen();
        if (screen != null)
        {
            screen.CloseScreen();
        }
    }

    public string GetLORNETIALocalizationAndReplaceUserName(string key)
    {
        // Localizes key and fills tokens in turn. "<user_name>" is replaced only when a player
        // name is set. A pending mTrainerSSName, written by the Trainer target lookup, is used
        // once for "<trainer_ss_name>" and then cleared. "<Fight2GemType>" becomes the gem's
        // display name, or empty when no gem data exists, and "<Fight2AbilityName>" becomes the
        // stored ability name.
        string localizedKey = string.Empty;
        string playerName = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.MultiplayerPlayerName;
        if (!string.IsNullOrEmpty(playerName) && key.Contains("<user_name>"))
        {
            localizedKey = LORNETIALocalization.Get(key).Replace("<user_name>", playerName);
        }
        else
        {
            localizedKey = LORNETIALocalization.Get(key);
        }

        if (!string.IsNullOrEmpty(mTrainerSSName))
        {
            localizedKey = LORNETIALocalization.Get(key).Replace("<trainer_ss_name>", mTrainerSSName);
            mTrainerSSName = null;
        }

        if (localizedKey.Contains("<Fight2GemType>"))
        {
            GemData data = GemDataManager.Instance.GetDataByGemType(Fight2GemType);
            localizedKey = localizedKey.Replace("<Fight2GemType>", (data != null) ? data.DisplayName : string.Empty);
        }
        if (localizedKey.Contains("<Fight2AbilityName>"))
        {
            localizedKey = localizedKey.Replace("<Fight2AbilityName>", Fight2AbilityName);
        }
        return localizedKey;
    }

    public void Func_ForcePlayFight2Move()
    {
        // Builds "col,row, col,row, False" from the board's forced potential match and passes it
        // to Func_ForcePlayMove, where int.Parse accepts the extra spaces and "False" leaves
        // invert off. Nothing happens without a forced match.
        if (PZGameBoard.Instance.forcedPotentialMatch != null)
        {
            PZGameGridCell fromCell = PZGameBoard.Instance.forcedPotentialMatch.SwappedGridCells[0];
            PZGameGridCell toCell = PZGameBoard.Instance.forcedPotentialMatch.SwappedGridCells[1];
            Singleton<TutorialController>.Instance.Func_ForcePlayMove((fromCell.gridColumn.ToString() + "," + fromCell.gridRow + ", " + toCell.gridColumn + "," + toCell.gridRow + ", False"));
        }
    }

    public void Func_Fight2_PlayMove2_Enter()
    {
        if (!Func_IsNonFinisherAbilityReady(null))
        {
            if (Fight2Ability != null)
            {
                // SPAWN THE PROPER GEM TYPE
                PZGameBoard.Instance.ForceSpawnGemType(Fight2Ability.Item.Form.CType, IsAbilityCharged, Fight2Ability, 0);
            }
        }
    }

    public void Func_Fight2_PlayMove2_Exit()
    {
    }

    public static bool Func_IsNonFinisherAbilityReady(string param)
    {
        return true;
    }

    public static bool Func_IsNonFinisherAbilitySelected(string param)
    {
        if (Fight2NonFinisherAbilities != null)
        {
            for (int i = 0; i < Fight2NonFinisherAbilities.Count; ++i)
            {
                AbilityState ability = Fight2NonFinisherAbilities[i];
                if (ability != null && _IsAbilitySelected(ability.Item.Form.ID))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Func_AdvanceIfPlayerNameSet()
    {
        // Only when a multiplayer name is already saved is the active state sent to Done, which
        // advances the tutorial.
        if (IsPlayerNameSet())
        {
            TutorialState tS = GetActiveState();
            SetState(tS, TutorialPhase.Done);
        }
    }

    public void Func_UpdateTextOnHighlight()
    {
        // The coroutine starts only for states with highlight entries and keeps the highlight
        // copies in step with the objects they copy.
        TutorialState activeState = GetActiveState();
        if (activeState.HighlightCount <= 0)
        {
            return;
        }

        StartCoroutine(UpdateTextOnHighlight_Process(activeState));
    }

    private IEnumerator UpdateTextOnHighlight_Process(TutorialState ts)
    {
        while (true)
        {
            // Stops once no tutorial is active or another state has become active.
            TutorialState activeState = GetActiveState();
            if (activeState == null
                || activeState.ID != ts.ID
                || activeState.State > TutorialPhase.Done)
            {// no tut - no need to process anymore
                yield break;
            }

            // The list is rebuilt every frame from all highlight entries, in entry order.
            copyHighlightObjs.Clear();
            for (int i = 0; i < ts.HighlightCount; ++i)
            {
                string highlightKey = string.Empty;
                string highlightValue = string.Empty;
                ts.GetHighlightStrings(i, out highlightKey, out highlightValue);

                if (!string.IsNullOrEmpty(highlightValue))
                {
                    GameObject[] objs = FindTargetObj(highlightValue);
                    copyHighlightObjs.AddRange(objs);
                }
            }

            // The i-th found object is paired with the i-th child of the panel's HighlightParent,
            // and objects beyond the child count are skipped. Button art components are copied
            // pairwise in order, up to the shorter of the two lists.
            for (int i = 0; i < copyHighlightObjs.Count; i++)
            {
                if (i < TutPanel.HighlightParent.childCount)
                {
                    Transform tHigh = TutPanel.HighlightParent.GetChild(i);
                    if (copyHighlightObjs[i] != null && tHigh != null)
                    {
                        UIButtonArtSpawner[] src = copyHighlightObjs[i].GetComponentsInChildren<UIButtonArtSpawner>();
                        UIButtonArtSpawner[] dst = tHigh.GetComponentsInChildren<UIButtonArtSpawner>();
                        for (int src_idx = 0; src_idx < src.Length && src_idx < dst.Length; ++src_idx)
                        {
                            dst[src_idx].UpdateToDuplicate(src[src_idx]);
                        }
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// One list reused and cleared on every frame of UpdateTextOnHighlight_Process.
    /// </summary>
    List<GameObject> copyHighlightObjs = new List<GameObject>();

    /// <summary>
    /// Fight2 values read by the localization tokens and the gem-spawn helpers; being static, they
    /// keep their values until the next setup writes them.
    /// </summary>
    static AbilityState Fight2Ability = null;
    static string Fight2AbilityName = string.Empty;
    static GemType Fight2GemType = GemType.None;
    /// <summary>
    /// Set by DisplayState and cleared by PassCurrentState and EnterTutorialState; static, so it is
    /// shared by all instances.
    /// </summary>
    public static TutorialState mDisplayedState = null;

    public void Func_Fight4_PlayerTurn3Exit()
    {
        // Both Fight4 exit hooks start the same finisher coroutine.
        StartCoroutine(UseFinisherCoroutine());
    }

    public void Func_Fight4_PlayerTurn4Exit()
    {
        StartCoroutine(UseFinisherCoroutine());
    }

    IEnumerator UseFinisherCoroutine()
    {
        // Input is locked for one frame and unlocked again before "Fight4_UseFinisher" is started,
        // which only happens if StartTutorial's checks pass.
        InputLock.Lock();
        yield return null;
        InputLock.Unlock();
        Singleton<TutorialController>.Instance.StartTutorial("Fight4_UseFinisher");
    }

    public void Func_ShowNameEntry(bool allowCancel, System.Action onSuccess = null, string defaultText = null)
    {
        // The arguments are kept in fields so ShowNameEntryAgain can reopen the dialog with the
        // same settings after a rejected name. Input is capped at MAX_NAME_LENGTH and prefilled
        // with defaultText, and only allowCancel wires the cancel callback.
        this.allowCancel = allowCancel;
        this.onSuccess = onSuccess;
        this.defaultText = defaultText;

        // Show up our name entry dialog then wait for interaction.
        SimplePopupController.InputFieldConfig inputFieldConfig = new SimplePopupController.InputFieldConfig(MAX_NAME_LENGTH, defaultText);
        if (allowCancel)
        {
            Singleton<SimplePopupController>.Instance.ShowInput(LORNETIALocalization.Get("!!TYPE_YOUR_NAME"), NameEntryDoneCallback, NameEntryCancelCallback, inputFieldConfig: inputFieldConfig);
        }
        else
        {
            Singleton<SimplePopupController>.Instance.ShowInputNoCancel(LORNETIALocalization.Get("!!TYPE_YOUR_NAME"), NameEntryDoneCallback, inputFieldConfig: inputFieldConfig);
        }

        // make sure we can interact with the OK button
        InputLock.UnlockButtonInput(new GameObject[] { Singleton<SimplePopupController>.Instance.OkButton.gameObject });
        // The OK button also joins the static ColliderRestrictionList that Func_LockButtonInput
        // passes to InputLock.
        ColliderRestrictionList.Add(Singleton<SimplePopupController>.Instance.OkButton.gameObject);
    }

    public bool IsPlayerNameSet()
    {
        // Checks the multiplayer name, which ProcessUniqueName sets together with the plain player
        // name.
        if (string.IsNullOrEmpty(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.MultiplayerPlayerName))
        {
            return false;
        }
        return true;
    }

    #endregion

    #region Name Entry

    /// <summary>
    /// Static list handed to InputLock.LockButtonInput; Func_ShowNameEntry adds the popup's OK
    /// button to it.
    /// </summary>
    public static List<GameObject> ColliderRestrictionList = new List<GameObject>();

    /// <summary>
    /// The same limit feeds the input field, the local length check, the server request and the
    /// too-long warning text.
    /// </summary>
    public const int MAX_NAME_LENGTH = 15;
    // tutorial uses the center box for name entry
    private UniqueNameStatus uniqueNameStatus = UniqueNameStatus.NotChecked;
    /// <summary>
    /// Written by the Trainer target lookup and cleared after one use in
    /// GetLORNETIALocalizationAndReplaceUserName.
    /// </summary>
    private string mTrainerSSName;

    /// <summary>
    /// Jump target written by Func_JumpIfGateIsActive during exit calls and read once by
    /// AdvanceTutorialState.
    /// </summary>
    TutorialState OverwriteNextState = null;
    /// <summary>
    /// Saved name-entry arguments that ShowNameEntryAfterDelay reuses when it reopens the dialog.
    /// </summary>
    bool allowCancel;
    System.Action onSuccess;
    string defaultText;

    IEnumerator ShowWarningAfterDelay()
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        // Each warning coroutine first waits for the input popup's hide tween to stop, then plays
        // the error sound, shows its message with ShowNameEntryAgain as the close callback and
        // logs the title and body, so closing any warning reopens name entry.
        string title = LORNETIALocalization.Get("!!ERR_INVALID_NAME_TITLE");
        string body = LORNETIALocalization.Get("!!ERR_EMPTY_NAME_BODY");

        Singleton<LORNETIASoundPlayer>.Instance.PlayErrorSound();
        Singleton<SimplePopupController>.Instance.ShowMessage(
            title, body,
            ShowNameEntryAgain, SimplePopupController.PopupPriority.Normal, false);

        LORNETIADebug.LogCriticalError(title + " - " + body);
    }

    IEnumerator ShowLengthWarningAfterDelay()
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        string title = LORNETIALocalization.Get("!!ERR_INVALID_NAME_TITLE");
        // The body is the start text, the limit number and the end text joined together, with 15
        // placed between the two parts.
        string body = LORNETIALocalization.Get("!!ERR_TOO_LONG_NAME_BODY_START") + MAX_NAME_LENGTH + LORNETIALocalization.Get("!!ERR_TOO_LONG_NAME_BODY_END");

        Singleton<LORNETIASoundPlayer>.Instance.PlayErrorSound();
        Singleton<SimplePopupController>.Instance.ShowMessage(
            title, body,
            ShowNameEntryAgain, SimplePopupController.PopupPriority.Normal, false);

        LORNETIADebug.LogCriticalError(title + " - " + body);
    }

    IEnumerator ShowASCIIWarningAfterDelay()
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        string title = LORNETIALocalization.Get("!!ERR_INVALID_NAME_TITLE");
        string body = LORNETIALocalization.Get("!!ERR_EMPTY_NAME_BODY");

        Singleton<LORNETIASoundPlayer>.Instance.PlayErrorSound();
        Singleton<SimplePopupController>.Instance.ShowMessage(
            title, body,
            ShowNameEntryAgain, SimplePopupController.PopupPriority.Normal, false);

        LORNETIADebug.LogCriticalError(title + " - " + body);
    }

    IEnumerator ShowProfanityWarningAfterDelay()
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        string title = LORNETIALocalization.Get("!!ERR_INVALID_NAME_TITLE");
        string body = LORNETIALocalization.Get("!!ERR_EMPTY_NAME_BODY");

        Singleton<LORNETIASoundPlayer>.Instance.PlayErrorSound();
        Singleton<SimplePopupController>.Instance.ShowMessage(
            title, body,
            ShowNameEntryAgain, SimplePopupController.PopupPriority.Normal, false);

        LORNETIADebug.LogCriticalError(title + " - " + body);
    }

    void ShowNameEntryAgain()
    {
        // Reopens name entry once the hide tween has stopped, with the saved arguments, including
        // a defaultText changed by the alternate-name notice.
        StartCoroutine(ShowNameEntryAfterDelay());
    }

    public void ShowNameEntryBackgroundElements(bool show)
    {
        // Shows or hides the top and bottom menus, and the gacha room mesh when one exists.
        Singleton<TopMenuController>.Instance.gameObject.SetActive(show);
        Singleton<BottomMenuController>.Instance.gameObject.SetActive(show);

        if (Singleton<GachaSequenceController>.Instance.GachaRoomMesh != null)
        {
            Singleton<GachaSequenceController>.Instance.GachaRoomMesh.gameObject.SetActive(show);
        }
    }

    IEnumerator ShowNameEntryAfterDelay()
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        Func_ShowNameEntry(allowCancel, onSuccess, defaultText);
    }

    void NameEntryCancelCallback()
    {
        // Cancelling clears allowCancel and onSuccess, so any later reopen through
        // ShowNameEntryAgain has no cancel option and no success callback.
        allowCancel = false;
        onSuccess = null;
    }

    /// <summary>
    /// Set while name entry has the background hidden; AdvanceTutorialState shows the elements
    /// again and clears it.
    /// </summary>
    bool name_entry_hide_backstage = false;

    void NameEntryDoneCallback()
    {
        // Checks run in this order: profanity, empty, spaces only, longer than MAX_NAME_LENGTH,
        // non-ASCII; the first failure starts its warning coroutine and no request is sent.
        // Example: a 16-character ASCII name fails the length check, and "   " fails as spaces
        // only.
        string returnValue = Singleton<SimplePopupController>.Instance.GetInputValue();

        if (ProfanityFilterDataManager.Instance != null && ProfanityFilterDataManager.Instance.ContainsProfanity(returnValue))
        {
            StartCoroutine(ShowProfanityWarningAfterDelay());
            return;
        }

        // An empty string also leaves spacesOnly true, but the empty branch is checked first.
        bool spacesOnly = true;
        foreach (char c in returnValue)
        {
            spacesOnly = spacesOnly && (c == ' ');
        }

        if (returnValue == string.Empty)
        {
            StartCoroutine(ShowWarningAfterDelay());
        }
        else if (spacesOnly)
        {
            StartCoroutine(ShowWarningAfterDelay());
        }
        else if (returnValue.Length > MAX_NAME_LENGTH)
        {
            StartCoroutine(ShowLengthWarningAfterDelay());
        }
        else if (!TFUtils.IsASCII(returnValue))
        {
            StartCoroutine(ShowASCIIWarningAfterDelay());
        }
        else
        {
            // Only a name passing every local check is sent to the server; BlockTillMessage is
            // called before the request executes.
            TFServerOp check = Multiplayer.Multiplayer.CheckAndSetUniquePlayerName(Singleton<SessionManager>.Instance.theSession, returnValue, MAX_NAME_LENGTH, null);
            Singleton<ICMultiplayer>.Instance.BlockTillMessage(17, null, check);
            check.Execute();
        }
    }

    public void ProcessUniqueName(int message, string alternateName)
    {
        // Error code 0 accepts the name: it is read again from the popup's input value, stored as
        // both the multiplayer name and the player name, sent to analytics and saved, and
        // onSuccess runs later. Codes -60, -44 and -36 lead to the alternate-name notice, the
        // profanity warning and the name-taken notice, and any other code shows the generic
        // invalid-name message; closing any of these reopens name entry.
        int errorCode = Singleton<ICMultiplayer>.Instance.GetMessageResponse(message).errorCode;
        if (errorCode == 0)
        {
            string returnValue = Singleton<SimplePopupController>.Instance.GetInputValue();
            Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.MultiplayerPlayerName = returnValue;
            Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.Name = returnValue;
            WPAnalyticsManager.Instance.SetProperty("player_name", returnValue, null);
            Singleton<PlayerInfoScript>.Instance.SaveWP(null);
            if (onSuccess != null)
            {
                StartCoroutine(RunOnSuccessAfterDelay());
            }
        }
        else if (errorCode == -60)
        {
            StartCoroutine(ShowAlternateNameNoticeAfterDelay(alternateName));
        }
        else if (errorCode == -44)
        {
            StartCoroutine(ShowProfanityWarningAfterDelay());
        }
        else if (errorCode == -36)
        {
            StartCoroutine(ShowNameTakenNoticeAfterDelay());
        }
        else
        {
            StartCoroutine(ShowNameInvalidAfterDelay());
        }
    }

    private IEnumerator ShowNameTakenNoticeAfterDelay()
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        Singleton<SimplePopupController>.Instance.ShowMessage(
            LORNETIALocalization.Get("!!NAME_TAKEN_TITLE"),
            LORNETIALocalization.Get("!!NAME_TAKEN_MESSAGE"),
            ShowNameEntryAgain, SimplePopupController.PopupPriority.Normal, false);
    }

    private IEnumerator ShowNameInvalidAfterDelay()
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        Singleton<SimplePopupController>.Instance.ShowMessage(
            LORNETIALocalization.Get("!!ERR_INVALID_NAME_TITLE"),
            LORNETIALocalization.Get("!!ERR_INVALID_NAME_BODY"),
            ShowNameEntryAgain, SimplePopupController.PopupPriority.Normal, false);
    }

    private IEnumerator ShowAlternateNameNoticeAfterDelay(string alternateName)
    {
        // wait for the popup to finish being hidden
        while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying())
        {
            yield return null;
        }

        // The alternate name becomes defaultText, so the reopened dialog is prefilled with it.
        defaultText = alternateName;
        Singleton<SimplePopupController>.Instance.ShowMessage(
            LORNETIALocalization.Get("!!NAME_TAKEN_TITLE"),
            LORNETIALocalization.Get("!!NAME_TAKEN_MESSAGE_DEFER"),
            ShowNameEntryAgain, SimplePopupController.PopupPriority.Normal, false);
    }

    private void NameChangedCallback(ResponseFlag flag)
    {
    }

    private IEnumerator RunOnSuccessAfterDelay()
    {
        // Waits until the popup's hide tween has stopped and input is unlocked, then calls
        // onSuccess once and clears it so it cannot run twice.
        if (onSuccess != null)
        {
            // wait for the popup to finish being hidden
            while (Singleton<SimplePopupController>.Instance.popupFrame.hidePopupTween.AnyTweenPlaying() || InputLock.IsLocked(false))
            {
                yield return null;
            }

            onSuccess();
            onSuccess = null;
        }
    }

    private enum UniqueNameStatus
    {
        NotChecked,
        Unique,
        NotUnique
    }

    #endregion
}
