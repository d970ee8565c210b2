/*
 * Loads gear tiers from the JaegerGear blueprint file and groups them by gid into
 * JaegerGroupGearData entries, then answers gear questions for a wrestler. ParseRows expects each
 * group's rows to be contiguous. Each change of gid closes the previous group by sorting it and
 * computing its accumulated boosts. GetGearSlotState and GetGearStackCount find the current tier
 * from GearLevel minus one. They compare the player's currency holdings with each slot's cost and
 * fall back to whether a recipe can be crafted now. GetPower sums tier power values.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

public class JaegerGearDataDataManager : DataManager<JaegerGearDataDataManager, JaegerGroupGearData>
{
    public JaegerGearDataDataManager()
    {
        // Parsing resolves boost and SS group data through these managers, so they are declared as
        // dependencies together with the wrestler data.
        AddDependency(WrestlerDataManager.Instance);
        AddDependency(SSGroupDataManager.Instance);
        AddDependency(BoostDataManager.Instance);
    }

    protected override string BuildFilePath()
    {
        return Path.Combine( "Blueprints", "db_JaegerGear.json" );
    }

    protected override void ParseRows( List<object> jlist )
    {
        JaegerGroupGearData lastEntry = null;

        // enumerate entries
        foreach ( object jitem in jlist )
        {
            // Get JSON Rows
            Dictionary<string, object> dict = ( Dictionary<string, object> ) jitem;
            // Grouping only compares against the previous row, so if a gid reappears after a
            // different one, a new group object is created for it.
            string tmp_group_id = TFUtils.LoadString( dict, "gid", string.Empty );

            // Populates this entry
            if ( lastEntry == null )
            {
                // first entry, create a new ss group
                lastEntry = PopulateNewJaegerGroup( tmp_group_id );
            }
            else
            {
                // if we find new data with in the series then we have to create a new ss group data.
                if ( lastEntry.ID != tmp_group_id )
                {
                    // ensure the ss ar ordered ascending in level
                    lastEntry.SortEntryByTier();
                    lastEntry = PopulateNewJaegerGroup( tmp_group_id );
                }
            }

            // add in the entry level 
            lastEntry.AddEntry( new JaegerGearData( lastEntry, dict ) );
        }

        // The last group never sees a gid change, so it is sorted here; with no rows, lastEntry
        // stays null and nothing is done.
        if ( lastEntry != null )
        {
            lastEntry.SortEntryByTier();
        }
    }

    public int GetGearStackCount( WrestlerItem _w )
    {
        // While the Gear feature is locked the count is zero, even when an upgrade would be
        // possible.
        if( !PlayerInfoScript.Instance.SaveData.PlayerData.IsFeatureUnlocked( MenuType.Gear ) )
        {
            return 0;
        }
        int count = 0;
        // A null wrestler returns 0 here, before CanUpgradeGear is reached.
        if ( _w == null ) return count;
        var data = GetData( _w.Form.GroupID, true );
        if ( data != null )
        {
            // GearLevel is 1-based, and this index gets the same bounds check that
            // GetGearSlotState does.
            int tierIndex = _w.GearLevel - 1;
            // The tier bounds sit in the loop condition, so an out-of-range GearLevel counts no
            // slots but still lets the upgrade check below add one. The loop also stops at the
            // length of GearSlotState.
            for( int i = 0; tierIndex >= 0 && tierIndex < data.TierCount && i < _w.GearSlotState.Length; ++i )
            {
                if ( data.Tiers[tierIndex].Slots[i] == null )
                    continue;

                if ( !data.Tiers[ tierIndex ].IsSlotUnlocked( _w, i ) )
                    continue;

                if ( _w.GearSlotState[ i ] )
                    continue;

                string cid = data.Tiers[ tierIndex ].Slots[ i ].GearCurrency.CurrencyID;
                int tmpCount = 0;
                tmpCount = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount( cid );
                // A slot counts once if enough currency is held or, failing that, if it can be
                // crafted now; e.g. with a cost of 5 and 3 held, it counts only when crafting is
                // available.
                if ( tmpCount >= data.Tiers[ tierIndex ].Slots[ i ].GearCurrency.CurrencyAmount )
                {
                    ++count;
                }
                else if( RecipeDataManager.Instance.CanCraftNow( cid ) )
                {
                    ++count;
                }
            }
        }
        // A possible tier upgrade adds one more to the count.
        if( _w.CanUpgradeGear() )
        {
            ++count;
        }
        return count;
    }

    /// <summary>
    /// Helper function to create and link up group data with an ID and its container.
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    private JaegerGroupGearData PopulateNewJaegerGroup( string _id )
    {
        JaegerGroupGearData entry = new JaegerGroupGearData( _id );
        // Each group is added to the database as soon as it is created, before any tiers are added
        // to it.
        AddToDatabase( entry, null );
        return entry;
    }

    public static GearSlotState GetGearSlotState( WrestlerItem _w, int _slot_index, GearSlot _gear_slot = null )
    {
        // A null wrestler or out-of-range slot index returns GEAR_FIND instead of indexing into
        // the arrays.
        if ( _w == null || _slot_index < 0 || _slot_index >= MiscParams.JaegerGearSlotCount )
        {
            return GearSlotState.GEAR_FIND;
        }

        // An equipped slot returns before any currency or unlock check.
        if ( _w.GearSlotState[ _slot_index ] )
        {
            return GearSlotState.GEAR_EQUIPPED;
        }

        GearSlotState ret = GearSlotState.GEAR_EQUIP;

        // A caller may pass the slot directly; otherwise it is looked up from the wrestler's
        // current tier.
        GearSlot s = _gear_slot;
        if ( s == null )
        {
            var data = JaegerGearDataDataManager.Instance.GetData( _w.Form.GroupID, true );
            int tierIndex = _w.GearLevel - 1;
            if ( tierIndex < 0 || tierIndex >= data.TierCount )
            {
                return GearSlotState.GEAR_FIND;
            }

            s = data.Tiers[ tierIndex ].Slots[ _slot_index ];
            if ( s == null )
            {
                // A tier with no active data in this slot reports GEAR_EQUIPPED, so empty slots
                // show as done.
                return GearSlotState.GEAR_EQUIPPED;
            }
        }

        string id = s.GearCurrency.CurrencyID;
        int cCount = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount( id );
        // Holdings come first: enough currency gives GEAR_EQUIP, a recipe that can be crafted now
        // gives GEAR_CRAFT, and otherwise the result is GEAR_FIND.
        if ( cCount >= s.GearCurrency.CurrencyAmount )
        {
            ret = GearSlotState.GEAR_EQUIP;
        }
        else if ( RecipeDataManager.Instance.CanCraftNow( id ) )
        {
            ret = GearSlotState.GEAR_CRAFT;
        }
        else
        {
            ret = GearSlotState.GEAR_FIND;
        }

        // A locked slot keeps its availability but switches to the matching locked state, e.g.
        // GEAR_CRAFT becomes GEAR_LOCKED_CRAFT.
        if ( !s.Unlock.IsUnlocked( _w, (WeaponItem)null ) )
        {
            switch ( ret )
            {
                case GearSlotState.GEAR_EQUIP:  ret = GearSlotState.GEAR_LOCKED_EQUIP; break;
                case GearSlotState.GEAR_FIND:   ret = GearSlotState.GEAR_LOCKED_FIND; break;
                case GearSlotState.GEAR_CRAFT:  ret = GearSlotState.GEAR_LOCKED_CRAFT; break;
                default:break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Gets the overall power of a character based on the gears on the wrestler.
    /// if the slot param is from 0 to MiscParams.JaegerGearSlotCount then 
    /// it computes the power of a piece of gear.
    /// </summary>
    /// <param name="_j"></param>
    /// <param name="slot"></param>
    /// <returns></returns>
    public static int GetPower( WrestlerItem _j, int slot = -1 )
    {
        int power = 0;

        if ( _j != null )
        {
            var data = JaegerGearDataDataManager.Instance.GetData( _j.Form.GroupID, true );
            
            // Any slot value other than -1 asks for one piece, whose power is the current tier's
            // PowerSlot regardless of the index and of whether the slot is equipped.
            bool each = slot != -1;
            if ( data != null )
            {
                int jagerCurrentTier = _j.GearLevel - 1;

                if ( jagerCurrentTier >= 0 && jagerCurrentTier < data.TierCount )
                {
                    if ( each )
                    {
                        power = data.Tiers[ jagerCurrentTier ].PowerSlot;
                    }
                    else
                    {
                        // In total mode, PowerSlot is added once for each equipped slot of the
                        // current tier, reading GearSlotState by slot index.
                        for ( int i = 0, count = data.Tiers[ jagerCurrentTier ].Slots.Length; i < count; ++i )
                        {
                            if ( _j.GearSlotState[ i ] )
                            {
                                power += data.Tiers[ jagerCurrentTier ].PowerSlot;
                            }
                        }
                    }
                }

                if ( !each )
                {
                    // Total mode also adds the BasePower of every tier below the current one; e.g.
                    // GearLevel 3 with two equipped slots and PowerSlot 20 gives 40 plus the
                    // BasePower of tiers 0 and 1.
                    for ( int i = 0; i < jagerCurrentTier; ++i )
                    {
                        power += data.Tiers[ i ].BasePower;
                    }
                }
            }
        }
        return power;
    }
}
