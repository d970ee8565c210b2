/*
 * Defines data rows for multi-view scrollers, each naming the prefab its tile is built from and
 * holding the values that tile shows.
 */
using UnityEngine;
using MisaFen;

public class TrainerSkillCell : MultiViewScrollerData {
    public TrainerBuffs buff;

    public override string GetPrefabName()
    {
        return "frontEnd_ss_trainer_skill_tile";
    }
}

public class LinksCell : MultiViewScrollerData {

    public EraAndStableData link;
    public string linkName = string.Empty;
    public string linkDesc = string.Empty;
    public string linkIconPath = string.Empty;

    public override string GetPrefabName() {
        return "frontEnd_tile_link";
    }
}

public class SkinsCell : MultiViewScrollerData
{
    public SkinVisualData visualData;

    public override string GetPrefabName() {
        return "all_skin_tile";
    }

}


/// <summary>
/// Keeps MoveTileCell's data and changes only the prefab used for the tile.
/// </summary>
public class PosterMoveTileCell : MoveTileCell {

    public override string GetPrefabName() {
        return "frontEnd_tile_postermove";
    }

}
