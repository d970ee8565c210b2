/*
 * Holds all gear tiers for one group id, filled row by row by the data manager. AddEntry appends a
 * tier and keeps TierCount in step with the list. SortEntryByTier orders tiers by ascending Tier,
 * then fills each tier's PersistentBoosts with the boosts granted by all lower tiers. Populate is
 * empty, because the group is built from an id and filled through AddEntry.
 */
using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using Random = UnityEngine.Random;

public class JaegerGroupGearData : MisaFen.LoadableData
{
    public List<JaegerGearData> Tiers;
    
    public int TierCount
    {
        get;
        private set;
    }

    public JaegerGroupGearData( string _id )
    {
        ID = _id;
        Tiers = new List<JaegerGearData>();
    }

    public override void Populate( Dictionary<string, object> dict )
    {
    }

    public void AddEntry( JaegerGearData entry )
    {
        Tiers.Add( entry );
        // Callers bound tier indexes by TierCount rather than Tiers.Count, so it must be updated
        // on every add.
        TierCount = Tiers.Count;
    }

    public void SortEntryByTier()
    {
        Tiers.Sort( EntrySortByTier );
        // Accumulation depends on tier order, so it runs only after sorting.
        ComputeAccumulatedBoosts();
    }

    public void ComputeAccumulatedBoosts()
    {
        // The list is never reset between tiers, so each tier receives everything from all tiers
        // below it; e.g. tier 2 gets the boosts of tiers 0 and 1.
        List<BoostItem> accumBoosts = new List<BoostItem>();
        for ( int c = 0; c < TierCount; ++c )
        {
            // Preceding Tier
            int pTier = c - 1;

            // Previous Tier is valid? (not negative?)
            if ( pTier >= 0 )
            {
                // Fetch previous tier
                JaegerGearData pTierData = Tiers[ pTier ];
                if ( pTierData != null )
                {
                    // accumulate gear equipment
                    for ( int i = 0; i < pTierData.Slots.Length; ++i )
                    {
                        // Slots may hold null entries for inactive slots, which this loop
                        // skips.
                        if ( pTierData.Slots[ i ] == null )
                        {
                            continue;
                        }
                        foreach ( BoostData boostData in pTierData.Slots[ i ].GearBoosts )
                        {
                            accumBoosts.Add( new BoostItem( boostData ) );
                        }
                    }

                    // accumulate simple boost
                    for ( int i = 0; pTierData.BaseBoosts != null && i < pTierData.BaseBoosts.Length; ++i )
                    {
                        // Base boost ids are resolved through the boost manager, and ids that
                        // return null are skipped.
                        BoostData bd = BoostDataManager.Instance.GetData( pTierData.BaseBoosts[ i ], true );
                        if ( bd != null )
                        {
                            accumBoosts.Add( new BoostItem( bd ) );
                        }
                    }
                }

                // Tier 0 is never assigned and keeps its empty default array. ToArray takes a
                // snapshot, so later additions do not reach earlier tiers.
                Tiers[ c ].PersistentBoosts = accumBoosts.ToArray();
            }
        }
    }

    public static int EntrySortByTier( JaegerGearData a1, JaegerGearData a2 )
    {
        int boost_1 = a1.Tier;
        int boost_2 = a2.Tier;

        // Sorts ascending by Tier and returns 0 for equal tiers; List.Sort is not stable, so equal
        // tiers may not keep their row order.
        return boost_1 > boost_2 ? 1 : boost_1 < boost_2 ? -1 : 0;
    }
}
