using UnityEngine;

/// <summary>
/// Value struct; by default type is FeatureType.MOVE and stats_type is GemType.None.
/// </summary>
public struct GachaFeaturedFeature 
{

    public FeatureType type;
    public int move_index;  //at move set index
    public int trainer_talent;  //turned into a boolean in code
    public string logo_texture;
    public GemType stats_type;
}
