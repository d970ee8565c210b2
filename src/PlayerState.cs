/*
 * Holds one combatant's live battle state: clamped stat values, current and maximum HP, the
 * ability slots built from a wrestler item, and a list of timed status effects. Init copies
 * abilities from the wrestler, keeping empty slots as nulls, and ranks them. It then calls
 * InitStats, which applies boosts and, for non-PVP opponents, quest scaling before snapshotting
 * base stats; Reset and UpdateStats repeat only that last step. Effects enter through the Add
 * methods, which ignore eliminated players and reject harmful effects under Immunity.
 * ProcessDamageBoostEffects, ProcessRecurringEffects, ProcessTargetingEffects and
 * CalculateHealthEffects tick them each turn, drop entries that reach zero turns and raise
 * OnStatusEffectAddOrRemove.
 */
using UnityEngine;
using JsonFx.Json;
using MisaFen;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Xml.Serialization;
using JsonFx.Serialization.Resolvers;
using MisaFen.LORNETIAAnalytics;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Stat setters clamp negatives to zero, but HP itself is unclamped, so it can go below zero and
/// Eliminated still reads true for any value at or under zero.
/// </summary>
[System.Serializable]
public class PlayerState
{

    #region private fields

    /// <summary>
    /// Snapshot of the seven stat values taken at the end of InitStats, indexed by the integer
    /// value of WrestlerStat; later changes to the live properties leave it untouched until the
    /// next InitStats.
    /// </summary>
    private ObscuredInt[] mBaseStats = new ObscuredInt[7];
    private ObscuredInt _MaxHP;
    private ObscuredInt _ATK;
    private ObscuredInt _RCV;
    private ObscuredInt _LCK;
    private ObscuredInt _PWR;
    private ObscuredInt _AGI;
    private ObscuredInt _TEC;
    private ObscuredInt _RES;
    private ObscuredInt _CHT;
    private ObscuredInt _Damage;
    /// <summary>
    /// HP the wrestler carried into the match, set by Init from the wrestler's current HP and by
    /// Resurrect to MaxHP; InitStats rebuilds HP from it, so Reset restores this value rather than
    /// full health.
    /// </summary>
    private ObscuredInt _MatchStartHP;
    /// <summary>
    /// Bonus ability levels per gem color, raised by IncreaseAbilityLevel and read through
    /// GetAbilityLevelBonus.
    /// </summary>
    private Dictionary<GemType, int> increasedAbilityLevels;

    #endregion //private fields

    #region public fields

    /// <summary>
    /// Active ability slots, parallel to the wrestler's AbilitySet: an empty wrestler slot becomes
    /// a null entry so list positions match slot indices, and every loop over it must skip nulls.
    /// </summary>
    public List<AbilityState> AbilitySet = new List<AbilityState>();
    /// <summary>
    /// Passive abilities followed by abilities granted by weapon effects; it may also hold nulls
    /// for empty passive slots.
    /// </summary>
    public List<AbilityState> PassiveAbilitySet = new List<AbilityState>();
 
    /// <summary>
    /// Every status effect on this player, of all kinds, in the order added. The tick loops walk it
    /// backwards so RemoveAt does not shift entries they have yet to visit.
    /// </summary>
    public List<StatusEffectInfo> statusEffectList = new List<StatusEffectInfo>();
    public PlayerState()
    {
        // Every defined GemType starts at zero, so GetAbilityLevelBonus can index the dictionary
        // directly without a missing-key exception.
        increasedAbilityLevels = new Dictionary<GemType, int>();
        foreach(GemType gt in Enum.GetValues(typeof(GemType)))
        {
            increasedAbilityLevels[gt] = 0;
        }
    }
    #endregion //public fields

    #region public properties

    /// <summary>
    /// Both flags are fixed at false, so every branch that tests pinned or inSubmission takes its
    /// not-pinned path.
    /// </summary>
    public ObscuredBool pinned { get { return false; } }
    public ObscuredBool inSubmission { get { return false; } }
    public PlayerType Type { get; set; }
    public WrestlerItem Wrestler { get; set; }
    public ObscuredInt allPlayersIndex { get; set; }
    public ObscuredInt MatchStartHP { get { return _MatchStartHP; } }
    public ObscuredInt MaxHP
    {
        get { return _MaxHP; }
        // Negative values clamp to zero, e.g. assigning -15 stores 0. The same clamp applies to
        // Damage and to each stat setter below.
        set { _MaxHP = Math.Max(0, value); }
    }
    public ObscuredInt HP { get; set; }
    public ObscuredBool Eliminated { get { return HP <= 0; } }
    public ObscuredInt Damage
    {
        get { return _Damage; }
        set { _Damage = Math.Max(0, value); }
    }
    public ObscuredInt ATK
    {
        get { return _ATK; }
        set { _ATK = Math.Max(0, value); }
    }
    public ObscuredInt PWR
    {
        get { return _PWR; }
        set { _PWR = Math.Max(0, value); }
    }
    public ObscuredInt AGI
    {
        get { return _AGI; }
        set { _AGI = Math.Max(0, value); }
    }
    public ObscuredInt TEC
    {
        get { return _TEC; }
        set { _TEC = Math.Max(0, value); }
    }
    public ObscuredInt RES
    {
        get { return _RES; }
        set { _RES = Math.Max(0, value); }
    }
    public ObscuredInt CHT
    {
        get { return _CHT; }
        set { _CHT = Math.Max(0, value); }
    }
    /// <summary>
    /// TurnCount and totalDamageDealt feed CalcAverageDamagePerTurn; InitStats zeroes both, along
    /// with cantLose.
    /// </summary>
    public ObscuredInt TurnCount { get; set; }
    public ObscuredBool cantLose { get; set; }
    public ObscuredInt totalDamageDealt { get; set; }
    /// <summary>
    /// Raised after effects are added or removed through this class's methods. Changes made
    /// directly to the list returned by GetStatusEffects do not raise it.
    /// </summary>
    public event Action<PlayerState> OnStatusEffectAddOrRemove;

