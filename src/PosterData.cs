/*
 * Loads poster definitions from db_Poster.json and turns each poster's WrestlerToUnlock ID into a
 * WrestlerData record, which is why the manager registers WrestlerDataManager as a dependency.
 * Each poster's AbilityColor gem type maps to a display tint, with a brighter variant for text
 * over dark backgrounds. The manager finds the first poster whose recruited wrestler matches a
 * wrestler ID or an SS group ID.
 */
using System; 
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

public class PosterData : LoadableData
{
    public string Name { get; private set; }
    public GemType AbilityColor { get; private set; }
    public string WrestlerID { get; private set; }
    public WrestlerData WrestlerToRecruit { get; private set; }
    public string PosterTexture { get; private set; }
    public int DupeValue { get; private set; }
    /// <summary>
    /// Both derived properties fall back to null and rarity 0 when WrestlerToRecruit is null.
    /// </summary>
    public string ConvertToShardId { get { return WrestlerToRecruit == null ? null : WrestlerToRecruit.ShardType.ID; } }
    public int Rarity { get { return WrestlerToRecruit == null ? 0 : WrestlerToRecruit.Rarity; } }

    public override void Populate(Dictionary<string, object> dict) {
        ID = TFUtils.LoadString(dict, "PosterID", string.Empty);
        Name = TFUtils.LoadString(dict, "PosterName", string.Empty);

        WrestlerID = TFUtils.LoadString(dict, "WrestlerToUnlock", string.Empty);
        // The lookup runs inside Populate and relies on the WrestlerDataManager dependency
        // registered in the constructor; an empty WrestlerToUnlock leaves WrestlerToRecruit null.
        WrestlerToRecruit = !string.IsNullOrEmpty(WrestlerID) ? GetData<WrestlerDataManager, WrestlerData>(WrestlerID, false) : null;
        
        PosterTexture = "UI/Posters/" + TFUtils.LoadString(dict, "PosterTexture", string.Empty);

        string abilityColor = TFUtils.LoadString(dict, "AbilityColor", "None");
        // Enum.Parse is case-sensitive here and throws on a name that isn't a GemType member, so a
        // bad AbilityColor aborts the row; a missing column parses "None".
        AbilityColor = (GemType)Enum.Parse(typeof(GemType), abilityColor);

        DupeValue = TFUtils.LoadInt(dict, "DupeValue", 0);
    }//End Populate

    /*
    *  Brighter colors, mainly used for text that appears over dark backgrounds, versus GetPosterColor
    */
    public Color GetPosterColorForText() {
        // Gem types without a case below keep this white.
        Color posterColor = Color.white;

        switch(AbilityColor) {
            case GemType.Black: posterColor = Color.gray;
                                break;

            case GemType.Red:   posterColor = Color.red;
                                break;

            case GemType.Blue:  posterColor = new Color32(12, 202, 255, 255);
                                break;

            case GemType.Green: posterColor = new Color32(104, 255, 0, 255);
                                break;

            case GemType.Yellow: posterColor = Color.yellow;
                                 break;

            case GemType.Purple: posterColor = new Color32(226, 90, 255, 255);
                                 break;
        }//End switch

        return posterColor;
    }//End GetPosterColorForText

    public Color GetPosterColor() {
        Color posterColor = Color.white;

        switch (AbilityColor) {
            case GemType.Black: posterColor = Color.gray;
                                break;

            case GemType.Red:   posterColor = Color.red;
                                break;

            case GemType.Blue:  posterColor = Color.blue;
                                break;

            case GemType.Green: posterColor = Color.green;
                                break;

            case GemType.Yellow: posterColor = Color.yellow;
                                 break;

            // Halfway between red (1,0,0) and blue (0,0,1) gives (0.5, 0, 0.5) with full alpha.
            case GemType.Purple: posterColor = Color.Lerp(Color.red, Color.blue, 0.5f);
                                 break;
        }//End switch

        return posterColor;
    }//End GetPosterColor
}//End PosterData

public class PosterDataManager : DataManager<PosterDataManager, PosterData> {
    public PosterDataManager() {
        AddDependency(WrestlerDataManager.Instance);
    }//End constructor
    
    protected override string BuildFilePath() {
        return Path.Combine("Blueprints", "db_Poster.json");
    }//End BuildFilePath

    public PosterData GetPosterThatRecruitWrestler(string _wrestler_id) {
        // Returns the first match in database order, skipping null rows and posters with no
        // recruitable wrestler, and returns null when nothing matches.
        foreach(PosterData curPoster in GetDatabase()) {
            if(curPoster != null) {
                if(curPoster.WrestlerToRecruit == null) {
                    continue;
                }

                if(curPoster.WrestlerToRecruit.ID == _wrestler_id) {
                    return curPoster;
                }//End if
            }//End if
        }//End foreach 

        return null;
    }//End GetPosterThatRecruitWrestler

    /// <summary>
    /// Same scan as above, but it matches on the recruited wrestler's SSGroup ID, so when several
    /// posters share a group the first one found wins.
    /// </summary>
    public PosterData GetPosterBySSGroupId(string _ss_group_id) {
        foreach (PosterData curPoster in GetDatabase()) {
            if (curPoster != null) {
                if (curPoster.WrestlerToRecruit == null) {
                    continue;
                }

                if (curPoster.WrestlerToRecruit.SSGroup.ID == _ss_group_id) {
                    return curPoster;
                }//End if
            }//End if
        }//End foreach 

        return null;
    }//End GetPosterBySSGroupId
}//End PosterDataManager
