/*
 * Builds one gear tier from a JSON row: its tier number, power values, upgrade cost, per-slot gear
 * and base boost ids. The constructor reads fixed column keys and derives BasePower and the
 * MaxLevel flag. It then fills Slots with one GearSlot per index, leaving null where a slot has no
 * active data. PersistentBoosts is written later by the owning group once tiers are sorted.
 * IsSlotUnlocked answers per slot from either the MaxLevel flag or the slot's unlock condition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

public class JaegerGearData
{
    public string ID { get; private set; }
    public string JGID { get; private set; }
    public int Tier { get; private set; }
    public int BasePower { get; private set; }
    public ItemDataStrings UpgradeCost { get; private set; }
    public bool MaxLevel { get; private set; }
    public int PowerLevel { get; private set; }
    public int PowerSlot { get; private set; }
    public GearSlot[] Slots = null;
    public string[] BaseBoosts { get; private set; }
    /// <summary>
    /// The setter stores a copy of the assigned array, so later changes to the caller's array do
    /// not reach this tier; the getter returns the stored array itself.
    /// </summary>
    public BoostItem[] PersistentBoosts { get { return _PersistentBoosts; } set { _PersistentBoosts = ( BoostItem[] ) value.Clone(); } }
    private BoostItem[] _PersistentBoosts = new BoostItem[ 0 ];
    public string ContextualUpsellBag { get; private set; }

    public JaegerGearData( JaegerGroupGearData parent, Dictionary<string, object> dict )
    {
        ID = TFUtils.LoadString( dict, "ID", string.Empty );
        JGID = TFUtils.LoadString( dict, "gid", string.Empty );
        Tier = TFUtils.LoadInt( dict, "a0", 0 );
        PowerSlot = TFUtils.LoadInt( dict, "a1", 0 );
        PowerLevel = TFUtils.LoadInt( dict, "a2", 100 );
        UpgradeCost = new ItemDataStrings( parent, TFUtils.LoadString( dict, "cost", string.Empty ) );
            
        // First compute base power with PowerSlot available
        BasePower = PowerLevel + ( PowerSlot * MiscParams.JaegerGearSlotCount );
        MaxLevel = false;
        // A non-positive BasePower marks this tier as max level, which makes IsSlotUnlocked report
        // every slot as unlocked.
        if ( BasePower <= 0 )
        {
            MaxLevel = true;
        }

        // load ss group to check if data ss are valid.
        var group = parent.GetData<SSGroupDataManager, SSGroupData>( JGID, false );

        // filed in the gears
        Slots = new GearSlot[ MiscParams.JaegerGearSlotCount ];
        // Slot i reads columns b{i}, c{i} and d{i} for its currency, boost ids and unlock
        // condition.
        for ( int i = 0; i < MiscParams.JaegerGearSlotCount; ++i )
        {
            string pre = "";

            pre = "b" + i.ToString();
            string currency_id = TFUtils.LoadString(dict, pre, string.Empty);

            pre = "c" + i.ToString();
            string boost_ids = TFUtils.LoadString(dict, pre, string.Empty);
            
            pre = "d" + i.ToString();
            string unlock_condition = TFUtils.LoadString(dict, pre, string.Empty);

            GearSlot s = new GearSlot( parent, currency_id, boost_ids, unlock_condition );
            // The slot is built once to test it and again when stored. Inactive slots stay null,
            // and GetGearStackCount, GetGearSlotState and ComputeAccumulatedBoosts check for that
            // null.
            if ( s.IsDataActive() )
            {
                Slots[ i ] = new GearSlot( parent, currency_id, boost_ids, unlock_condition );
            }
        }

        // BaseBoosts stays null when e0 is missing or empty; otherwise it holds the trimmed
        // non-empty ids, e.g. "x, ,y" gives [x, y].
        BaseBoosts = null;
        string baseBoosts = TFUtils.LoadString( dict, "e0", string.Empty );
        if ( !string.IsNullOrEmpty( baseBoosts ) )
        {
            List<string> bases = new List<string>();
            string[] ids = baseBoosts.Split( ',' );
            foreach ( var id in ids )
            {
                var trimmedId = id.Trim();
                if ( !string.IsNullOrEmpty( trimmedId ) )
                {
                    bases.Add( trimmedId );
                }
            }
            BaseBoosts = bases.ToArray();
        }
        ContextualUpsellBag = TFUtils.LoadString( dict, "f0", string.Empty );
    }

    public bool IsSlotUnlocked( WrestlerItem _ji, int _slot_index )
    {
        if( MaxLevel )
        {
            return true;
        }
        // When the tier is not max level, the index must be in range and the slot non-null,
        // because Slots[_slot_index] is dereferenced directly. GetGearStackCount skips null slots
        // before calling this.
        return Slots[ _slot_index ].Unlock.IsUnlocked( _ji, (WeaponItem)null );
    }
}
