/*
 * Turns several game-data sources (boost items, link bonuses, trainers, weapon effects and the RPS
 * damage modifier) into one buff record. Each record holds an effect kind, a target gem, gem
 * modifier or move, two numbers and localized player and enemy texts. Each source constructor
 * resets the targeting fields, reads a primary number and a secondary token that is parsed as a
 * gem, modifier, move or number, calls RegisterBuffData to map the buff key to an effect,
 * Buff/Debuff and Percent/Absolute, and then fills the description templates through
 * ReplaceDescription. IsActive later decides per action whether a record applies, MergeBuffEffect
 * sums stacked values, and GetPreviewDescription compares this record with the same buff on a
 * levelled weapon to highlight numbers that change.
 */
using UnityEngine;
using System;

/// <summary>
/// Mutable record whose public fields are set directly by the constructors and helpers, so the
/// order of assignment matters: RegisterBuffData overwrites Gem, Move or ModGemType for some keys
/// and negates Value for others.
/// </summary>
public class BuffData
{
    /// <summary>
    /// Effect kind chosen by RegisterBuffData from the buff key. DangerPinBarModifier, SkipTurn,
    /// StopPinBar and MoveModGemEffectImprove are not produced by RegisterBuffData and have no case
    /// in IsActive, so IsActive returns false for them and for None.
    /// </summary>
    public enum BuffEffectType
    {
        None,
        GemDamage,
        Generate,
        GemColorChange_Random,
        GemDestroy,
        Health,
        Charge, 
        StartCharge,
        Droprate,
        StartDroprate,
        MoveEffectImprove,
        MoveActiveEffectImprove,
        MovePassiveEffectImprove,
        GemEffectImprove,       // used with mod gem
        MoveHealImprove,
        MoveStealImprove,
        MoveBleedImprove,
        MoveStealGemImprove,
        MoveSubmissionDamage,
        MoveSubmissionTurn,
        PinBarModifier,
        MoveCostReduce,
        TagCounterReduce,
        ChanceToRegainHealth,
        DangerPinBarModifier,
        SkipTurn,
        StopPinBar,
        GenerateArea,
        GenerateLine,
        GemDestroyArea,
        GemDestroyLine,
        MoveModGemEffectImprove,
        GemDamageAndMoveEffectImprove,
        FactionFeudScoreMultiplier
    }
    /// <summary>
    /// Records which path built the record: Boost, Link, Trainer and Weapon by their constructors,
    /// RPS by SetRPSBuffData.
    /// </summary>
    public enum BuffSource
    {
        None,
        Boost,
        Link,
        RPS,
        Weapon,
        Gear,
        Trainer
    }
    /// <summary>
    /// Percent when the buff key contains "_Perc", or for the keys Gem_Drop_Rate and
    /// Gem_Board_Setup. ReplaceDescription multiplies Percent values by 100 and prints one optional
    /// decimal, while Absolute values are floored.
    /// </summary>
    public enum BuffParamType
    {
        Percent,
        Absolute
    }
    /// <summary>
    /// Debuff for the key variants containing Def or Opponent_Red, and for RPS with a negative
    /// percent; otherwise Buff.
    /// </summary>
    public enum BuffType
    {
        Buff,
        Debuff
    }

    /// <summary>
    /// Source identifier: the boost ID, trainer ID, weapon effect ID or "RPS".
    /// GetPreviewDescription matches weapon effects on it. The link constructor leaves it unset.
    /// </summary>
    public string BuffID;
    public BuffType Type;
    public BuffParamType ParamType;
    public BuffEffectType Effect;
    public TrainerData.TrainerType TrainerType;
    public BuffSource Source;
    /// <summary>
    /// Set only from a weapon effect or by the copy constructor.
    /// </summary>
    public bool IsTeamBuff;
    
	public GemModifier ModGemType;
	/// <summary>
	/// Target gem colour. IsActive tests it with bitwise AND against the gem or move colour, so a
	/// record matches when any bit is shared. Rainbow gets special handling in IsActive and
	/// ReplaceDescription.
	/// </summary>
	public GemType Gem;
    /// <summary>
    /// Target move kind, also tested with bitwise AND. In the move-matched IsActive cases, None
    /// means any move.
    /// </summary>
    public AbilityType Move;
        
    /// <summary>
    /// Texture name for the icon. Trainer records set spIcon instead, from the portrait of the
    /// trainer's SSGroup.
    /// </summary>
    public string IconName;
    public Sprite spIcon;
    /// <summary>
    /// Player-side and enemy-side texts after placeholders are filled. They start empty so
    /// ReplaceDescription can run on them even when no description row exists.
    /// </summary>
    public string Desc = string.Empty;
    public string DescAI = string.Empty;
    /// <summary>
    /// Primary magnitude. The boost constructor stores Percent values as fractions (15 becomes
    /// 0.15), and ReplaceDescription multiplies by 100 again for display. The TagCounter_Abs and
    /// Move_Cost_Red_Abs keys negate whatever this holds when RegisterBuffData runs.
    /// </summary>
    public float Value;
    /// <summary>
    /// Secondary number, parsed only when the secondary token is not a gem, modifier or move name.
    /// For ChanceToRegainHealth it is the chance in percent, compared in IsActive against a roll of
    /// 0.00 to 100.00.
    /// </summary>
    public float Value2;
    /// <summary>
    /// Copied from the trainer's minTalentScore or the weapon's MinTalent; zero for boosts and
    /// links.
    /// </summary>
    public int MinTalent;
    /// <summary>
    /// Reset to false on every RegisterBuffData call. IsActive rejects any action whose secondly
    /// flag differs from it.
    /// </summary>
    public bool SecondlyBuff;
    /// <summary>
    /// Zero for boost and link records and one for trainer and weapon records; this class only sets
    /// and copies it.
    /// </summary>
    public int TrainerRarity;

