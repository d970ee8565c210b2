using System;
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

public class StoreCashTile : StoreTile
{
    /// <summary>The Product Name</summary>
    public TMPro.LORNETIATextMeshProUGUI ProductName;
    
    /// <summary>The Product Description</summary>
    public TMPro.LORNETIATextMeshProUGUI ProductDescription;

    public TMPro.LORNETIATextMeshProUGUI UpsellText;

    /// <summary>The Cost Label</summary>
    public TMPro.LORNETIATextMeshProUGUI CostLabel;

    /// <summary>The Buy Button for the Item-Pack</summary>
    public Button ButtonBuyOffer;

    /// <summary>The Product background Image</summary>
    public Image ProductImage;

    /// <summary>A label for the packages name</summary>
    public TMPro.LORNETIATextMeshProUGUI packageNameLabel;

    /// <summary>The Root for the sale</summary>
    public GameObject saleRoot;

    /// <summary>The root for the bonus</summary>
    public GameObject bonusRoot;

    /// <summary>The root for the upsell</summary>
    public GameObject upsellRoot;

    /// <summary>
    /// The currency bought with cash Label
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI currencyCountLabel_Bonus;

    /// <summary>
    /// Other currency bought with cash label
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI currencyCountLabel_Sale;

    /// <summary>Root of the timer</summary>
    public GameObject saleTimerRoot;

    /// <summary>timer label</summary>
    public TMPro.LORNETIATextMeshProUGUI saleTimerLabel;

    public TMPro.LORNETIATextMeshProUGUI saleEndsLabel;

    /// <summary>
    /// Root object for popular choice
    /// </summary>
    public GameObject popularChoiceRoot;

    /// <summary>
    /// Sprite to use on the sale/free slash (normal is greyish blue, for purple background)
    /// </summary>
    public Image saleCountSlash;

    public TMPro.LORNETIATextMeshProUGUI freeLabel;

    /// <summary>
    /// The root of the price reduction strip
    /// </summary>
    public GameObject discountRoot;

    /// <summary>
    /// Root of the timer for discounts
    /// </summary>
    public GameObject discountTimerRoot;

    /// <summary>the timer inside price reduction strip</summary>
    public TMPro.LORNETIATextMeshProUGUI discountSaleTimerLabel;

    /// <summary>
    /// The "Ends in" text inside price reducion trip
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI discountSaleEndsLabel;

    /// <summary>
    /// Sprite to override the slash for faked sale price
    /// </summary>
    public Image discountPriceSlash;

    /// <summary>
    /// The price to show before the real buy price
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI discountPriceLabel;

    /// <summary>
    /// The text to show above the currency when you get more currency than the item is worth in real cash
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI bonusLabel;

    /// <summary>The sound played when the buy button is clicked</summary>
    public AudioClip clickSound;

    /// <summary>
    /// Read-only property to get the Root label (obsolete)
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI currencyCountLabel
    {
        get
        {
            return ProductDescription;
        }
    }

    /// <summary>
    /// Read-only property to get the BuyCost Label (obsolete)
    /// </summary>
    public TMPro.LORNETIATextMeshProUGUI packageCostLabel
    {
        get
        {
            return CostLabel;
        }
    }

    /// <summary>
    /// Read-only property to get the PackageImage (obsolete)
    /// </summary>
    public Image packageImage
    {
        get
        {
            return ProductImage;
        }
    }

    /// <summary>Dynamic property that can be used to store a currency string.</summary>
    public string packageID{ get; set; }

    /// <summary>The package image filename</summary>
    public string packageImageFilename{ get; set; }

    /// <summary>The apple/googleplay product ID</summary>
    public string productID{ get; set; }

    /// <summary>The name of the package</summary>
    public string packageName{ get; set; }

    /// <summary>a formatted number string like 0.99</summary>
    public string formattedPrice{ get; set; }

    /// <summary>How much fun money is inside the cash pack, but before a sale</summary>
    public int currencyCount{ get; set; }

