/*
 * Drives a mode-select tile for a faction feud event. Populate stores the event data, loads the
 * background and the optional logo art, shows the team setup prompt until the event starts, picks
 * the title for the top factions list, fills one row per leaderboard entry and sets the new
 * marker. Update then refreshes the countdown about once a second from the stored data, showing
 * time until start, time until end, or an ended message. Tapping the tile sends players with an
 * alliance to the feud hub and other players to the leaderboard screen, then calls the base
 * OnClicked.
 */
using System.Collections.Generic;
using TFUtilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

public class WarGamesTileScript : ModeSelectPVETile
{
    [Header("War Games Tile")]
    [SerializeField] private LORNETIATextMeshProUGUI timerText;
    [SerializeField] private LORNETIATextMeshProUGUI timerText2;
    [SerializeField] private Image BGImage;
    [SerializeField] private Image FFLogoImage;
    [SerializeField] private LORNETIATextMeshProUGUI TimeTilText;
    [SerializeField] private GameObject timerObj;
    [SerializeField] private GameObject newObj;
    [SerializeField] private GameObject teamSetupPrompt;
    [SerializeField] private LORNETIATextMeshProUGUI topFactionsTitle;

    public FactionFeudData factionFeudData { get; private set; }

    /// <summary>
    /// Each slot shows one leaderboard position in order, and slots past the end of the leaderboard
    /// are hidden.
    /// </summary>
    [SerializeField] TopFactionNameScore[] topFactionEntries;

    [System.Serializable]
    public class TopFactionNameScore
    {
        public GameObject gameObject;
        public LORNETIATextMeshProUGUI TopFaction1Name;
        public LORNETIATextMeshProUGUI TopFaction1Score;
    }

    /// <summary>
    /// Holds the Time.time of the last countdown refresh. Because it starts at zero, the first
    /// refresh happens once more than one second of game time has passed.
    /// </summary>
    float lastUpdateTime = 0f;
    private void Update()
    {
        // Does nothing until Populate has set factionFeudData, and never runs if timerText or
        // TimeTilText is unassigned.
        if (this.factionFeudData == null || this.timerText == null || this.TimeTilText == null)
            return;
        if ((double) Time.time - (double) this.lastUpdateTime > 1.0)
        {
            this.lastUpdateTime = Time.time;
            // priorTimeLeft is checked first. While it is above zero the event has not started, so
            // the countdown shows time until start. Only when it reaches zero does activeTimeLeft
            // choose between time until end and the ended message.
            uint num = this.factionFeudData.priorTimeLeft;
            if (num > 0U)
            {
                this.timerText.gameObject.SetActive(true);
                this.timerText.text = PlayerInfoScript.BuildSeasonDaysString((int) num);
                this.TimeTilText.text = LORNETIALocalization.Get("!!STARTS_IN");
            }
            else
            {
                num = this.factionFeudData.activeTimeLeft;
                if (num > 0U)
                {
                    this.timerText.gameObject.SetActive(true);
                    this.timerText.text = PlayerInfoScript.BuildSeasonDaysString((int) num);
                    this.TimeTilText.text = LORNETIALocalization.Get("!!ENDS");
                }
                else
                {
                    this.timerText.gameObject.SetActive(false);
                    this.TimeTilText.text = LORNETIALocalization.Get("!!FF_EVENT_ENDED");
                }
            }
        }
    }

    public void OnClickTile()
    {
        // A player with a real alliance name goes through the feud manager's unified update routed
        // to the hub. A player without one gets the leaderboard screen, with this tile's event
        // data passed under the key "data".
        if (Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName())
        {
            MisaFen.Singleton<FactionFeudManager>.Instance.UnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.Routing_FeudHub);
        }
        else
        {
            UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
            info.Add("data", (object)this.factionFeudData);
            Singleton<UIManager>.Instance.QueuePush("frontEnd_factionfeud_leaderboard", info);
        }

        this.OnClicked();
    }

    public void Populate(FactionFeudData factionFeudData, List<FactionFeudLeaderboardEntryData> leaderBoard)
    {
        this.factionFeudData = factionFeudData;
        if (this.BGImage != null)
        {
            LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage("UI/Misc/FactionsFeuds_Tile_Background", this.BGImage, (System.Action<Object>) null, (System.Action<float>) null, false, true, (System.Action) null, 0.25f, true);
        }
        if (this.FFLogoImage != null && !string.IsNullOrEmpty(factionFeudData.battleHubOTAArt))
        {
            LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(factionFeudData.battleHubOTAArt, this.FFLogoImage, (System.Action<Object>)null, (System.Action<float>)null, false, true, (System.Action)null, 0.25f, true);
        }

        if(teamSetupPrompt != null)
        {
            teamSetupPrompt.SetActive(factionFeudData.priorTimeLeft != 0U);
        }

        if(topFactionsTitle != null)
        {
            // The previous top three title shows both before the event starts and after it ends.
            // Only a running event, where prior time is zero and active time is above zero, shows
            // the current top three.
            if (factionFeudData.priorTimeLeft != 0U || factionFeudData.activeTimeLeft <= 0U)
            {
                topFactionsTitle.text = LORNETIALocalization.Get("!!FF_PREV_TOP_3");
            }
            else
            {
                topFactionsTitle.text = LORNETIALocalization.Get("!!FF_TOP_3");
            }
        }
        for (int i = 0; i < topFactionEntries.Length; i++)
        {
            var topFactionEntry = topFactionEntries[i];
            if (leaderBoard != null && i < leaderBoard.Count)
            {
                var leaderBoardEntry = leaderBoard[i];
                topFactionEntry.gameObject.SetActive(true);
                topFactionEntry.TopFaction1Name.text = leaderBoardEntry.name;
                topFactionEntry.TopFaction1Score.text = leaderBoardEntry.score.ToString();
            }
            else
            {
                topFactionEntry.gameObject.SetActive(false);
            }            
        }

        if (this.newObj != null)
        {
            // The new marker shows only when the event is new and the war game stack count is
            // positive. While the event counts as new, each Populate logs its last seen time.
            if (factionFeudData.IsNew())
            {
                this.newObj.SetActive(Singleton<StackCountManager>.Instance.Get(StackCountType.Stack_WarGame) > 0);
                MisaFen.Singleton<FactionFeudManager>.Instance.LogLastSeenTime(factionFeudData);
            }
            else
            {
                this.newObj.SetActive(false);
            }
        }
    }
}