    /// <summary>
    /// Copies all nineteen fields one by one. Strings are immutable, so the texts behave as
    /// independent, but spIcon refers to the same Sprite object as the original.
    /// </summary>
    public BuffData(BuffData original)
    {
        BuffID = original.BuffID;
        Type = original.Type;
        ParamType = original.ParamType;
        Effect = original.Effect;
        TrainerType = original.TrainerType;
        Source = original.Source;
        IsTeamBuff = original.IsTeamBuff;

        ModGemType = original.ModGemType;
        Gem = original.Gem;
        Move = original.Move;

        IconName = original.IconName;
        spIcon = original.spIcon;
        Value = original.Value;
        Value2 = original.Value2;
        Desc = original.Desc;
        DescAI = original.DescAI;
        MinTalent = original.MinTalent;
        SecondlyBuff = original.SecondlyBuff;
        TrainerRarity = original.TrainerRarity;
    }

    /// <summary>
    /// Resets the targeting fields first, so a missing boost row or a secondary token that matches
    /// nothing leaves them at None and zero. With a null boost, only these defaults and the field
    /// initializers apply.
    /// </summary>
    public BuffData(BoostItem _boost)
    {
        ModGemType = GemModifier.None;
        Gem = GemType.None;
        Move = AbilityType.None;
        Value = 0;
        Value2 = 0;
        MinTalent = 0;
        TrainerType = TrainerData.TrainerType.Both;
        TrainerRarity = 0;

        if (_boost != null)
        {
            BuffID = _boost.ID;
            Source = BuffSource.Boost;

            // Looks up the boost's static row by its ID. Everything below depends on that row
            // existing.
            BoostData dataBoost = MisaFen.DataManagerCore<BoostDataManager, BoostData>.Instance.GetData(_boost.ID);
            if (dataBoost != null)
            {
                // float.TryParse writes 0 into Value when parsing fails, so a non-numeric
                // BoostResultValue1 gives a zero buff.
                float.TryParse(dataBoost.BoostResultValue1, out Value);

                string val2 = dataBoost.BoostResultValue2;
                // The secondary token is tried as a GemType name, then as a GemModifier name, then
                // as an AbilityType name, and only then as a number. Enum.IsDefined with a string
                // matches exact names only, so a numeric string such as "5" reaches the float
                // parse. A name defined in two enums goes to the first one checked.
                if (Enum.IsDefined(typeof(GemType), val2))
                    Gem = (GemType)Enum.Parse(typeof(GemType), val2.ToString());
                else if (Enum.IsDefined(typeof(GemModifier), val2))
                    ModGemType = (GemModifier)Enum.Parse(typeof(GemModifier), val2.ToString());
                else if (Enum.IsDefined(typeof(AbilityType), val2))
                    Move = (AbilityType)Enum.Parse(typeof(AbilityType), val2);
                else
                    float.TryParse(val2.ToString(), out Value2);

                // The boost's own logo is the fallback. A non-empty logo on the era/stable row of
                // the boost's group replaces it.
                IconName = dataBoost.LogoTexture;

                EraAndStableData era_data = MisaFen.DataManagerCore<EraAndStableDataManager, EraAndStableData>.Instance.GetData(_boost.boostGroup);
                if (era_data != null && !string.IsNullOrEmpty(era_data.LogoTexture))
                {
                    IconName = era_data.LogoTexture;
                }

                // Runs after Value and Gem are parsed. Keys that negate Value therefore act on the
                // parsed number, and the "All" keys overwrite the parsed Gem with Rainbow. It must
                // also run before the Percent check below, because it is what sets ParamType.
                RegisterBuffData(dataBoost.Buff);
                // Percent boost values are stored as fractions: BoostResultValue1 "15" becomes
                // 0.15 here and prints as 15 again through ReplaceDescription.
                if (ParamType == BuffParamType.Percent)
                    Value *= 0.01f;

                // Description rows are keyed by the buff key, not by the boost ID.
                TrainerBuffDescData desData = MisaFen.DataManagerCore<TrainerBuffDescDataManager, TrainerBuffDescData>.Instance.GetData(dataBoost.Buff);
                if (desData != null)
                {
                    Desc = desData.desc;
                    DescAI = desData.descAI;
                }

                // Runs even when no description row was found. On the empty initial strings,
                // Replace returns empty text, so nothing changes.
                ReplaceDescription(ref Desc);
                ReplaceDescription(ref DescAI);
            }
        }

    }

    /// <summary>
    /// Same flow as the boost constructor, driven by the link's era/stable row. BuffID is not
    /// assigned here, and Value is kept exactly as parsed.
    /// </summary>
    public BuffData(LinkBonusItem _link)
    {
        ModGemType = GemModifier.None;
        Gem = GemType.None;
        Move = AbilityType.None;
        Value = 0;
        Value2 = 0;
        MinTalent = 0;
        TrainerType = TrainerData.TrainerType.Both;
        TrainerRarity = 0;

        if (_link != null)
        {
            Source = BuffSource.Link;

            // The link ID selects the era/stable row that carries the result values, the logo and
            // the buff key.
            EraAndStableData era_data = MisaFen.DataManagerCore<EraAndStableDataManager, EraAndStableData>.Instance.GetData(_link.link_ID);
            if (era_data != null)
            {
                float.TryParse(era_data.LinkResultValue1, out Value);

                string val2 = era_data.LinkResultValue2;
                if (Enum.IsDefined(typeof(GemType), val2))
                    Gem = (GemType)Enum.Parse(typeof(GemType), val2.ToString());
                else if (Enum.IsDefined(typeof(GemModifier), val2))
                    ModGemType = (GemModifier)Enum.Parse(typeof(GemModifier), val2.ToString());
                else if (Enum.IsDefined(typeof(AbilityType), val2))
                    Move = (AbilityType)Enum.Parse(typeof(AbilityType), val2);
                else
                {
                    // An empty token skips the parse and leaves Value2 at 0.
                    string tmp = val2.ToString();
                    if (!string.IsNullOrEmpty(tmp))
                        float.TryParse(val2.ToString(), out Value2);
                }

                IconName = era_data.LogoTexture;
                // Without a buff key, the record keeps its default Effect, Type and ParamType, and
                // its texts stay empty with no placeholder replacement.
                if (era_data.Buff != null)
                {
                    RegisterBuffData(era_data.Buff);
                    TrainerBuffDescData desData = MisaFen.DataManagerCore<TrainerBuffDescDataManager, TrainerBuffDescData>.Instance.GetData(era_data.Buff);
                    if (desData != null)
                    {
                        Desc = desData.desc;
                        DescAI = desData.descAI;
                    }

                    ReplaceDescription(ref Desc);
                    ReplaceDescription(ref DescAI);
                }
            }
        }
    }

