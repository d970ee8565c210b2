using System;
using UnityEngine;
using MisaFen;

/// <summary>
/// Reacts to fighter animator states: idle trigger timing, yielding the fight flow while a state
/// plays, hand attach outside battle, and character offset on idle or defeat.
/// </summary>
public class CharacterAnimSmb : StateMachineBehaviour
{
    /// <summary>
    /// When set, leaving this state in battle tells the fight controller the animation sequence has
    /// completed.
    /// </summary>
    public bool IsExitSeqence = false;
    public bool ShowPlayerDuringAbility = false;
    /// <summary>
    /// When set, the fight controller is told to yield on entering this state in battle and
    /// released again on exit.
    /// </summary>
    public bool ShouldYield = false;
    private bool mIsInBattle;
    private string[] StateNames = { "M_Idle", "Ability", "Attack", "Vicotry", "HR", "Defeat" };

    private WrestlerModel model;
    /// <summary>
    /// Per behaviour instance, so the randomized idle trigger is scheduled once, on the first idle
    /// entry inside a battle.
    /// </summary>
    bool firsttimeLoaded = true;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //
        // NOTE: Non-ovelapping states (i.e. animator layers weighted 0) will still receive this far but they will continually update their "Time" variable 
        // even while idle. Using the GetLayerWeight here allows us to not activate this behavior if the layer is not in use. Note that "layerIndex" recorded
        // by this call is not 0-indexed, the base animator layer is 0.
        //
        if (animator.GetLayerWeight(layerIndex) == 0 && layerIndex != 0) { return; }

        model = animator.gameObject.GetComponent<WrestlerModel>();

        // Cached here and reused by OnStateExit, so exit relies on a prior enter having set it.
        mIsInBattle = SceneFlowManager.Instance.GetCurrentScene() == SceneFlowManager.Scene.Battle;
        bool idle = stateInfo.IsName("M_Idle");

        if (firsttimeLoaded)
        {
            if (idle)
            {
                if (mIsInBattle)
                {
                    // The random delay of 0.1 to 2.5 seconds keeps several fighters from starting
                    // their idle cycle in lockstep.
                    if (model != null)
                    {
                        model.TimedAnimTrigger(UnityEngine.Random.Range(0.1f, 2.5f), "Idle");
                    }
                    firsttimeLoaded = false;
                }
            }
        }
       
        if (mIsInBattle)
        {
            if (ShouldYield)
            {
                Singleton<WrestlerFightController>.Instance.SetYieldForAnimation(animator, true);
            }
        }

        CharacterCustomSetting ccs = animator.gameObject.GetComponent<CharacterCustomSetting>();
        if (ccs)
        {
            // Hand attach is requested outside battle, or when no WrestlerModel is present;
            // SetHandAttach also returns early in the battle scene itself.
            if (!mIsInBattle || !model)
            {
                ccs.SetHandAttach(true);
            }
        }

        if (model != null)
        { 
            if (stateInfo.IsName("Defeat") || stateInfo.IsName("StatusEffect"))
            {
                model.SetCharacterOffset(false);
            }
            else if (stateInfo.IsName("M_Idle"))
            { 
                model.SetCharacterOffset(true);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //
        // NOTE: Non-ovelapping states (i.e. animator layers weighted 0) will still receive this far but they will continually update their "Time" variable 
        // even while idle. Using the GetLayerWeight here allows us to not activate this behavior if the layer is not in use. Note that "layerIndex" recorded
        // by this call is not 0-indexed, the base animator layer is 0.
        //
        if (animator.GetLayerWeight(layerIndex) == 0 && layerIndex != 0) { return; }

        // Outside battle nothing below applies, so exit returns before any fight controller call.
        if (!mIsInBattle)
        {
            return;
        }

        if (IsExitSeqence)
        {
            if (mIsInBattle)
            {
                Singleton<WrestlerFightController>.Instance.OnAnimSequenceCompleted();
            }

            String clipName = GetAnimClipName(animator, layerIndex);
        }

        if (mIsInBattle)
        {
            if (ShouldYield)
            {
                Singleton<WrestlerFightController>.Instance.SetYieldForAnimation(animator, false);
            }
        }
    }

    /// <summary>
    /// Joins the names of all current clips on the layer, each followed by a newline; an empty
    /// layer gives an empty string.
    /// </summary>
    String GetAnimClipName(Animator animator, int layerIndex)
    {
        String result = string.Empty;
        AnimatorClipInfo[] acA = animator.GetCurrentAnimatorClipInfo(layerIndex);
        foreach (AnimatorClipInfo aci in acA)
        {
            result += aci.clip.name + "\n";
        }
        return result;
    }

    /// <summary>
    /// Prefers the clip being transitioned into. Indexing element zero throws if neither the next
    /// nor the current clip list has an entry.
    /// </summary>
    AnimatorClipInfo GetClipInfo(Animator _animator, int _layerIndex)
    {
        AnimatorClipInfo[] aciA = _animator.GetNextAnimatorClipInfo(_layerIndex);
        if (aciA.Length == 0)
            aciA = _animator.GetCurrentAnimatorClipInfo(_layerIndex);

        return aciA[0];
    }

    /// <summary>
    /// Returns the first listed name the state matches, or an empty string when none match.
    /// </summary>
    String GetStateName(AnimatorStateInfo _stateInfo)
    {
        for (int i = 0; i < StateNames.Length; i++)
        {
            if (_stateInfo.IsName(StateNames[i]))
            {
                return StateNames[i];
            }
        }

        return string.Empty;
    }
}