    /// <summary>Steam grid is showing the item on sale</summary>
    public bool sale{ get; set; }

    /// <summary>Steam-only, shows a sale type label</summary>
    public bool discount {get;set;}

    /// <summary>how much fun money is available after the sale</summary>
    public int saleCount{ get; set; }

    /// <summary>A formatted number string of the price in local currency for the package when purchaed in larger quantities. Usually about 1% or so less than the formattedPrice for the package (normally > 1K)</summary>
    public string formattedReplacedPrice{ get; set; }

    /// <summary>The UTC datetime that the sale ends, if there is no sale, this value is DateTime.MaxValue</summary>
    public DateTime saleEndDate{ get; set; }

    /// <summary>Marketing's choice of bonus cash</summary>
    public bool popularChoice { get; set; }

    /// <summary>The iap product for Unity</summary>
    public KFFIAPProduct itemData { get; set; }

    /// <summary>The price of the product in american dollars</summary>
    public int mPriceInUSD { get; set; }

    /// <summary>For checking the replacement of a real price in the store with a lower price</summary>
    public int replacedPrice { get; set; }

    public void Populate()
    {
        
    }

    /// <summary>
    /// The method called when the OnBuyButtonClicked is clicked.
    /// </summary>
    /// <returns>void </returns>
    /// <inheritdoc cref="StoreTile.OnClick"/>
    public void OnBuyButtonClicked()
    {
        //run the on click handlers
        OnClick();
        //and play tthe click sound
        Singleton<LORNETIASoundPlayer>.Instance.Play(clickSound, false);
    }

    /// <summary>
    /// Setup the StoreTab element.
    /// </summary>
    /// <param name="process">A callback to use to process a click of the buy button.</param>
    /// <param name="itemindex">The order the tile comes up in the grid.</param>
    /// <param name="packageid">The ID for the purhase package</param>
    /// <param name="packageimage">The background URI for the image</param>
    /// <param name="productid">The store IAP library ID</param>
    /// <param name="packagename">The UI name for the pack content</param>
    /// <param name="formattedprice">The local currency amount</param>
    /// <param name="formattedreplacedprice">A representation of the clean number price in terms of local price</param>
    /// <param name="currencycount">How much fun money is inside before sale</param>
    /// <param name="popularchoice">Show this item as a popular choice</param>
    /// <param name="_sale">Tile is on a sale (before steam change)</param>
    /// <param name="_discount">Tile is on a discount (after the steam change)</param>
    /// <param name="salecount">Fun money amount after sale</param>
    /// <param name="saleenddate">END of the sale</param>
    /// <param name="itemdata">IAP product for unity</param>
    /// <param name="usd_price">Real price</param>
    /// <param name="replaced_price">A number to use to replace the big cut up number price</param>
    public void Setup(OnProcess process, int itemindex, string packageid, string packageimage, string productid, string packagename, string formattedprice, string formattedreplacedprice, int currencycount, bool popularchoice, bool _sale, bool _discount, int salecount, DateTime saleenddate, KFFIAPProduct itemdata, int usd_price, int replaced_price)
    {
        base.Setup(process, itemindex);

        packageID = packageid;
        productID = productid;
        packageImageFilename = packageimage;
        packageName = packagename;
        formattedPrice = formattedprice;
        formattedReplacedPrice = formattedreplacedprice;
        currencyCount = currencycount;
        sale = _sale;
        // Sale and discount are exclusive: when sale is true the discount flag is forced off, so
        // only one panel and one timer ever show.
        discount = sale?false:_discount; // sales overwrites versions
        saleCount = salecount;
        saleEndDate = saleenddate;
        popularChoice = popularchoice;
        itemData = itemdata;
        mPriceInUSD = usd_price;
        replacedPrice = replaced_price;
        // A missing StoreData row leaves name, description and upsell blank instead of failing the
        // tile.
        StoreData data = DataManagerCore<StoreDataManager, StoreData>.Instance.GetData(packageid, true);
        
        if( ProductName != null )
        {
            ProductName.text = ( data != null ) ? data.Name : string.Empty;
        }

        if( ProductDescription != null )
        {
            ProductDescription.text = ( data != null ) ? data.Description : string.Empty;
        }

        if( UpsellText != null )
        {
            UpsellText.text = ( data != null ) ? data.UpsellText : string.Empty;
        }

        if( upsellRoot != null )
        {
            // The upsell strip only shows when the text has non-whitespace content; a null
            // UpsellText component keeps it hidden.
            upsellRoot.SetActive( ( UpsellText != null ) && ( string.IsNullOrEmpty( UpsellText.text.Trim() ) == false ) );
        }

        if( packageNameLabel != null )
        {
            packageNameLabel.text = packagename;
        }

        if (currencyCountLabel != null)
        {
            //if we're using one view for sales and non-sales, then set the amount based on whether it is a sale or not
            if (sale && currencyCountLabel_Sale == null)
            {
                currencyCountLabel.text = LORNETIALocalization.GetFormattedNumber(salecount);
            }
            else //set it to the non-sale value
            {
                currencyCountLabel.text = LORNETIALocalization.GetFormattedNumber(currencycount);
            }
		}
		
		if (packageCostLabel != null)
        {
            packageCostLabel.text = formattedPrice;
        }
        
        //set the packaged background image
        if ( packageImage != null )
        {
			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(packageImageFilename, packageImage, null, null, false, true, null, 0.25f, true);
		}

        // Order matters: the discount panel runs after the price label was set above and may
        // overwrite it with the replaced price.
        UpdateSalePanel();
        UpdateDiscountPanel();

        if (popularChoiceRoot != null)
        {
            popularChoiceRoot.SetActive(popularChoice);
        }
    }