    /// <summary>
    /// Trainer data supplies the magnitude directly as param2 and the secondary token as param1.
    /// TrainerRarity starts at 1 here, not 0.
    /// </summary>
    public BuffData(TrainerData _trainer)
    {
        ModGemType = GemModifier.None;
        Gem = GemType.None;
        Move = AbilityType.None;
        Value = 0;
        Value2 = 0;
        MinTalent = 0;
        TrainerRarity = 1;

        if (_trainer != null)
        {
            // Value is set before RegisterBuffData, so a negating key flips the sign of the
            // trainer's param2.
            Value = _trainer.param2;
            BuffID = _trainer.ID;
            MinTalent = _trainer.minTalentScore;
            TrainerType = _trainer.trainerType;
            Source = BuffSource.Trainer;

            string val1 = _trainer.param1;
            // param1 takes the secondary-token role, tried in the same order. A numeric param1
            // becomes Value2.
            if (Enum.IsDefined(typeof(GemType), val1))
                Gem = (GemType)Enum.Parse(typeof(GemType), val1.ToString());
            else if (Enum.IsDefined(typeof(GemModifier), val1))
                ModGemType = (GemModifier)Enum.Parse(typeof(GemModifier), val1.ToString());
            else if (Enum.IsDefined(typeof(AbilityType), val1))
                Move = (AbilityType)Enum.Parse(typeof(AbilityType), val1);
            else
                float.TryParse(val1.ToString(), out Value2);

            // Trainer records carry a portrait sprite rather than an IconName. If the SSGroup row
            // is missing, spIcon stays null.
            SSGroupData ss_data = MisaFen.DataManagerCore<SSGroupDataManager, SSGroupData>.Instance.GetData(_trainer.SSGroup);
            if (ss_data != null)
            {
                string str = ss_data.PortraitTexture;
                spIcon = SharedSpritesHolder.Instance.GetWrestlerPortrait(str);
            }

            RegisterBuffData(_trainer.BuffID);
            TrainerBuffDescData desData = MisaFen.DataManagerCore<TrainerBuffDescDataManager, TrainerBuffDescData>.Instance.GetData(_trainer.BuffID);
            if (desData != null)
            {
                Desc = desData.desc;
                DescAI = desData.descAI;
            }

            ReplaceDescription(ref Desc);
            ReplaceDescription(ref DescAI);
        }
    }

    /// <summary>
    /// _weaponItem is dereferenced whenever _weaponEffect is non-null, so the two must be passed
    /// together. _variantNo picks the variance row that supplies both the scaled value and the
    /// secondary token.
    /// </summary>
    public BuffData(WeaponItem _weaponItem, WeaponEffectData _weaponEffect, int _variantNo = 0)
    {
        ModGemType = GemModifier.None;
        Gem = GemType.None;
        Move = AbilityType.None;
        Value = 0;
        Value2 = 0;
        MinTalent = 0;
        TrainerRarity = 1;

        if (_weaponEffect != null)
        {
            // Value comes from the effect's parameter at the weapon's current growth factor, so
            // the same effect yields different values as the weapon levels. GetPreviewDescription
            // relies on this when it builds a weapon at a new XP.
            Value = _weaponEffect.GetCurrentParamValue(_weaponItem.GrowthFactor(), _variantNo);
            BuffID = _weaponEffect.ID;
            IsTeamBuff = _weaponEffect.IsTeamBuff;
            MinTalent = _weaponItem.Weapon.MinTalent;
            TrainerType = TrainerData.TrainerType.Both;
            Source = BuffSource.Weapon;

            // varData is read without a null check, so a row must exist for the variant number.
            WeaponEffectVarianceData varData = _weaponEffect.GetVariantData(_variantNo);

            string val1 = varData.param1;
            if (Enum.IsDefined(typeof(GemType), val1))
                Gem = (GemType)Enum.Parse(typeof(GemType), val1.ToString());
            else if (Enum.IsDefined(typeof(GemModifier), val1))
                ModGemType = (GemModifier)Enum.Parse(typeof(GemModifier), val1.ToString());
            else if (Enum.IsDefined(typeof(AbilityType), val1))
                Move = (AbilityType)Enum.Parse(typeof(AbilityType), val1);
            else
                float.TryParse(val1.ToString(), out Value2);

            // As in the other paths, the buff key drives both the effect mapping and the
            // description row.
            RegisterBuffData(_weaponEffect.BuffID);
            TrainerBuffDescData desData = MisaFen.DataManagerCore<TrainerBuffDescDataManager, TrainerBuffDescData>.Instance.GetData(_weaponEffect.BuffID);
            if (desData != null)
            {
                Desc = desData.desc;
                DescAI = desData.descAI;
            }

            ReplaceDescription(ref Desc);
            ReplaceDescription(ref DescAI);
        }
    }

    /// <summary>
    /// Sets only these three fields. Type, ParamType, Effect, Move and the rest keep their type
    /// defaults, and the texts start empty from their initializers.
    /// </summary>
    public BuffData()
    {
        ModGemType = GemModifier.None;
        Gem = GemType.None;
        Value = 0;
    }

