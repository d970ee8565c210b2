/*
 * Plays a looping live feed of faction fights on one tile. AddToLiveFeed appends a result to a
 * list and starts the LiveFeedCo coroutine if none is tracked. The coroutine then walks the list
 * without end, wrapping back to the start, and for each entry loads both portraits and names,
 * shows the tile, plays a victory or defeat ticker, then hides the tile. The handle liveFeedCo is
 * the guard shared by AddToLiveFeed, OnEnable and OnDisable, so only one cycle is started at a
 * time. Entries are only ever added, never removed, so old results keep replaying.
 */
using MisaFen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using MisaFen.LORNETIAAssetManagerEditor;
using UnityEngine.UI;

public class FactionFeudLiveFeedTileScript : MonoBehaviour
{
    //Public declarations
    public Image            AllyPortraitImg;
    public Image            OppPortraitImg;

    public LORNETIATextMeshProUGUI      val_AllyName;
    public LORNETIATextMeshProUGUI      val_OppName;
    public LORNETIATextMeshProUGUI      val_WarScorePlus;

    [Header("Ticker Box Roots")]
    public GameObject   TickerVictoryRoot;
    public GameObject   TickerDefeatRoot;
    public GameObject   TickerScoreRoot;

    [Header("Tweens")]
    public UITweenController   ResetTween;
    public UITweenController   ShowTween;
    public UITweenController   HideTween;
    public UITweenController   AllyDefeatedTween;
    public UITweenController   OppDefeatedTween;
    public UITweenController   TickerShowTween;
    public UITweenController   TickerHideTween;

    //Private declarations
    Coroutine liveFeedCo;
    /// <summary>
    /// This list grows with each AddToLiveFeed call, and the coroutine reads it by index once per
    /// cycle.
    /// </summary>
    List<LiveFeedData> LiveFeedDataList     = new List<LiveFeedData>();
    /// <summary>
    /// The index starts at -1 so that the first pass of the loop advances it to 0.
    /// </summary>
    int curLiveFeedIndex                    = -1;

    private void Start()
    {
        ResetTween.Play();
    }

    private void OnDisable()
    {
        // Unity stops coroutines on deactivation; OnEnable or the next add starts the cycle again.
        liveFeedCo = null;
    }

    private void OnEnable()
    {
        // The coroutine restarts only when no cycle is tracked and there is at least one entry to
        // show.
        if (liveFeedCo == null && LiveFeedDataList.Count > 0)
        {
            liveFeedCo = StartCoroutine(LiveFeedCo());
        }
    }

    public void AddToLiveFeed(string allyName, string oppName, string allyPortraitPath, string oppPortraitPath, bool isAllyWinner, int warScorePlus)
    {
        LiveFeedData lfd          = new LiveFeedData();
        lfd.allyName              = allyName;
        lfd.oppName               = oppName;
        lfd.allyPortraitPath      = allyPortraitPath;
        lfd.oppPortraitPath       = oppPortraitPath;
        lfd.isAllyWinner          = isAllyWinner;
        lfd.warScorePlus          = warScorePlus;
        LiveFeedDataList.Add(lfd);

        // Only the first add, or the first add after a disable, starts the cycle. Later entries
        // are picked up when the index reaches them.
        if (liveFeedCo == null)
        {
            liveFeedCo = StartCoroutine(LiveFeedCo());
        }
    }

    IEnumerator LiveFeedCo()
    {
        while (true)
        {
            // The index advances with wrap-around. With 3 entries it runs 0, 1, 2, 0, and an entry
            // added mid-cycle is reached before the index wraps.
            if (curLiveFeedIndex + 1 < LiveFeedDataList.Count)
                curLiveFeedIndex++;
            else
                curLiveFeedIndex = 0;

            if (LiveFeedDataList.Count > 0)
            {
                ResetTween.Play();
                // A short pause after the reset tween comes before the new names and portraits are
                // written.
                yield return new WaitForSeconds(0.1f);

                LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(LiveFeedDataList[curLiveFeedIndex].allyPortraitPath, AllyPortraitImg);
                LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(LiveFeedDataList[curLiveFeedIndex].oppPortraitPath, OppPortraitImg);

                val_AllyName.text = LiveFeedDataList[curLiveFeedIndex].allyName;
                val_OppName.text = LiveFeedDataList[curLiveFeedIndex].oppName;
                val_WarScorePlus.text = LiveFeedDataList[curLiveFeedIndex].warScorePlus.ToString();

                AllyPortraitImg.color = Color.white;
                OppPortraitImg.color = Color.white;

                ShowTween.Play();

                yield return new WaitForSeconds(2f);

                // All three ticker boxes are hidden first, so only the box chosen by the branch
                // below is visible.
                TickerVictoryRoot.SetActive(false);
                TickerDefeatRoot.SetActive(false);
                TickerScoreRoot.SetActive(false);

                // When the ally wins, the opponent is marked defeated and the victory box shows,
                // then the war-score box replaces it. When the ally loses, only the defeat box
                // shows, with one long hold.
                if (LiveFeedDataList[curLiveFeedIndex].isAllyWinner)
                {
                    OppDefeatedTween.Play();
                    TickerVictoryRoot.SetActive(true);

                    yield return new WaitForSeconds(1);

                    TickerShowTween.Play();

                    yield return new WaitForSeconds(2);

                    TickerHideTween.Play();

                    yield return new WaitForSeconds(2);

                    TickerVictoryRoot.SetActive(false);
                    TickerScoreRoot.SetActive(true);

                    TickerShowTween.Play();

                    yield return new WaitForSeconds(2);

                    TickerHideTween.Play();
                }
                else
                {
                    AllyDefeatedTween.Play();
                    TickerDefeatRoot.SetActive(true);

                    yield return new WaitForSeconds(1);

                    TickerShowTween.Play();

                    yield return new WaitForSeconds(6);

                    TickerHideTween.Play();
                }

                // Both branches wait 7 s in total, so each entry takes 0.1 + 2 + 7 + 1 + 0.4 =
                // 10.5 s before the next one begins.
                yield return new WaitForSeconds(1);
                HideTween.Play();
                yield return new WaitForSeconds(0.4f);
            }
            else
                yield break;
        }
    }
}