    public int GetCurrencyCount()
    {
        UpdateSaleStatus();
        // Checks expiry first so a sale that has just ended reports the base count instead of the
        // sale count.
        return (sale) ? saleCount : currencyCount;
    }

	/// <summary>
	/// Updates the texts inside the sale banner and pack description
	/// </summary>
    void UpdateSalePanel()
    {
        if (saleRoot != null)
        {
            saleRoot.SetActive(sale);
        }

        if (sale)
        {
            int days, hours, minutes, seconds;
            bool timeLeft = GetTimeLeft(out days, out hours, out minutes, out seconds);

            //enable the post-sale sum
            if (currencyCountLabel_Bonus != null)
            {
                // The bonus, slash and "free" extras appear only when the sale gives more
                // currency; saleCount 1200 and currencyCount 1000 show a bonus of 200.
                currencyCountLabel_Bonus.gameObject.SetActive(saleCount > currencyCount);
                currencyCountLabel_Bonus.text = LORNETIALocalization.GetFormattedNumber(saleCount - currencyCount);
            }

            //enable the post-sale sum
            if (saleCountSlash != null)
            {
                saleCountSlash.gameObject.SetActive(saleCount > currencyCount);
            }

            if (freeLabel != null)
            {
                freeLabel.gameObject.SetActive(saleCount > currencyCount);
            }

            //always show the sale number
            if (currencyCountLabel_Sale != null)
            {
                currencyCountLabel_Sale.text = LORNETIALocalization.GetFormattedNumber(saleCount);
            }

            if (saleTimerRoot != null)
            {
                // DateTime.MaxValue means the sale has no end, so the timer and its "ends" text
                // are hidden.
                saleTimerRoot.gameObject.SetActive(saleEndDate != DateTime.MaxValue);
            }

            if (saleEndsLabel != null)
            {
                saleEndsLabel.gameObject.SetActive(saleEndDate != DateTime.MaxValue);
            }

            if (saleTimerLabel != null)
            {
                if (saleEndDate == DateTime.MaxValue)
                {
                    saleTimerLabel.text = string.Empty;
                }
                else
                {
                    // Days are folded into the hour field, so 1 day 2 h 5 min 9 s shows as
                    // "26:05:09"; the hours part is not padded.
                    saleTimerLabel.text = string.Format("{0}:{1:D2}:{2:D2}", days*24+hours, minutes, seconds);
                }
            }
        }
    }