    /// <summary>
    /// Renders the player and enemy texts for a link's era/stable row without keeping a record.
    /// Both outputs stay empty when the row, its buff key or its description row is missing.
    /// </summary>
    public static void GetBuffDescription(EraAndStableData _era, out string player_desc, out string enemy_desc)
    {
        player_desc = enemy_desc = string.Empty;
        if(_era == null || _era.Buff == null)
        {
            return;
        }

        BuffData bdata = new BuffData();
        // RegisterBuffData runs here before Value is parsed, the reverse of the constructors. The
        // Percent/Absolute choice is already in place, and any negation applies to the zero
        // default rather than to LinkResultValue1.
        bdata.RegisterBuffData(_era.Buff);

        float.TryParse(_era.LinkResultValue1, out bdata.Value);
        // The token is held as object. Only GemType and GemModifier names are tried before the
        // numeric parse, with no AbilityType step.
        object val2 = _era.LinkResultValue2;
        if (Enum.IsDefined(typeof(GemType), val2))
            bdata.Gem = (GemType)Enum.Parse(typeof(GemType), val2.ToString());
        else if (Enum.IsDefined(typeof(GemModifier), val2))
            bdata.ModGemType = (GemModifier)Enum.Parse(typeof(GemModifier), val2.ToString());
        else
        {
            string tmp = val2.ToString();
            if (!string.IsNullOrEmpty(tmp))
                float.TryParse(val2.ToString(), out bdata.Value2);
        }

        TrainerBuffDescData desData = MisaFen.DataManagerCore<TrainerBuffDescDataManager, TrainerBuffDescData>.Instance.GetData(_era.Buff);
        if (desData != null)
        {
            player_desc = desData.desc;
            enemy_desc = desData.descAI;

            bdata.ReplaceDescription(ref player_desc);
            bdata.ReplaceDescription(ref enemy_desc);
        }
    }

    /// <summary>
    /// Fills the placeholders &lt;gem_type&gt;, &lt;move_color&gt;, &lt;val1&gt; and &lt;val2&gt;
    /// in _desc from this record. Gem, ModGemType, ParamType, Value and Value2 must already be set.
    /// </summary>
    public void ReplaceDescription(ref string _desc)
    {
        // For a gem target, <gem_type> and <move_color> both use the gem's display name. Rainbow
        // uses the localized all-gems and all-abilities strings instead.
        if (Gem != GemType.None)
        {
            GemData gemData = MisaFen.DataManagerCore<GemDataManager, GemData>.Instance.GetDataByGemType(Gem);
            if (gemData != null)
            {
				string gemTypeName = gemData.DisplayName;
                string moveColorName = gemData.DisplayName;
				if (Gem == GemType.Rainbow)
				{
                    gemTypeName = MisaFen.LORNETIALocalization.Get("!!GEM_ALL");
                    moveColorName = MisaFen.LORNETIALocalization.Get("!!ABILITY_ALL");
				}
				_desc = _desc.Replace("<gem_type>", gemTypeName);
				_desc = _desc.Replace("<move_color>", moveColorName);
				// <val2> becomes the gem name here. This runs before the numeric step below, so
				// for gem-targeted records that later replacement finds no <val2> left.
				_desc = _desc.Replace("<val2>", gemTypeName);
            }
        }

		// A modifier target fills <gem_type> only if the gem branch has not already replaced it.
		// Unlike the gem branch, this display name goes through localization.
		if (ModGemType != GemModifier.None)
		{
			GemModifierData gemData = MisaFen.DataManagerCore<GemModifierDataManager, GemModifierData>.Instance.GetData(ModGemType.ToString());
			if (gemData != null)
			{
                _desc = _desc.Replace("<gem_type>", MisaFen.LORNETIALocalization.Get(gemData.DisplayName));
            }
		}

		// Percent values are shown ×100 with format "0.#": 0.125 prints "12.5" and 0.15 prints
		// "15". Absolute values are floored before printing: 7.9 prints "7" and -2.5 prints "-3".
		float value1 = Value;
		bool isFloat1 = false;
		bool isFloat2 = false;
		if (ParamType == BuffParamType.Percent)
		{
			value1 = value1 * 100;
			isFloat1 = true;
		}

		// Value2 follows the same ParamType as Value; there is no separate type for it.
		float value2 = Value2;
		if (ParamType == BuffParamType.Percent)
		{
			value2 = value2 * 100;
			isFloat2 = true;
		}

        _desc = !isFloat1 ? _desc.Replace("<val1>", Mathf.Floor(value1).ToString()) : _desc.Replace("<val1>", value1.ToString("0.#"));
        _desc = !isFloat2 ? _desc.Replace("<val2>", Mathf.Floor(value2).ToString()) : _desc.Replace("<val2>", value2.ToString("0.#"));
    }

    /// <summary>
    /// Produces this buff's description as it would read at _newLevel, marking each number that
    /// would change. It converts the level to XP on the weapon's curve, builds a fresh WeaponItem
    /// with that XP and the base variant, and searches its effects for a buff with the same BuffID;
    /// if several match, the last one wins. Returns an empty string when nothing matches or no
    /// description row exists for _sourceBuffID.
    /// </summary>
    public string GetPreviewDescription(WeaponItem _wiBase, int _newLevel, string _colIncrease, string _sourceBuffID)
    {
        string res = string.Empty;
        int newExp = MisaFen.DataManagerCore<WeaponLevelDataManager,WeaponLevelData>.Instance.GetXPToReachLevel(_newLevel,_wiBase.Weapon.XpCurve);
        WeaponItem newlvl_weapon = new WeaponItem(_wiBase.Weapon.ID, newExp, (int)_wiBase.VariantNo, false);
        BuffData currBuff = null;
        for (int k = 0; k < newlvl_weapon.EffectItems.Length; ++k)
        {
            // Effects without a buff are skipped, so the BuffID comparison never dereferences
            // null.
            if (newlvl_weapon.EffectItems[k].buffEffect == null)
                continue;

            if (BuffID == newlvl_weapon.EffectItems[k].buffEffect.BuffID)
            {
                currBuff = newlvl_weapon.EffectItems[k].buffEffect;
            }
        }
        if (currBuff != null)
        {
            TrainerBuffDescData desData = MisaFen.DataManagerCore<TrainerBuffDescDataManager, TrainerBuffDescData>.Instance.GetData(_sourceBuffID);
            if (desData != null)
            {   
                // upPrefix opens a colour tag in the caller's colour and adds an up-arrow sprite,
                // so "#00FF00" gives "<color=#00FF00><sprite=...>". The arrow is added whenever a
                // value differs, in either direction.
                string arrow_up = "<sprite=\"arrowDeltaUp\" index=0 tint=1>";             
                string upPrefix = string.Format("<color={0}>" + arrow_up, _colIncrease);
                string upPostfix = "</color>";

                res = desData.desc;
                bool isVal1Percent = ParamType == BuffParamType.Percent;
                bool isVal2Percent = ParamType == BuffParamType.Percent;
                // Percent values are compared raw and Absolute values floored. 3.2 against 3.8
                // counts as unchanged, while 0.10 against 0.12 counts as changed.
                float currVal1 = isVal1Percent ? Value : Mathf.Floor(Value);
                float currVal2 = isVal2Percent ? Value2 : Mathf.Floor(Value2);
                float newVal1 = isVal1Percent ? currBuff.Value : Mathf.Floor(currBuff.Value);
                float newVal2 = isVal2Percent ? currBuff.Value2 : Mathf.Floor(currBuff.Value2);

                // The placeholder is wrapped, not replaced, so ReplaceDescription below still
                // finds it and puts the new number inside the colour tag.
                if (newVal1 != currVal1)
                {
                    string par = "<val1>";
                    res = res.Replace(par, upPrefix + par + upPostfix);
                }
                if (newVal2 != currVal2)
                {
                    string par = "<val2>";
                    res = res.Replace(par, upPrefix + par + upPostfix);
                }
                // The numbers come from the levelled buff, so the preview shows the new values.
                // The Percent/Absolute choice used for the comparison came from this record.
                currBuff.ReplaceDescription(ref res);
            }
        }
        return res;
    }

