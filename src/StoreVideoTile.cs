/*
 * Store tile that plays a rewarded video. Setup preloads a video, Update enables the button only
 * while one is available, and a click shows the video and then preloads the next one once the
 * advert stops showing.
 */
using UnityEngine;
using UnityEngine.UI;

using LORNETIAActivityState;
using LORNETIASocialCommon;
using MisaFen;
using DG.Tweening;



public class StoreVideoTile : StoreAdTile {

    public override void Setup(OnProcess process, int idx) {
        base.Setup(process, idx);

        LORNETIASingleton<WPAdsManager>.Instance.LoadRewardedVideo(null);
        UpdateVideoButton();
    }

    /// <summary>
    /// Stops the music and listens for the advert's showing state; the handler removes itself once
    /// showing ends.
    /// </summary>
    public override void TileClicked() {
        LORNETIASingleton<WPAdsManager>.Instance.ShowRewardedVideo(WPAdsPlacementType.Store);

        Singleton<LORNETIAMusicController>.Instance.StopMusic();

        LORNETIASingleton<WPAdsManager>.Instance.OnAdvertShowing += AdvertShowingTriggered;
    }


    /// <summary>
    /// When no video is ready, this also asks the main menu controller to start its advert-load
    /// retry coroutine, and it does so on every call made while none is available.
    /// </summary>
    void UpdateVideoButton() {
        bool isAvailable = (LORNETIASingleton<WPAdsManager>.Instance.IsRewardedVideoAvailable());
        EnableButton(isAvailable);

        if (!isAvailable) {
            Singleton<MainMenuController>.Instance.StartAdvertLoadRetryCoroutine(null);
        }
    }

    private void AdvertShowingTriggered(bool _showing) {
        if (false == _showing) {
            LORNETIASingleton<WPAdsManager>.Instance.OnAdvertShowing -= AdvertShowingTriggered;
            LORNETIASingleton<WPAdsManager>.Instance.LoadRewardedVideo(null);
        }
    }

    /// <summary>
    /// Checks availability once per frame.
    /// </summary>
    public void Update() {
        UpdateVideoButton();
    }
}
