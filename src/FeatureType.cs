using UnityEngine;

// Determines the type of featured item that will appear on featured banner.
public enum FeatureType 
{

    /// <summary>
    /// MOVE is 0, so an unset GachaFeaturedFeature.type reads as MOVE.
    /// </summary>
    MOVE,
    SS_LINK,
    TITLE,
    HP,
    TALENT,
    GEM,
    CLASS,
    ERA,
    IMAGE,
    TRAINER_SKILL,
    LT_BOOST
}
