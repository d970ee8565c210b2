/*
 * Gathers boosts from time-limited and one-time boost records, trophies, skins, fight card and
 * faction feud slot bonuses, feud tokens, gear, weapons, trainers, link bonuses and class matchups
 * into per-character buff dictionaries, and applies them to battle numbers. UpdatePreviewBoosts
 * fills preview_buffs for the screens before a match, and UpdateFightBoosts fills buffs for the
 * live battle. Each outer list is indexed by side, and each side maps a character's group ID to
 * that character's buffs, keyed by buff or boost ID. The Apply and Get methods read the table that
 * matches the current scene through GetWrestlerDamageBoostR15, which sums the acting character's
 * buffs and its opponent's debuffs. InitLegalBoosts must run before slot and token boosts are
 * looked up, because those lookups search conditional_boosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DT.Common;
using DT.Dialog;
using DT.Data.Enum;
using DT.Data.Manager;
using DT.Game.Wrestling.Battle;
using DT.Game.Wrestling.Data;
using DT.Game.Wrestling.Data.Manager;
using DT.Game.Wrestling.Data.Model;
using WarpPrime.UI;
using DT.Controller;
using DT.WP.Controller;
using MisaFen;
using DT.Server.Tournament;
using DT.Game.FactionFeud.Model;
using MisaFen.UI;
using WarpPrime.UI.Battle;
using UnityEngine;
/// <summary>
/// Controller for Getting buffs list for gui and cache Damage Boost values from buffs
/// </summary>
public class BoostController : Singleton<BoostController>
{
    // for creating template boosts
    List<BoostItem> legal_boosts;
    /// <summary>
    /// Holds ConditionLimited boosts only, filled by InitLegalBoosts. PopulateConditionalBoosts
    /// resolves slot and token bonus IDs against this list, so it stays empty until InitLegalBoosts
    /// has run.
    /// </summary>
    List<BoostItem> conditional_boosts;

    /// <summary>
    /// Counts the non-gear buffs in the preview table for one wrestler. It returns 0 when either
    /// singleton is missing or no preview entry exists.
    /// </summary>
    public int GetBoostCountOfWreslter(WrestlerItem wrestlerItem, bool isOpponent = false)
    {
        int boostCount = 0;

        if (UIManager.HasInstance && BoostController.HasInstance)
        {
            // Preview table index 0 holds the player's side and index 1 the opponent's, matching
            // the order used in UpdatePreviewBoosts.
            int boostControllerIndex = 0;

            if (isOpponent)
            {
                boostControllerIndex = 1;
            }

            // The lookup key is the wrestler's SSGroup ID. GetPreviewBuffs has already dropped
            // entries whose Effect is None, so those are never counted.
            List<BuffData> buffList = BoostController.Instance.GetPreviewBuffs(boostControllerIndex, wrestlerItem.Form.SSGroup.ID);

            if (buffList != null)
            {
                foreach (var buff in buffList)
                {
                    // Gear buffs are left out of the count, so a wrestler whose only buffs come
                    // from gear reports 0.
                    if (buff.Source == BuffData.BuffSource.Gear)
                        continue;
                    boostCount++;
                }
            }
        }

        return boostCount;
    }

    // List<Buffs> for each player and each character
    List<
                Dictionary<                             // Player
                    string,                             // groupID of character
                    Dictionary<        // Buffs
                        string,                         // buff ID
                        BuffData                 // buff Data
                    >
                >
            > buffs;

    /// <summary>
    /// Same layout as buffs, but built for the screens before a match. It stays null until
    /// UpdatePreviewBoosts first runs, and every reader checks for that.
    /// </summary>
    List<Dictionary<string, Dictionary<string, BuffData>>> preview_buffs;

    /// <summary>
    /// Creates the boost lists and the live buff table. preview_buffs is not created here.
    /// </summary>
    void Start()
    {
        legal_boosts = new List<BoostItem>();
        conditional_boosts = new List<BoostItem>();
        buffs = new List<Dictionary<string, Dictionary<string, BuffData>>>();
    }

    /// <summary>
    /// Rebuilds legal_boosts and conditional_boosts from scratch. One-time boosts are restored from
    /// the player's save data first, then every boost definition is sorted by its duration type.
    /// </summary>
    public void InitLegalBoosts()
    {
        legal_boosts.Clear();
        conditional_boosts.Clear();

        // UserLimited boosts come only from the save data, because the loop below skips
        // UserLimited definitions.
        InitOneTimeBoosts(PlayerInfoScript.Instance.SaveData.PlayerData.ActiveBoosts);

        for (
                int i = 0;
                i < BoostDataManager.Instance.GetDataCount();
                i++
        )
        {
            BoostData boost_data = BoostDataManager.Instance.GetData(i);

            switch (boost_data.DurationType)
            {
                case Boost_Duration_Type.TimeLimited:
                {
                    // A time-limited boost is kept only while the server time lies between
                    // StartTime and EndTime, both bounds included. Outside that window, continue
                    // skips it entirely.
                    if (TFUtils.ServerTimeUtc < boost_data.StartTime
                            || TFUtils.ServerTimeUtc > boost_data.EndTime
                    )
                    {
                        continue;
                    }
                    // This break leaves only the switch, so an in-window time-limited boost falls
                    // through to the add below. So does any duration type not listed in the
                    // switch.
                    break;
                }
                case Boost_Duration_Type.UserLimited: { continue; }
                // Conditional boosts never go into legal_boosts. They are only reached through
                // slot or token bonus IDs in PopulateConditionalBoosts.
                case Boost_Duration_Type.ConditionLimited:
                {
                    BoostItem condition_boost = new BoostItem(boost_data);
                    conditional_boosts.Add(condition_boost);
                    continue;
                }
            }

            BoostItem success_boost = new BoostItem(boost_data);
            legal_boosts.Add(success_boost);
        }
    }

    /// <summary>
    /// Prunes UserLimited and TimeLimited entries whose end has passed the server time. Other
    /// duration types are never removed here.
    /// </summary>
    public void UpdateLegalBoosts()
    {
        for (
                int i = 0;
                i < legal_boosts.Count;
                i++
        )
        {
            BoostItem boost_item = legal_boosts[i];

            switch (boost_item.duration_type)
            {
                case Boost_Duration_Type.UserLimited:
                case Boost_Duration_Type.TimeLimited:
                {
                    // An entry is still valid at the exact moment of its end and is removed only
                    // once the server time is strictly later.
                    if (TFUtils.ServerTimeUtc <= boost_item.end)
                        continue;

                    legal_boosts.Remove(boost_item);
                    // Remove shifts the later items down one place, so the index steps back to
                    // avoid skipping the item that moved into slot i.
                    i--;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Copies only the UserLimited entries of target_list into legal_boosts. It is the load half of
    /// the round trip with SaveOneTimeBoosts.
    /// </summary>
    public void InitOneTimeBoosts(List<BoostItem> target_list)
    {
        for (
                int i = 0;
                i < target_list.Count;
                i++
        )
        {
            if (target_list[i].duration_type == Boost_Duration_Type.UserLimited)
            {
                legal_boosts.Add(target_list[i]);
            }
        }
    }

    /// <summary>
    /// Overwrites target_list with the UserLimited boosts that are still valid. Expired ones are
    /// pruned first, so they are dropped from the saved list.
    /// </summary>
    public void SaveOneTimeBoosts(List<BoostItem> target_list)
    {
        target_list.Clear();
        UpdateLegalBoosts();

        for (
                int i = 0;
                i < legal_boosts.Count;
                i++
        )
        {
            if (legal_boosts[i].duration_type == Boost_Duration_Type.UserLimited)
            {
                target_list.Add(legal_boosts[i]);
            }
        }
    }

    /// <summary>
    /// Starts a one-time boost at the current server time. Any other duration type is ignored.
    /// </summary>
    public void AddOneTimeBoost(BoostData data)
    {
        if (data.DurationType != Boost_Duration_Type.UserLimited)
            return;

        BoostItem success_boost = new BoostItem(data);

        success_boost.start = TFUtils.ServerTimeUtc;
        // Duration is counted in hours. A boost with duration 24 started at noon ends at noon the
        // next day, and UpdateLegalBoosts removes it after that.
        success_boost.end = TFUtils.ServerTimeUtc.AddHours(success_boost.duration);

        legal_boosts.Add(success_boost);
    }

    /// <summary>
    /// Decides whether a boost's event type fits the current match. A PVE-only boost is rejected in
    /// PVP and a PVP-only boost in PVE; every other combination returns true.
    /// </summary>
    public bool IsEventTypeLegal(BoostItem item)
    {
        // Inside the battle scene the live state's IsPVP flag decides the mode. Elsewhere the
        // pre-match game mode is used instead.
        if (SceneFlowManager.Instance.GetCurrentScene() == SceneFlowManager.Scene.Battle)
        {
            if (PlayerInfoScript.Instance.StateData.IsPVP)
            {
                if (item.event_type == Boost_Event_Type.PVE)
                {
                    return false;
                }
            }
            else
            {
                if (item.event_type == Boost_Event_Type.PVP)
                {
                    return false;
                }
            }
        }
        else
        {
            // Game modes other than PVE and PVP fall out of the switch, so any event type is
            // accepted for them.
            switch (PreMatchUtils.GetGameMode())
            {
                case MatchMode.PVE:
                {
                    if (item.event_type == Boost_Event_Type.PVP)
                    {
                        return false;
                    }
                    break;
                }
                case MatchMode.PVP:
                {
                    if (item.event_type == Boost_Event_Type.PVE)
                    {
                        return false;
                    }
                    break;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Wrestlers is a flat array in which each slot takes SlotCount consecutive entries. This
    /// returns true only when the wrestler appears in slot index before an empty entry.
    /// </summary>
    bool CheckSlotIsFilled(FightCard targetCard, WrestlerItem wrestler, int index)
    {
        // get starting index of slot in wrestler list for given index
        int targetWrestlerIndex = 0;

        // Sums the sizes of the earlier slots to find where slot index starts. With slot sizes 1,
        // 2 and 3, index 2 starts at entry 3 and covers entries 3 to 5.
        for (int targetSlot = 0; targetSlot < index; targetSlot++)
        {
            targetWrestlerIndex += targetCard.Slots[targetSlot].SlotCount;
        }

        // If the array is shorter than the slot's start, the slot is treated as unfilled.
        if (targetCard.Wrestlers.Length <= targetWrestlerIndex)
            return false;

        for (int targetSlot = 0; targetSlot < targetCard.Slots[index].SlotCount && targetWrestlerIndex + targetSlot < targetCard.Wrestlers.Length; targetSlot++)
        {
            // The first empty entry ends the search with false, even if the wrestler sits in a
            // later entry of the same slot.
            if (targetCard.Wrestlers[targetWrestlerIndex + targetSlot] == null)
            {
                return false;
            }

            if (targetCard.Wrestlers[targetWrestlerIndex + targetSlot] == wrestler)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Faction feud version: each roster team matches a slot by index. It returns false when no
    /// feud is active, when the index is past the teams, or when an empty entry comes before the
    /// wrestler.
    /// </summary>
    bool CheckSlotIsFilled(FactionFeudMember roster, WrestlerItem wrestler, int index)
    {
        if (FactionFeudManager.Instance.curFactionFeud == null)
        {
            return false;
        }

        if (roster.wrestlerTeams.Length <= index)
        {
            return false;
        }

        foreach (WrestlerItem item in roster.wrestlerTeams[index])
        {
            if (item == null)
            {
                return false;
            }

            if (item == wrestler)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Expands the feud opponent's active boost counts into a flat ID list with one entry per
    /// stack. For example, counts of A = 2 and B = 1 give A, A, B, in dictionary order. The list is
    /// empty outside a faction feud or when no matchup or boosts exist.
    /// </summary>
    public List<string> GetPVPOpponentFightCardBoosts()
    {
        List<string> boost_id_list = new List<string>();

        if (PlayerInfoScript.Instance.StateData.IsFactionFeud &&
            FactionFeudManager.Instance.curOpponentMatchup != null &&
            FactionFeudManager.Instance.curOpponentMatchup.activeBoosts != null)
        {
            foreach (KeyValuePair<string, int> entry in FactionFeudManager.Instance.curOpponentMatchup.activeBoosts)
            {
                for (int i = 0; i < entry.Value; i++)
                {
                    boost_id_list.Add(entry.Key);
                }
            }
        }

        return boost_id_list;
    }

    /// <summary>
    /// Builds one wrestler's boost list in this order: trophy boosts (own side only), skin boosts,
    /// slot and token boosts for the FC or FF mode, then the active boosts the data manager returns
    /// for the form and mode. The same ID may appear more than once; those copies are merged later
    /// in UpdateBuff.
    /// </summary>
    List<BoostItem> GetWrestlerBoosts(WrestlerItem wrestler, MatchMode matchMode, bool isOpponent = false)
    {
        List<BoostItem> boostList = new List<BoostItem>();

        if (!isOpponent)
        {
            AddBoostsToBoostItemList(boostList, GetTrophyBoosts());
        }

        AddBoostsToBoostItemList(boostList, GetSkinBoosts(wrestler));

        if (matchMode == MatchMode.FC)
        {
            boostList.AddRange(GetFightCardSlotBonusBoosts(wrestler, isOpponent));
        }
        else if (matchMode == MatchMode.FF)
        {
            boostList.AddRange(GetFactionFeudSlotBonusBoosts(wrestler, isOpponent));

            boostList.AddRange(GetFactionFeudTokenBoosts(wrestler, isOpponent));
        }

        List<BoostData> retrievedBoosts = BoostDataManager.Instance.GetActiveBoosts(wrestler.Form, matchMode);
        AddBoostsToBoostItemList(boostList, retrievedBoosts);
        return boostList;
    }

    /// <summary>
    /// Wraps each BoostData in a new BoostItem. A null list on either side makes this do nothing.
    /// </summary>
    void AddBoostsToBoostItemList(List<BoostItem> boostItems, List<BoostData> boostDatas)
    {
        if (boostItems != null && boostDatas != null)
        {
            boostItems.AddRange(boostDatas.Select(x => new BoostItem(x)));
        }
    }

    /// <summary>
    /// Replaces only the live battle table. preview_buffs is left untouched.
    /// </summary>
    public void ClearAllBuffs()
    {
        buffs = new List<Dictionary<string, Dictionary<string, BuffData>>>();
    }

    /// <summary>
    /// Converts boosts to buffs and merges those that share a boost ID into one entry. The array
    /// follows the dictionary's enumeration order, not the input order.
    /// </summary>
    public BuffData[] GetBuffList(BoostItem[] _boosts)
    {
        Dictionary<string, BuffData> _bufs = new Dictionary<string, BuffData>();

        foreach (BoostItem boost in _boosts)
        {
            BuffData buff = new BuffData(boost);
            if (buff != null)
            {
                UpdateBuff(_bufs, buff, boost.ID);
            }
        }

        List<BuffData> returnList = new List<BuffData>();

        foreach (KeyValuePair<string, BuffData> entry in _bufs)
        {
            returnList.Add(entry.Value);
        }

        return returnList.ToArray();
    }

    static void UpdateBuffs(Dictionary<string, BuffData> _bufs, List<BoostItem> _boosts)
    {
        foreach (BoostItem boost in _boosts)
        {
            BuffData buff = new BuffData(boost);
            if (buff != null)
            {
                UpdateBuff(_bufs, buff, boost.ID);
            }
        }
    }

    /// <summary>
    /// The key defaults to the buff's own BuffID. The first buff stored under a key is that
    /// instance itself, and each later buff with the same key is merged into it through
    /// MergeBuffEffect rather than added.
    /// </summary>
    static void UpdateBuff(Dictionary<string, BuffData> _buffs, BuffData _newBuff, string _buffKey = null)
    {
        if (_buffKey == null)
            _buffKey = _newBuff.BuffID;

        if (_buffs.ContainsKey(_buffKey))
        {
            _buffs[_buffKey].MergeBuffEffect(_newBuff);
        }
        else
        {
            _buffs.Add(_buffKey, _newBuff);
        }
    }

    /// <summary>
    /// Updates a dictionary of buffs with buffs from a character's Gears (Persistent Buffs), and adjusts param based on source
    /// </summary>
    /// <param name="_bufs"></param>
    /// <param name="_w"></param>
    public void UpdateGearBuffs(Dictionary<string, BuffData> _bufs, WrestlerItem _w)
    {
        foreach (BoostItem boost in _w.PersistentBuffs)
        {
            BuffData buff = new BuffData(boost);
            buff.Source = BuffData.BuffSource.Gear;
            if (buff != null)
            {
                // Prefixing the source name keeps gear buffs apart from boosts with the same ID. A
                // gear boost "X" is stored as "GearX" and is never merged with a plain "X" boost
                // entry.
                string _buffKey = buff.Source.ToString() + boost.ID;
                UpdateBuff(_bufs, buff, _buffKey);
            }
        }
    }

    /// <summary>
    /// Updates a dictionary of buffs with buffs from a character's weapons (Passive Buffs)
    /// IMPORTANT: Wrestler.WeaponSet must be called
    /// </summary>
    /// <param name="_bufs"></param>
    /// <param name="_w"></param>
    public void UpdateWeaponBuffs(Dictionary<string, BuffData> _bufs, WrestlerItem _w)
    {
        // A wrestler without a weapon set adds nothing.
        if (_w != null &&
                _w.WeaponSet != null)
        {
            foreach (WeaponItem weapon in _w.WeaponSet)
            {
                foreach (WeaponEffectItem effectItem in weapon.EffectItems)
                {
                    if (effectItem.buffEffect != null)
                    {
                        BuffData buff = new BuffData(effectItem.buffEffect);
                        // The key carries whatever Source the constructed buff reports, so weapon
                        // effects only merge with buffs that have the same source and BuffID.
                        string _buffKey = buff.Source.ToString() + effectItem.buffEffect.BuffID;
                        UpdateBuff(_bufs, buff, _buffKey);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Link bonuses replace any entry already under the same link ID instead of merging, so calling
    /// this repeatedly does not stack the bonus.
    /// </summary>
    public void UpdateBuffs(Dictionary<string, BuffData> _dict, LinkBonusItem _link)
    {
        if (_link != null)
        {
            BuffData buff = new BuffData(_link);
            if (buff != null)
            {
                if (_dict.ContainsKey(_link.link_ID))
                {
                    _dict.Remove(_link.link_ID);
                }

                _dict.Add(_link.link_ID, buff);
            }
        }
    }

    /// <summary>
    /// Reads one character's preview buffs by side index and key. It returns null when the preview
    /// table is missing, the side is absent or the key is unknown, and it drops buffs whose Effect
    /// is None.
    /// </summary>
    public List<BuffData> GetPreviewBuffs(int _index, string _ssgid)
    {
        if (preview_buffs == null || preview_buffs.Count <= _index)
            return null;

        Dictionary<string, Dictionary<string, BuffData>> player_buffs = preview_buffs[_index]; // get player at index
        if (player_buffs == null)
            return null;

        if (player_buffs.ContainsKey(_ssgid))
        {
            List<BuffData> return_list = new List<BuffData>();
            Dictionary<string, BuffData> character_buffs = player_buffs[_ssgid];
            foreach (KeyValuePair<string, BuffData> buff in character_buffs)
            {
                if (buff.Value.Effect != BuffData.BuffEffectType.None)
                {
                    return_list.Add(buff.Value);
                }
            }
            return return_list;
        }

        return null;
    }

    /// <summary>
    /// Lists the live buffs of the player's current character, indexed by (int) player.Type, for
    /// display. It returns null if the table, the side or the character's entry is missing.
    /// </summary>
    public List<BuffData> GetCurrentBuffsInBattle(PlayerState player)
    {
        if (player == null)
            return null;

        int _atk_index = (int) player.Type;
        WrestlerData w_data = player.Wrestler.Form;

        PlayerState target = WPGame.Instance.GetCurrentTarget(player);
        WrestlerData target_data = target == null ? null : target.Wrestler.Form;

        if (buffs == null || buffs.Count <= _atk_index)
            return null;
        Dictionary<string, Dictionary<string, BuffData>> player_buffs = buffs[_atk_index]; // get player at index
        if (player_buffs == null)
            return null;

        List<BuffData> return_list = new List<BuffData>();
        Dictionary<string, BuffData> character_buffs;
        player_buffs.TryGetValue(w_data.GroupID, out character_buffs); // get character
        if (character_buffs != null)
        {
            foreach (KeyValuePair<string, BuffData> buff in character_buffs)
            {
                if (buff.Value.Effect != BuffData.BuffEffectType.None)
                {
                    return_list.Add(buff.Value);
                }
            }

            // The class advantage against the current target is built fresh on each call and added
            // only to the returned list; it is never stored in buffs. A modifier within Epsilon of
            // zero adds nothing.
            if (target != null)
            {
                float rpsValue = DataManagerCore<RPSDataManager, RPSData>.Instance.GetRPSModifier(w_data, target_data);
                if (Math.Abs(rpsValue) > Mathf.Epsilon)
                {
                    BuffData class_advantage = new BuffData();
                    class_advantage.SetRPSBuffData(rpsValue, w_data.GetClassGemSpriteName());
                    return_list.Add(class_advantage);
                }
            }

            return return_list;
        }

        return null;
    }

    /// <summary>
    /// Picks which trainer buffs apply. The own side always uses User, and the opposing side uses
    /// User in PVP or a faction feud and AI otherwise.
    /// </summary>
    public TrainerData.TrainerType GetTrainerFilterTypeByGameMode(bool _is_opponent)
    {
        if (_is_opponent)
        {
            if (PlayerInfoScript.Instance.StateData.IsPVP)
			{
                return TrainerData.TrainerType.User;
            }
            else if (PlayerInfoScript.Instance.StateData.IsFactionFeud)
            {
                return TrainerData.TrainerType.User;
            }
			else
			{
                return TrainerData.TrainerType.AI;
            }
        }
        else
		{
            return TrainerData.TrainerType.User;
        }
    }

    /// <summary>
    /// Builds one side's preview table. Each distinct character group gets its link bonus, merged
    /// boosts, gear, weapon and trainer buffs, and at most one class advantage against _p2. Team
    /// buffs are then shared across the side.
    /// </summary>
    private Dictionary<string, Dictionary<string, BuffData>> BuildPreviewBoosts(WrestlerItem[] _p1, WrestlerItem[] _p2, LinkBonusItem _link_Buff, MatchMode matchMode, bool isOpponent)
    {
        Dictionary<string, Dictionary<string, BuffData>> return_value = new Dictionary<string, Dictionary<string, BuffData>>();

        if (_p1 != null)
        {
            for (int idx1 = 0; idx1 < _p1.Length; idx1++)
            {
                // The first null entry ends the scan, so characters after a gap get no preview
                // entry.
                if (_p1[idx1] == null)
                    break;

                // Characters sharing a group ID share one entry, and only the first one builds it.
                if (return_value.ContainsKey(_p1[idx1].Form.GroupID))
                    continue;

                Dictionary<string, BuffData> charBuffs = new Dictionary<string, BuffData>();

                // link bonus
                if (_link_Buff != null)
                {
                    // The link bonus is placed first, so a later boost with the same key as
                    // link_ID merges into it through UpdateBuff.
                    BuffData buff = new BuffData(_link_Buff);
                    charBuffs.Add(_link_Buff.link_ID, buff);
                }

                // wins boosts & fight card boosts

                List<BoostItem> retrievedBoosts = GetWrestlerBoosts(_p1[idx1], matchMode, isOpponent);

                UpdateBuffs(
                    charBuffs,
                    retrievedBoosts
                );

                // equipped Persistent Buffs
                if (_p1[idx1].PersistentBuffs.Length > 0)
                {
                    UpdateGearBuffs(
                            charBuffs,
                            _p1[idx1]
                    );
                }

                // weapon passive buffs
                UpdateWeaponBuffs(
                    charBuffs,
                    _p1[idx1]
                );

                // add trainer specific buffs
                List<BuffData> _buffs = TrainerDataManager.Instance.GetActiveBuff(_p1[idx1], true);
                // The trainer filter depends on whether this is the opponent's side (see
                // GetTrainerFilterTypeByGameMode).
                _buffs = TrainerDataManager.Instance.GetFilteredBuff(_buffs, GetTrainerFilterTypeByGameMode(isOpponent));
                if (_buffs != null)
                {
                    _buffs.ForEach(b =>
                    {
                        charBuffs.Add(b.BuffID, b);
                    });
                }

                // rps adv
                if (_p2 != null)
                {
                    // Only the first opposing character with a modifier beyond Epsilon sets the
                    // single "RPS" entry. Against [X, Y], a zero modifier with X and 0.2 with Y
                    // gives an entry of 0.2.
                    for (int idx2 = 0; idx2 < _p2.Length; idx2++)
                    {
                        if (_p2[idx2] == null)
                            break;
                        float rpsModifier = DataManagerCore<RPSDataManager, RPSData>.Instance.GetRPSModifier(_p1[idx1].Form, _p2[idx2].Form);
                        if (Mathf.Abs(rpsModifier) > Mathf.Epsilon)
                        {
                            BuffData class_advantage = new BuffData();
                            class_advantage.SetRPSBuffData(rpsModifier, _p1[idx1].GetClassGemSpriteName());
                            charBuffs.Add("RPS", class_advantage);
                            break;
                        }
                    }
                }

                return_value.Add(_p1[idx1].Form.GroupID, charBuffs);
            }
        }

        // Runs after every character has its entry, so team buffs reach characters listed both
        // before and after their owner.
        DuplicateBuffsForTeam(return_value);

        return return_value;
    }

    /// <summary>
    /// Rebuilds the conditional and legal boost lists, then builds the preview table with the
    /// player at index 0 and the opponent at index 1. Each side uses the other side's wrestlers as
    /// class-advantage targets.
    /// </summary>
    public void UpdatePreviewBoosts(WrestlerItem[] ss_player, WrestlerItem[] ss_opponent, MatchMode matchMode)
    {
        InitLegalBoosts();

        preview_buffs = new List<Dictionary<string, Dictionary<string, BuffData>>>();

        // The isOpponent flag decides trophy, slot and token boosts and the trainer filter, so the
        // two calls must keep these flags.
        var _player_dict = BuildPreviewBoosts(ss_player, ss_opponent, LinkBonusController.Instance.p1_active_link, matchMode, false);
        preview_buffs.Add(_player_dict);

        var _opponent_dict = BuildPreviewBoosts(ss_opponent, ss_player, LinkBonusController.Instance.p2_active_link, matchMode, true);
        preview_buffs.Add(_opponent_dict);
    }

    /// <summary>
    /// Init applies buffs to active characters.
    /// </summary>
    /// <param name="init"> Whether it is the start of the battle </param>
    /// <param name="matchMode"> is battle PVE or PVP match </param>
	public void UpdateFightBoosts(bool init, MatchMode matchMode)
	{
        // Rebuilds the live buffs for every team from scratch. The index in buffs must equal the
        // team index, so a null team stops the loop rather than being skipped. At the battle's
        // start the boost lists are built first, so slot and token boosts resolve.
        if (init)
        {
            InitLegalBoosts();
        }
        ClearAllBuffs();

		for (int idx1 = 0; idx1 < WPGame.Instance.Teams.Length; idx1++)
		{
			if (WPGame.Instance.Teams[idx1] == null)
				break;
			Dictionary<string, Dictionary<string, BuffData>> team_buffs = new Dictionary<string, Dictionary<string, BuffData>>();
			// Players are scanned in order, and the first null one ends the team.
			foreach (PlayerState player in WPGame.Instance.Teams[idx1].players)
			{
				if (player == null)
					break;
				WrestlerItem ss = player.Wrestler;
				if (team_buffs.ContainsKey(ss.Form.GroupID))
					continue;
				List<BoostItem> boosts = new List<BoostItem>();
				// Only team index (int) PlayerType.User gets trophy boosts and slot or token
				// boosts here. Unlike the preview, the opposing team gets no feud token boosts in
				// battle.
				if (idx1 == (int) PlayerType.User)
				{
					AddBoostsToBoostItemList(boosts, GetTrophyBoosts());
				}

				AddBoostsToBoostItemList(boosts, GetSkinBoosts(player.Wrestler));

				if (idx1 == (int) PlayerType.User)
				{
					if (matchMode == MatchMode.FC)
					{
						boosts.AddRange(GetFightCardSlotBonusBoosts(ss, false));
					}
					else if (matchMode == MatchMode.FF)
					{
						boosts.AddRange(GetFactionFeudSlotBonusBoosts(ss, false));
						boosts.AddRange(GetFactionFeudTokenBoosts(ss, false));
					}
				}

				List<BoostData> retrievedBoosts = BoostDataManager.Instance.GetActiveBoosts(ss.Form, matchMode);

				foreach (var retrievedBoost in retrievedBoosts)
				{
					boosts.Add(new BoostItem(retrievedBoost));
				}

				Dictionary<string, BuffData> charBuffs = new Dictionary<string, BuffData>();
				UpdateBuffs(
						charBuffs,
						boosts
				);

				// gear
				UpdateGearBuffs(
						charBuffs,
						ss
				);

				// weapons
				UpdateWeaponBuffs(
						charBuffs,
						ss
				);

                // add trainer specific buffs
                List<BuffData> _buffs = TrainerDataManager.Instance.GetActiveBuff(ss, true);
                // Any team past index 0 is filtered as the opponent.
                _buffs = TrainerDataManager.Instance.GetFilteredBuff(_buffs, GetTrainerFilterTypeByGameMode(idx1 > 0));
                if (_buffs != null)
                {
                    _buffs.ForEach(b =>
                    {
                        charBuffs.Add(b.BuffID, b);
                    });
                }

                // only set link buff for current opponent
                LinkBonusItem _link_to_use = idx1 == (int) PlayerType.User ? LinkBonusController.Instance.p1_active_link : idx1 == (int)PlayerType.Opponent ? LinkBonusController.Instance.p2_active_link : null;
                if (_link_to_use != null)
                {
                    UpdateBuffs(
                            charBuffs,
                            _link_to_use
                    );
                }

				team_buffs.Add(ss.Form.GroupID, charBuffs);
			}

            // Spreads each character's team buffs to its teammates before the team is stored, so a
            // lookup for any teammate already includes them.
            DuplicateBuffsForTeam(team_buffs);

			// Adding in loop order keeps each team's table at the same index as WPGame's Teams
			// array.
			buffs.Add(team_buffs);
		}

		// at battle start only, set all stats to reflect newly acquried data; after the loop, as a
		// boost is read only once both teams' buffs are in
		for (int idx1 = 0; init && idx1 < buffs.Count; idx1++)
		{
			foreach (PlayerState player in WPGame.Instance.Teams[idx1].players)
			{
				if (player != null)
				{
					player.UpdateStats();
				}
			}
		}
	}

    /************************************
     * BATTLE BOOST STUFF
     ************************************/
    public int ApplyMoveDamage(AbilityItem ability, PlayerState player, float damage, GemType gem_type = GemType.None, AbilityType move_type = AbilityType.None, bool _secondly = false)
    {
        // Consumable abilities skip every boost and only round the damage up.
        if (ability.isConsumable)
            return Mathf.CeilToInt(damage);

        // The general move boost is applied first and the passive or active boost second. Each
        // pass rounds up to a whole number, so 10 with +15% gives 12, and then +10% gives 13.2,
        // which becomes 14. The gem type is also passed as the move colour.
        damage = GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.MoveEffectImprove, damage, _secondly, gem_type, GemModifier.None, gem_type, move_type);
        if (ability.isPassive)
        {
            damage = GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.MovePassiveEffectImprove, damage, _secondly, gem_type, GemModifier.None, gem_type, move_type);
        }
        else
        {
            damage = GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.MoveActiveEffectImprove, damage, _secondly, gem_type, GemModifier.None, gem_type, move_type);
        }
        return Mathf.CeilToInt(damage);
    }

    public int ApplyStealHealth(PlayerState player, float damage, bool _secondly)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.MoveStealImprove, damage, _secondly, GemType.None, GemModifier.None, GemType.None, AbilityType.None);

    }

    public int ApplyStealGem(PlayerState player, float damage, GemModifier mod_gem, bool _secondly)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.MoveStealGemImprove, damage, _secondly, GemType.None, mod_gem, GemType.None, AbilityType.None);
    }

    public int ApplyHeal(PlayerState player, float damage, bool _secondly)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.MoveHealImprove, damage, _secondly, GemType.None, GemModifier.None, GemType.None, AbilityType.None);
    }

    public int ApplyBleed(PlayerState player, float damage, bool _secondly)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.MoveBleedImprove, damage, _secondly, GemType.None, GemModifier.None, GemType.None, AbilityType.None);
    }

    /// <summary>
    /// Uses the opponent passed in rather than the current target. A null opponent means no
    /// opponent debuffs and no class advantage.
    /// </summary>
    public int ApplyGemModifierEffectBoost(PlayerState player, PlayerState opponent, int count, bool _secondly, GemModifier gem_mod)
    {
        if (player == null)
        {
            return Mathf.CeilToInt(count);
        }

        return GetWrestlerDamageBoostR15(
                (int) player.Type,
                BuffData.BuffEffectType.GemEffectImprove,
                player.Wrestler.Form,
                opponent == null ? null : opponent.Wrestler.Form,
                count,
                _secondly,
                GemType.None,
                gem_mod,
                GemType.None,
                AbilityType.None
                );
    }

    public int ApplyDestroyGemCount(PlayerState player, int count, bool _secondly, GemType gem_type, GemModifier gem_mod = GemModifier.None)
	{
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.GemDestroy, count, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None);
	}

	public int ApplyDestroyGemAreaCount(PlayerState player, int count, bool _secondly, GemType gem_type, GemModifier gem_mod = GemModifier.None)
	{
		return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.GemDestroyArea, count, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None);
	}

	public int ApplyDestroyGemLineCount(PlayerState player, int count, bool _secondly, GemType gem_type, GemModifier gem_mod = GemModifier.None)
	{
		return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.GemDestroyLine, count, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None);
	}

    /// <summary>
    /// Uses the same GemDestroy effect as ApplyDestroyGemCount, so the same buffs boost both
    /// counts.
    /// </summary>
    public int ApplyDestroyRandomGemCount(PlayerState player, int count, bool _secondly, GemType gem_type, GemModifier gem_mod = GemModifier.None)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.GemDestroy, count, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None);
    }

    public int ApplyModGemCount(PlayerState player, int count, bool _secondly, GemType gem_type, GemModifier gem_mod = GemModifier.None)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.Generate, count, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None);
    }

    /// <summary>
    /// Resolves the player's current target and passes on to the overload below.
    /// </summary>
    public int ApplyGemDamage(PlayerState player, int damage, bool _secondly, GemType gem_type, GemModifier gem_mod, CalculatedNumberComposite calculatedDamage = null)
    {
        var target = (player == null) ? null : WPGame.Instance.GetCurrentTarget(player);
        return ApplyGemDamage(player, target, damage, _secondly, gem_type, gem_mod, calculatedDamage);
    }

    /// <summary>
    /// Boosts gem damage and keeps it at least 1. With a composite, the result is written into
    /// calculatedDamage and int.MinValue is returned as a marker; otherwise the plain value is
    /// returned.
    /// </summary>
    public int ApplyGemDamage(PlayerState player, PlayerState target, int damage, bool _secondly, GemType gem_type, GemModifier gem_mod, CalculatedNumberComposite calculatedDamage = null)
    {
        if (player != null)
        {
            WrestlerData opponent = target == null ? null : target.Wrestler.Form;
            damage = GetWrestlerDamageBoostR15((int) player.Type, BuffData.BuffEffectType.GemDamage, player.Wrestler.Form, opponent, damage, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None, calculatedDamage);
        }

        if (calculatedDamage != null)
        {
            // In composite mode the minimum is set as a MinDamage entry on the composite instead
            // of clamping a return value.
            if (calculatedDamage.value < 1)
                calculatedDamage.Set(CalculatedNumberType.MinDamage.ToString(), 1, false);

            return int.MinValue;
        }
        else
        {
            // The floor also covers negative results. For example, 5 × (1 − 0.5) − 10 = −7.5
            // rounds up to −7 and is then clamped to 1.
            if (damage < 1)
                damage = 1;

            return damage;
        }
    }

    public int ApplyModGemAreaCount(PlayerState player, int count, bool _secondly, GemType gem_type, GemModifier gem_mod)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.GenerateArea, count, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None);
    }

    public int ApplyModGemLineCount(PlayerState player, int count, bool _secondly, GemType gem_type, GemModifier gem_mod)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.GenerateLine, count, _secondly, gem_type, gem_mod, GemType.None, AbilityType.None);
    }

    public int ApplyMoveChargeCount(PlayerState player, int count, GemType gem_type)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.Charge, count, false, gem_type, GemModifier.None, GemType.None, AbilityType.None);
    }

    public int ApplyDropRate(PlayerState player, int base_rate, GemType gem_type)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.Droprate, base_rate, false, gem_type, GemModifier.None, GemType.None, AbilityType.None);
    }

    public int ApplyInitialDropRate(PlayerState player, int base_rate, GemType gem_type)
    {
        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.StartDroprate, base_rate, false, gem_type, GemModifier.None, GemType.None, AbilityType.None);
    }

    /// <summary>
    /// No opponent is passed, so only the character's own buffs apply; opponent debuffs and class
    /// advantage are skipped.
    /// </summary>
    public int ApplyHealth(PlayerType player, int health, WrestlerItem _ci)
    {
        WrestlerData opponent = null;
        return GetWrestlerDamageBoostR15((int)player, BuffData.BuffEffectType.Health, _ci.Form, opponent, health, false);
    }

    /// <summary>
    /// Returns only the gain: the HP after ChanceToRegainHealth boosts minus the current HP. At 200
    /// HP with +5% the result is 10. Injured wrestlers regain nothing.
    /// </summary>
    public int GetHealthRegen(PlayerState player)
    {
        if (player.Wrestler.CalculateIsInjured())
            return 0;

        int curr_hp = (int)player.HP;

        return GetWrestlerDamageBoostR15(player, BuffData.BuffEffectType.ChanceToRegainHealth, curr_hp, false) - curr_hp;
    }

    public int GetExtraMP(PlayerState player, GemType gem_color)
    {
        if (player == null)
        {
            return 0;
        }

        WrestlerData opponent = null;
        // The base is 0, so percentage buffs add nothing and only absolute StartCharge buffs give
        // extra MP.
        return GetWrestlerDamageBoostR15((int)player.Type, BuffData.BuffEffectType.StartCharge, player.Wrestler.Form, opponent, 0, false, gem_color);
    }


    public int ApplyAbilityCostReduce(PlayerState player, int cost)
    {
        if (player == null)
        {
            return Mathf.CeilToInt(cost);
        }

        WrestlerData opponent = null;
        return GetWrestlerDamageBoostR15((int)player.Type, BuffData.BuffEffectType.MoveCostReduce, player.Wrestler.Form, opponent, cost, false);
    }

    /// <summary>
    /// Get the health with effects of trainer and other buff for user wrestler
    /// </summary>
    /// <param name="_w"></param>
    /// <param name="_hp"></param>
    /// <param name="_hp_max"></param>
    public void GetWrestlerHealthWithTrainerBuffR15(WrestlerItem _w, out int _hp, out int _hp_max)
    {
        // Only trainer buffs are applied, and they are applied to current and maximum HP
        // separately. With no trainer buffs, both outputs keep their unboosted values.
        float new_value = 0.0f;
        _hp = _w.CalculateCurrentHP();
        _hp_max = _w.HP;

        int temp_hp = _hp;
        int temp_hp_max = _hp_max;

        // trainer buffs
        var _buffs = TrainerDataManager.Instance.GetActiveBuff(_w, true);
        if (_buffs != null && _buffs.Count > 0)
        {
            GetBoostEffectR15(BuffData.BuffEffectType.Health, _buffs.ToArray(), temp_hp, false, GemType.None, GemModifier.None, GemType.None, AbilityType.None, out new_value);
            _hp = (int)new_value;

            GetBoostEffectR15(BuffData.BuffEffectType.Health, _buffs.ToArray(), temp_hp_max, false, GemType.None, GemModifier.None, GemType.None, AbilityType.None, out new_value);
            _hp_max = (int)new_value;
        }
    }

    /// <summary>
    /// A buff matches when its effect equals the target, except the combined
    /// GemDamageAndMoveEffectImprove effect, which matches gem damage, move effect and submission
    /// damage targets alike.
    /// </summary>
    public bool IsBuffActive(BuffData _buff, BuffData.BuffEffectType _buff_target)
    {
        var buffType = _buff.Effect;
        if (buffType == BuffData.BuffEffectType.GemDamageAndMoveEffectImprove)
        {
            switch (_buff_target)
            {
                case BuffData.BuffEffectType.GemDamage:
                case BuffData.BuffEffectType.MoveEffectImprove:
                case BuffData.BuffEffectType.MoveSubmissionDamage:
                    return true;
                default:
                    return false;
            }
        }

        return _buff.Effect == _buff_target;
    }

    /// <summary>
    /// Resolves the player's current target and forwards to the index-based overload. With a null
    /// player, damage is only rounded up, or int.MinValue is returned in composite mode.
    /// </summary>
    public int GetWrestlerDamageBoostR15(PlayerState player, BuffData.BuffEffectType buff_type, float damage, bool _secondly, GemType gem_type = GemType.None, GemModifier gem_mod = GemModifier.None, GemType move_color = GemType.None, AbilityType move_type = AbilityType.None, CalculatedNumberComposite calculatedDamage = null)
    {
        if (player == null)
        {
            return calculatedDamage != null ? int.MinValue : Mathf.CeilToInt(damage);
        }

        var target = WPGame.Instance.GetCurrentTarget(player);
        WrestlerData opponent = target == null ? null : target.Wrestler.Form;

        return GetWrestlerDamageBoostR15((int)player.Type, buff_type, player.Wrestler.Form, opponent, damage,
                _secondly, gem_type, gem_mod, move_color, move_type, calculatedDamage);
    }

    /// <summary>
    /// Computes damage × (1 + buff% − debuff%) + buff absolute − debuff absolute and rounds up. For
    /// example, 100 with +20%, a 10% opponent debuff and +5 absolute gives 100 × 1.1 + 5 = 115.
    /// With a composite, the steps are recorded in it instead and int.MinValue is returned.
    /// </summary>
    public int GetWrestlerDamageBoostR15(int _atk_index, BuffData.BuffEffectType buff_type, WrestlerData character,
            WrestlerData opponent, float damage, bool _secondly, GemType gem_type = GemType.None,
            GemModifier gem_mod = GemModifier.None, GemType move_color = GemType.None,
            AbilityType move_type = AbilityType.None, CalculatedNumberComposite calculatedDamage = null)
    {
        int return_value = calculatedDamage != null ? int.MinValue : Mathf.CeilToInt(damage);

        // The sides are 0 and 1, so the defender is the other one: attacker 0 reads debuffs from
        // side 1, and attacker 1 reads debuffs from side 0.
        int def_index = 1 - _atk_index;
        Dictionary<string, BuffData> charBuffs = null;
        Dictionary<string, BuffData> opBuffs = null;

        if (SceneFlowManager.Instance.InBattleScene())
        {
            // In battle both sides must exist; otherwise the damage comes back only rounded up.
            if (buffs == null || buffs.Count <= _atk_index || buffs.Count <= def_index)
                return return_value;

            // get character
            buffs[_atk_index].TryGetValue(character.GroupID, out charBuffs);
            // get opponent
            if (opponent != null)
                buffs[def_index].TryGetValue(opponent.GroupID, out opBuffs);
        }
        else
        {
            // The preview reads only the attacker's side, so opponent debuffs never apply before a
            // match. Class advantage is still added below when an opponent is given.
            if (preview_buffs == null || preview_buffs.Count <= _atk_index)
                return return_value;

            // get character
            preview_buffs[_atk_index].TryGetValue(character.GroupID, out charBuffs);
        }

        int _AbsolAmount = 0;
        int _AbsolDebuffAmount = 0;
        float _percentAmount = 0.0f;
        float _debuffPercentAmount = 0.0f;

        CalculatedNumberComposite additionResults = null;
        CalculatedNumberComposite percenatageResults = null;
        if (calculatedDamage != null)
        {
            additionResults = new CalculatedNumberComposite($"{CalculatedNumberType.BoostAdditions}_{buff_type}", true);
            percenatageResults = new CalculatedNumberComposite($"{CalculatedNumberType.BoostPercentages}_{buff_type}", false);
            // The composite percentage list starts with a base entry of 1.0, so it holds more than
            // one entry only when a real percentage was added.
            percenatageResults.Add("base", 1.0f, false);
        }

        if (charBuffs != null)
        {
            foreach (KeyValuePair<string, BuffData> buff_data in charBuffs)
            {
                if (!IsBuffActive(buff_data.Value, buff_type))
                    continue;

                if (!buff_data.Value.IsActive(gem_type, gem_mod, move_color, move_type, _secondly))
                    continue;

                // Only Buff-type entries count on the attacker's side; its own debuffs are ignored
                // here.
                if (buff_data.Value.Type != BuffData.BuffType.Buff)
                    continue;

                if (buff_data.Value.ParamType == BuffData.BuffParamType.Absolute)
                {
                    // Absolute values are cast to int, so a value of 2.7 adds 2.
                    if (additionResults != null)
                        additionResults.Add(buff_data.Value.BuffID, (int) buff_data.Value.Value);
                    else
                        _AbsolAmount += (int)buff_data.Value.Value;
                }
                else if (buff_data.Value.ParamType == BuffData.BuffParamType.Percent)
                {
                    if (percenatageResults != null)
                        percenatageResults.Add(buff_data.Value.BuffID, buff_data.Value.Value);
                    else
                        _percentAmount += buff_data.Value.Value;
                }
            }
        }

        if (opBuffs != null)
        {
            foreach (KeyValuePair<string, BuffData> buff_data in opBuffs)
            {
                // debuffs
                if (!IsBuffActive(buff_data.Value, buff_type))
                    continue;

                if (!buff_data.Value.IsActive(gem_type, gem_mod, move_color, move_type, _secondly))
                    continue;

                // Only Debuff-type entries count on the opponent's side, and they lower the
                // result.
                if (buff_data.Value.Type == BuffData.BuffType.Debuff)
                {
                    if (buff_data.Value.ParamType == BuffData.BuffParamType.Absolute)
                    {
                        // In composite mode debuffs are stored as negative entries; in plain mode
                        // they build up separately and are subtracted at the end. Both give the
                        // same total.
                        if (additionResults != null)
                            additionResults.Add(buff_data.Value.BuffID, -(int) buff_data.Value.Value);
                        else
                            _AbsolDebuffAmount += (int)buff_data.Value.Value;
                    }
                    else if (buff_data.Value.ParamType == BuffData.BuffParamType.Percent)
                    {
                        if (percenatageResults != null)
                            percenatageResults.Add(buff_data.Value.BuffID, -buff_data.Value.Value);
                        else
                            _debuffPercentAmount += buff_data.Value.Value;
                    }
                }
            }
        }

        if (opponent != null)
        {
            float rpsValue = DataManagerCore<RPSDataManager, RPSData>.Instance.GetRPSModifier(character, opponent);
            // With a composite, the class advantage entry is built even when the modifier is zero,
            // so it can appear in the breakdown.
            if (Math.Abs(rpsValue) > Mathf.Epsilon || calculatedDamage != null)
            {
                BuffData classAdvantage = new BuffData();
                classAdvantage.SetRPSBuffData(rpsValue, character.GetClassGemSpriteName());
                if (IsBuffActive(classAdvantage, buff_type) && classAdvantage.IsActive(gem_type, gem_mod, move_color, move_type, _secondly))
                {
                    if (percenatageResults != null)
                    {
                        // The composite stores a debuff-type class advantage as a negative
                        // percentage.
                        float value = classAdvantage.Value * (classAdvantage.Type == BuffData.BuffType.Buff ? 1 : -1);
                        percenatageResults.Add(classAdvantage.BuffID, value, true);
                    }
                    else if (classAdvantage.Type == BuffData.BuffType.Buff)
                    {
                        _percentAmount += classAdvantage.Value;
                    }
                    else
                    {
                        _debuffPercentAmount += classAdvantage.Value;
                    }
                }
            }
        }

        if (calculatedDamage != null)
        {
            // The percentage step is applied with its flag set only when there is a real
            // percentage entry beyond the base.
            calculatedDamage.Apply(percenatageResults, percenatageResults.EntryCount() > 1);
            calculatedDamage.Apply(additionResults);
            calculatedDamage.RoundUp();
        }
        else
        {
            // do buff calc on float
            float return_value_float = damage;
            return_value_float *= 1.0f + _percentAmount - _debuffPercentAmount;
            return_value_float += _AbsolAmount - _AbsolDebuffAmount;

            // return val
            return_value = Mathf.CeilToInt(return_value_float);
        }

        return return_value;
    }

    /// <summary>
    /// Preview version over a given buff list. Buffs raise the damage, while percentage debuffs on
    /// GemDamage are returned as _defense instead of lowering _new_damage. Debuffs for other
    /// targets are ignored.
    /// </summary>
    public void GetBoostPreviewEffectR15(BuffData.BuffEffectType _buff_type, IEnumerable<BuffData> buffs, float damage, bool _secondly, GemType gem_type, GemModifier _gem_mod, GemType move_color, AbilityType move_type, out float _new_damage, out float _defense)
    {
        int _AbsolAmount = 0;
        int _AbsolDebuffAmount = 0;
        float _percentAmount = 0.0f;
        _defense = 0.0f;

        // buffs
        if (buffs != null)
        {
            foreach (BuffData buff in buffs)
            {
                if (IsBuffActive(buff, _buff_type) && buff.IsActive(gem_type, _gem_mod, move_color, move_type, _secondly))
                {
                    if (buff.Type == BuffData.BuffType.Buff)
                    {
                        if (buff.ParamType == BuffData.BuffParamType.Absolute)
                            _AbsolAmount += (int)buff.Value;
                        else if (buff.ParamType == BuffData.BuffParamType.Percent)
                            _percentAmount += buff.Value;
                    }
                    else if (buff.Type == BuffData.BuffType.Debuff)
                    {
                        if (_buff_type == BuffData.BuffEffectType.GemDamage)
                        {
                            if (buff.ParamType == BuffData.BuffParamType.Absolute)
                                _AbsolDebuffAmount += (int)buff.Value;
                            else if (buff.ParamType == BuffData.BuffParamType.Percent)
                                _defense += buff.Value;
                        }
                    }
                }
            }
        }

        // do buff calc on float
        float return_value_float = damage;
        return_value_float *= 1.0f + _percentAmount;
        return_value_float += _AbsolAmount;

        _new_damage = Mathf.CeilToInt(return_value_float);
    }

    /// <summary>
    /// Returns true when any GemDamage or combined gem-damage buff in the list is active under the
    /// given conditions, whether it is a buff or a debuff.
    /// </summary>
    public bool IsBoostPreviewActiveLose(IEnumerable<BuffData> buffs, bool _secondly, GemType gem_type, GemModifier _gem_mod, GemType move_color, AbilityType move_type)
    {
        // buffs
        if (buffs != null)
        {
            foreach (BuffData buff in buffs)
            {
                if (buff.Effect != BuffData.BuffEffectType.GemDamage && buff.Effect != BuffData.BuffEffectType.GemDamageAndMoveEffectImprove)
                    continue;

                if (buff.IsActive(gem_type, _gem_mod, move_color, move_type, _secondly))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same filtering as the preview version, but GemDamage debuffs are subtracted directly: 50
    /// with +10% and a 20% debuff gives 50 × 0.9 = 45. The result is rounded up before it is stored
    /// in the float output.
    /// </summary>
    public void GetBoostEffectR15(BuffData.BuffEffectType _buff_type, IEnumerable<BuffData> buffs, float damage, bool _secondly, GemType gem_type, GemModifier _gem_mod, GemType _move_color, AbilityType _move_type, out float _new_damage)
    {
        int _AbsolAmount = 0;
        int _AbsolDebuffAmount = 0;
        float _percentAmount = 0.0f;
        float _percentDebuffAmount = 0.0f;

        // buffs
        if (buffs != null)
        {
            foreach (BuffData buff in buffs)
            {
                if (IsBuffActive(buff, _buff_type) && buff.IsActive(gem_type, _gem_mod, _move_color, _move_type, _secondly))
                {
                    if (buff.Type == BuffData.BuffType.Buff)
                    {
                        if (buff.ParamType == BuffData.BuffParamType.Absolute)
                            _AbsolAmount += (int)buff.Value;
                        else if (buff.ParamType == BuffData.BuffParamType.Percent)
                            _percentAmount += buff.Value;
                    }
                    else if (buff.Type == BuffData.BuffType.Debuff)
                    {
                        if (_buff_type == BuffData.BuffEffectType.GemDamage)
                        {
                            if (buff.ParamType == BuffData.BuffParamType.Absolute)
                                _AbsolDebuffAmount += (int)buff.Value;
                            else if (buff.ParamType == BuffData.BuffParamType.Percent)
                                _percentDebuffAmount += buff.Value;
                        }
                    }
                }
            }
        }


        // do buff calc on float
        float return_value_float = damage;
        return_value_float *= 1.0f + _percentAmount - _percentDebuffAmount;
        return_value_float += _AbsolAmount - _AbsolDebuffAmount;

        _new_damage = Mathf.CeilToInt(return_value_float);
    }

    /// <summary>
    /// Returns boosted current or maximum HP for one side. A faction feud opponent below full
    /// health keeps its raw current HP, so an opponent at 80 of 100 returns 80, while one at 100 of
    /// 100 is boosted.
    /// </summary>
    public int GetWrestlerHealthBoost(WrestlerItem wrestler, bool max, bool isOpponent)
    {
        int curr_hp = wrestler.CalculateCurrentHP();
        bool health_is_full = false;

        // Opponent in faction feud gets full health
        if (isOpponent && wrestler.InFactionFeud)
        {
            health_is_full = (curr_hp == wrestler.HP);
        }

        // Checks whether the HP is full before curr_hp is replaced by the maximum, so the test
        // uses the real current value.
        if (max)
            curr_hp = wrestler.HP;

        // Opponent in faction feud gets full health
        if (isOpponent && wrestler.InFactionFeud && !max && !health_is_full)
        {
            return curr_hp;
        }

        var controllerType = !isOpponent ? PlayerType.User : PlayerType.Opponent;
        WrestlerData opponent = null;
        // No opponent is passed, so opponent debuffs and class advantage never change the health
        // value.
        return GetWrestlerDamageBoostR15((int)controllerType, BuffData.BuffEffectType.Health, wrestler.Form, opponent, curr_hp, false);
    }

    /// <summary>
    /// Turns the player alliance's faction feud trophy into boost data. Empty pieces and unknown
    /// IDs are skipped, so "a;;b;" gives the boosts for a and b. A trophy with no ID gives an empty
    /// list.
    /// </summary>
    public static List<BoostData> GetTrophyBoosts()
    {
        List<BoostData> returnList = new List<BoostData>();

        AllianceData playerAlliance = AllianceManager.Instance.PlayerAlliance;
        string trophyDataID = playerAlliance.FactionFeudTrophy;

        if (string.IsNullOrEmpty(trophyDataID))
        {
            return returnList;
        }

        FactionFeudTrophyData trophyData = DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(trophyDataID, true);
        string[] trophyBoosts = trophyData.trophyBoost.Split(';'); // boost combos are separated by a semicolon

        foreach (var boostString in trophyBoosts)
        {
            if (string.IsNullOrEmpty(boostString))
            {
                continue;
            }

            var boost = DataManagerCore<BoostDataManager, BoostData>.Instance.GetData(boostString, true);

            if (boost != null)
            {
                returnList.Add(boost);
            }
        }

        return returnList;
    }

    /// <summary>
    /// Grants every skin-tier boost whose required count is reached. A wrestler with 2 acquired
    /// skins counts 3 including the base skin and gets the tiers that need 3 or fewer. Without a
    /// boost group the list is empty.
    /// </summary>
    public static List<BoostData> GetSkinBoosts(WrestlerItem wrestler)
    {
        List<BoostData> returnList = new List<BoostData>();
        string BoostGroupID = DataManagerCore<SkinDataManager, SkinData>.Instance.GetSkinBoostGroupID(wrestler.Form.SSGroup.ID);

        if (BoostGroupID != null)
        {
            List<SkinBoostsData> boostList = DataManagerCore<SkinBoostsDataManager, SkinBoostsData>.Instance.GetBoostsOfGivenBoostGroupID(BoostGroupID);
            int currentSkinCount = wrestler.acquiredSkinIDs.Length + 1; // +1 to include base skin

            foreach (var boostdata in boostList)
            {
                if (currentSkinCount >= boostdata.SkinCount)
                {
                    var boost = DataManagerCore<BoostDataManager, BoostData>.Instance.GetData(boostdata.BoostID, true);
                    if (boost != null)
                    {
                        returnList.Add(boost);
                    }
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// Appends the wrestler's persistent gear boosts as they are, without the Gear key prefix used
    /// in UpdateGearBuffs.
    /// </summary>
    private void AddGearBoosts(List<BoostItem> boost_list, WrestlerItem wrestler)
    {
        if (wrestler.PersistentBuffs.Length > 0)
        {
            boost_list.AddRange(wrestler.PersistentBuffs);
        }
    }

    /// <summary>
    /// Collects the bonus IDs of every slot in the active quest's league fight card that holds the
    /// wrestler, then resolves them to conditional boosts. The opposing side always gets an empty
    /// list.
    /// </summary>
    public List<BoostItem> GetFightCardSlotBonusBoosts(WrestlerItem wrestler, bool isOpponent)
    {
        List<BoostItem> boost_list = new List<BoostItem>();

        if (isOpponent)
        {
            return boost_list;
        }

        List<string> temp_boost_ids = new List<string>();

        QuestData quest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
        FightCard target_card = FightCardManager.Instance.GetFightCardOfLeagueID(quest.League.ID);

        if (target_card != null)
        {
            for (int slot_index = 0; slot_index < target_card.Slots.Count; slot_index++)
            {
                if (CheckSlotIsFilled(target_card, wrestler, slot_index))
                {
                    temp_boost_ids.AddRange(target_card.Slots[slot_index].BonusIDs);
                }
            }
        }

        PopulateConditionalBoosts(temp_boost_ids, boost_list);

        return boost_list;
    }

    /// <summary>
    /// Same as the fight card version, using the current feud's slot templates. The curPlayerRoster
    /// team at each index is checked against the slot with that index.
    /// </summary>
    public List<BoostItem> GetFactionFeudSlotBonusBoosts(WrestlerItem wrestler, bool isOpponent)
    {
        List<BoostItem> boost_list = new List<BoostItem>();

        if (isOpponent)
        {
            return boost_list;
        }

        List<string> temp_boost_ids = new List<string>();

        if (FactionFeudManager.Instance.curFactionFeud != null && FactionFeudManager.Instance.curPlayerRoster != null)
        {
            List<FightCardSlotTemplateData> target_card = new List<FightCardSlotTemplateData>(FactionFeudManager.Instance.curFactionFeud.slots);
            
            for (int slot_index = 0; slot_index < target_card.Count; slot_index++)
            {
                if (CheckSlotIsFilled(FactionFeudManager.Instance.curPlayerRoster, wrestler, slot_index))
                {
                    temp_boost_ids.AddRange(target_card[slot_index].BonusIDs);
                }
            }
        }

        PopulateConditionalBoosts(temp_boost_ids, boost_list);

        return boost_list;
    }

    /// <summary>
    /// Expands the chosen side's feud token counts into repeated IDs, so a token held three times
    /// yields the same boost three times. UpdateBuff later merges those copies into one buff.
    /// </summary>
    public List<BoostItem> GetFactionFeudTokenBoosts(WrestlerItem wrestler, bool isOpponent)
    {
        List<BoostItem> boost_list = new List<BoostItem>();
        List<string> temp_boost_ids = new List<string>();
        FactionFeudMatchup matchup = isOpponent ? FactionFeudManager.Instance.curOpponentMatchup : FactionFeudManager.Instance.curAllianceMatchup;

        if (matchup != null && matchup.activeBoosts != null)
        {
            foreach (KeyValuePair<string, int> entry in matchup.activeBoosts)
            {
                for (int i = 0; i < entry.Value; i++)
                {
                    temp_boost_ids.Add(entry.Key);
                }
            }
        }

        PopulateConditionalBoosts(temp_boost_ids, boost_list);

        return boost_list;
    }

    /// <summary>
    /// Only IDs found among conditional_boosts are returned; any other ID is dropped silently.
    /// Duplicate IDs each add the same found item again.
    /// </summary>
    void PopulateConditionalBoosts(List<string> boost_ids, List<BoostItem> boostList)
    {
        if (boost_ids.Count == 0 || boostList == null)
        {
            return;
        }

        foreach (string boost_id in boost_ids)
        {
            BoostItem searchItem = conditional_boosts.Find(b => b.ID == boost_id);

            if (searchItem != null)
            {
                boostList.Add(searchItem);
            }
        }
    }

    /// <summary>
    /// Returns an empty string when the ID has no boost data.
    /// </summary>
    public string GetBoostNameByID(string ID)
    {
        BoostData boostData = DataManagerCore<BoostDataManager, BoostData>.Instance.GetData(ID, true);
        if (boostData == null)
        {
            return string.Empty;
        }

        return boostData.Name;
    }

    /// <summary>
    /// Wraps each status effect as a display-only BuffData with a "name - turns - description"
    /// text. The turns part is left out when turnsLeft is negative. These entries are not stored in
    /// buffs, so they never change any calculation.
    /// </summary>
    public List<BuffData> GetSpecialBattleStateBuffs(PlayerState player)
    {
        List<BuffData> _special_state_buffs = new List<BuffData>();
        List<StatusEffectInfo> status_effects = player.statusEffectList;

        foreach (var status_effect in status_effects)
        {
            var status_effect_buff = new BuffData();
            status_effect_buff.BuffID = status_effect.name;
            string desc = status_effect.name + " - " + (status_effect.turnsLeft < 0 ? string.Empty : status_effect.GetTurnsLeftText() + " - ") + status_effect.description;
            status_effect_buff.Type = status_effect.isPositiveEffect ? BuffData.BuffType.Buff : BuffData.BuffType.Debuff;
            status_effect_buff.Desc = desc;
            status_effect_buff.DescAI = desc;
            status_effect_buff.IconName = status_effect.iconPath;
            _special_state_buffs.Add(status_effect_buff);
        }

        return _special_state_buffs;
    }

    /// <summary>
    /// Applies buffs with IsTeamBuff true to other characters on the provided buff dictionary
    /// </summary>
    /// <param name="teamBuffs"></param>
    private void DuplicateBuffsForTeam(Dictionary<string, Dictionary<string, BuffData>> teamBuffs)
    {
        // filter out team buffs so we can apply them to others in team
        Dictionary<string, Dictionary<string, BuffData>> teamBuffsToApply = new Dictionary<string, Dictionary<string, BuffData>>();
        // The first pass only collects team buffs. Changing teamBuffs while enumerating it would
        // throw, and collecting first also stops copied buffs from being passed on again.
        foreach (KeyValuePair<string, Dictionary<string, BuffData>> charEntry in teamBuffs)
        {
            Dictionary<string, BuffData> teamBuffsList = new Dictionary<string, BuffData>();
            foreach (KeyValuePair<string, BuffData> buffEntry in charEntry.Value)
            {
                if (buffEntry.Value.IsTeamBuff)
                {
                    teamBuffsList.Add(buffEntry.Key, buffEntry.Value);
                }
            }

            if (teamBuffsList.Count > 0)
            {
                teamBuffsToApply[charEntry.Key] = teamBuffsList;
            }
        }

        // add team buffs to other characters (merging duplicates)
        foreach (KeyValuePair<string, Dictionary<string, BuffData>> teamCharEntry in teamBuffsToApply)
        {
            foreach (KeyValuePair<string, Dictionary<string, BuffData>> charEntry in teamBuffs)
            {
                // A character does not receive its own team buffs a second time.
                if (charEntry.Key == teamCharEntry.Key)
                {
                    continue;
                }
                foreach (KeyValuePair<string, BuffData> buffEntry in teamCharEntry.Value)
                {
                    // The receiving entry gets the same BuffData instance when it lacks the key.
                    // If it already has the key, the buff is merged into the receiver's existing
                    // buff.
                    UpdateBuff(charEntry.Value, buffEntry.Value, buffEntry.Key);
                }
            }
        }
    }
}