    #endregion //public fields

    #region public methods
    /// <summary>
    /// Current target and whether it is locked; only SetTargetCharacter writes them.
    /// </summary>
    public PlayerState targetCharacter { get; private set; }
    public bool isTargetLocked { get; private set; }

    /// <summary>
    /// Returns the live value of a stat; any stat not listed, such as WrestlerStat.None, gives 0.
    /// HP comes from current HP, not MaxHP.
    /// </summary>
    public int GetStat( WrestlerStat stat )
    {
        switch( stat )
        {
	        case WrestlerStat.ATK:
	            return ATK;
	        case WrestlerStat.PWR:
	            return PWR;
	        case WrestlerStat.AGI:
	            return AGI;
	        case WrestlerStat.TEC:
	            return TEC;
	        case WrestlerStat.RES:
	            return RES;
            case WrestlerStat.CHT:
                return CHT;
            case WrestlerStat.HP:
                return HP;
	    }
        return 0;
    }

    /// <summary>
    /// Reads the backing fields directly; InitStats uses it to fill mBaseStats for the stat indices
    /// 0 through 6.
    /// </summary>
    public int GetRawStat(WrestlerStat stat)
    {
        switch (stat)
        {
            case WrestlerStat.ATK:
                return _ATK;
            case WrestlerStat.PWR:
                return _PWR;
            case WrestlerStat.AGI:
                return _AGI;
            case WrestlerStat.TEC:
                return _TEC;
            case WrestlerStat.RES:
                return _RES;
            case WrestlerStat.CHT:
                return _CHT;
            case WrestlerStat.HP:
                return HP;
        }
        return 0;    
    }
    
    public int GetBaseStat(WrestlerStat stat)
    {
        int statIdx = (int) stat;
        // The range check covers stats whose integer value falls outside the seven stored entries;
        // those return 0 rather than throwing.
        if (statIdx >= 0 && statIdx < mBaseStats.Length)
        {
            return mBaseStats[statIdx]; 
        }
        return 0;
    }



    #region initialization
    /// <summary>
    /// allPlayersIndex defaults to -1 when no index is given. The returned state has no wrestler
    /// yet, and Init must run before any stat or ability method because InitStats dereferences
    /// Wrestler.
    /// </summary>
    public static PlayerState Create(int allplayersindex = -1)
    {
        PlayerState state = new PlayerState();
        state.allPlayersIndex = allplayersindex;
        return state;
    }

    /// <summary>
    /// At battle start all stats are rebuilt with the live boosts; HP alone lost the opponent's
    /// quest scaling and could exceed an unboosted MaxHP.
    /// </summary>
    public void UpdateStats()
    {
        // Runs the full InitStats rebuild, so besides stats it also zeroes TurnCount, cantLose and
        // totalDamageDealt and calls Reset on every ability.
        InitStats();
    }

    public void Init(PlayerType player, WrestlerItem wrestler)
    {
        this.Type = player;
        this.Wrestler = wrestler;
        // In this mode the wrestler's current HP is first restored to its full HP, so the match
        // starts at full health; otherwise the wrestler carries in whatever current HP it had.
        if (Singleton<UIManager>.Instance.R1_FirstPlayable)
        {
            wrestler.SetCurrentHP(wrestler.HP);
        }
        _MatchStartHP = wrestler.CalculateCurrentHP();
        
        // Null slots stay as null entries, so each AbilityState's Index and list position equal
        // its wrestler slot. Only active abilities receive GetAbilityLevelBonus, so level bonuses
        // from IncreaseAbilityLevel reach them and not passives.
        for (int i = 0; i < wrestler.AbilitySet.Length; i++)
        {
            AbilityItem ai = wrestler.AbilitySet[i];
            if (ai != null)
            {
                AbilityState state = AbilityState.Create(this, ai, false, this.GetAbilityLevelBonus);
                state.Index = i;
                AbilitySet.Add(state);
            }
            else
            {
                AbilitySet.Add(null);
            }
        }

        // Runs once AbilitySet is complete and before passives are added; it ranks only active
        // abilities.
        CalcAbilityPriorityOrdinals();

        foreach (AbilityItem ai in Wrestler.PassiveAbilitySet)
        {
            if (ai != null)
            {
                AbilityState state = AbilityState.Create(this, ai, false, null);
                PassiveAbilitySet.Add(state);
            }
            else
            {
                PassiveAbilitySet.Add(null);
            }
        }

        // Weapon effect abilities are appended after the passive slots, so PassiveAbilitySet
        // positions beyond the wrestler's passive count belong to weapons.
        if (wrestler.WeaponSet != null)
        {
            foreach (WeaponItem w in wrestler.WeaponSet)
            {
                if (w != null && w.EffectItems != null)
                {
                    foreach (WeaponEffectItem effect in w.EffectItems)
                    {
                        if (effect.Ability != null)
                        {
                            AbilityState state = AbilityState.Create(this, effect.Ability, false, null);
                            PassiveAbilitySet.Add(state);
                        }
                    }
                }
            }
        }

        // Stats are built last, after every ability state exists, because InitStats ends by
        // resetting all abilities.
        InitStats();
        
    }

    /// <summary>
    /// Calls Reset on each non-null active and passive ability.
    /// </summary>
    private void InitAbilityStats()
    {
        foreach (var a in AbilitySet)
        {
            if (a != null)
            {
                a.Reset();
            }
        }
        foreach (var a in PassiveAbilitySet)
        {
            if (a != null)
            {
                a.Reset();
            }
        }
    }

    /// <summary>
    /// Updates the max fill amount for all abilities. This is needed when the team leader turn cap buffer ability is being applied.
    /// The boost controller is reapplied, and the max fill amount needs to be reset to use the new boosted cost.
    /// </summary>
    public void UpdateAbilityMaxFillAmount()
    {
        foreach (var a in AbilitySet)
        {
            if (a != null)
            {
                a.UpdateMaxFillAmount();
            }
        }

        foreach (var a in PassiveAbilitySet)
        {
            if (a != null)
            {
                a.UpdateMaxFillAmount();
            }
        }
    }

