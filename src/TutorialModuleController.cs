/*
 * Tracks tutorial modules, which are the states with a trigger condition from blocks not yet
 * completed, grouped by location keys, and decides when to start them. Start and AddToDict build
 * the location map. CheckTrigger scans one location: it first starts at most one main tutorial
 * block whose conditions, dependency conditions and prerequisite blocks allow it, then launches
 * indicator-attachment coroutines for simple-indicator modules. Starting a block schedules
 * TriggerCheckSequenceAfterBlock, which waits until no tutorial is active and checks again for the
 * current screen. RemoveModule, CheckDependencyAndRemove and CleanModuleDict keep the map pruned,
 * and the static Check_ methods evaluate single conditions from a separator-delimited parameter
 * string read through the Get*Parameter helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

public class TutorialModuleController : Singleton <TutorialModuleController>
{
	/// <summary>
	/// Maps each trimmed location field to the modules that trigger there. One TutorialModuleData
	/// instance can sit in several lists, so removal has to scan every list, as RemoveModule does.
	/// Keys whose lists empty out are dropped by CleanModuleDict, so callers test ContainsKey
	/// before indexing.
	/// </summary>
	private Dictionary<string, List<TutorialModuleData>> Dict = new Dictionary<string, List<TutorialModuleData>>();
	// key:location string


	private Dictionary<string, Coroutine> CoDictForSI = new Dictionary<string, Coroutine>();


	/// <summary>
	/// Counter read by Check_NotOpeningMission and changed only through the Clear and Increment
	/// methods below.
	/// </summary>
	public int battleCountWithoutMissionMenu = 0;

	// Use this for initialization
	public void Start()
	{
		// Rebuilds from scratch, so calling Start again discards every module added or removed
		// since.
		Dict = new Dictionary<string, List<TutorialModuleData>>();
		// The modules: the states with a condition, of the blocks not done yet.
		foreach (TutorialState state in TutorialDataManager.Instance.GetDatabase())
		{
			// Only blocks not yet Completed contribute modules.
			if (!TutorialDataManager.Instance.GetBlock(state.Block).Completed)
			{
				AddToDict(state);
			}
		}
	}

	public void AddToDict(TutorialState _tstate)
	{
		// A state with no Condition string never becomes a module, so it can't be triggered from
		// this controller.
		if (string.IsNullOrEmpty(_tstate.Condition)) return;

		// One module object is created here, and the same reference is added under each location
		// field. For example, a Location holding two non-empty fields separated by
		// TutorialModuleData.Separator puts this one instance into two lists.
		TutorialModuleData mod = new TutorialModuleData(_tstate);
		
		string loc = mod.Location;
		string[] locparams = loc.Split(TutorialModuleData.Separator);
		foreach (string l in locparams)
		{
			string ls = l.Trim();
			// Fields that are empty or whitespace-only after trimming are skipped.
			if (!string.IsNullOrEmpty(ls))
			{
				// The first module registered for a location creates that location's list.
				if (!Dict.ContainsKey(ls))
				{
					Dict[ls] = new List<TutorialModuleData>();
				}

				Dict[ls].Add(mod);
			}
		}
		
	}

	/// <summary>
	/// Removes every module whose block ID is in _compList from all location lists, then drops the
	/// keys left empty. Unlike RemoveModule, no block is force-completed here.
	/// </summary>
	public void CleanupConditions(List<string> _compList)
	{
		foreach(KeyValuePair<string, List<TutorialModuleData>> entry in Dict)
		{
			// Matches are collected first and removed afterwards, because removing from a List
			// while a foreach enumerates it throws InvalidOperationException.
			List<TutorialModuleData> l = new List<TutorialModuleData>();
			foreach (TutorialModuleData m in entry.Value)
			{
				if (_compList.Contains(m.State.Block))
				{
					l.Add(m);
				}
			}
			foreach(TutorialModuleData ll in l)
			{
				entry.Value.Remove(ll);
			}

		}

		// Uses the same two-step approach for keys, since a Dictionary can't be modified during
		// its own enumeration.
		List<string> emptyList = new List<string>();
		foreach (KeyValuePair<string, List<TutorialModuleData>> entry in Dict)
		{
			if (entry.Value.Count <= 0)
			{
				emptyList.Add(entry.Key);
			}
		}
		if (emptyList.Count > 0)
		{
			foreach (string ss in emptyList)
			{
				Dict.Remove(ss);
			}
		}
	}

	/// <summary>
	/// For a non-repeating module, the click completes its block through TutorialController and
	/// removes the module. A repeating module stays registered and only its indicators are
	/// destroyed, so a later CheckTrigger can attach them again.
	/// </summary>
	public void TargetClicked(TutorialModuleData _mod)
	{
		if (!_mod.Repeat)
		{
			Singleton<TutorialController>.Instance.CompleteSimpleIndicatorBlock(_mod.State);
			Singleton<TutorialModuleController>.Instance.RemoveModule(_mod);
		}

		Singleton<TutorialModuleController>.Instance.DestroySIs(_mod);
	}

	/// <summary>
	/// Tears down the indicator components attached by AttachSI, along with each one's arrow.
	/// Object.Destroy on a component removes only that component, not its GameObject, and the
	/// removal is deferred until after the current frame's update. Nulling the list makes a repeat
	/// call return early until AttachSI fills it again.
	/// </summary>
	public void DestroySIs(TutorialModuleData _mod)
	{
		if (_mod.GameObjesToDestroy == null) return;

		foreach (TutorialSimpleIndicatorObject o in _mod.GameObjesToDestroy)
		{
			// Entries already destroyed compare equal to null through UnityEngine.Object's
			// overloaded ==, so they are skipped.
			if (o == null) continue;

			if (o.arrow != null)
			{
				UnityEngine.Object.Destroy(o.arrow);
				o.arrow = null;
			}
			UnityEngine.Object.Destroy(o);
		}
		_mod.GameObjesToDestroy = null;
	}

	public void ClearBattleCountForMissionTutorialTrigger()
	{
		Singleton<TutorialModuleController>.Instance.battleCountWithoutMissionMenu = 0;
	}

	public void IncrementBattleCountForMissionTutorialTrigger()
	{
		Singleton<TutorialModuleController>.Instance.battleCountWithoutMissionMenu++;
	}

	/// <summary>
	/// Waits at least one frame, then polls GetTargetObject every frame until it returns a
	/// non-empty array. If the target never appears, the coroutine keeps running until CheckTrigger
	/// replaces it for the same state ID.
	/// </summary>
	IEnumerator AttachSI(TutorialModuleData _mod)
	{
		GameObject[] objs = null;
		while (objs == null || objs.Length <= 0)
		{
			yield return null;
			objs = Singleton<TutorialController>.Instance.GetTargetObject(_mod.State);
		}

		for (int i = 0; i < objs.Length; i++)
		{
			// Attach can return null for a target. Only non-null indicators are recorded, in a
			// list created on first use, so that DestroySIs can remove them later.
			TutorialSimpleIndicatorObject o = TutorialSimpleIndicatorObject.Attach(objs[i], _mod);
			if (o != null)
			{
				if (_mod.GameObjesToDestroy == null)
				{
					_mod.GameObjesToDestroy = new List<TutorialSimpleIndicatorObject>();
				}
				_mod.GameObjesToDestroy.Add(o);
			}
		}

		// Clears its own bookkeeping entry once attachment is done, so the next CheckTrigger
		// starts a fresh coroutine without stopping a finished one.
		if (CoDictForSI.ContainsKey(_mod.State.ID))
		{
			CoDictForSI.Remove(_mod.State.ID);
		}
	}

	/// <summary>
	/// Removal runs in this order: force-complete a simple-indicator block, drop the module from
	/// every list, remove the modules its dependencies name, then prune empty keys. CleanModuleDict
	/// is still needed at the end because CheckDependencyAndRemove returns early without pruning
	/// when the module has no dependencies.
	/// </summary>
	public void RemoveModule(TutorialModuleData _mod)
	{
		// Only simple-indicator modules have their block force-completed at this point.
		if (_mod.State.SimpleIndicator)
		{
			TutorialDataManager.Instance.ForceCompleteBlockAndState(_mod.State.Block);
		}

		// This removes the module from every location list it was added to.
		foreach (List<TutorialModuleData> modList in Dict.Values)
		{
			modList.Remove(_mod);
		}

		CheckDependencyAndRemove(_mod);

		CleanModuleDict();
	}

	/// <summary>
	/// Returns true only when a main tutorial block was started. Attaching simple indicators or
	/// removing modules still returns false. The location defaults to "battle", the same name
	/// TriggerCheckSequenceAfterBlock uses outside the front end.
	/// </summary>
	public bool CheckTrigger(string _location = "battle")
	{
		// some breathing space before starting new tutorial..
		if (coTriggercheckSequenceAfterBlock != null)
		{
			// Any pending after-block recheck is cancelled here. A new one is scheduled only if
			// this call starts a block.
			StopCoroutine(coTriggercheckSequenceAfterBlock);
		}

		// Collects modules whose dependency conditions already hold; they are removed after the
		// loop, because RemoveModule edits the list being enumerated.
		List<TutorialModuleData> dependencyRemoveList = new List<TutorialModuleData>();
		if (Dict.ContainsKey(_location))
		{
			List<TutorialModuleData> ll = Dict[_location];

			// first, main blocks
			foreach (TutorialModuleData m in ll)
			{
				if (m.State.SimpleIndicator) continue;

				// Requires both the module's conditions and the absence of any active tutorial.
				// IsAnyTutorialActive is asked again for each module.
				if (m.CheckTrigger(m.Conditions) && !Singleton<TutorialController>.Instance.IsAnyTutorialActive())
				{
					{
						// When the dependency conditions are already met, the module is discarded
						// rather than started.
						if (m.CheckTrigger(m.DependencyConditions))
						{
							dependencyRemoveList.Add(m);
						}
						else
						{
							TutorialDataManager.TutorialBlock comp = TutorialDataManager.Instance.GetBlock(m.State.Block);
							if (comp != null)
							{
								bool success = true;
								// Every prerequisite block must exist and be Completed, and a null
								// PrerequisiteBlocks counts as no prerequisites. For example, with
								// prerequisites A and B where only A is completed, success becomes
								// false and the block is not started.
								if (comp.PrerequisiteBlocks != null)
								{
									foreach (string pre in comp.PrerequisiteBlocks)
									{
										TutorialDataManager.TutorialBlock preBlock =
											TutorialDataManager.Instance.GetBlock(pre);
										if (preBlock == null || preBlock.Completed == false)
										{
											success = false;
										}
									}
								}

								// StartTutorialBlock can refuse, in which case scanning continues
								// with the next module.
								if (success && Singleton<TutorialController>.Instance.StartTutorialBlock(m.State.Block))
								{
									// Schedules the recheck that runs once this block ends. The
									// return right after RemoveModule stops the foreach over ll
									// from continuing on a list that RemoveModule has just
									// changed.
									coTriggercheckSequenceAfterBlock = StartCoroutine(TriggerCheckSequenceAfterBlock());
									if (!m.Repeat)
									{
										RemoveModule(m);
									}

									return true;
								}
							}
						}
					}
				}
			}

			foreach (TutorialModuleData m in dependencyRemoveList)
			{
				RemoveModule(m);
			}
		}


		// The key is tested again because the removals just above can empty this location's list,
		// and CleanModuleDict then deletes the key.
		if (Dict.ContainsKey(_location))
		{
			dependencyRemoveList.Clear();

			List<TutorialModuleData> ll = Dict[_location];

			// second, simple indicators
			foreach (TutorialModuleData m in ll)
			{
				// The second pass handles only simple-indicator modules, and any number of them
				// can be attached in one call, unlike main blocks.
				if (!m.State.SimpleIndicator) continue;

				if (m.CheckTrigger(m.Conditions) && !Singleton<TutorialController>.Instance.IsAnyTutorialActive())
				{
					if (m.CheckTrigger(m.DependencyConditions))
					{
						dependencyRemoveList.Add(m);
					}
					else
					{
						string sid = m.State.ID;
						// An attach already running for this state is stopped and replaced, so
						// each state ID has at most one AttachSI coroutine.
						if (CoDictForSI.ContainsKey(sid))
						{
							StopCoroutine(CoDictForSI[sid]);
							CoDictForSI.Remove(sid);
						}

						CoDictForSI[sid] = StartCoroutine(AttachSI(m));
					}
				}

			}

			foreach (TutorialModuleData m in dependencyRemoveList)
			{
				RemoveModule(m);
			}
		}

		return false;
	}

	/// <summary>
	/// Handle of the pending recheck coroutine. CheckTrigger stops it, and the coroutine clears the
	/// handle itself before rechecking.
	/// </summary>
	Coroutine coTriggercheckSequenceAfterBlock = null;
	IEnumerator TriggerCheckSequenceAfterBlock()
	{
		// breath..
		yield return null;

		// The first yield guarantees at least a one-frame gap even when no tutorial is active;
		// after that it waits frame by frame for as long as one is.
		while (Singleton<TutorialController>.Instance.IsAnyTutorialActive())
		{
			yield return null;
		}

		// The location defaults to "battle". In the front end, the top UI screen's
		// m_PrefabShortName is used as the location key instead, so front-end modules must be
		// registered under those names.
		string scr_name = "battle";
		if (SceneFlowManager.Instance.InFrontEnd())
		{
			UIScreen ts = Singleton<UIManager>.Instance.TopScreen();
			if (ts != null)
			{
				scr_name = ts.m_PrefabShortName;
			}
		}

		// Cleared before calling CheckTrigger, which would otherwise call StopCoroutine on this
		// very coroutine while it runs.
		coTriggercheckSequenceAfterBlock = null;
		CheckTrigger(scr_name);
	}

	/// <summary>
	/// Removes, from every location list, the modules whose blocks are named in _mod.Dependencies,
	/// force-completing those blocks. If _mod's own dependency conditions hold, it also
	/// force-completes _mod's block and removes _mod from the list under its Location.
	/// </summary>
	public void CheckDependencyAndRemove(TutorialModuleData _mod)
	{
		// Returns without pruning when both dependency collections are null or empty.
		if ((_mod.Dependencies == null || _mod.Dependencies.Count < 1) &&
		    (_mod.DependencyConditions == null || _mod.DependencyConditions.Count < 1))
		{
			return;
		}

		List<TutorialModuleData> removelist = new List<TutorialModuleData>();
		if (_mod.Dependencies != null)
		{
			foreach (KeyValuePair<string, List<TutorialModuleData>> entry in Dict)
			{
				// removelist is reused for each location, and its entries are removed only after
				// the scan, because a list can't be changed mid-foreach.
				removelist.Clear();
				foreach (TutorialModuleData m in entry.Value)
				{
					for (int i = 0; i < _mod.Dependencies.Count; i++)
					{
						if (_mod.Dependencies[i] == m.State.Block)
						{
							removelist.Add(m);
							// Setting i to Count ends the inner loop after the first matching
							// dependency, so a module is queued at most once per location.
							i = _mod.Dependencies.Count;
						}
					}
				}

				if (removelist.Count > 0)
				{
					foreach (TutorialModuleData m in removelist)
					{
						TutorialDataManager.Instance.ForceCompleteBlockAndState(m.State.Block);
						entry.Value.Remove(m);
					}
				}
			}
		}

		if (_mod.DependencyConditions != null)
		{
			if (_mod.CheckTrigger(_mod.DependencyConditions))
			{
				TutorialDataManager.Instance.ForceCompleteBlockAndState(_mod.State.Block);

				// This lookup uses the module's whole Location string as a single key, whereas
				// AddToDict registered the module under each trimmed field of it.
				if (Dict.ContainsKey(_mod.Location))
				{
					int ind = Dict[_mod.Location].IndexOf(_mod);
					if (ind >= 0)
					{
						Dict[_mod.Location].RemoveAt(ind);
					}
				}
			}
		}

		CleanModuleDict();
	}

	/// <summary>
	/// Collects empty keys first and removes them afterwards, because a Dictionary can't be changed
	/// while foreach enumerates it.
	/// </summary>
	public void CleanModuleDict()
	{
		List<string> emptyList = new List<string>();
		foreach (KeyValuePair<string, List<TutorialModuleData>> entry in Dict)
		{
			if (entry.Value.Count <= 0)
			{
				emptyList.Add(entry.Key);
			}
		}

		foreach (string s in emptyList)
		{
			Dict.Remove(s);
		}
	}
	//////////////////////////////////////
	// Dependency-injected methods..

	public static bool Check_LevelUpReady(string param)
	{
		// Parameter fields are indexed from 0, and these checks start reading at field 1. Field 1
		// chooses which wrestlers to scan: Team (StateData.PlayerWrestlers), Current, or any other
		// value meaning every owned wrestler. It defaults to Owned when the field is absent or not
		// an exact enum name. Field 2 is an optional group ID; if one is given but the player
		// doesn't own that group, the check fails.
		TutorialModuleData.CharacterStateType type = GetEnumParameter<TutorialModuleData.CharacterStateType>(1, param,
			TutorialModuleData.CharacterStateType.Owned);

		WrestlerItem forcedCharacter = null;
		string wrestlerGroupID = GetStringParameter(2, param);
		if (!string.IsNullOrEmpty(wrestlerGroupID))
		{
			forcedCharacter = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(wrestlerGroupID);
			if (forcedCharacter == null)
			{
				return false;
			}
		}

		switch (type)
		{
			case TutorialModuleData.CharacterStateType.Team:
				foreach(WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers ){
					if (wi != null && wi.CanLevelupNow())
					{
						// With a forced character, a ready wrestler counts only when its
						// Form.GroupID matches. For example, Team with group "g" is true only if a
						// team member of group "g" can level up now.
						if (forcedCharacter == null)
						{
							return true;
						}
						else if (forcedCharacter.Form.GroupID == wi.Form.GroupID)
						{
							return true;
						}
					}
				}
				break;
			case TutorialModuleData.CharacterStateType.Current:
				WrestlerItem curr = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrentWrestler();
				if (curr == null)
				{
					return false;
				}

				// Without a forced character, the current wrestler must be able to level up. With
				// one, the result is true whenever the current wrestler belongs to a different
				// group from the forced one, and readiness isn't consulted.
				if (forcedCharacter == null)
				{
					return curr != null && curr.CanLevelupNow();
				}
				else{
					return (forcedCharacter.Form.GroupID != curr.Form.GroupID);
				}
			default:
				foreach(WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers ){
					if (wi != null && wi.CanLevelupNow())
					{
						if (forcedCharacter == null)
						{
							return true;
						}
						else if (forcedCharacter.Form.GroupID == wi.Form.GroupID)
						{
							return true;
						}
					}
				}
				break;
		}

		return false;
	}

	public static bool Check_AbilityUpgradeReady(string param)
	{
		TutorialModuleData.CharacterStateType type = GetEnumParameter<TutorialModuleData.CharacterStateType>(1, param,
			TutorialModuleData.CharacterStateType.Owned);

		WrestlerItem forcedCharacter = null;
		// Field 2 filters the skill type: "active" checks only active moves, "passive" only
		// passive ones, and anything else, including empty, checks both. Field 3 is the optional
		// group ID. The Team, Current and owned handling mirrors Check_LevelUpReady, with
		// IsMoveUpgradeAvailable as the test.
		string skillType = GetStringParameter(2, param, "");
		string wrestlerGroupID = GetStringParameter(3, param);
		if (!string.IsNullOrEmpty(wrestlerGroupID))
		{
			forcedCharacter = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(wrestlerGroupID);
			if (forcedCharacter == null)
			{
				return false;
			}
		}

		bool checkAct = true;
		bool checkPass = true;
		switch (skillType)
		{
			case "active":
				checkPass = false;
				break;
			case "passive":
				checkAct = false;
				break;
		}
		
		switch (type)
		{
			case TutorialModuleData.CharacterStateType.Team:
				foreach(WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers ){
					if (wi != null && wi.IsMoveUpgradeAvailable(checkAct, checkPass))
					{
						if (forcedCharacter == null)
						{
							return true;
						}
						else if (forcedCharacter.Form.GroupID == wi.Form.GroupID)
						{
							return true;
						}
					}
				}
				break;
			case TutorialModuleData.CharacterStateType.Current:
				WrestlerItem curr = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrentWrestler();
				if (curr == null)
				{
					return false;
				}

				if (forcedCharacter == null)
				{
					return curr != null && curr.IsMoveUpgradeAvailable(checkAct, checkPass);
				}
				else{
					return (forcedCharacter.Form.GroupID != curr.Form.GroupID);
				}
			default:
				foreach(WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers ){
					if (wi != null && wi.IsMoveUpgradeAvailable(checkAct, checkPass))
					{
						if (forcedCharacter == null)
						{
							return true;
						}
						else if (forcedCharacter.Form.GroupID == wi.Form.GroupID)
						{
							return true;
						}
					}
				}
				break;
		}

		return false;
	}

	public static bool Check_GearUpgradeReady(string param)
	{
		// Checks gear level upgrades only, through the shared scan in CheckGearUpgradeState.
		return CheckGearUpgradeState(param, true, false);
	}

	/// <summary>
	/// ANDs only the requested tests. With both flags false, the result is true for any wrestler.
	/// </summary>
	private static bool GetGearUpgradeState(WrestlerItem _c, bool _levelUpgrade, bool _equip)
	{
		bool ret = true;
		if (_levelUpgrade)
		{
			ret &= _c.CanUpgradeGear();
		}
		if (_equip)
		{
			ret &= _c.GetEquippableGearCount() > 0;
		}
		
		return ret;
	}

	private static bool CheckGearUpgradeState(string param, bool _levelUpgrade, bool _equip)
	{
		// Reads the same field layout as Check_LevelUpReady: field 1 is the character scope and
		// field 2 the optional group ID.
		TutorialModuleData.CharacterStateType type = GetEnumParameter<TutorialModuleData.CharacterStateType>(1, param,
			TutorialModuleData.CharacterStateType.Owned);

		WrestlerItem forcedCharacter = null;
		string wrestlerGroupID = GetStringParameter(2, param);
		if (!string.IsNullOrEmpty(wrestlerGroupID))
		{
			forcedCharacter = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(wrestlerGroupID);
			if (forcedCharacter == null)
			{
				return false;
			}
		}

		switch (type)
		{
			case TutorialModuleData.CharacterStateType.Team:
				foreach(WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers )
				{
					if (wi != null && GetGearUpgradeState(wi, _levelUpgrade, _equip))
					{
						if (forcedCharacter == null)
						{
							return true;
						}
						else if (forcedCharacter.Form.GroupID == wi.Form.GroupID)
						{
							return true;
						}
					}
				}
				break;
			case TutorialModuleData.CharacterStateType.Current:
				WrestlerItem curr = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrentWrestler();
				if (curr == null)
				{
					return false;
				}

				// Unlike the other Current branches, the gear state must hold before the forced
				// comparison is made. A false state falls through to break and returns false.
				if (GetGearUpgradeState(curr, _levelUpgrade, _equip))
				{
					if (forcedCharacter == null)
					{
						return true;
					}
					else{
						return (forcedCharacter.Form.GroupID != curr.Form.GroupID);
					}
				}

				break;
			default:
				foreach(WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers )
				{
					if (wi != null && GetGearUpgradeState(wi, _levelUpgrade, _equip))
					{
						if (forcedCharacter == null)
						{
							return true;
						}
						else if (forcedCharacter.Form.GroupID == wi.Form.GroupID)
						{
							return true;
						}
					}
				}
				break;
		}

		return false;
	}

	public static bool Check_GearEquipReady(string param)
	{
		// Checks the equippable-gear count only.
		return CheckGearUpgradeState(param, false, true);
	}

	public static bool Check_Match4(string param)
	{
		// The board checks return false outside the battle scene. This one requires exactly four
		// gems, so a five-gem match doesn't count here; it counts in Check_Match5.
		if (!SceneFlowManager.Instance.InBattleScene()) return false;
		List<GemMatch> ret = PZGame.Instance.FindMatches();
		foreach (GemMatch gm in ret)
		{
			if (gm.matches.Count == 4)
			{
				return true;
			}
		}
		return false;
	}

	public static bool Check_Match5(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;
		List<GemMatch> ret = PZGame.Instance.FindMatches();
		foreach (GemMatch gm in ret)
		{
			if (gm.matches.Count >= 5)
			{
				return true;
			}
		}
		return false;
	}

	public static bool Check_PlayerType(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;
		PlayerType curr = WPGame.Instance.CurrentTeam;
		// Field 1 is the player type; any value other than exactly "Opponent" means User.
		PlayerType query = GetPlayerTypeParameter(1, param);
		
		if (curr != query)
		{
			return false;
		}
		
		return true;
	}

	public static bool Check_GemDamage(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;
		List<GemMatch> ret = PZGame.Instance.FindMatches();
		foreach (GemMatch gm in ret)
		{
			// Any match with at least one gem is enough.
			if (gm.matches.Count > 0)
			{
				return true;
			}
		}
		return false;
	}

	public static bool Check_Combo(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		List<GemMatch> ret = PZGame.Instance.FindMatches();
	
		// current match not finished in tutorial
		// so just check if there is any match + combo count
		if (ret.Count > 0 && WPGame.Instance.GetComboCount() > 1)
		{
			return true;
		}
	
		return false;
	}

	public static bool Check_CharacterRarityInBattle(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		PlayerType qt = GetPlayerTypeParameter(1, param);

		// A missing threshold becomes int.MaxValue, so only that rarity passes. An unparsable one
		// becomes 0, because int.TryParse writes 0 on failure, so any non-null wrestler passes.
		int query = GetIntParameter(2, param, int.MaxValue);

		PlayerState[] players = qt == PlayerType.User
			? WPGame.Instance.UserPlayers
			: WPGame.Instance.OpponentPlayers;

		foreach (PlayerState p in players)
		{
			if (p != null && p.Wrestler != null && p.Wrestler.Form.Rarity >= query)
			{
				return true;
			}
		}

		return false;
	}

	public static bool Check_SurvivorStoryUnlocked(string param)
	{
		// Field 1 is a comma-separated list passed to CanStartSurvivorStory. The story must also
		// be never played and new.
		string query = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(query)) return false;
		List<CircuitTileCell> data = LeagueDataManager.GetSurvivorStoriesProgression();
		foreach (CircuitTileCell ctc in data)
		{
			if (ctc.Progress.NeverPlayed && ctc.League.IsNewSurvivorStory()
				&& ctc.League.CanStartSurvivorStory(query.Split(new char[]{','})))
			{
				return true;
			}
		}

		return false;
	}

	public static bool Check_AbilityReady(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		PlayerType type = GetPlayerTypeParameter(1, param);
		PlayerState[] players = type == PlayerType.User
			? WPGame.Instance.UserPlayers
			: WPGame.Instance.OpponentPlayers;

		foreach (PlayerState p in players)
		{
			if (p != null)
			{
				for (int i = 0; i < p.AbilitySet.Count; i++)
				{
					AbilityState a = p.AbilitySet[i];
					// One usable ability on any non-null player of the chosen side is enough.
					if (a.CanBeUsed())
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public static bool Check_AbilityActivated(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		// Looks only at currentAbilityState, so this is true while a non-passive ability owned by
		// the queried side is the current one. Check_PassiveAbilityActivated below is the mirror
		// check for passive abilities.
		AbilityState a = WPGame.Instance.currentAbilityState;
		if (a == null)
		{
			return false;
		}

		PlayerType curr = WPGame.Instance.CurrentTeam;
		PlayerType query = GetPlayerTypeParameter(1, param);
		
		
		if (a.OwnerPlayer.Type != query)
		{
			return false;
		}
		
		if (a.Item.isPassive)
		{
			return false;
		}

		return true;
	}

	public static bool Check_PassiveAbilityActivated(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		AbilityState a = WPGame.Instance.currentAbilityState;
		if (a == null)
		{
			return false;
		}

		PlayerType curr = WPGame.Instance.CurrentTeam;
		PlayerType query = GetPlayerTypeParameter(1, param);
		
		
		if (a.OwnerPlayer.Type != query)
		{
			return false;
		}
		
		if (!a.Item.isPassive)
		{
			return false;
		}

		return true;
	}

	public static bool Check_PassiveAbilityReady(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		PlayerType type = GetPlayerTypeParameter(1, param);
		// Field 2 is the turn threshold, defaulting to 0. The cooldown is rounded first: for
		// example, a cooldown of 1.4 rounds to 1 and passes with a threshold of 1.
		int turn = GetIntParameter(2, param);
		PlayerState[] players = type == PlayerType.User
			? WPGame.Instance.UserPlayers
			: WPGame.Instance.OpponentPlayers;

		foreach (PlayerState p in players)
		{
			if (p != null)
			{
				for (int i = 0; i < p.PassiveAbilitySet.Count; i++)
				{
					AbilityState a = p.PassiveAbilitySet[i];
					if (a != null)
					{
						int cd;
						cd = Mathf.RoundToInt(a.CurrentCooldown);
						if (cd <= turn)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}


	public static bool Check_StatusEffect(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		PlayerType curr = WPGame.Instance.CurrentTeam;
		PlayerType query = GetPlayerTypeParameter(1, param);
		// Field 2 names an effect type. Unknown, which is also the result for a missing or
		// unparsable name, counts effects of every type.
		StatusEffectData.EffectType effType = GetEnumParameter <StatusEffectData.EffectType>(2, param, StatusEffectData.EffectType.Unknown);

		// this only checks for existence.
		// not to check for which player or first time usage..
		PlayerState[] players = (query == PlayerType.User)
			? WPGame.Instance.UserPlayers
			: WPGame.Instance.OpponentPlayers;
		
		// count is only ever tested against zero.
		int count = 0;

		for (int i = 0; i < players.Length; i++)
		{
			PlayerState ps = players[i];
			if (ps == null) continue;
			List<StatusEffectInfo> statusEffectList = ps.statusEffectList;
			foreach (StatusEffectInfo s in statusEffectList)
			{
				if (effType == StatusEffectData.EffectType.Unknown || effType == s.Data.Type)
				{
					count++;
				}
			}
		}

		return (count > 0);
	}

	public static bool Check_CurrentQuest(string param)
	{
		QuestData activeData = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		if (activeData == null)
		{
			return false;
		}
		// Field 1 is a quest ID, defaulting to MiscParams.FirstPostFTUEQuest, compared with the
		// active quest's ID.
		string id = GetStringParameter(1, param, MiscParams.FirstPostFTUEQuest);
		if (id == activeData.ID)
		{
			return true;
		}
		return false;
	}

	public static bool Check_CurrentLeague(string param)
	{
		QuestData activeData = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		if (activeData == null)
		{
			return false;
		}

		string leagueID = GetStringParameter(1, param);
		// An empty league ID falls back to the league of that first post-FTUE quest at difficulty
		// 0. If that quest has no league, the ID stays empty and the comparison below decides.
		if (string.IsNullOrEmpty(leagueID))
		{
			QuestData firstTempPostFtueQuest = QuestDataManager.Instance.GetDataWithDifficulty(MiscParams.FirstPostFTUEQuest, 0);
			if (firstTempPostFtueQuest.League != null)
			{
				leagueID = firstTempPostFtueQuest.League.ID;
			}
		}
		if (activeData.League != null && activeData.League.ID == leagueID)
		{
			return true;
		}
		return false;
	}
	
	
	public static bool Check_CompleteQuest(string param)
	{
		// Reads three fields: the quest ID (default first post-FTUE quest), the difficulty
		// (default 0) and the required stars (default 1). For example, difficulty 0 with 3
		// required stars passes once the stored star count for that quest is 3 or more.
		string qid = GetStringParameter(1, param, MiscParams.FirstPostFTUEQuest);
		int diff = GetIntParameter(2, param);
		int starCount = GetIntParameter(3, param, 1);
		
		QuestData qd = QuestDataManager.Instance.GetDataWithDifficulty(qid, diff);
		if (qd == null)
		{
			return false;
		}
		int count;
		Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(diff, qd, out count);
		
		return (count >= starCount);
	}


	public static bool Check_CompleteLeague(string param)
	{
		// The league ID defaults as in Check_CurrentLeague, and only the starClear output decides
		// the result.
		string lid = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(lid))
		{
			QuestData firstTempPostFtueQuest = QuestDataManager.Instance.GetDataWithDifficulty(MiscParams.FirstPostFTUEQuest, 0);
			if (firstTempPostFtueQuest.League != null)
			{
				lid = firstTempPostFtueQuest.League.ID;
			}
		}
		int diff = GetIntParameter(2, param);

		LeagueData leagueData = LeagueDataManager.Instance.GetData(lid, true);
		if (leagueData == null)
		{
			return false;
		}
		int starCount = -1, totalStarCount;
		bool lockedRewards = false, starClear;
		WPPVEProgressionData progressionData = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
		progressionData.LeagueQuestCompRate(diff, leagueData, out starCount, out totalStarCount,
			out lockedRewards, out starClear, false);
		
		return starClear;
	}

	public static bool Check_QuestUnlocked(string param)
	{
		string qid = GetStringParameter(1, param, MiscParams.FirstPostFTUEQuest);
		int diff = GetIntParameter(2, param);
		QuestData qd = QuestDataManager.Instance.GetDataWithDifficulty(qid, diff);
		if (qd == null)
		{
			return false;
		}
		int starcount;
		// Returns GetQuestStarCount's own return value; the star count it outputs is ignored.
		return Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(diff, qd, out starcount);
	}

	public static bool Check_LeagueUnlocked(string param)
	{
		// There is no default league here, so an empty ID fails.
		string leagueID = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(leagueID))
		{
			return false;
		}
		int diff = GetIntParameter(2, param);
		LeagueData leagueData = LeagueDataManager.Instance.GetData(leagueID, true);
		if (leagueData == null)
		{
			return false;
		}
		
		WPPVEProgressionData progressionData = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData;
		return progressionData.LeagueUnlocked(diff, leagueData);
	}
	
	
	public static bool Check_WeaponEquip(string param)
	{
		string id = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(id))
		{
			return false;
		}
		
		// Resolves field 1 to an owned wrestler, then looks for a team member with the same
		// Form.ID.
		WrestlerItem forcedCharacter = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(id);
		if (forcedCharacter == null)
		{
			return false;
		}
		
		WrestlerItem target = null;
		foreach (WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers)
		{
			if(wi == null) continue;
			if (wi.Form.ID == forcedCharacter.Form.ID)
			{
				target = wi;
			}
		}
		
		if (target == null)
		{
			return false;
		}
		
		// Only a target with no weapons can pass, and only if some owned weapon whose colour
		// equals its character class isn't equipped on anyone.
		if (target.WeaponSet == null || (target.WeaponSet != null && target.WeaponSet.Length == 0))
		{
			foreach (KeyValuePair<string, WeaponItem> k in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
			{
				if (k.Value.Weapon.Color != target.Form.GetCharacterClass()) continue;
				WrestlerItem equippedCharacter = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerWithWeapon(k.Value);
				if (equippedCharacter != null) continue;
				return true;
			}
		}
		return false;
	}

	public static bool Check_HasEquippableWeapon(string param)
	{
		// Builds the set of colours of owned weapons, then passes if any owned wrestler's class is
		// among them. Whether those weapons are already equipped is not checked.
		List<GemType> availableList = new List<GemType>();
		foreach (KeyValuePair<string, WeaponItem> w in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
		{
			if (w.Value == null) continue;
			GemType gt = w.Value.Weapon.Color;
			if (!availableList.Contains(gt))
			{
				availableList.Add(gt);
			}
		}

		foreach (WrestlerItem pw in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			if (pw != null && pw.Form != null && availableList.Contains(pw.Form.GetCharacterClass()))
			{
				return true;
			}
		}

		return false;
	}
	
	public static bool Check_WeaponImprove(string param)
	{
		int weaponCount = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons.Count;
		int equippedCount = 0;
		// Requires at least two weapons, at least one of them equipped and at least one not
		// equipped. For example, 3 weapons with 1 equipped leaves 2 and passes, while 2 weapons
		// both equipped leaves 0 and fails.
		if (weaponCount < 2)
		{
			// give first two weapons invitation
			return false;
		}
		
		foreach (KeyValuePair<string, WeaponItem> k in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
		{
			WrestlerItem target = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerWithWeapon(k.Value);
			if (target != null)
			{
				equippedCount++;
			}
		}
		if (equippedCount <= 0)
		{
			// nothing is equipped.
			// give badge invite
			return false;
		}

		weaponCount -= equippedCount;
		
		return weaponCount >= 1;
	}
	
	
	public static bool Check_SimAvailable(string param)
	{
		// Runs only outside battle, comparing the active quest's stars at its own difficulty with
		// MiscParams.QuestResultStarCount.
		if (SceneFlowManager.Instance.InBattleScene()) return false;
		QuestData activeData = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		if (activeData == null)
		{
			return false;
		}
		int starCount = -1;
		Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.GetQuestStarCount(activeData.Difficulty, activeData, out starCount);

		return (starCount >= MiscParams.QuestResultStarCount);
	}

	public static bool Check_GachaAvailable(string param)
	{
		if (SceneFlowManager.Instance.InBattleScene()) return false;
		int query = GetIntParameter(1, param);
		string id = GetStringParameter(2, param);

		int tokencount = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetActiveGachaTokenCount(id);
		// The comparison is strictly greater, so with the default threshold of 0 a single token of
		// the given gacha ID is enough.
		bool ret = (tokencount > query);

		return ret;
	}

	public static bool Check_CharacterOwn(string param)
	{
		string wrestlerGroupID = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(wrestlerGroupID))
		{
			return false;
		}
		WrestlerItem wi = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(wrestlerGroupID);
		return (wi != null);
	}


	public static bool Check_CharacterInTeam(string param)
	{
		string wrestlerGroupID = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(wrestlerGroupID))
		{
			return false;
		}
		WrestlerItem forcedCharacter = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(wrestlerGroupID);
		if (forcedCharacter == null)
		{
			return false;
		}
		// Uses the same Form.ID match as Check_WeaponEquip and returns on the first team member
		// found.
		foreach (WrestlerItem wi in Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers)
		{
			if(wi == null) continue;
			if (wi.Form.ID == forcedCharacter.Form.ID)
			{
				return true;
			}
		}
		
		
		return false;
	}

	public static bool Check_CharacterCurrent(string param)
	{
		string wrestlerGroupID = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(wrestlerGroupID))
		{
			return false;
		}

		WrestlerItem forcedCharacter = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(wrestlerGroupID);
		if (forcedCharacter == null)
		{
			return false;
		}
		WrestlerItem wi = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrentWrestler();

		return (wi != null && wi.Form.ID == forcedCharacter.Form.ID);
	}
	
	public static bool Check_AbilityTurnCount(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		// The field order differs from most battle checks: field 1 is the turn count (default 5)
		// and field 2 is the player type.
		int query = GetIntParameter(1, param, 5);
		PlayerType type = GetPlayerTypeParameter(2, param);
		PlayerState[] players = type == PlayerType.User
			? WPGame.Instance.UserPlayers
			: WPGame.Instance.OpponentPlayers;

		foreach (PlayerState p in players)
		{
			if (p != null)
			{
				for (int i = 0; i < p.AbilitySet.Count; i++)
				{
					AbilityState a = p.AbilitySet[i];
					if (a.GetTurnCountAfterAbilityFilled() >= query)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public static bool Check_PassiveAbilityTurnCount(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		int query = GetIntParameter(1, param, 5);
		PlayerType type = GetPlayerTypeParameter(2, param);
		PlayerState[] players = type == PlayerType.User
			? WPGame.Instance.UserPlayers
			: WPGame.Instance.OpponentPlayers;

		foreach (PlayerState p in players)
		{
			if (p != null)
			{
				for (int i = 0; i < p.PassiveAbilitySet.Count; i++)
				{
					AbilityState a = p.PassiveAbilitySet[i];
					// Compares the raw float cooldown, whereas Check_PassiveAbilityReady rounds it
					// first.
					if (a.CurrentCooldown <= query)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public static bool Check_HumanOpponentTurnCount(string param)
	{
		int query = GetIntParameter(1, param);

		// Strictly greater than field 1, which defaults to 0. This check has no battle-scene
		// guard.
		return (WPGame.Instance.humanOpponentTurnCount > query);
	}


	public static bool Check_MatchWrong(string param)
	{
		if (!SceneFlowManager.Instance.InBattleScene()) return false;

		// Every field from 1 onward is a wrong-match turn count to accept. For example, fields "2"
		// and "4" pass when the user team's WrongMatchTurnCount is 2 or 4. An unparsable field
		// counts as 0, because int.TryParse writes 0 on failure.
		string[] queries = param.Split(TutorialModuleData.Separator);
		
		for (int i = 1; i < queries.Length; i++)
		{
			string q = queries[i].Trim();
			int numbers = int.MaxValue;
			int.TryParse(q, out numbers);
			if (WPGame.Instance.Teams[(int) PlayerType.User].WrongMatchTurnCount == numbers)
			{
				return true;
			}
		}
		
		return false;
	}

	public static bool Check_PlayerLevel(string param)
	{
		// Passes when the player rank is at least field 1, which defaults to 1.
		int targetLevel = GetIntParameter(1, param, 1);
		int curLevel = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetPlayerRank();

		return (curLevel >= targetLevel);
	}

	public static bool Check_ItemRewarded(string param)
	{
		string itemID = GetStringParameter(1, param);
		if (string.IsNullOrEmpty(itemID))
		{
			return false;
		}
		return Singleton<PlayerInfoScript>.Instance.GetInventoryCount(itemID) >= 0;
	}

	public static bool Check_WeaponTotalPower(string param)
	{
		int query = GetIntParameter(1, param, int.MaxValue);
		int curpower = 0;
		foreach (KeyValuePair<string, WeaponItem> k in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
		{
			if (k.Value == null) continue;
			curpower += k.Value.Talent();
		}
		return curpower >= query;
	}

	public static bool Check_WeaponCount(string param)
	{
		int query = GetIntParameter(1, param, int.MaxValue);
		int count = 0;
		foreach (KeyValuePair<string, WeaponItem> k in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Weapons)
		{
			if(k.Value == null) continue;
			count++;
		}
		return count >= query;
	}


	public static bool Check_ConsumableEquipped(string param)
	{
		// Field 1, parsed with bool.TryParse and defaulting to false, picks the comparison; field
		// 2 is the limit. Only selected IDs that resolve to ConsumableData are counted. For
		// example, two valid selections with a limit of 3 pass when isOverLimit is false and fail
		// when it is true.
		bool isOverLimit = GetBoolParameter(1, param);
		int count = GetIntParameter(2, param, int.MaxValue);

		int curCount = 0;
		WPPlayerData playerdata = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData;
		ConsumableData data = null;
		for (int i = 0; i < playerdata.SelectedConsumableIDs.Count; i++)
		{
			if (string.IsNullOrEmpty(playerdata.SelectedConsumableIDs[i])) continue;
			data = ConsumableDataManager.Instance.GetData(playerdata.SelectedConsumableIDs[i]);
			if (data != null)
			{
				curCount++;
			}
		}

		if (isOverLimit)
		{
			return curCount > count;
		}
		return curCount < count;
	}

	public static bool Check_NotOpeningMission(string param)
	{
		int query = GetIntParameter(1, param, int.MaxValue);
		// Strictly greater than field 1. A missing field gives int.MaxValue, which no int counter
		// can exceed, so the check then never passes.
		return Singleton<TutorialModuleController>.Instance.battleCountWithoutMissionMenu > query;
	}

	public static bool Check_SessionCount(string param)
	{
		int query = GetIntParameter(1, param, int.MaxValue);

		// this mod is for post-ftue stuff..
		// this sessioncount should be calculated accordingly..
		return Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SessionCountForTutorial > query;
	}

	public static bool Check_MissionUnlocked(string param)
	{
		// Field 1 may be empty; it is passed on unchanged.
		string query = GetStringParameter(1, param);
		// whichever mission is newly completed/discovered
		return Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsNewFtueMission(query);
	}
	
	///////////////
	// parameter conversion helpers
	public static string GetStringParameter(int _index, string _params, string _default = "")
	{
		// Returns the raw field at _index without trimming, or _default when the split has too few
		// fields. For example, a string with 2 fields returns _default for index 2.
		string[] querys = _params.Split(TutorialModuleData.Separator);

		if (querys.Length > _index)
		{
			return querys[_index];
		}

		return _default;
	}

	public static bool GetBoolParameter(int _index, string _params, bool _default = false)
	{
		string[] querys = _params.Split(TutorialModuleData.Separator);
		if (querys.Length > _index)
		{
			bool ret = _default;
			// bool.TryParse accepts "true" and "false" in any letter case; anything else yields
			// _default.
			if (bool.TryParse(querys[_index], out ret))
			{
				return ret;
			}
			else
			{
				return _default;
			}
		}
		
		return _default;
	}
	
	public static int GetIntParameter(int _index, string _params, int _default = 0)
	{
		int ret = _default;
		string[] querys = _params.Split(TutorialModuleData.Separator);
		if (querys.Length > _index)
		{
			// The default survives only when the field is absent. A present but unparsable field
			// yields 0, because int.TryParse sets its out value to 0 on failure:
			// GetIntParameter(2, p, int.MaxValue) with a non-numeric field 2 returns 0.
			int.TryParse(querys[_index], out ret);
		}
		return ret;
	}

	public static T GetEnumParameter<T>(int _index, string _params, T _default)
	{
		T ret = _default;
		string[] querys = _params.Split(TutorialModuleData.Separator);
		if (querys.Length > _index)
		{
			try
			{
				// Enum.Parse here is case-sensitive and throws on unknown names or an empty
				// string. The catch leaves ret at _default.
				ret = (T) Enum.Parse(typeof(T), querys[_index]);
			}
			catch
			{
				
			}
		}
		return ret;
	}


	private static PlayerType GetPlayerTypeParameter(int _index, string _params)
	{
		PlayerType ret = PlayerType.User;
		string[] querys = _params.Split(TutorialModuleData.Separator);
		
		if (querys.Length > _index)
		{
			string query = querys[_index];
			// Only the exact strings "User" and "Opponent" are recognised; anything else, or a
			// missing field, gives User.
			switch (query)
			{
				case "User":
					return PlayerType.User;
				case "Opponent":
					return PlayerType.Opponent;
			}
		}

		return ret;
	}
}