    /// <summary>
    /// Overwrites this record as the RPS gem-damage modifier. The sign of _percent picks Buff or
    /// Debuff and the description key, and its magnitude goes into Value as a Percent. Example:
    /// -0.2 gives Value 0.2, Debuff, the "RPS_Dmg_Down_Perc" row, and &lt;val1&gt; printed as 20.
    /// </summary>
    public void SetRPSBuffData(float _percent, string iconName)
    {
        BuffID = "RPS";
		ModGemType = GemModifier.None;
        // Rainbow makes IsActive return true at once for the combined effect, and makes
        // ReplaceDescription use the all-gems wording.
        Gem = GemType.Rainbow;
        Value = Math.Abs(_percent);
        Source = BuffSource.RPS;
        Type = _percent >= 0 ? BuffType.Buff : BuffType.Debuff;
        ParamType = BuffParamType.Percent;
        TrainerType = TrainerData.TrainerType.Both;
        // A global flag picks between plain gem damage and the combined gem-and-move effect.
        Effect = MiscParams.IsAbilityBoostedByRPS ? BuffEffectType.GemDamageAndMoveEffectImprove : BuffEffectType.GemDamage;
        TrainerBuffDescData desData = MisaFen.DataManagerCore<TrainerBuffDescDataManager, TrainerBuffDescData>.Instance.GetData(_percent >= 0 ? "RPS_Dmg_Perc" : "RPS_Dmg_Down_Perc");
        // Unlike the other paths, the texts are localized before placeholders are filled. A
        // missing row leaves the literal text "null".
        Desc = desData == null ? "null" : MisaFen.LORNETIALocalization.Get(desData.desc);
        DescAI = desData == null ? "null" : MisaFen.LORNETIALocalization.Get(desData.descAI);
        IconName = iconName;
        spIcon = null;
        ReplaceDescription(ref Desc);
		ReplaceDescription(ref DescAI);
    }

    /// <summary>
    /// Decides whether this buff applies to one action, given the gem, gem modifier, move colour
    /// and move type involved and whether the action is the secondly variant. Targets are matched
    /// with bitwise AND, so any shared bit counts.
    /// </summary>
    public bool IsActive(GemType _gem, GemModifier _gem_mod, GemType _move_color, AbilityType _move_type, bool _secondly_ability)
    {
        bool isMoveOnPlayerSide = false;

        // A secondly mismatch returns false before any effect check.
        if (_secondly_ability != SecondlyBuff)
            return isMoveOnPlayerSide;

        bool isColorTargetRight = false;
        bool isMoveTargetRight = false;
        switch(Effect)
        {
            // Rainbow matches everything. Otherwise the buff applies if the gem or modifier
            // matches, as for gem damage. Failing that, it applies if colour and move both match,
            // as for move buffs.
            case BuffEffectType.GemDamageAndMoveEffectImprove:
			if (Gem == GemType.Rainbow)
			{
				return true;
			}
			isMoveOnPlayerSide = (Gem & _gem) > 0;
            if (ModGemType != GemModifier.None)
            {
				isMoveOnPlayerSide |= ModGemType == _gem_mod;
            }
            if(!isMoveOnPlayerSide)
            {
                isColorTargetRight = Gem == GemType.None || (Gem & _move_color) > 0;
                isMoveTargetRight = Move == AbilityType.None || (Move & _move_type) > 0;
                isMoveOnPlayerSide = isColorTargetRight && isMoveTargetRight;
            }
            break;

            // Gem damage based buffs            
            case BuffEffectType.GemDamage:
            case BuffEffectType.Generate:
            case BuffEffectType.GemDestroy:
            case BuffEffectType.GenerateArea:
            case BuffEffectType.GenerateLine:
            case BuffEffectType.GemDestroyArea:
            case BuffEffectType.GemDestroyLine:             
              
                // Gem-board effects match on the gem's colour bits, or on the gem's modifier when
                // ModGemType is set.
                isMoveOnPlayerSide = (Gem & _gem) > 0;
				if (ModGemType != GemModifier.None)
					isMoveOnPlayerSide |= ModGemType == _gem_mod;
                break;

            // Only the modifier is checked, so with ModGemType None these effects never apply.
            case BuffEffectType.GemEffectImprove:
            case BuffEffectType.MoveStealGemImprove:  
				if (ModGemType != GemModifier.None)
					isMoveOnPlayerSide |= ModGemType == _gem_mod;
                break;

            // Move and gem color based buffs
            case BuffEffectType.Charge:            
            case BuffEffectType.StartCharge:            
            case BuffEffectType.Droprate:
            case BuffEffectType.StartDroprate:
            case BuffEffectType.MoveCostReduce:
                // Charge, drop-rate and cost effects match on the gem argument only.
                isMoveOnPlayerSide = (Gem & _gem) > 0;
                break;
            
            case BuffEffectType.ChanceToRegainHealth:
                // Random.Range with int bounds excludes the maximum, so this draws 0 to 10000 and
                // divides to 0.00–100.00. With Value2 at 25, the buff fires for rolls 0.00–24.99,
                // which is 2500 of 10001 outcomes. The result is random on every call.
                float curr_p = UnityEngine.Random.Range(0, 10001) / 100f;
                return curr_p < Value2;

            case BuffEffectType.MoveEffectImprove:
            case BuffEffectType.MoveActiveEffectImprove:
            case BuffEffectType.MovePassiveEffectImprove:    
            case BuffEffectType.MoveSubmissionDamage:
            case BuffEffectType.MoveSubmissionTurn:                
                // None acts as a wildcard for colour and for move, and both tests must hold. For
                // example, Gem None with Move Finisher applies to any finisher, whatever its
                // colour.
                isColorTargetRight = Gem == GemType.None || (Gem & _move_color) > 0;
                isMoveTargetRight = Move == AbilityType.None || (Move & _move_type) > 0;
                isMoveOnPlayerSide = isColorTargetRight && isMoveTargetRight;
                break;   
            
            // Other
            case BuffEffectType.GemColorChange_Random:
            // These effects are not filtered by target and apply whenever the secondly check
            // passes.
            case BuffEffectType.Health:            
            case BuffEffectType.MoveHealImprove:
            case BuffEffectType.MoveStealImprove:
            case BuffEffectType.MoveBleedImprove:
            case BuffEffectType.PinBarModifier:
            case BuffEffectType.TagCounterReduce:
			case BuffEffectType.FactionFeudScoreMultiplier:
                return true;
        }
        // Effects without a case (None, DangerPinBarModifier, SkipTurn, StopPinBar,
        // MoveModGemEffectImprove) reach here with false.
        return isMoveOnPlayerSide;
    }

