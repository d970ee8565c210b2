/*
 * Holds one gear slot's data: the currency it costs, the boosts it grants and its unlock
 * condition, all parsed from strings when it is constructed. The boost list comes from a
 * comma-separated id string. Each non-empty id is trimmed and looked up through the parent data,
 * and ids that resolve to null are dropped. Callers use IsDataActive to decide whether to keep the
 * slot, and the description and BoostItem helpers read the resolved boost array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using MisaFen;

public class GearSlot
{
    public GearSlot( LoadableData parent, string _currency_id, string _boost_ids, string _unlock_condition )
    {
        GearCurrency = new ItemDataStrings( parent, _currency_id );
        Unlock = new UnlockCondition( parent, _unlock_condition );
        string[] ids = _boost_ids.Split( ',' );
        List<BoostData> boosts = new List<BoostData>();
        foreach ( string id in ids ) {
            if (!string.IsNullOrEmpty(id))
            {
                BoostData b = parent.GetData<BoostDataManager, BoostData>(id.Trim(), false);
                if (b != null)
                {
                    boosts.Add(b);
                }
            }
        }
        _GearBoosts = boosts.ToArray();
    }

    public ItemDataStrings GearCurrency { get; private set; }
    public IEnumerable<BoostData> GearBoosts { get { return Array.AsReadOnly(_GearBoosts); } }
    public UnlockCondition Unlock { get; private set; }

    BoostData[] _GearBoosts;

    public bool IsDataActive()
    {
        // A slot is active only with a non-empty currency id and at least one resolved boost; e.g.
        // a boost string of "," yields no boosts, so the slot is inactive.
        return !string.IsNullOrEmpty(GearCurrency.CurrencyID) && _GearBoosts.Length > 0;
    }

    public string[] GetGearBoostDescriptions()
    {
        List<string> gear_desc = new List<string>();
        foreach (BoostData boostData in _GearBoosts)
        {
            gear_desc.Add(boostData.GetBoostDescription(true));
        }
        return gear_desc.ToArray();
    }

    public string GetGearBenefitDescription(WrestlerItem _w, int _index)
    {
        var str = string.Empty;
        var gear_desc = GetGearBoostDescriptions();
        foreach ( string boost_str in gear_desc )
        {
            // Empty descriptions are skipped, so no bare plus line is added for them.
            if (!string.IsNullOrEmpty(boost_str))
            {
                str += string.Format("<color=white><b>+ </b></color>{0}\\n", boost_str);
            }
        }
        // The power line is always appended, and _index is passed as the slot to GetPower. Any
        // index other than -1 returns the current tier's PowerSlot, while -1 returns the
        // wrestler's total gear power.
        str += "<color=white><b>+ </b></color>" + JaegerGearDataDataManager.GetPower(_w, _index) + " <sprite=\"PowerIcon_Small\" index=0> ";
        return str;
    }

    public List<BoostItem> CreateBoostItems()
    {
        List<BoostItem> t = new List<BoostItem>();
        foreach ( var boost in GearBoosts )
        {
            t.Add( new BoostItem( boost ) );
        }
        return t;
    }
}