    private void InitStats()
    {
        // HP is boosted from the match start HP while MaxHP is boosted from the wrestler's full
        // HP, so a wrestler entering hurt starts below its maximum.
        HP = Singleton<BoostController>.Instance.ApplyHealth(Type, _MatchStartHP, Wrestler);
        MaxHP = Singleton<BoostController>.Instance.ApplyHealth(Type, Wrestler.HP, Wrestler);
        ATK = Wrestler.ATK;
        PWR = Wrestler.PWR;
        AGI = Wrestler.AGI;
        TEC = Wrestler.TEC;
        RES = Wrestler.RES;
        CHT = Wrestler.CHT;

        // Quest scaling applies only to opponents outside PVP. AIStatsFactors index 0 scales
        // health, and indexes 1 to 6 scale the six stats in the order assigned below. Each product
        // rounds up: ATK 75 with factor 1.5 gives 112.5, stored as 113.
        if (Type == PlayerType.Opponent && !Singleton<PlayerInfoScript>.Instance.StateData.IsPVP)
        {
            QuestLoadoutData questLoadout = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest.SetLoadout;
            // Regular quests scale both HP and MaxHP, faction feuds leave HP as boosted, and fight
            // cards scale HP but not MaxHP.
            if (!Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard && !Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
            {
                HP = Mathf.CeilToInt(HP * questLoadout.AIStatsFactors[0]);
                MaxHP = Mathf.CeilToInt(MaxHP * questLoadout.AIStatsFactors[0]);
            }
            else if(Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
            {
                HP = HP;
            }
            else
            {
                HP = Mathf.CeilToInt(HP * questLoadout.AIStatsFactors[0]);
            }

            // Faction feuds skip stat scaling entirely, so opponents there keep the wrestler's
            // values.
            if (!Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
            {

                ATK = Mathf.CeilToInt(ATK * questLoadout.AIStatsFactors[1]);
                PWR = Mathf.CeilToInt(PWR * questLoadout.AIStatsFactors[2]);
                AGI = Mathf.CeilToInt(AGI * questLoadout.AIStatsFactors[3]);
                TEC = Mathf.CeilToInt(TEC * questLoadout.AIStatsFactors[4]);
                RES = Mathf.CeilToInt(RES * questLoadout.AIStatsFactors[5]);
                CHT = Mathf.CeilToInt(CHT * questLoadout.AIStatsFactors[6]);
            }

            // Outside fight cards the scaled HP is written back as the wrestler's current HP.
            if (!Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard)
            {
                Wrestler.SetCurrentHP(HP);
            }
        }

        // The snapshot is taken after scaling, so base stats hold the scaled opponent values.
        for (int i = 0; i < 7; i++)
        {
            mBaseStats[i] = GetRawStat((WrestlerStat) i);
        }

        TurnCount = 0;
        cantLose = false;
        totalDamageDealt = 0;
        InitAbilityStats();
    }

    /// <summary>
    /// Same rebuild as UpdateStats: HP returns to the boosted match start HP, which need not equal
    /// MaxHP.
    /// </summary>
    public void Reset()
    {
        InitStats();
    }

    public bool HasUseableAbility()
    {
        // True when any non-null slot passes CanUseAbility; GetCharacterState uses this to report
        // Charged.
        return AbilitySet.Exists((AbilityState a) => { return a != null && CanUseAbility(a);});
    }

    public List<AbilityState> GetUseableAbilitySlots()
    {
        // A new list on each call, in AbilitySet order, without null slots or slots that fail
        // CanUseAbility.
        List<AbilityState> useableAbilities = new List<AbilityState>();
        for (int i=0;i<AbilitySet.Count;++i)
        {
            AbilityState a = AbilitySet[i];
            if (a != null && CanUseAbility(a))
            {
                useableAbilities.Add(a);
            }
        }
        return useableAbilities;
    }

    /// <summary>
    /// Returns the highest priority useable ability
    /// </summary>
    /// <param name="prioritize">if tru it sorts by priority and returns the highest</param>
    public int GetUseableAbilitySlot(bool prioritize = false)
    {
        // Without prioritize, the first useable slot in AbilitySet order wins. With it, abilities
        // are sorted by Priority, highest first, and the leading run of equal priorities is
        // counted; one of those is drawn at random. Example: priorities 5, 5, 3 give tieCount 2,
        // so the pick is between the two 5s. IndexOf maps the choice back to its AbilitySet slot,
        // null slots included; -1 means nothing is useable.
        List<AbilityState> useableAbilities = GetUseableAbilitySlots();

        if (useableAbilities.Count > 0)
        {
            int index = 0;
            if (prioritize)
            {
                // pre-sort all abilities so we can get a unique ordinal for each ability priority (ties can share the same ordinal)
                foreach(AbilityState a in useableAbilities)
                {
                    a.CacheAIAbilityPriority();
                }

                // List.Sort is not stable, so equal priorities may come out in any order; the tie
                // set is the same either way, and the random draw picks within it.
                useableAbilities.Sort(CompareAbilityStates);

                int tieCount = 0;
                {
                    int tieAbilityPriority = -1; // unused data range. this is just to prevent invalid index exceptions
                    foreach (AbilityState a in useableAbilities)
                    {
                        if (tieAbilityPriority < 0)
                        {
                            tieAbilityPriority = a.Priority;
                        }
                        if (a.Priority == tieAbilityPriority)
                        {
                            ++tieCount;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (tieCount > 1)
                {
                    index = LORNETIARandom.GetRandomIndex(tieCount);
                }
            }

            return this.AbilitySet.IndexOf(useableAbilities[index]); 

        }

        return -1;
    }
    public bool IsFinisherReady()
    {
        return (GetFinisherAbility(true) != null); //first finshier that is ready only
    }
    /// <summary>
    /// Returns the first finisher in slot order; with readyOnly it skips finishers that fail
    /// CanUseAbility. Null when none match.
    /// </summary>
    public AbilityState GetFinisherAbility(bool readyOnly = false)
    {
        foreach (var a in AbilitySet)
        {
            if (a != null)
            {
                if (a.IsFinisher())
                {
                    if (!readyOnly || CanUseAbility(a))
                    {
                        return a;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Orders by descending Priority: -1 when a1 is higher so it sorts earlier, 1 when lower, 0 on
    /// a tie.
    /// </summary>
    private int CompareAbilityStates(AbilityState a1, AbilityState a2)
    {
        int p1 = a1.Priority;
        int p2 = a2.Priority;
        if (p1 > p2)
        {
            return -1;
        }
        else if (p1 < p2)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Maps a gem color to the live stat it draws on. Loot always yields 1, and any unmapped color
    /// yields 0.
    /// </summary>
    public int GetStatForGemType(GemType gt)
    {
        switch (gt)
        {
            case GemType.Black:
                return ATK;
            case GemType.Red:
                return PWR;
            case GemType.Blue:
                return AGI;
            case GemType.Green:
                return TEC;
            case GemType.Yellow:
                return RES;
            case GemType.Purple:
                return CHT;
            case GemType.Loot:
                return 1;
        }
        return 0;
    }

    public float GetBaseStatForGemType(GemType gt)
    {
        // Unmapped colors become WrestlerStat.None, which GetBaseStat answers with 0 when its
        // integer value is outside the stored range. The int result widens to float.
        return GetBaseStat(GetWrestlerStatForGemType(gt));
    }

    /// <summary>
    /// Must stay in step with GetStatForGemType and with GetGemTypeForWrestlerStat, its inverse;
    /// unmapped colors give None.
    /// </summary>
    public static WrestlerStat GetWrestlerStatForGemType(GemType gt)
    {
		switch(gt)
		{
            case GemType.Black:
                return WrestlerStat.ATK;
            case GemType.Red:
                return WrestlerStat.PWR;
            case GemType.Blue:
                return WrestlerStat.AGI;
            case GemType.Green:
                return WrestlerStat.TEC;
            case GemType.Yellow:
                return WrestlerStat.RES;
            case GemType.Purple:
                return WrestlerStat.CHT;
        }
        return WrestlerStat.None;
    }

    /// <summary>
    /// Inverse of GetWrestlerStatForGemType; HP and any other unlisted stat give GemType.None.
    /// </summary>
    public static GemType GetGemTypeForWrestlerStat(WrestlerStat ws)
    {
        switch (ws)
        {
            case WrestlerStat.ATK:
                return GemType.Black;
            case WrestlerStat.PWR:
                return GemType.Red;
            case WrestlerStat.AGI:
                return GemType.Blue;
            case WrestlerStat.TEC:
                return GemType.Green;
            case WrestlerStat.RES:
                return GemType.Yellow;
            case WrestlerStat.CHT:
                return GemType.Purple;
        }
        return GemType.None;
    }

    public bool HasDefensiveAbility()
    {
        if (AbilitySet == null) return false;

        foreach (var a in AbilitySet)
        {
            if (a != null && a.Item != null && a.Item.Form != null && a.Item.Form.Defensive)
            {
                return true;
            }
        }

        return false;
    }


    public AbilityState GetAbilityState(string abilityID)
    {
        // Null placeholder slots in AbilitySet are skipped.
        return AbilitySet.Find(m=>m != null && m.Item != null && m.Item.Form !=null && m.Item.Form.ID == abilityID);
    }
    /// <summary>
    /// Rejects states missing an item or form, then requires CanBeUsed, then the pinned and
    /// submission rule in IsAbilityEligible.
    /// </summary>
    public bool CanUseAbility(AbilityState ability)
    {
        if (ability == null || ability.Item == null || ability.Item.Form == null) return false;

        if (!ability.CanBeUsed()) return false;
        return IsAbilityEligible(ability);
    }

    /// <summary>
    /// Defensive abilities are allowed only while pinned or in submission, and others only while
    /// neither applies. With both flags fixed at false, every defensive ability is ineligible.
    /// </summary>
    public bool IsAbilityEligible(AbilityState ability)
    {
        if (pinned || inSubmission)
        {
            if (!ability.Item.Form.Defensive) return false;
        }
        if (!pinned && !inSubmission)
        {
            if (ability.Item.Form.Defensive) return false;
        }
        return true;
    }

    private void TriggerStatusEffectAddOrRemove()
    {
        if (OnStatusEffectAddOrRemove != null)
        {
            OnStatusEffectAddOrRemove(this);
        }
    }

    /// <summary>
    /// The event fires only when the effect was actually in the list.
    /// </summary>
    public void RemoveStatusEffect(StatusEffectInfo statusEffect)
    {
        if (statusEffectList.Remove(statusEffect))
        {
            TriggerStatusEffectAddOrRemove();
        }
    }

    public void AddHealthEffect(int hp, int turnCount, bool isAreaOfEffect=false)
    {
        // Eliminated players take no new effects. A harmful effect is dropped while an Immunity
        // recurring effect is present; helpful ones always go in.
        if (Eliminated) { return; }

        HealthEffectInfo hei = new HealthEffectInfo(hp, turnCount, isAreaOfEffect);
        if (!hei.isPositiveEffect)
        {
            if (HasRecurringEffect(RecurringEffectInfo.Types.Immunity))
            {
                return;
            }
        }
        statusEffectList.Add(hei);
        TriggerStatusEffectAddOrRemove();
        Singleton<TutorialModuleController>.Instance.CheckTrigger("battle");
    }
    public void AddDamageBoost(GemType color, int damageBoostPercent, int turnCount, DamageBoostInfo.DamageType damageType)
    {
        if (Eliminated) { return; }
        DamageBoostInfo dbi = new DamageBoostInfo(color, damageBoostPercent, turnCount, damageType);

        if (!dbi.isPositiveEffect)
        {
            if (HasRecurringEffect(RecurringEffectInfo.Types.Immunity))
            {
                return;
            }
        }

        statusEffectList.Add(dbi);
        TriggerStatusEffectAddOrRemove();
        Singleton<TutorialModuleController>.Instance.CheckTrigger("battle");
    }
    public void AddRecurringEffect(AbilityState abilityState, int turnCount, Func<object, bool> callback, object param, RecurringEffectInfo.Types effectType, bool ignoreWhenPinned = false, bool processNow = true, bool addToExistingEffect = false)
    {
        if (Eliminated) { return; }
        // A turnCount of zero adds nothing and runs nothing.
        if(turnCount == 0) { return; }
        // With addToExistingEffect, an existing effect of the same type is reused and extended
        // instead of a second one being added; the new callback, parameter and ability are then
        // ignored.
        RecurringEffectInfo rei = (addToExistingEffect) ? FindRecurringEffect(effectType) : null;
        bool foundRecurringEffect = (rei != null);
        if (!foundRecurringEffect)
        {
            rei = new RecurringEffectInfo(abilityState, turnCount, callback, param, effectType, ignoreWhenPinned);
        }
        // When an effect was found, immunity is judged on that effect's own positivity, so a
        // harmful existing effect under immunity is left unchanged.
        if (!rei.isPositiveEffect)
        {
            if (HasRecurringEffect(RecurringEffectInfo.Types.Immunity))
            {
                return;
            }
        }

        // processNow ticks the effect once immediately. For a new effect with turnCount 1 whose
        // callback returns true, turnsLeft falls to 0 and it is never stored, so it acts once.
        if (processNow)
        {
            ProcessRecurringEffect(rei);
        }

        if (foundRecurringEffect)
        {
            // update the turns left if allo fthem are not indefnitiely long (signified by 0 turns left)
            if ((int)rei.turnsLeft >= 0)
            {
                // Example: 2 turns left plus a turnCount of 3 gives 5. A negative count, which
                // ProcessRecurringEffect never decrements, is left as is.
                rei.turnsLeft = (int)rei.turnsLeft + turnCount;
            }
        }
        else if ((int)rei.turnsLeft != 0)
        {
            // New effects are stored only if turns remain after the optional immediate tick. A
            // negative count is stored and never expires through ProcessRecurringEffects, which
            // removes only at zero.
            statusEffectList.Add(rei);
            TriggerStatusEffectAddOrRemove();
            Singleton<TutorialModuleController>.Instance.CheckTrigger("battle");
        }
    }

    public void AddTargetingEffect(TargetingEffectInfo.Types _type, int _turnCount, int _percentChance = -1)
    {
        if (Eliminated) { return; }
        //increment duration if the status effect supports multiple instances at once and the number of turns is not 0 for indefinite length
        TargetingEffectInfo tei = FindTargetingEffect(_type, _percentChance);
        // The lookup always runs, so a second effect of the same type and chance extends the first
        // rather than adding a duplicate. With the default chance of -1, any effect of that type
        // matches.
        bool foundTargetingEffect = (tei != null);
        if (!foundTargetingEffect)
        {
            tei = new TargetingEffectInfo(_type, _turnCount, _percentChance);
        }
        if (!tei.isPositiveEffect)
        {
            if (HasRecurringEffect(RecurringEffectInfo.Types.Immunity))
            {
                return;
            }
        }
        if (foundTargetingEffect)
        {
            // update the turns left if they are not indefinitely long (signified by 0 turns left)
            if ((int)tei.turnsLeft >= 0)
            {
                // Example: 1 turn left plus 2 gives 3; a negative count is left unchanged.
                tei.turnsLeft = (int)tei.turnsLeft + _turnCount;
            }
        }
        else
        {
            statusEffectList.Add(tei);
            TriggerStatusEffectAddOrRemove();
            Singleton<TutorialModuleController>.Instance.CheckTrigger("battle");
        }
    }

    public bool HasRecurringEffect(RecurringEffectInfo.Types effectType)
    {
        return (FindRecurringEffect(effectType) != null);
    }

    /// <summary>
    /// Returns the first match in insertion order, or null; later effects of the same type are
    /// never returned.
    /// </summary>
    public RecurringEffectInfo FindRecurringEffect(RecurringEffectInfo.Types effectType)
    {
        foreach(StatusEffectInfo stati in statusEffectList)
        {
            RecurringEffectInfo rei = stati as RecurringEffectInfo;
            if(rei!= null && rei.Type == effectType )
            {
                return rei;
            }
        }
        return null;
    }

    public bool HasTargetingEffect(TargetingEffectInfo.Types effectType)
    {
        return (FindTargetingEffect(effectType) != null);
    }

    /// <summary>
    /// Returns the first match in insertion order, or null.
    /// </summary>
    public TargetingEffectInfo FindTargetingEffect(TargetingEffectInfo.Types effectType, int percentChance = -1)
    {
        foreach (StatusEffectInfo stati in statusEffectList)
        {
            TargetingEffectInfo tei = stati as TargetingEffectInfo;
            if (tei != null && tei.Type == effectType)
            {
                // when a percentage chance is specified, additionally verify that value is equal.
                // that difference means that we don't need to dupe the logic that finds a matching targeting effect
                if (percentChance <= 0 || tei.percentChance == percentChance)
                {
                    return tei;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live list, not a copy; edits made through it bypass the change event.
    /// </summary>
    public List<StatusEffectInfo> GetStatusEffects()
    {
        return statusEffectList;
    }

    /// <summary>
    /// Remove the lastending Positive/Negative Effects, depending on 'positive'
    /// </summary>
    /// <param name="positive"></param>
    /// <param name="count"></param>
    public int ClearStatusEffects(bool positive, int count)
    {
        // Removes the earliest-added matching effects first, since the scan starts at index 0 and
        // Add appends. Example: P1, N1, P2, P3 with positive true and count 2 removes P1 and P2,
        // leaves N1, P3 and returns 2. The index advances only on a skip, because RemoveAt shifts
        // the next entry into the current position.
        if (count <= 0) return 0;

        int removed = 0;
        int cur = 0;
        while(cur < statusEffectList.Count)
        {
            if (statusEffectList[cur].isPositiveEffect == positive)
            {
                statusEffectList.RemoveAt(cur);
                ++removed;
                if (removed >= count) break;
            }
            else
            {
                ++cur;
            }
        }

        if (removed > 0)
        {
            TriggerStatusEffectAddOrRemove();
        }
        return removed;
    }


    /// <summary>
    /// Invoke all health status effects on this player and update turn counts
    /// </summary>
    /// <returns> The total health recovered by effects on this player </returns>
    public Dictionary<StatusEffectData.EffectType, int> CalculateHealthEffects()
    {
        // Only effects marked by SetTurnPassedForHealthEffects are applied, so one added after
        // that call waits a round. Amounts are summed per effect type. Example: hp 50 with 2 turns
        // left adds 50 and leaves 1; the next call adds 50 again, reaches 0 and removes it. A
        // negative count adds on every call and is never removed.
        bool removed = false;
        Dictionary<StatusEffectData.EffectType, int> totalHealthRecovered = new Dictionary<StatusEffectData.EffectType, int>();
        for(int i = statusEffectList.Count-1; i>= 0; --i)
        {
            HealthEffectInfo hei = statusEffectList[i] as HealthEffectInfo;
            if(hei == null)
            {
                continue;
            }
            if (!hei.turnPassed) { continue;  }
            if(hei.turnsLeft != 0)
            {
                if (!totalHealthRecovered.ContainsKey(hei.Data.Type))
                {
                    totalHealthRecovered[hei.Data.Type] = hei.hp;
                }
                else
                {
                    totalHealthRecovered[hei.Data.Type] += hei.hp;
                }
            }
            if(hei.turnsLeft > 0)
            {
                hei.turnsLeft = hei.turnsLeft - 1;
            }
            if (hei.turnsLeft == 0)
            {
                statusEffectList.RemoveAt(i);
                removed = true;
            }
        }

        if (removed)
        {
            TriggerStatusEffectAddOrRemove();
        }
        return totalHealthRecovered;
    }

    /// <summary>
    /// Marks every current health effect as ready; CalculateHealthEffects skips any effect not yet
    /// marked.
    /// </summary>
    public void SetTurnPassedForHealthEffects()
    {
        foreach (StatusEffectInfo stat in statusEffectList)
        {
            HealthEffectInfo hei = stat as HealthEffectInfo;
            if (hei == null) { continue; }
            hei.turnPassed = true;
        }
    }

    public int CalculateDamageBoostPercent(GemType color, DamageBoostInfo.DamageType damageType)
    {
        // Sums boosts that match the damage type and still have positive turns; GemType.None as
        // the color accepts any boost color. Example: matching 20 and 30 percent boosts give 50.
        // Nothing is decremented here.
        int totalBoost = 0;
        for (int i = statusEffectList.Count-1; i >= 0; --i)
        {
            DamageBoostInfo dbi = statusEffectList[i] as DamageBoostInfo;
            if (dbi == null) { continue; }
            if (!dbi.DoesMatchDamageType(damageType)) { continue; }
            if (dbi.turnsLeft > 0)
            {
                if (color == GemType.None || PZGameBlock.DoBlockColorsMatch(dbi.color, color, PZGameBlock.BlockColorMatchType.MatchAny))
                {
                    totalBoost += dbi.damageBoostPercent;
                }
            }
        }
        return totalBoost;
    }

    /// <summary>
    /// Decrement turns on DamageBoos and remove if no turns are left
    /// </summary>
    public void ProcessDamageBoostEffects(bool isMyTeamsTurn)
    {
        // Only boosts whose data is experienced on the side given by isMyTeamsTurn tick; the rest
        // wait for the other side's turn. Each drops one turn and is removed at zero, while
        // negative counts stay.
        bool removed = false;

        for (int i = statusEffectList.Count-1; i >= 0; --i)
        {
            DamageBoostInfo dbi = statusEffectList[i] as DamageBoostInfo;
            if (dbi == null) { continue; }
            if (dbi.Data.IsExperiencedOnOwnTurn() != isMyTeamsTurn) { continue; }
            if (dbi.turnsLeft > 0)
            {
                dbi.turnsLeft = dbi.turnsLeft - 1;
            }
            if (dbi.turnsLeft == 0)
            {
                statusEffectList.RemoveAt(i);
                removed = true;
            }
        }
        if (removed)
        {
            TriggerStatusEffectAddOrRemove();
        }
    }

    /// <summary>
    /// Process the recurring effect, decrement the turns and remove if no turns are left
    /// </summary>
    public void ProcessRecurringEffects(bool isMyTeamsTurn)
    {
        // Same side filter as damage boosts. Each matching effect runs through
        // ProcessRecurringEffect and is removed once its turnsLeft reaches zero.
        bool removed = false;

        for (int i = statusEffectList.Count-1; i >= 0; --i)
        {
            RecurringEffectInfo rei = statusEffectList[i] as RecurringEffectInfo;
            if (rei == null) { continue; }
            if (rei.Data.IsExperiencedOnOwnTurn() != isMyTeamsTurn) { continue; }
            ProcessRecurringEffect(rei);
            if (rei.turnsLeft == 0)
            {
                statusEffectList.RemoveAt(i);
                removed = true;
            }
        }

        if (removed)
        {
            TriggerStatusEffectAddOrRemove();
        }
    }

    private void ProcessRecurringEffect(RecurringEffectInfo info)
    {
        // Only effects with turns left run. WPGame's currentAbilityState is set to the effect's
        // ability before the callback. A turn is used up when there is no callback or it returns
        // true; a false return leaves turnsLeft unchanged, so the effect runs again next time.
        if (info.turnsLeft > 0)
        {
            Singleton<WPGame>.Instance.currentAbilityState = info.abilityState;
            if(info.effectCallback == null || info.effectCallback(info.effectCallbackParam))
            {
                info.turnsLeft = info.turnsLeft - 1;
            }

        }
    }

    /// <summary>
    /// Decrement turns on targeting effect and remove if no turns are left
    /// </summary>
    public void ProcessTargetingEffects(bool isMyTeamsTurn)
    {
        // Matching targeting effects tick and expire only while neither pinned nor in submission;
        // both flags are false, so the countdown always runs.
        bool removed = false;

        for (int i = statusEffectList.Count-1; i >= 0; --i)
        {
            TargetingEffectInfo rei = statusEffectList[i] as TargetingEffectInfo;
            if (rei == null) { continue; }
            if (rei.Data.IsExperiencedOnOwnTurn() != isMyTeamsTurn) { continue; }
            if (!pinned && !inSubmission)
            {
                if (rei.turnsLeft > 0)
                {
                    rei.turnsLeft = rei.turnsLeft - 1;
                }
                if (rei.turnsLeft == 0)
                {
                    statusEffectList.RemoveAt(i);
                    removed = true;
                }
            }
        }

        if (removed)
        {
            TriggerStatusEffectAddOrRemove();
        }
    }
    #endregion //status effects

    public int GetPlayerIndex()
    {
        return Type.IntValue;
    }

    /// <summary>
    /// Count includes null placeholder slots, so a wrestler whose slots are all empty still returns
    /// true; only a list with no entries returns false.
    /// </summary>
    public bool CanTakeActiveTurn()
    {
        // no active ability. do not consider taking this player's active turn
        if (AbilitySet.Count == 0)
        { 
            return false;
        }
        return true;
    }

    public bool ShouldSkipTurn()
    {
        return HasRecurringEffect(RecurringEffectInfo.Types.SkipNumberOfTurns); //there is a recurrent effect of skipping turns
    }

    public int GetAILevel()
    {
        return Wrestler.AILevel;
    }

    /// <summary>
    /// Zero or negative TurnCount returns 0 rather than dividing. Example: 900 damage over 4 turns
    /// gives 225.
    /// </summary>
    public float CalcAverageDamagePerTurn()
    {
        if (this.TurnCount <= 0)
        {
            return 0f;
        }

        return (float)this.totalDamageDealt / (float) this.TurnCount;
    }

    /// <summary>
    /// Return the exact number of color combinations the AI can evaluate.
    /// May be different from the value set on LookaheadLevel in case Avg Damage per Turn is active.
    /// </summary>
    /// <returns></returns>
    public int GetAILookaheadLevel()
    {
        // Negative AI levels map straight to a lookahead: -1 gives 0, -3 gives 2. Non-negative
        // levels read LookaheadLevel from the level data, or 0 when none is found.
        int actualAILevel = this.GetAILevel();
        if (actualAILevel < 0)
        {
            return -(actualAILevel + 1);// Negative level goes up to 0 so add one more 
        }
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return 0;
        }
        return aiLevelData.LookaheadLevel;
    }

    /// <summary>
    /// This getter and the ones below fall back to zero when GetAILevelData returns null, which
    /// includes every negative AI level.
    /// </summary>
    public float GetAITagHPThresholdPercent_Self()
    {
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return 0.0f;
        }
        return aiLevelData.TagHPThresholdPercent_Self;
    }

    public float GetAITagHPThresholdPercent_Partner()
    {
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return 0.0f;
        }
        return aiLevelData.TagHPThresholdPercent_Partner;
    }

    public int GetAIFiveMatchPriority()
    {
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return 0;
        }
        return aiLevelData.FiveMatchPriority;
    }

    public float GetAIHighestDamageChancePercent()
    {
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return 0.0f;
        }

        return aiLevelData.HighestDamageChancePercent;
    }

    public int GetAIGemModifierPriority_AffectsSelf(GemModifier modifier)
    {
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return 0;
        }

        return aiLevelData.GetGemModifierPriority_AffectsSelf(modifier);
    }

    public int GetAIGemModifierPriority_AffectsOpponent(GemModifier modifier)
    {
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return 0;
        }
        
        return aiLevelData.GetGemModifierPriority_AffectsOpponent(modifier);
    }




    /// <summary>
    /// Negative levels have no data and give null; otherwise the level is looked up by its decimal
    /// string, so level 4 is fetched with the key "4".
    /// </summary>
    public AILevelData GetAILevelData()
    {
        int aiLevel = GetAILevel();
        if (aiLevel < 0)
        {
            return null;
        }

        return DataManagerCore<AILevelDataManager, AILevelData>.Instance.GetData(aiLevel.ToString(), true);
    }

    /// <summary>
    /// Unlike the numeric getters, this returns null rather than an empty list when no data exists.
    /// </summary>
    public List<AITargetingPriority> GetAITargetingPriorityList()
    {
        AILevelData aiLevelData = this.GetAILevelData();
        if (aiLevelData == null)
        {
            return null;
        }

        return aiLevelData.TargetingPriorityList;
    }


    /// <summary>
    /// A locked target cannot be replaced by another locking call, but a non-locking call always
    /// replaces it and clears the lock. Example: locked on A, SetTargetCharacter(B, true) is
    /// ignored, while SetTargetCharacter(B, false) targets B unlocked.
    /// </summary>
    public void SetTargetCharacter( PlayerState _target, bool shouldLockTarget)
    {
        if(shouldLockTarget == true && isTargetLocked == true) {
            return;
        }

        targetCharacter = _target;
        isTargetLocked = shouldLockTarget;
    }

    /// <summary>
    /// Amounts accumulate per color, and a negative amount lowers the bonus. A missing key is
    /// added, though the constructor already seeds every defined color.
    /// </summary>
    public void IncreaseAbilityLevel(GemType color, int amount)
    {
        if (!this.increasedAbilityLevels.ContainsKey(color))
        {
            this.increasedAbilityLevels[color] = amount;
        }
        else
        {
            this.increasedAbilityLevels[color] += amount;
        }
    }

    /// <summary>
    /// Converts an ability slot to its color and raises that color, so every ability sharing the
    /// color gains the bonus. Indexes outside the wrestler's slots, or empty slots, are ignored.
    /// </summary>
    public void IncreaseAbilityLevel(int abilityIndex, int amount)
    {
        if (Wrestler != null && Wrestler.AbilitySet != null)
        {
            if (abilityIndex >= 0 && abilityIndex < Wrestler.AbilitySet.Length && Wrestler.AbilitySet[abilityIndex] != null)
            {
                this.IncreaseAbilityLevel(Wrestler.AbilitySet[abilityIndex].Form.CType, amount);
            }
        }
    }

    public void ClearIncreasedAbilityLevel(GemType color)
    {
        this.increasedAbilityLevels[color] = 0;
    }

    public int GetAbilityLevelBonus(GemType color)
    {
        // Outside an active WPGame instance bonuses read as 0, so stored increases take effect
        // only during a game.
        if (Singleton<WPGame>.HasInstance)
        {
            return increasedAbilityLevels[color];
        }
        return 0;
    }

    private void CalcAbilityPriorityOrdinals()
    {
        int i;
        AbilityState a;
        
        // In PVP the first three slots take their priority from configured tray positions,
        // replacing the value on the item; later slots keep their own.
        if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP)
        {
            for (i = 0; i < AbilitySet.Count && i < 3; ++i)
            {
                a = AbilitySet[i];

                if (a != null && a.Item != null)
                {
                    switch (i)
                    {
                        case 0:
                            a.Item.AbilityPriority = MisaFen.DataManagerCore<PVPConfigDataManager, DummyData>.Instance.MoveTrayPos1;
                            break;
                        case 1:
                            a.Item.AbilityPriority = MisaFen.DataManagerCore<PVPConfigDataManager, DummyData>.Instance.MoveTrayPos2;
                            break;
                        case 2:
                            a.Item.AbilityPriority = MisaFen.DataManagerCore<PVPConfigDataManager, DummyData>.Instance.MoveTrayPos3;
                            break;
                    }
                }
            }
        }


        // Null placeholders are dropped before sorting. This reads aStates[i].Item without a null
        // check, so a null Item would throw.
        List<AbilityState> aStates = new List<AbilityState>(AbilitySet);
        // Sorting a copy leaves AbilitySet slot order untouched.
        aStates.RemoveAll(s => s == null);
        aStates.Sort(WPGame.CompareAbilitiesByPriority);

        int tieAbilityPriority = -1;
        int ordinal = 1;

        // Walking back from the end of the sorted list, ordinal starts at 1 and rises by one each
        // time a non-negative priority differs from the previous one; negative priorities always
        // get 1. Example: if the list ends with 7, 7, 3, then 3 gets 1 and both 7s get 2.
        for (i = aStates.Count - 1; i >= 0; --i)
        {
            if (aStates[i].Item.AbilityPriority >= 0 && tieAbilityPriority >= 0 && aStates[i].Item.AbilityPriority != tieAbilityPriority)
            {
                ++ordinal;
            }

            aStates[i].AbilityPriorityOrdinal = (aStates[i].Item.AbilityPriority >= 0) ? ordinal : 1;
            tieAbilityPriority = aStates[i].Item.AbilityPriority;
        }
    }
    #endregion //pubic methods

    #region States

    public void Eliminate() {
        // HP 0 makes Eliminated true, which also stops new status effects; CostFilled is zeroed on
        // each active ability, and passives are left as they are.
        HP = 0;  
        // Null slots in AbilitySet are skipped.
        foreach (var moves in AbilitySet)
        {
            if (moves != null)
            {
                moves.CostFilled = 0;
            }
        }
    }
    public void Resurrect() {
        // Both HP and the match start HP become MaxHP, so a later InitStats rebuilds HP from full
        // health instead of the earlier starting HP.
        HP = MaxHP;
        _MatchStartHP = MaxHP;
    }
    
    public CharacterState GetCharacterState()
    {
        // Checks run in order, Dead before Charged before Critical. Critical means HP below the
        // truncated fifth of MaxHP: MaxHP 1004 gives 200, so HP 199 is Critical and 200 is Normal.
        if (Eliminated) { return CharacterState.Dead; }
        if( HasUseableAbility() )
        {
            return CharacterState.Charged;
        }
        // quick logic to check for critical state
        if( HP < (int)(MaxHP * .2f) )
        {
            return CharacterState.Critical;
        }
        
        return CharacterState.Normal;
    }

    public string GetPortraitTexturePath(CharacterState _state, bool tall = true)
    {
        // Every path shares this folder prefix; Attack and Charged share the ability portrait, and
        // any unlisted state falls back to the normal portrait.
        string assetPath = "UI/Wrestlers/";
        
        switch (_state)
        {
            case CharacterState.Dead:
                return assetPath + "Portrait_Character_Dead";
            case CharacterState.Normal:
                return assetPath + Wrestler.PortraitTexture;
            case CharacterState.Attack:
            case CharacterState.Charged:
                return assetPath + Wrestler.PortraitAbilityTexture;
            case CharacterState.Critical:
                 return assetPath + Wrestler.PortraitCriticalTexture;
            default:
                 return assetPath + Wrestler.PortraitTexture;

        }
    }

    /// <summary>
    /// Calls IncrementChargedTurnCount on each non-null active slot; passives are not counted.
    /// </summary>
    public void IncrementAbilityChargedTurnCount()
    {
        if (AbilitySet != null)
        {
            for (int i = 0; i < AbilitySet.Count; ++i)
            {
                if (AbilitySet[i] != null)
                {
                    AbilitySet[i].IncrementChargedTurnCount();
                }
            }
        }
    }

    #endregion
}

/// <summary>
/// Portrait and status states; GetCharacterState itself produces only Dead, Charged, Critical and
/// Normal.
/// </summary>
public enum CharacterState
{
    Normal,
    Attack,
    Charged,
    Critical,
    Dead,
    Unknown

}
