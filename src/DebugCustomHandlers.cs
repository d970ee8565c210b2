/*
 * Holds inspector-editable debug settings for display toggles, wrestler and skin overrides and AI
 * or damage switches. WrestlerAnimDebug can also rotate its first player-one and player-two debug
 * slots through the rarity-6 wrestlers from the WrestlerDataManager database. Each side remembers
 * which wrestlers it has already used, so repeated calls walk through the set before starting
 * again. After each pick it calls WPGame.DebugCycleJaeger.
 */
using System;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;

[Serializable]
public class PerformanceDebug
{
    public float            timeScale               = 1f;
    public bool             charNameDisplay         = false;
    public bool             fpsDisplay              = false;
    public bool             inputLockStatusDisplay  = false;
    public bool             timeScaleDisplay        = false;
    public bool             gameStateDisplay        = false;
    public bool             qualityLevelDisplay     = false;
    public bool             animClipDisplay         = false;
    public bool             triCountDisplay         = false;
    public bool             tutorialStateDisplay    = false;
    public bool             memoryStateDisplay      = false;
    public int              printInputLockCount     = 0;
    public bool             shouldPrint             = false;
}

[Serializable]
public class WrestlerSkinDebug
{
    public string           SS                      = null;
    public string           Skin                    = null;
    public string           SelectedAbilities       = null;
    public string           WeaponModelPackage      = null;
    public string           WeaponAnimPackage       = null;

    public WrestlerSkinDebug(string _id)
    {
        SS = _id;
    }
}

[Serializable]
public class WrestlerAnimDebug
{
    /// <summary>
    /// Five slots per side. The cycling code writes only index 0; the other entries stay null
    /// unless set in the inspector.
    /// </summary>
    public WrestlerSkinDebug[]  DebugP1Wrestlers = new WrestlerSkinDebug[5];
    public WrestlerSkinDebug[]  DebugP2Wrestlers = new WrestlerSkinDebug[5];

    public string               DebugBattleGround   = null;
    public List<string>         PropPackageNames    = null;
    public bool                 MaxOutDebugWrestlers            = false;
    public int                  DebugVictoryVar     = -1;
    public int                  DebugComboTier      = -1;
    public int                  DebugComboVar       = -1;
    public bool                 UseDebugAbilityPlayer           = false;
    public PlayerTypeEnum       WhoPlaysAbility                 = PlayerTypeEnum.User;
    public bool                 ForceAIAbilityUsage             = false;
    public bool                 ForceAITagUsage     = false;
    public bool                 SuspendAI           = false;
    public bool                 UseDebugAnim        = false;
    public bool                 DisableDamage       = false;
    public bool                 DisablePinMeter     = false;
    public bool                 MakeHardToBreakPin  = false;

    /// <summary>
    /// Wrestlers already handed out in the current round: one list for player one and one for each
    /// opponent type. The lists are kept separate so that switching the opponent type does not
    /// reset the other round.
    /// </summary>
    private List<WrestlerData>  CycledP1            = new List<WrestlerData >();
    private List<WrestlerData>  CycledP2J           = new List<WrestlerData>();
    private List<WrestlerData>  CycledP2K           = new List<WrestlerData>();

    /// <summary>
    /// The first pass fills player one from the Human set. The second pass fills player two from
    /// the Zombie set when _opponentType is Zombie, and from the Human set otherwise. Within a
    /// pass, the first wrestler in database order whose SSGroup.ID is not yet in the cycled list
    /// wins. For a set A, B, C, successive calls pick A, B, C and then A again.
    /// </summary>
    public void CycleDebugWrestlers(CharacterType _opponentType = CharacterType.Zombie)
    {
        var wrestlerList = WrestlerDataManager.Instance.GetDatabase();
        var jaegerSet = wrestlerList.FindAll(m => m.SSGroup.CharacterType == CharacterType.Human && m.Rarity == 6);
        var kaijuSet = wrestlerList.FindAll(m => m.SSGroup.CharacterType == CharacterType.Zombie && m.Rarity == 6);
        WrestlerData candidate = null;
        var cycleSets = jaegerSet;
        var cycledPointer = CycledP1;
        for (int i = 0; i < 2; i ++)
        {
            if (i == 0)
            {
                cycleSets = jaegerSet;
                cycledPointer = CycledP1;
            }
            else
            {
                cycleSets = (_opponentType == CharacterType.Zombie) ? kaijuSet : jaegerSet;
                cycledPointer = (_opponentType == CharacterType.Zombie) ? CycledP2K : CycledP2J;
            }

            // The round is over once every member of the set has been used. Clearing the list here
            // lets this same call pick the first wrestler again.
            if (cycleSets.Count == cycledPointer.Count)
            {
                cycledPointer.Clear();
            }
            foreach (var _wrestler in cycleSets)
            {
                var cycledWrestler = cycledPointer.Find(m => m.SSGroup.ID == _wrestler.SSGroup.ID);

                if (cycledWrestler == null && _wrestler.Rarity == 6)
                {
                    candidate = _wrestler;
                    cycledPointer.Add(_wrestler);
                    break;
                }
            }
            if (i == 0)
            {
                // Only the ID is copied into a new WrestlerSkinDebug. The skin, abilities and
                // weapon fields start as null.
                DebugP1Wrestlers[0] = new WrestlerSkinDebug(candidate.ID);
            }
            else
            {
                DebugP2Wrestlers[0] = new WrestlerSkinDebug(candidate.ID);
            }
            
        }
        

        WPGame.Instance.DebugCycleJaeger();
    }
}
