/*
 * Fills one battle log row from a WPBattleLogEntry: the time since the battle, win or loss, the
 * opponent's name and league, one tile per opponent wrestler, rank points and the signed point
 * change. The entry is kept in Entry so that OnClickRevenge can send its revengeId to the server.
 * When the reply succeeds and the hub holds a revenge opponent, the callback stores the entry and
 * the opponent in the player's state data, clears the selected opponent, pops this screen and
 * opens the revenge prematch.
 */
using System.Collections.Generic;
using UnityEngine;
using Multiplayer;
using MisaFen;
using TMPro;

public class PVPBattleLogTileScript : MonoBehaviour {
    [Header("Battle Log")]
    public WPBattleLogEntry Entry;
    public GameObject WinGroup;
    public GameObject LoseGroup;
    public GameObject RevengeButton;
    public LORNETIATextMeshProUGUI BattleDayTime;
    public LORNETIATextMeshProUGUI FamePointDelta;
    public Color RankUpColor;
    public Color RankDownColor;

    [Header("Opponent Info")]
    public LORNETIATextMeshProUGUI PlayerName;
    public LORNETIATextMeshProUGUI RankPoint;
    public LORNETIATextMeshProUGUI UserRankPoint;
    public GameObject OppPortraitBladeGroup;
    public GameObject OppCharacterTileTemplate;
    public AudioClip clickSound;

    public void Populate(WPBattleLogEntry entry)
    {
        Entry = entry;
        // Elapsed seconds come from subtracting unsigned Unix timestamps. If the battle time is
        // later than server time the difference wraps, and the cast to int with Abs on the next
        // line turns that into the size of the gap.
        uint secondsOffset = TFUtils.ServerTimeUtc.UnixTimestamp() - entry.battleTime.UnixTimestamp();
        string timeStr = PlayerInfoScript.BuildSeasonDaysString(System.Math.Abs((int)secondsOffset));

        if (BattleDayTime != null) BattleDayTime.text = timeStr + " " + LORNETIALocalization.Get("!!AGO");

        WinGroup.SetActive(entry.win);
        LoseGroup.SetActive(!entry.win);

        PlayerName.text = entry.opponent.playerName + " <color=#878888>" + entry.opponent.currentLeagueName + "</color>";

        // Clears the tiles left by any earlier Populate before adding one per opponent wrestler.
        // If the wrestler data is null, the group stays empty.
        OppPortraitBladeGroup.transform.DestroyAllChildren();
        if (entry.opponent.wrestlerData != null)
        {
            for (int i = 0; i < entry.opponent.wrestlerData.Length; i++)
            {
                var newWr = new WrestlerItem(entry.opponent.wrestlerData[i]);

                GameObject go;
                PVPBattleLogTileCharacterTileScript script;
                go = OppPortraitBladeGroup.InstantiateAsChild(OppCharacterTileTemplate);
                go.SetActive(true);
                script = go.GetComponent<PVPBattleLogTileCharacterTileScript>();
                script.Populate(newWr);
            }
        }

        RankPoint.text = entry.opponentrankpoint.ToString(); //Get Opponent Rank Point
        if (UserRankPoint != null) UserRankPoint.text = entry.elosnapshot.ToString(); //Get Player's Rank point at the time

        if (FamePointDelta != null)
        {
            // Only a positive delta gets a plus sign and the rank-up colour. Zero shows as "0" in
            // the rank-down colour, and negative values keep their own minus sign.
            if (entry.rankpointdelta > 0)
            {
                FamePointDelta.color = RankUpColor;
                FamePointDelta.text = "+" + entry.rankpointdelta.ToString();
            }
            else
            {
                FamePointDelta.color = RankDownColor;
                FamePointDelta.text = entry.rankpointdelta.ToString();
            }
        }

        UpdateRevengeButtonStatus(entry);
    }

    //only enable revenge button if a revenge is available
    private void UpdateRevengeButtonStatus(WPBattleLogEntry entry)
    {
        RevengeButton.SetActive(!string.IsNullOrEmpty(entry.revengeId));
    }

    public void OnClickRevenge()
    {
        Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound);

        TFServerOp requestRevenge = Multiplayer.Multiplayer.RequestRevenge(Singleton<SessionManager>.Instance.theSession, Entry.revengeId, (bool success, Dictionary<string, object> payloadDict) =>
        {
            // If the request fails, or leaves no RevengeOpponent on the hub, nothing changes and
            // this screen stays open.
            if (!success) return;
            if (Singleton<PVPHubController>.Instance.RevengeOpponent == null) return;

            Singleton<PlayerInfoScript>.Instance.StateData.RevengeEntry = Entry;
            Singleton<PlayerInfoScript>.Instance.StateData.PVPOpponent = Singleton<PVPHubController>.Instance.RevengeOpponent;

            Singleton<PVPHubController>.Instance.SelectedOpponent = null;

            // The opponent's rating is reset to the opponent's rank point recorded at battle time.
            Entry.opponent.elo = Entry.opponentrankpoint;

            // Pops the current screen before the revenge prematch is opened.
            Singleton<UIManager>.Instance.QueuePop(false);

            PreMatchController.OpenPvpPrematch(PreMatchController.PVPMode.Revenge);

        });
        // BlockTillMessage is registered with the request before Execute is called.
        Singleton<ICMultiplayer>.Instance.BlockTillMessage(2009, null, requestRevenge);
        requestRevenge.Execute();

    }

    public void OnClickBack()
    {
        MisaFen.Singleton<UIManager>.Instance.QueuePop(false);
    }
}
