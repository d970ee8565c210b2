/*
 * Holds one live-feed fight result: both names, both portrait paths, the winner flag and the war
 * score gained.
 */
using UnityEngine;

public class LiveFeedData : MonoBehaviour
{
    //Public declarations
    public string allyName;
    public string oppName;
    public string allyPortraitPath;
    public string oppPortraitPath;
    public bool isAllyWinner;
    public int warScorePlus;
}
