/*
 * Shows the faction feud prize tiers in a popup, with three fixed trophy slots for the top tiers
 * and a scrolling grid of tiles for every later tier. PushRoutine runs Populate, which tints the
 * art with the feud palette and calls OpenPopup. OpenPopup starts the PopulatePopupDataCo
 * coroutine, or closes the screen when there is neither a current nor a previous feud. The
 * coroutine locks input, clears the old tiles, waits a frame, picks the leaderboard for the feud
 * and works out the player's prize tier. It then builds a title and a boost line per tier and
 * fills the slots and the grid before unlocking input.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using MisaFen;

public class FactionFeudPrizePopupController : PopupContentScreen
{
    public const string prefabName = "frontEnd_factionfeud_prizepopup";

    public const string infoFactionFeudData = "data";

    [Header("Trophy Screen")]
    public Image Background2ODL;
    /// <summary>
    /// Every non-null image in a TrophyNODL array gets the art of tier N (first, second or third),
    /// and all images in one array get the same texture.
    /// </summary>
    public Image[] Trophy1ODL;
    public Image[] Trophy2ODL;
    public Image[] Trophy3ODL;

    [Header("Popup")]
    public GameObject[] trophyRoots;
    public Image[] trophyImages;
    public LORNETIATextMeshProUGUI[]   val_trophyNames;
    public LORNETIATextMeshProUGUI[]   val_trophyInfos;
    public GameObject[] MyFactionFlagRoots;
    public FactionFeudLeaderboardTrophyTileScript[] trophyPrizeLists;

    [Header("Tile Templates")]
    public GameObject RewardScrollTemplate;

    [Header("Sounds")]
    public AudioClip clickSound;
    public AudioClip clickSound2;
    public AudioClip showSound;
    public AudioClip hideSound;

    [Header("Scroll Views")]
    public GameObject TrophyScrollerGrid = null;
    public AnimationCurve scrollMoveCurve = null;
    private Coroutine mMoveScrollToRout = null;

    [Header("Feud Colorize")]
    public GameObject[] ColorizePrimary1;
    public GameObject[] ColorizePrimary2;
    public GameObject[] ColorizeSecondary1;
    public GameObject[] ColorizeSecondary2;

    /// <summary>
    /// Faction rank read from FactionFeudManager on each population; it is -1 until the first one.
    /// </summary>
    private int myRank = -1;
    /// <summary>
    /// Index into the chosen leaderboard's tiers whose rank range holds myRank, or -1 when no tier
    /// matches.
    /// </summary>
    private int myRankPrizeIndex = -1;

    [Header("Tweens")]
    public UITweenController ShowPopupTween = null;
    public float scrollMoveSpeed = 650.0f;

    public override void Setup()
    {
        // Hides the template before base setup so that it does not show as a tile itself.
        RewardScrollTemplate.SetActive(false);
        base.Setup();
    }

    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        // Sets the localized title, then fills the popup synchronously before the routine yields
        // once.
        SetTitle("!!FF_PRIZES", false, -1f, true);

        Populate();

        yield return null;
    }

    public override IEnumerator PopRoutine()
    {
        yield return null;
    }

    public override void PostPush()
    {
        base.PostPush();

    }

    public override void OnFocus()
    {
        base.OnFocus();
        
    }

    // Populate / Display -------------------------------------------------
    private void Populate()
    {
        PopulateMainFinish();
    }

    public override void Back()
    {
        // Both sounds play before closing. When the screen beneath is the feud leaderboard, its
        // PreventTweens flag is set before this screen closes.
        LORNETIASoundPlayer.Instance.PlayOneShot(this.hideSound);
        LORNETIASoundPlayer.Instance.PlayOneShot(this.clickSound2);

        if (UIManager.Instance.UnderTopScreen() is FactionFeudLeaderboardController)
        {
            UIManager.Instance.UnderTopScreen().PreventTweens = true;
        }

        CloseScreen();
    }

    public void OnClickBack()
    {
        Back();
    }

    /// <summary>
    /// Tints the screen, looks up the matching leaderboard and the first tier's trophy record, then
    /// hands off to OpenPopup, where the real filling happens.
    /// </summary>
    public void PopulateMainFinish()
    {
        // Colorize the screen art:
        this.feudColorize();
     
        String trophy1Art = String.Empty;
        List<FactionFeudLeaderboardData> lbData = DataManagerCore < FactionFeudLeaderboardDataManager, FactionFeudLeaderboardData > .Instance.GetDatabase();
        if (lbData != null && lbData.Count > 0)
        {
            int tierIndex = 0;
            // No break here, so the last entry that matches either the current or the previous
            // feud's leaderboard ID wins; tierIndex stays 0 when nothing matches.
            for (int f = 0; f < lbData.Count; f++)
            {
                if (Singleton<FactionFeudManager>.Instance.curFactionFeud != null && Singleton<FactionFeudManager>.Instance.curFactionFeud.leaderboard != null &&
                    Singleton<FactionFeudManager>.Instance.curFactionFeud.ID != null && lbData[f].ID == Singleton<FactionFeudManager>.Instance.curFactionFeud.leaderboard.ID)
                {
                    tierIndex = f;
                }
                else if (Singleton<FactionFeudManager>.Instance.prevFactionFeud != null &&
                    Singleton<FactionFeudManager>.Instance.prevFactionFeud.leaderboard != null && Singleton<FactionFeudManager>.Instance.prevFactionFeud.ID != null && lbData[f].ID == Singleton<FactionFeudManager>.Instance.prevFactionFeud.leaderboard.ID)
                {
                    tierIndex = f;
                }
            }
            if (lbData[tierIndex] != null)
            {
                List<FactionFeudLeaderboardTierData> tiers = lbData[tierIndex].tiers;
                if (tiers.Count > 0)
                {
                    // A missing trophy record leaves trophy1Art empty.
                    FactionFeudTrophyData trophy = MisaFen.DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[0].trophyReward, true);
                    if (trophy != null)
                    {
                        trophy1Art = trophy.trophyArt;
                    }
                }
            }
        }
        OpenPopup();
    }

    private void OpenPopup()
    {
		// Either feud is enough to show prizes. With neither, the popup closes itself through the
		// same path as the back button.
		if (Singleton<FactionFeudManager>.Instance.curFactionFeud != null || Singleton<FactionFeudManager>.Instance.prevFactionFeud != null)
        {
            this.PopulatePopupData();

            // Open effect -------------------------------------------------
            LORNETIASoundPlayer.Instance.PlayOneShot(this.showSound);
        }
        else
        {
            this.OnClickBack();
        }
    }
    
    public void PopulatePopupData()
    {
        // Start a coroutine that handle the asynchronous creation of scroll items
        StartCoroutine(PopulatePopupDataCo());
    }

    public IEnumerator PopulatePopupDataCo()
    {
		// Prevent from double population bug
        InputLock.Lock();
        
        // close items on top
        for (int i = 0; i < trophyRoots.Length; i++)
        {
            // All three fixed slots start hidden; only slots that have a tier are turned back on
            // below.
            trophyRoots[i].SetActive(false);
        }

        // Fill the trophy list grid -------------------------------------------------
        RewardScrollTemplate.SetActive(false);

        // Remove the blank list items
        foreach (Transform child in TrophyScrollerGrid.transform)
        {
            // Only active children are destroyed, so an inactive template under the grid is
            // spared.
            if (child.gameObject.activeSelf == true)
			{
                GameObject.Destroy(child.gameObject);
            }
       }

        // Destroy takes effect at the end of the frame, so waiting one frame lets the old tiles
        // leave the grid before new ones are added.
        yield return 0; // that some time for the grid to rebuild

        List<Dictionary<string, string>> trophyList = new List<Dictionary<string, string>>();

        if (Background2ODL != null)
        {
            // The current feud's header art wins and the previous feud's is the fallback; the
            // image is activated only when a load is started.
            if (Singleton<FactionFeudManager>.Instance.curFactionFeud != null && !String.IsNullOrEmpty(Singleton<FactionFeudManager>.Instance.curFactionFeud.headerOTAArt))
            {
                MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(Singleton<FactionFeudManager>.Instance.curFactionFeud.headerOTAArt, this.Background2ODL, null, null, false, true, null, 0.25f);
                Background2ODL.gameObject.SetActive(true);
            }
            else if (Singleton<FactionFeudManager>.Instance.prevFactionFeud != null && !String.IsNullOrEmpty(Singleton<FactionFeudManager>.Instance.prevFactionFeud.headerOTAArt))
            {
                MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(Singleton<FactionFeudManager>.Instance.prevFactionFeud.headerOTAArt, this.Background2ODL, null, null, false, true, null, 0.25f);
                Background2ODL.gameObject.SetActive(true);
            }
        }

        String trophy1Art = String.Empty;
        String trophy2Art = String.Empty;
        String trophy3Art = String.Empty;

        List<FactionFeudLeaderboardData> lbData = DataManagerCore<FactionFeudLeaderboardDataManager, FactionFeudLeaderboardData>.Instance.GetDatabase();
        List<FactionFeudLeaderboardTierData> tiers = new List<FactionFeudLeaderboardTierData>();
        List<RewardEntry[]> rewardArrays = new List<RewardEntry[]>();

        int tierIndex = 0;

        // Get tier index
        for (int f = 0; f < lbData.Count; f++)
        {
            // A match on the current feud's leaderboard ID breaks out at once, while a
            // previous-feud match keeps scanning, so the current feud wins wherever it sits. With
            // no match, tierIndex stays 0, the first leaderboard.
            if (Singleton<FactionFeudManager>.Instance.curFactionFeud != null
                && Singleton<FactionFeudManager>.Instance.curFactionFeud.leaderboard != null &&
                Singleton<FactionFeudManager>.Instance.curFactionFeud.ID != null && lbData[f].ID == Singleton<FactionFeudManager>.Instance.curFactionFeud.leaderboard.ID)
            {
                tierIndex = f;
                break;
            }
            else if (Singleton<FactionFeudManager>.Instance.prevFactionFeud != null &&
                Singleton<FactionFeudManager>.Instance.prevFactionFeud.leaderboard != null && 
                Singleton<FactionFeudManager>.Instance.prevFactionFeud.ID != null && 
                lbData[f].ID == Singleton<FactionFeudManager>.Instance.prevFactionFeud.leaderboard.ID)
            {
                tierIndex = f;
            }
        }

        myRank = Singleton<FactionFeudManager>.Instance.GetMyFactionRank();

        myRankPrizeIndex = -1;

        // Guards an empty database, where index 0 is out of range. With no tiers, nothing is
        // listed and all slots stay hidden.
        if (tierIndex < lbData.Count && lbData[tierIndex] != null)
        {
            tiers = lbData[tierIndex].tiers;

            // Get prize on items for my rank:
            for (int f = 0; f < tiers.Count; f++)
            {
                // Tier f covers ranks from its own minimumRank up to one below the next tier's
                // minimum, and the last tier is open-ended. With minimums 1, 2, 3, 4, 11: rank 7
                // falls in [4, 11) and gives index 3, rank 25 gives 4, and rank -1 leaves -1.
                // There is no break, so a later matching tier overwrites an earlier one.
                int tierMinRank = tiers[f].minimumRank;
                int tierMaxRank = tiers[f].minimumRank;
                if (f != tiers.Count - 1) 
                {                    
                    tierMaxRank = tiers[f+1].minimumRank;
                }
                else
                {
                    tierMaxRank = int.MaxValue;
                }

                if (myRank >= tierMinRank && myRank < tierMaxRank)
                {
                    myRankPrizeIndex = f;
                }
            }

            for (int f = 0; f < tiers.Count; f++)
            {
                Dictionary<string, string> info = new Dictionary<string, string>();

                // Tiers 0 to 2 get fixed first, second and third titles and record their trophy
                // art. The trophy record must exist here, because its art is read without a null
                // check.
                if (f == 0)
                {
                    info.Add("title", LORNETIALocalization.Get("!!FF_FIRST_PLACE"));
                    
                    FactionFeudTrophyData trophy = MisaFen.DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[f].trophyReward, true);
                    trophy1Art = trophy.trophyArt;
                }
                else if (f == 1)
                {
                    info.Add("title", LORNETIALocalization.Get("!!FF_SECOND_PLACE"));

                    FactionFeudTrophyData trophy = MisaFen.DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[f].trophyReward, true);
                    trophy2Art = trophy.trophyArt;
                }
                else if (f == 2)
                {
                    info.Add("title", LORNETIALocalization.Get("!!FF_THIRD_PLACE"));

                    FactionFeudTrophyData trophy = MisaFen.DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[f].trophyReward, true);
                    trophy3Art = trophy.trophyArt;
                }
                else if (f > 2)
                {
                    // Later tiers get an ordinal range. Minimums 4 then 11 give
                    // GetOrdinalNumber(4) + " - " + GetOrdinalNumber(10); the last tier gets its
                    // ordinal plus "+". Both end with the localized nth-place word.
                    string orNumText = LORNETIALocalization.GetOrdinalNumber(tiers[f].minimumRank);
                    if (f < tiers.Count - 1)
                    {
                        orNumText += " - " + LORNETIALocalization.GetOrdinalNumber(tiers[f + 1].minimumRank - 1);
                    }
                    else
                    {
                        orNumText += "+";
                    }
                    orNumText += " " + LORNETIALocalization.Get("!!FF_NTH_PLACE");

                    info.Add("title", orNumText);
                }

                // Boost IDs are split on ',' or ';' and named through BoostController. The first
                // gets a newline, middle ones ", ", the last " & " and a closing "!". So "a,b,c"
                // gives header, newline, A, B & C! and a single ID gives header, newline, A!
                if (f < 3)
                {
                    string trophyBoostText = LORNETIALocalization.Get("!!FF_TROPHY_GIVES_BOOST");
                    // boost text for the first three tiers:
                    string boostArray = DataManagerCore<FactionFeudTrophyDataManager, FactionFeudTrophyData>.Instance.GetData(tiers[f].trophyReward, true).trophyBoost.ToString();
                    if (!String.IsNullOrEmpty(boostArray))
                    {
                        string[] boostsArray = boostArray.Split(',',';');
                        for (int f2 = 0; f2 < boostsArray.Length; f2++)
                        {
                            if (f2 == 0)
                            {
                                trophyBoostText += "\n";
                            }
                            else if (f2 == boostsArray.Length - 1)
                            {
                                trophyBoostText += " & ";
                            }
                            else
                            {
                                trophyBoostText += ", ";
                            }
                            trophyBoostText += LORNETIALocalization.Get(Singleton<BoostController>.Instance.GetBoostNameByID(boostsArray[f2]));

                            if (f2 == boostsArray.Length - 1)
                            {
                                trophyBoostText += "!";
                            }
                        }
                    }
                    info.Add("info", trophyBoostText);

                    // Rank 1 lights flag 0, rank 2 flag 1 and rank 3 flag 2.
                    if (myRank == f + 1)
                    {
                        MyFactionFlagRoots[f].SetActive(true);
                    }
                }

                // rewardArrays and trophyList grow together, one entry per tier, so index i in the
                // display loop names the same tier in both.
                rewardArrays.Add(tiers[f].seasonEndRewards);
                trophyList.Add(info);
            }
        }

        // Each group's images all get that tier's art; an empty art path, as from a trophy with no
        // TrophyArt, skips the group.
        if (Trophy1ODL.Length > 0 && !String.IsNullOrEmpty(trophy1Art))
		{
            for (int i = 0; i < Trophy1ODL.Length; i++)
            {
                if (Trophy1ODL[i] != null)
                {
                    MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(trophy1Art, this.Trophy1ODL[i], null, null, false, true, null, 0.25f);
                }
            }
        }

        if (Trophy2ODL.Length > 0 && !String.IsNullOrEmpty(trophy2Art))
        {
            for (int i = 0; i < Trophy2ODL.Length; i++)
            {
                if (Trophy2ODL[i] != null)
                {
                    MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(trophy2Art, this.Trophy2ODL[i], null, null, false, true, null, 0.25f);
                }
            }
        }

        if (Trophy3ODL.Length > 0 && !String.IsNullOrEmpty(trophy3Art))
        {
            for (int i = 0; i < Trophy3ODL.Length; i++)
            {
                if (Trophy3ODL[i] != null)
                {
                    MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(trophy3Art, this.Trophy3ODL[i], null, null, false, true, null, 0.25f);
                }
            }
        }

        // Look for highlight trophy case:
        for (int i = 0; i < trophyList.Count; i++)
        {
            // For the fixed slots, title is shown on the name label and then cleared, so the
            // slot's tile gets an empty name. Grid tiles receive the title itself.
            string title = String.Empty;
            if (trophyList[i].ContainsKey("title"))
            {
                title = trophyList[i]["title"];
            }

            bool isMyRank = false;
            // The fixed slots never get the my-rank highlight, because isMyRank stays false for
            // them; only grid tiles from index 3 are compared with myRankPrizeIndex.
            if (i < 3)
            {
                trophyRoots[i].SetActive(true);

                if (trophyList[i].ContainsKey("title"))
                {
                    val_trophyNames[i].text = trophyList[i]["title"];
                }
                if (trophyList[i].ContainsKey("info"))
                {
                    val_trophyInfos[i].text = trophyList[i]["info"];
                }

                title = string.Empty;

                if (i < trophyRoots.Length && trophyRoots[i] != null)
                {
                    FactionFeudLeaderboardTrophyTileScript tileScript = trophyRoots[i].GetComponent<FactionFeudLeaderboardTrophyTileScript>();
                    if (tileScript != null)
                    {
                        tileScript.Populate(title, rewardArrays[i], isMyRank);
                    }
                }
            }
            else if (i == myRankPrizeIndex)
            {
                isMyRank = true;
            }

            if (i >= 3)
            {
                // Each new tile is filled by a coroutine that waits for its tile script, then
                // moved to the end of the grid so the tiles keep tier order.
                GameObject newTile = TrophyScrollerGrid.InstantiateAsChild(this.RewardScrollTemplate);
                newTile.SetActive(true);
                StartCoroutine(PopulateRewardScrollTemplate(newTile, title, rewardArrays[i], isMyRank));

                newTile.transform.SetSiblingIndex(TrophyScrollerGrid.transform.childCount - 1);
            }
        }

        // Release the input lock only at the end of the method .
        InputLock.Unlock();
    }

    /// <summary>
    /// Polls once per frame until the tile has its FactionFeudLeaderboardTrophyTileScript, then
    /// fills it; the loop keeps waiting for as long as the component is absent.
    /// </summary>
    private IEnumerator PopulateRewardScrollTemplate(GameObject tile, string trophyName, RewardEntry[] rewardArray, bool isMyRank = false)
    {
        
        while (tile.GetComponent<FactionFeudLeaderboardTrophyTileScript>() == null)
        {
            yield return 0;
        }

        tile.GetComponent<FactionFeudLeaderboardTrophyTileScript>().Populate(trophyName, rewardArray, isMyRank);
    }


    /// <summary>
    /// Re-runs the whole fill, which first tears down the previous slots and tiles.
    /// </summary>
    public void OnClickPrizes()
    {
        OpenPopup();        
        LORNETIASoundPlayer.Instance.PlayOneShot(this.clickSound2);
    }

    /// <summary>
    /// Compares the trailing parts of both names, each cut to the shorter length, and returns true
    /// when they differ. "UI/abc" and "abc" both give "abc" and return false, while "abc" and "abd"
    /// return true. An empty name matches anything.
    /// </summary>
    bool CheckIfTextureNamesDifferent(string texName1, string texName2)
    {
        int minTexNameLength = Mathf.Min(texName1.Length, texName2.Length);

        int leadingSpacesInName1 = texName1.Length - minTexNameLength;
        int leadingSpacesInName2 = texName2.Length - minTexNameLength;

        string croppedTexName1 = texName1.Substring(leadingSpacesInName1, minTexNameLength);
        string croppedTexName2 = texName2.Substring(leadingSpacesInName2, minTexNameLength);

        if (croppedTexName1 == croppedTexName2)
            return false;

        return true;
    }

    // -----------------------------
    // Feud Colorization
    // -----------------------------
    private void feudColorize()
    {
        // The current feud's four colors are used when it exists, otherwise the previous feud's;
        // with neither, the colors stay as they are.
        if (Singleton<FactionFeudManager>.Instance.curFactionFeud != null)
        {
            feudColorizeArray(ColorizePrimary1, Singleton<FactionFeudManager>.Instance.curFactionFeud.primaryColor1);
            feudColorizeArray(ColorizePrimary2, Singleton<FactionFeudManager>.Instance.curFactionFeud.primaryColor2);
            feudColorizeArray(ColorizeSecondary1, Singleton<FactionFeudManager>.Instance.curFactionFeud.secondaryColor1);
            feudColorizeArray(ColorizeSecondary2, Singleton<FactionFeudManager>.Instance.curFactionFeud.secondaryColor2);
        }
        else if (Singleton<FactionFeudManager>.Instance.prevFactionFeud != null)
        {
            feudColorizeArray(ColorizePrimary1, Singleton<FactionFeudManager>.Instance.prevFactionFeud.primaryColor1);
            feudColorizeArray(ColorizePrimary2, Singleton<FactionFeudManager>.Instance.prevFactionFeud.primaryColor2);
            feudColorizeArray(ColorizeSecondary1, Singleton<FactionFeudManager>.Instance.prevFactionFeud.secondaryColor1);
            feudColorizeArray(ColorizeSecondary2, Singleton<FactionFeudManager>.Instance.prevFactionFeud.secondaryColor2);
        }
    }
    /// <summary>
    /// Skips null entries, and an object that has both a LORNETIATextMeshProUGUI and an Image gets
    /// both tinted.
    /// </summary>
    private void feudColorizeArray(GameObject[] array, Color newColor)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == null)
            {
                continue;
            }

            if (array[i].GetComponent<LORNETIATextMeshProUGUI>() != null)
            {
                array[i].GetComponent<LORNETIATextMeshProUGUI>().color = newColor;
            }
            if (array[i].GetComponent<Image>() != null)
            {
                array[i].GetComponent<Image>().color = newColor;
            }
        }
    }
}
