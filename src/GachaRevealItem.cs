/*
 * Holds the data for revealing one gacha reward: the reward entry, which animation style to play,
 * the counter and fill values to run from start to end, the wrestler shown, what kind of reward it
 * is, and whether activation or promotion is now possible. It has no methods, only public fields
 * with default values.
 */
using MisaFen;


using UnityEngine;

public class GachaRevealItem : MonoBehaviour
{
    public RewardEntry rewardEntry;
    public bool isSinglePull = false;

    public enum GacahRevealAnimStyle { NonCharacterItem, BlueprintToCenter, DuplicateBlueprintToCorner, ShardToCenter, ShardToCorner}
    public GacahRevealAnimStyle animStyle = GacahRevealAnimStyle.NonCharacterItem;
    public bool hideCurrentCharacterDisplay = false;
    public bool showNewCharacterDisplay = false;
    public int awarddedValue = 0;
    public int startingCounterValue = 0;
    public int endingCounterValue = 0;
    public int totalCounterValue = 0;
    public float startingFillPercent = 0f;
    public float endingFillPercent = 0f;
    public CurrencyData awardedCurrency = null;
    public bool isBlueprint = false;
    public bool isDuplicateBlueprint = false;
    public bool isShard = false;
    public bool isSkin = false;
    public bool isItem = false;
    public bool isActivated = false;
    public WrestlerData currentWrestlerData = null;
    public int numStars = 0;
    public bool isNowActiavtable = false;
    public bool isNowPromotable = false;
    public bool canActivate = false;
    public bool canPromote = false;
    //Default blueprint tier is 1.
    public int BlueprintTier = 1;
}
