/*
 * Turns one status effect record from a key/value dictionary into a name, description, icon path
 * and an effect type parsed from the record's ID. Populate fills these properties, and
 * IsExperiencedOnOwnTurn reads the parsed Type, so it only gives a useful answer after Populate
 * has run. The static sprite-tag helper depends only on the type passed to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatusEffectData : MisaFen.LoadableData
{
    public enum EffectType
    {
        /// <summary>
        /// Unknown is the fallback when the ID names no member. The other members number upward
        /// from 0 in order, so inserting one mid-list shifts later numeric values.
        /// </summary>
        Unknown = 0,
        Bleed,
        Heal,
        SkipNumberOfTurns,
        GemDamageBoost,
        GemDamageReduce,
        Taunt,
        Stealth,
        Confusion,
        Berserk,
        AbilityBlock,
        Counter,
        Dodge,
        HealBlock,
        Immunity,
        Expose,
        Burning,
        AbilityDamageBoost,
        AbilityDamageReduce,
        AllDamageBoost,
        AllDamageReduce,
    };

    public override void Populate(Dictionary<string, object> dict)
    {

        foreach (KeyValuePair<string, object> kvp in dict)
        {
            // A null value becomes an empty string, so a key present with null clears the property
            // instead of leaving it null.
            string jsonValue = (kvp.Value == null ? string.Empty : kvp.Value.ToString());
            string key = kvp.Key;

            switch (key)
            {
                case "ID":
                    ID = jsonValue;
                    break;
                case "n":
                    Name = jsonValue;
                    break;
                case "d":
                    Description = jsonValue;
                    break;
                case "i":
                    // For example, "i" = "Bleed" gives IconPath "UI/Bleed". A missing key leaves
                    // the property null.
                    IconPath = "UI/" + jsonValue;
                    break;
            }
        }

        try{
            // Enum.Parse is case-sensitive here and also accepts numeric text, so "3" yields
            // SkipNumberOfTurns. "bleed", an empty ID or a null ID throws and falls back to
            // Unknown.
            Type = (EffectType)Enum.Parse(typeof(EffectType),ID);
        }catch(Exception){
            Type = EffectType.Unknown;
        }
    }

    public EffectType Type{ get; private set;}

    public string Name{ get; private set;}

    public string Description{ get; private set;}

    public string IconPath{ get; private set;}

    /// <summary>
    /// For example, Burning gives &lt;sprite="StatusEffect_Burn" index=0&gt;. Any type other than
    /// Bleed, Heal or Burning returns null.
    /// </summary>
    public static string GetTMPSpriteTag(EffectType type)
    {
        string spriteName = null;

        switch (type)
        {
            case EffectType.Bleed:
                spriteName = "StatusEffect_Bleed";
                break;
            case EffectType.Heal:
                spriteName = "StatusEffect_Heal";
                break;
            case EffectType.Burning:
                spriteName = "StatusEffect_Burn";
                break;
            default:
                return null;
        }

        return "<sprite=\"" + spriteName + "\" index=0>";
    }

    /// <summary>
    /// Gets if the status is experienced on the owners turn or the opponents turn
    /// </summary>
    public bool IsExperiencedOnOwnTurn()
    {
        // Unknown and any unlisted value fall through to the false at the end.
        switch (Type)
        {
            case EffectType.Bleed:
            case EffectType.Heal:
            case EffectType.Burning:
                return true;
            case EffectType.SkipNumberOfTurns:
                return true;
            case EffectType.GemDamageBoost:
            case EffectType.GemDamageReduce:
            case EffectType.AbilityDamageBoost:
            case EffectType.AbilityDamageReduce:
            case EffectType.AllDamageBoost:
            case EffectType.AllDamageReduce:
                return true;
            case EffectType.Taunt:
            case EffectType.Stealth:
                return false;
            case EffectType.Confusion:
            case EffectType.Berserk:
                return true;
            case EffectType.Counter:
            case EffectType.Dodge:
            case EffectType.Immunity:
            case EffectType.Expose:
                return false;
            case EffectType.AbilityBlock:
                return true;
            case EffectType.HealBlock:
                return true;
        }

        return false;
    }
};