    /// <summary>
    /// Update the price reduction dise panel
    /// </summary>
    void UpdateDiscountPanel()
    {
        if (discountRoot != null)
        {
            discountRoot.SetActive(discount);
        }

        if (discount)
        {
            int days, hours, minutes, seconds;
            bool timeLeft = GetTimeLeft(out days, out hours, out minutes, out seconds);


            //enable the discount label (disable if there is no new item)
            if (discountPriceSlash != null)
            {
                // The strike-through slash shows only when the replaced price is higher than the
                // real USD price.
                discountPriceSlash.gameObject.SetActive(replacedPrice>mPriceInUSD);
            }
		
		    //hot swap the price and the sale price
		    if (discountPriceLabel != null && packageCostLabel != null)
            {
                // Swaps the prices: the usual price moves to the struck-out label and the main
                // cost label shows the replaced price.
                discountPriceLabel.text = formattedPrice;
                packageCostLabel.text = formattedReplacedPrice;
            }
			else
            //regular display (disable discount text)
            if (packageCostLabel != null)
            {
                packageCostLabel.text = formattedPrice;
            }

            if (discountTimerRoot != null)
            {
                discountTimerRoot.gameObject.SetActive(saleEndDate != DateTime.MaxValue);
            }

            if (discountSaleEndsLabel != null)
            {
                discountSaleEndsLabel.gameObject.SetActive(saleEndDate != DateTime.MaxValue);
            }

            if (discountSaleTimerLabel != null)
            {
                if (saleEndDate == DateTime.MaxValue)
                {
                    discountSaleTimerLabel.text = string.Empty;
                }
                else
                {
                    discountSaleTimerLabel.text = string.Format("{0}:{1:D2}:{2:D2}", days * 24 + hours, minutes, seconds);
                }
            }
        }
        //regular display
        else if (packageCostLabel != null)
        {
            // Restores the usual price once a discount ends, undoing the swap made while it was
            // active.
            packageCostLabel.text = formattedPrice;
        }
    }

    void UpdateSaleStatus()
    {
        //update the scene for after to change sale
        int days, hours, minutes, seconds;
        // GetTimeLeft returning false is treated as the sale having expired; the panel is then
        // redrawn so the banner hides.
        if( sale && !GetTimeLeft(out days, out hours, out minutes, out seconds))
        {
            sale = false;
            UpdateSalePanel();
        }
    }

    void UpdateDiscountStatus()
    {
        //update the scene for after to change sale
        int days, hours, minutes, seconds;
        if (discount && !GetTimeLeft(out days, out hours, out minutes, out seconds))
        {
            discount = false;
            UpdateDiscountPanel();
        }
    }

    bool GetTimeLeft(out int days, out int hours, out int minutes, out int seconds)
    {
        return StoreMain.GetTimeLeft(saleEndDate, out days, out hours, out minutes, out seconds);
    }

    /// <summary>
    /// Negative means no refresh has run yet, so the first Update refreshes at once.
    /// </summary>
    float lastUpdate = -1f;

    void Update()
    {
        if (sale || discount)
        {
            // Timers are refreshed at most once per second of real time, which keeps counting
            // while Time.timeScale is zero.
            if (lastUpdate<0f || (Time.realtimeSinceStartup - lastUpdate)>=1f)
            {
                lastUpdate = Time.realtimeSinceStartup;
                // Each panel is drawn before its status check, so an expired sale or discount is
                // hidden on the same tick after a final redraw.
                UpdateSalePanel();
                UpdateSaleStatus();
                UpdateDiscountPanel();
                UpdateDiscountStatus();
            }
        }
    }
}
