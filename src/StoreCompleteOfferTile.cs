using MisaFen;
using UnityEngine;

public class StoreCompleteOfferTile : StoreAdTile
{
    /// <summary>
    /// Does the initial setup.
    /// </summary>
    /// <param name="process">The process.</param>
    /// <param name="idx">The index.</param>
    public override void Setup(OnProcess process, int idx)
    {
        base.Setup(process, idx);

        //load the offer wall immediatly so that the tile will enable if the offer wall is already loaded
        LORNETIASingleton<WPAdsManager>.Instance.LoadOfferWall(null);

        //find out if the offer wall is activated or not
        this.UpdateOfferButton();
    }

    /// <summary>
    /// This method gets called when the button on the addtile is clicked.
    /// </summary>
    /// <inheritdoc cref="StoreAdTile.TileClicked()"/>
    public override void TileClicked()
    {
        LORNETIASingleton<WPAdsManager>.Instance.ShowOfferWall(WPAdsPlacementType.Store);

        //Stop music playing the offer wall, so users aren't confused by offer wall audio overlayed on music
        Singleton<LORNETIAMusicController>.Instance.StopMusic();
    }

    /// <summary>
    /// The tile has been enabled so add any listeners.
    /// </summary>
    /// <inheritdoc cref="StoreAdTile.OnEnable()"/>
    public override void OnEnable()
    {
        WPAdsManager adsManager = LORNETIASingleton<WPAdsManager>.Instance;
        
        // Setup ads callback
        if(adsManager != null)
        {
            // The handler is added on enable and removed on disable, keeping exactly one
            // subscription while the tile is active.
            adsManager.OnLoadStateChange += this.UpdateOfferButton;
        }
    }

    /// <summary>
    /// The tile has been disabled, so remove any listeners.
    /// </summary>
    /// <inheritdoc cref="StoreAdTile.OnDisable()"/>
    public override void OnDisable()
    {
        // Uses GetInstance rather than Instance so that disabling the tile, for example during
        // shutdown, does not create the ads manager only to unsubscribe.
        WPAdsManager adsManager = LORNETIASingleton<WPAdsManager>.GetInstance(false, null, true);

        if(adsManager != null)
        {
            adsManager.OnLoadStateChange -= this.UpdateOfferButton;
        }
    }

    /// <summary>
    /// Updates the offer button.
    /// </summary>
    private void UpdateOfferButton()
    {
        // The tile is clickable only while the offer wall reports it is available; otherwise it is
        // shown at half alpha.
        bool ofwAvailable = LORNETIASingleton<WPAdsManager>.Instance.IsOfferWallAvailable();

        this.EnableButton(ofwAvailable);
    }
}
