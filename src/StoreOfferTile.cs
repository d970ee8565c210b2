/*
 * Drives one store tile that presents either a purchasable offer through Setup or a grab bag
 * through SetupGrabBag. SetupGrabBag sets offersData to null. GetTimeLeft and UpdateNewOfferStack
 * check offersData before grabBagInfo, so a non-null offer takes precedence on those paths. Both
 * setups store optional start and end dates. While an end date is set, Update refreshes the
 * countdown every frame until HideTimer is called. The tile destroys itself when the time-left
 * check fails. A buy click records the interaction, refreshes the new-offer indicators on this
 * tile and on the store screen, calls OnClick and plays the click sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

public class StoreOfferTile : StoreTile {

    public LORNETIATextMeshProUGUI   OfferTitle;
    public LORNETIATextMeshProUGUI   OfferDescription;
    public LORNETIATextMeshProUGUI   CountdownText;
    public LORNETIATextMeshProUGUI   PriceText;
    public LORNETIATextMeshProUGUI   LimitCountText;

    public Button               ButtonBuyOffer;
    public Image                MainBGImage;
    public Image                GrabbagImage;   
    public GameObject           timerRoot;
    public Image                CurrencyIcon;

    public UITweenController RemoveTileTween;

    public GameObject   NewStack;

    public int weaponPower;
  
    public AudioClip    clickSound;

    public OffersData offersData { get; private set; }
    public DateTime? startDate { get; private set; }
    public DateTime? endDate { get; private set; }

    public GrabBagInfo grabBagInfo { get; private set; }
    public string grabBagID { get; private set; }

    /// <summary>
    /// Set only by HideTimer and never cleared in this class, so once it is set, Update stops
    /// refreshing the countdown.
    /// </summary>
    bool bHideTimer = false;
    public void OnBuyButtonClicked()
    {
        if (offersData != null)
        {
            // The interaction is recorded before both new-offer stacks are refreshed, so they read
            // the offer data after that call.
            OffersDataManager.Instance.OfferInteracted(offersData);
        }

        UpdateNewOfferStack();
        StoreMain storeMain = UIManager.Instance.TryGetScreen<StoreMain>();
        // The store screen may not be open, in which case only this tile's stack is refreshed.
        if(storeMain != null)
        {
            storeMain.UpdateNewOfferStack();
        }

        OnClick();
		
        LORNETIASoundPlayer.Instance.PlayOneShot(clickSound);
    }

    public void SetupGrabBag(OnProcess process, int idx, GrabBagInfo aGrabBagInfo)
    {
        base.Setup(process, idx);
        
        offersData = null;
        this.grabBagInfo = aGrabBagInfo;

		// grabBagID becomes empty only on first use. Later it is replaced only when the bag has
		// data, and otherwise keeps its earlier value.
		if (this.grabBagID == null)
        {
            this.grabBagID = string.Empty;
        }
        
		// These early returns happen after base.Setup and the offersData reset, so the tile keeps
		// its index and process but skips all UI and date setup.
		if(this.grabBagInfo == null) return;
		if(this.grabBagInfo.data != null)
		{
			grabBagID = this.grabBagInfo.data.ID;
		}
		else
		{
            return;
		}

        // Store screen background image
        if (MainBGImage && !string.IsNullOrEmpty(this.grabBagInfo.data.BackgroundTexture))
        {
            LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(this.grabBagInfo.data.BackgroundTexture, MainBGImage);
        }

        if (GrabbagImage && !string.IsNullOrEmpty(this.grabBagInfo.data.BagTextureStore))
        {
            LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(this.grabBagInfo.data.BagTextureStore, GrabbagImage);
        }

        if (OfferTitle)
        {
            if (!string.IsNullOrEmpty(this.grabBagInfo.data.DisplayName))
                OfferTitle.text = LORNETIALocalization.Get(this.grabBagInfo.data.DisplayName).ToUpper();
            else
                OfferTitle.text = string.Empty;

        }

        if (OfferDescription)
        {
            OfferDescription.gameObject.SetActive(true);
            if (!string.IsNullOrEmpty(this.grabBagInfo.data.DescriptionStore))
                OfferDescription.text = LORNETIALocalization.Get(this.grabBagInfo.data.DescriptionStore);
            else OfferDescription.text = string.Empty;
        }

        if (PriceText)
        {
            PriceText.text = this.grabBagInfo.data.Cost.ToString();
        }

        // A bag with unclaimed items gets no dates, so endDate is null and UpdateCountdownText
        // hides the timer. Otherwise the bag's own start and end times drive the countdown.
        if (this.grabBagInfo.unclaimedCount > 0)
        {
            startDate = null;
            endDate = null;

        }
        else
        {
            startDate = this.grabBagInfo.data.StartTime;
            endDate = this.grabBagInfo.data.EndTime;
        }
        if (LimitCountText)
        {
            LimitCountText.gameObject.SetActive(!this.grabBagInfo.data.HasUnlimitedStock());
            if (LimitCountText.gameObject.activeSelf)
            {
                // Shown only for limited stock, as the localized limit label followed by
                // availableCount.
                LimitCountText.text = LORNETIALocalization.Get("!!STORE_LIMIT") + " " + this.grabBagInfo.availableCount;

            }
        }
        this.grabBagInfo.data.Curency.LoadTextureToImage(CurrencyIcon);

        UpdateNewOfferStack();
    }

    public void Setup(OnProcess process, OffersData data, int idx, DateTime? startdate, DateTime? enddate, string formattedPrice)
    {
        base.Setup(process, idx);
        // Dates are stored before UpdateCountdownText runs, because the countdown reads endDate.
        offersData = data;
        startDate = startdate;
        endDate = enddate;
        if (OfferTitle != null)
        {
            OfferTitle.text = (data != null ? data.Title : string.Empty);
        }

        if (OfferDescription != null)
        {
            OfferDescription.text = (data != null ? data.Description : string.Empty);
        }

        if (PriceText != null)
        {
            PriceText.text = formattedPrice;
        }

        // Store screen background image
        if (MainBGImage != null && offersData != null && !string.IsNullOrEmpty(offersData.StoreItemImage))
        {
            LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(offersData.StoreItemImage, MainBGImage);
        }

        if (LimitCountText != null)
        {
            LimitCountText.gameObject.SetActive(data.ShouldShowStock());
            if (LimitCountText.gameObject.activeSelf)
            {
                // A stock of 1 shows the one-time text. Any other value fills the format with
                // stock and max, so 3 of 5 passes "3" and "5".
                LimitCountText.text = (data.Stock != 1 ? string.Format(LORNETIALocalization.Get("!!STORE_STOCK_AVAILABLE"), data.Stock.ToString(), data.StockMax.ToString()) : LORNETIALocalization.Get("!!STORE_ONE_TIME"));
            }
        }

        UpdateCountdownText();
        UpdateNewOfferStack();
    }

    /// <summary>
    /// Runs finishCallback and then destroys the tile, after RemoveTileTween finishes when one is
    /// assigned, or at once otherwise.
    /// </summary>
    public void Remove(EventDelegate.Callback finishCallback)
    {
        if (RemoveTileTween)
        {
            RemoveTileTween.PlayWithCallback(new EventDelegate.Callback(() =>
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }

                Destroy(this.gameObject);

            }), true);
        }
        else
        {
            if (finishCallback != null)
            {
                finishCallback();
            }

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Offers show the stack from their NewOffer flag. A grab bag shows it with count 1 when
    /// claimable and hides it otherwise, but only when a StackBubbleSpawner is present. With
    /// neither an offer nor a grab bag, the stack is left as it was.
    /// </summary>
    public void UpdateNewOfferStack()
    {
        if (NewStack != null)
        {
            if (offersData != null)
            {
                NewStack.SetActive(offersData.NewOffer);
            }
            else if (grabBagInfo != null)
            {
                StackBubbleSpawner spawner = NewStack.GetComponent<StackBubbleSpawner>();
                if (spawner != null)
                {
                    if (grabBagInfo.data != null && grabBagInfo.data.IsClaimable())
                    {
                        NewStack.SetActive(true);
                        spawner.SetCount(1);
                    }
                    else
                    {
                        NewStack.SetActive(false);
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// With no end date, the timer root is hidden. With an end date, a failing GetTimeLeft destroys
    /// the tile. Otherwise the seconds are cast to int and formatted, so 90061 seconds left passes
    /// 90061 to BuildSeasonDaysString.
    /// </summary>
    private void UpdateCountdownText()
    {
        if (CountdownText != null)
        {
            bool bDisplayCountdown = false;

            if (endDate != null)
            {
                double _seconds = 0;
                bool bSuccess = GetTimeLeft(out _seconds);

                if (!bSuccess)
                {
                    Destroy(this.gameObject);
                    // Destroy takes effect later in the frame, so the return keeps this call from
                    // writing the text and showing the timer on a tile being removed.
                    return;
                }

                CountdownText.text = PlayerInfoScript.BuildSeasonDaysString((int)_seconds);

                if (timerRoot != null)
                {
                    timerRoot.SetActive(true);
                }
                bDisplayCountdown = true;
            }

            if (!bDisplayCountdown)
            {
                if (timerRoot != null)
                {
                    timerRoot.SetActive(false);
                }
            }
        }
    }

    public void HideTimer()
    {
        bHideTimer = true;
        if (timerRoot != null)
        {
            timerRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Runs every frame and rereads the time left each time, so an expiring offer removes itself
    /// without outside calls.
    /// </summary>
    void Update()
    {
        if (!bHideTimer)
            UpdateCountdownText();
    }

    /// <summary>
    /// For offers, the seconds come from GetTimeLeftInSec and success means not negative, so 0
    /// passes and -1 fails. For grab bags, StoreMain.GetTimeLeft decides success and its parts are
    /// combined into a TimeSpan for the seconds.
    /// </summary>
    private bool GetTimeLeft(out double _seconds)
    {
        if (offersData == null)
        {
            _seconds = 0;
            if (endDate.HasValue)
            {
                int hh, mm, ss, dd;

                bool bSuccess = StoreMain.GetTimeLeft(endDate.Value, out hh, out mm, out ss, out dd);
                TimeSpan timeLeft = new TimeSpan(hh, mm, ss, dd);
                _seconds = timeLeft.TotalSeconds;

                return bSuccess;               
            }
        }
        else
        {
            _seconds = offersData.GetTimeLeftInSec();
            return (_seconds >= 0);
        }

        // Reached only with no offer and no end date, which reports success with 0 seconds.
        return true;
    }
}