    /// <summary>
    /// Maps a buff key to Effect, Type and ParamType, and for some keys to Gem, Move or ModGemType.
    /// Unknown keys leave Effect and the targets untouched but still reset Type, ParamType and
    /// SecondlyBuff. Targets are only ever overwritten, never cleared, so a Gem or Move parsed
    /// earlier survives unless the key sets its own.
    /// </summary>
    public void RegisterBuffData(string _buff)
    {
        /*
            Gem_Dmg_Perc Gem
            Gem_Dmg_Abs Gem
            Gem_All_Dmg_Perc All
            Gem_All_Dmg_Abs All
            Gem_Def_Perc Gem Debuff
            Gem_Def_Abs Gem Debuff
            Gem_All_Def_Perc All Debuff
            Gem_All_Def_Abs All Debuff
            ModGem_Dmg_Perc ModGem
            ModGem_Dmg_Abs ModGem
            Health_Perc
            Health_Abs
            Health_Opponent_Red_Abs Debuff
            Health_Opponent_Red_Perc Debuff
            Health_Regen_Perc
            Health_Regen_Abs
            Move_Dmg_Perc
            Move_Dmg_Abs
            Move_Def_Perc
            Move_Def_Abs
            Move_Bonus_Dmg_Fshr_Perc
            Move_Bonus_Dmg_Fshr_Abs
            Move_Bonus_Def_Fshr_Perc Debuff
            Move_Bonus_Def_Fshr_Abs Debuff
            MoveActive_Dmg_Perc Active
            MoveActive_Dmg_Abs Active
            MoveActive_Def_Perc Active Debuff
            MoveActive_Def_Abs Active Debuff
            MovePassive_Dmg_Perc Passive
            MovePassive_Dmg_Abs Passive
            MovePassive_Def_Perc Passive Deuff
            MovePassive_Def_Abs Passive Deuff
            Move_Charge_Abs Type
            Move_StartCharge_Abs Type
            Move_Generate_Perc Type
            Move_Generate_Abs Type
            Move_Generate_Line_Perc Type
            Move_Generate_Line_Abs Type
            Move_Generate_Area_Perc Type
            Move_Generate_Area_Abs Type
            Move_Destroy_Line_Perc Type  (?)
            Move_Destroy_Line_Abs Type
            Move_Destroy_Area_Perc Type
            Move_Destroy_Area_Abs Type
            Move_Change_Abs Type
            Move_Change_Random_Abs Type
            Move_Destroy_Perc Type
            Move_Destroy_Abs Type
            Move_Destroy_Rnd_Perc Type
            Move_Destroy_Rnd_Abs Type
            Move_Heal_Perc Move
            Move_Heal_Abs Move
            Move_Steal_Perc Move
            Move_Steal_Abs Move
            Move_Steal_Def_Perc Move Debuff
            Move_Steal_Def_Abs Move Debuff
            Move_Bleed_Perc Move
            Move_Bleed_Abs Move
            Move_Submission_Dmg_Abs Move
            Move_Submission_Def_Perc Move Debuff
            Move_Submission_Def_Abs Move Debuff
            Move_Submission_Turn_Abs Move Debuff
            ModGem_Effect_Block_Perc ModGem
            ModGem_Effect_Block_Abs ModGem
            ModGem_Effect_Heal_Perc ModGem
            ModGem_Effect_Heal_Abs ModGem
            ModGem_Effect_Multi_Perc ModGem
            ModGem_Effect_Multi_Abs ModGem
            ModGem_Effect_Strike_Perc ModGem
            ModGem_Effect_Strike_Abs ModGem
            ModGem_Effect_Power_Perc ModGem
            ModGem_Effect_Power_Abs ModGem
            PinBar_Dmg_Abs
            PinBar_Def_Abs Debuff
            Gem_Drop_Rate Gem
         */
        Type = BuffType.Buff;

        // Percent or Absolute is decided by the substring "_Perc" anywhere in the key, before the
        // switch. The switch can then force Percent for keys without it.
        if (!_buff.Contains("_Perc"))
        {
            ParamType = BuffParamType.Absolute;
        }
        else
        {
            ParamType = BuffParamType.Percent;
        }

        SecondlyBuff = false;

        if (_buff != null)
        {
            // Matching is exact and case-sensitive; a key in a different case falls through every
            // case.
            switch (_buff)
            {
                case "Gem_Dmg_Perc":                    
                    Effect = BuffEffectType.GemDamage;                    
                    break;
                case "Gem_Dmg_Abs":                    
                    Effect = BuffEffectType.GemDamage;
                    break;
                case "Gem_All_Dmg_Perc":
                    Effect = BuffEffectType.GemDamage;
                    Gem = GemType.Rainbow;                    
                    break;
                case "Gem_All_Dmg_Abs":
                    Effect = BuffEffectType.GemDamage;
                    Gem = GemType.Rainbow;
                    break;
                case "Gem_Def_Perc":
                    Effect = BuffEffectType.GemDamage;
                    Type = BuffType.Debuff;                    
                    break;
                case "Gem_Def_Abs":
                    Effect = BuffEffectType.GemDamage;
                    Type = BuffType.Debuff;
                    break;
                case "Gem_All_Def_Perc":
                    Effect = BuffEffectType.GemDamage;
                    Gem = GemType.Rainbow;
                    Type = BuffType.Debuff;
                    break;
                case "Gem_All_Def_Abs":
                    Effect = BuffEffectType.GemDamage;
                    Gem = GemType.Rainbow;
                    Type = BuffType.Debuff;                    
                    break;
                case "ModGem_Dmg_Perc":                    
                    Effect = BuffEffectType.GemDamage;                    
                    break;
                case "ModGem_Dmg_Abs":
                    Effect = BuffEffectType.GemDamage;
                    break;
                case "Health_Perc":
                    Effect = BuffEffectType.Health;
                    break;
                case "Health_Abs":
                    Effect = BuffEffectType.Health;
                    break;
                case "Health_Opponent_Red_Abs":
                    Effect = BuffEffectType.Health;
                    Type = BuffType.Debuff;
                    break;
                case "Health_Opponent_Red_Perc":
                    Effect = BuffEffectType.Health;
                    Type = BuffType.Debuff;
                    break;
                case "Health_Regen_Perc":
                    Effect = BuffEffectType.ChanceToRegainHealth;
                    break;
                case "Health_Regen_Abs":
                    Effect = BuffEffectType.ChanceToRegainHealth;
                    break;
                case "Move_Dmg_Perc":
                    Effect = BuffEffectType.MoveEffectImprove;                    
                    break;
                case "Move_Dmg_Abs":
                    Effect = BuffEffectType.MoveEffectImprove;
                    break;
                case "Move_Def_Perc":
                    Effect = BuffEffectType.MoveEffectImprove;
                    Type = BuffType.Debuff;
                    break;
                case "Move_Def_Abs":
                    Effect = BuffEffectType.MoveEffectImprove;
                    Type = BuffType.Debuff;
                    break;
                // The finisher variants pin Move, so IsActive's move check limits them to finisher
                // moves.
                case "Move_Bonus_Dmg_Fshr_Perc":
                    Effect = BuffEffectType.MoveEffectImprove;                    
                    Move = AbilityType.Finisher;
                    break;
                case "Move_Bonus_Dmg_Fshr_Abs":
                    Effect = BuffEffectType.MoveEffectImprove;                    
                    Move = AbilityType.Finisher;
                    break;
                case "Move_Bonus_Def_Fshr_Perc":
                    Effect = BuffEffectType.MoveEffectImprove;
                    Type = BuffType.Debuff;                    
                    Move = AbilityType.Finisher;
                    break;
                case "Move_Bonus_Def_Fshr_Abs":
                    Effect = BuffEffectType.MoveEffectImprove;
                    Type = BuffType.Debuff;
                    Move = AbilityType.Finisher;
                    break;
                case "MoveActive_Dmg_Perc":
                    Effect = BuffEffectType.MoveActiveEffectImprove;
                    break;
                case "MoveActive_Dmg_Abs":
                    Effect = BuffEffectType.MoveActiveEffectImprove;
                    break;
                case "MoveActive_Def_Perc":
                    Effect = BuffEffectType.MoveActiveEffectImprove;
                    Type = BuffType.Debuff;
                    break;
                case "MoveActive_Def_Abs":
                    Effect = BuffEffectType.MoveActiveEffectImprove;
                    Type = BuffType.Debuff;
                    break;
                case "MovePassive_Dmg_Perc":
                    Effect = BuffEffectType.MovePassiveEffectImprove;
                    break;
                case "MovePassive_Dmg_Abs":
                    Effect = BuffEffectType.MovePassiveEffectImprove;
                    break;
                case "MovePassive_Def_Perc":
                    Effect = BuffEffectType.MovePassiveEffectImprove;
                    Type = BuffType.Debuff;
                    break;
                case "MovePassive_Def_Abs":
                    Effect = BuffEffectType.MovePassiveEffectImprove;
                    Type = BuffType.Debuff;
                    break;
                case "Move_Charge_Abs":
                    Effect = BuffEffectType.Charge;
                    break;
                case "Move_StartCharge_Abs":
                    Effect = BuffEffectType.StartCharge;
                    break;
                case "Move_Generate_Perc":
                    Effect = BuffEffectType.Generate;
                    break;
                case "Move_Generate_Abs":
                    Effect = BuffEffectType.Generate;
                    break;
                case "Move_Generate_Line_Perc":
                    Effect = BuffEffectType.GenerateLine;
                    break;
                case "Move_Generate_Line_Abs":
                    Effect = BuffEffectType.GenerateLine;
                    break;
                case "Move_Generate_Area_Perc":
                    Effect = BuffEffectType.GenerateArea;
                    break;
                case "Move_Generate_Area_Abs":
                    Effect = BuffEffectType.GenerateArea;
                    break;
                case "Move_Destroy_Line_Perc":
                    Effect = BuffEffectType.GemDestroyLine;
                    break;
                case "Move_Destroy_Line_Abs":
                    Effect = BuffEffectType.GemDestroyLine;
                    break;
                case "Move_Destroy_Area_Perc":
                    Effect = BuffEffectType.GemDestroyArea;
                    break;
                case "Move_Destroy_Area_Abs":
                    Effect = BuffEffectType.GemDestroyArea;
                    break;
                // Move_Change keys map to the same Generate effect as Move_Generate keys; only the
                // random change variants get their own effect.
                case "Move_Change_Perc":
                    Effect = BuffEffectType.Generate;
                    break;
                case "Move_Change_Abs":
                    Effect = BuffEffectType.Generate;
                    break;
                case "Move_Change_Random_Perc":
                    Effect = BuffEffectType.GemColorChange_Random;
                    break;
                case "Move_Change_Random_Abs":
                    Effect = BuffEffectType.GemColorChange_Random;
                    break;
                case "Move_Destroy_Perc":
                    Effect = BuffEffectType.GemDestroy;
                    break;
                case "Move_Destroy_Abs":
                    Effect = BuffEffectType.GemDestroy;
                    break;
                case "Move_Destroy_Rnd_Perc":
                    Effect = BuffEffectType.GemDestroy;
                    break;
                case "Move_Destroy_Rnd_Abs":
                    Effect = BuffEffectType.GemDestroy;
                    break;
                case "Move_Heal_Perc":
                    Effect = BuffEffectType.MoveHealImprove;
                    break;                    
                case "Move_Heal_Abs":
                    Effect = BuffEffectType.MoveHealImprove;
                    break;
                case "Move_Steal_Perc":
                    Effect = BuffEffectType.MoveStealImprove;
                    break;
                case "Move_Steal_Abs":
                    Effect = BuffEffectType.MoveStealImprove;
                    break;
                case "Move_Steal_Def_Perc":
                    Effect = BuffEffectType.MoveStealImprove;
                    Type = BuffType.Debuff;
                    break;
                case "Move_Steal_Def_Abs":
                    Effect = BuffEffectType.MoveStealImprove;
                    Type = BuffType.Debuff;
                    break;
                case "Move_Bleed_Perc":
                    Effect = BuffEffectType.MoveBleedImprove;
                    break;
                case "Move_Bleed_Abs":
                    Effect = BuffEffectType.MoveBleedImprove;
                    break;
                case "Move_Submission_Dmg_Abs":
                    Effect = BuffEffectType.MoveSubmissionDamage;
                    break;
                case "Move_Submission_Dmg_Perc":
                    Effect = BuffEffectType.MoveSubmissionDamage;
                    break;
                case "Move_Submission_Def_Perc":
                    Effect = BuffEffectType.MoveSubmissionDamage;
                    Type = BuffType.Debuff;
                    break;
                case "Move_Submission_Def_Abs":
                    Effect = BuffEffectType.MoveSubmissionDamage;
                    Type = BuffType.Debuff;
                    break;
                case "Move_Submission_Turn_Abs":
                    Effect = BuffEffectType.MoveSubmissionTurn;
                    break;
                case "Move_Submission_Turn_Perc":
                    Effect = BuffEffectType.MoveSubmissionTurn;
                    break;
                case "ModGem_Effect_Block_Perc":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Block;
                    break;
                case "ModGem_Effect_Block_Abs":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Block;
                    break;
                case "ModGem_Effect_Heal_Perc":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Heal;
                    break;
                case "ModGem_Effect_Heal_Abs":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Heal;
                    break;
                case "ModGem_Effect_Multi_Perc":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Multiplier;
                    break;
                case "ModGem_Effect_Multi_Abs":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Multiplier;
                    break;
                case "ModGem_Effect_Strike_Perc":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Strike;
                    break;
                case "ModGem_Effect_Strike_Abs":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Strike;
                    break;
                case "ModGem_Effect_Power_Perc":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Power;
                    break;
                case "ModGem_Effect_Power_Abs":
                    Effect = BuffEffectType.GemEffectImprove;
                    ModGemType = GemModifier.Power;
                    break;

                case "PinBar_Dmg_Abs":
                    Effect = BuffEffectType.PinBarModifier;
                    break;
                case "PinBar_Def_Abs":
                    Effect = BuffEffectType.PinBarModifier;
                    Type = BuffType.Debuff;
                    break;
                // The drop-rate and board-setup keys have no "_Perc" but are forced to Percent.
                case "Gem_Drop_Rate":
                    Effect = BuffEffectType.Droprate;
                    ParamType = BuffParamType.Percent;
                    break;
                // These two keys flip the sign of whatever Value holds at this moment, so the
                // result depends on Value having been parsed first. Calling RegisterBuffData twice
                // on the same record flips the sign back.
                case "TagCounter_Abs":
                    Effect = BuffEffectType.TagCounterReduce;
                    Value *= -1f;
                    break;
                case "Move_Cost_Red_Abs":
                    Effect = BuffEffectType.MoveCostReduce;
                    Value *= -1f;
                    break;
                case "Gem_Board_Setup":
                    Effect = BuffEffectType.StartDroprate;
                    ParamType = BuffParamType.Percent;
                    break;
                case "Move_Steal_Gem_Perc":
                    Effect = BuffEffectType.MoveStealGemImprove;
                    break;
                case "Move_Steal_Gem_Abs":
                    Effect = BuffEffectType.MoveStealGemImprove;
                    break;
				case "GemAndMove_Dmg_Perc":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
					break;
				case "GemAndMove_Dmg_Abs":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
					break;
				// The "All" variants set Rainbow, which IsActive treats as matching any action for
				// this effect.
				case "GemAndMove_All_Dmg_Perc":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
					Gem = GemType.Rainbow;
					break;
				case "GemAndMove_All_Dmg_Abs":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
					Gem = GemType.Rainbow;
					break;
				case "GemAndMove_Def_Perc":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
                    Type = BuffType.Debuff;
					break;
				case "GemAndMove_Def_Abs":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
                    Type = BuffType.Debuff;
					break;
				case "GemAndMove_All_Def_Perc":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
					Gem = GemType.Rainbow;
                    Type = BuffType.Debuff;
					break;
				case "GemAndMove_All_Def_Abs":
					Effect = BuffEffectType.GemDamageAndMoveEffectImprove;
					Gem = GemType.Rainbow;
                    Type = BuffType.Debuff;
					break;
				// IsActive has no target filter for this effect, so it applies whenever the
				// secondly check passes.
				case "FF_Score_Abs":
					Effect = BuffEffectType.FactionFeudScoreMultiplier;
					break;
            }
        }
    }

    /// <summary>
    /// Stacks another buff into this one by adding only Value and Value2. Effect, targets and texts
    /// stay as this record's, and Desc is not refreshed. Example: 0.10 + 0.05 gives 0.15, printed
    /// as 15 for a Percent buff once ReplaceDescription runs again.
    /// </summary>
    public void MergeBuffEffect(BuffData _data)
    {
        Value += _data.Value;
        Value2 += _data.Value2;
    }
}
