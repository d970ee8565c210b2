/*
 * A popup that lists the alliance logos in a scroller, lets the player pick one, and either hands
 * the choice back through a callback or buys it first. PushRoutine reads the starting logo and the
 * callback from the ScreenInfo. It then builds one tile entry per database logo, marks the
 * starting logo selected and sorts the entries by Index. Tile selection events replace
 * selectedTile and redraw the preview. The preview switches between a use button and a buy button
 * depending on whether the logo is unlocked and available. A successful server purchase marks the
 * logo as purchased locally, then takes the confirm path, which calls the callback and closes the
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;
using EnhancedUI.EnhancedScroller;
using InputUtils;
using Multiplayer;

public class FactionChooseLogoController : PopupContentScreen
{
  /// <summary>
  /// Rebuilt on each push and kept so OnDestroy can remove the handlers added to each entry.
  /// </summary>
  List<FactionLogoTileData> tileDataList = new List<FactionLogoTileData> ();

  [Header("Faction Choose Logo")]
  [SerializeField] LORNETIATextMeshProUGUI chosenLogoText;
  [SerializeField] LORNETIATextMeshProUGUI logoLockedText;
  [SerializeField] Image chosenLogoImage;
  [SerializeField] GameObject lockIconRoot;
	[SerializeField] ScrollerController logoScrollerController;

  [Space]
  [SerializeField] Button buyButton;
  [SerializeField] Button useButton;
  [SerializeField] UIButtonArtSpawner useButtonSpawner;
  [SerializeField] UIButtonArtSpawner buyButtonSpawner;
  [SerializeField] LORNETIATextMeshProUGUI costLabel;
  [SerializeField] Image currencyIcon;

  public const string PREFAB_NAME = "frontEnd_allianceChooseLogo";
  /// <summary>
  /// Keys under which callers pass the starting logo and the selection callback in ScreenInfo.
  /// </summary>
  public const string INFO_LOGO_DATA = "logoData";
  public const string INFO_LOGO_SELECT_CALLBACK = "chooseLogoCallback";

  /// <summary>
  /// The tile whose logo is previewed and used by buy and confirm. It is set in PushRoutine for the
  /// starting logo and replaced in onTileSelected.
  /// </summary>
  private FactionLogoTileData selectedTile;
  private System.Action<AllianceLogoData> OnSelectLogo = null;

  public AudioClip clickSound;

  public override void Setup()
  {
    base.Setup();
  }

	/// <summary>
	/// Removes this screen's handlers from every tile entry it subscribed to.
	/// </summary>
	void OnDestroy()
	{
    foreach (var tileData in tileDataList)
    {
      tileData.DataPopulateCallback -= LogoTileDataPopulateCallback;
      tileData.onTileSelected -= onTileSelected;
    }
  }

  public override IEnumerator PushRoutine(ScreenInfo info)
  {
    AllianceLogoData logoData = info.TryGet<AllianceLogoData>(INFO_LOGO_DATA);
    OnSelectLogo = info.TryGet<System.Action<AllianceLogoData>>(INFO_LOGO_SELECT_CALLBACK);

    // When no logo is passed in, the manager's default logo is previewed and marked selected.
    if (logoData == null)
    {
      logoData = AllianceLogoDataManager.Instance.GetDefaultLogoData();
    }

    SetSelectedFactionLogo(logoData);
    SetTitle("!!ALLIANCE_CHOOSELOGO");

    tileDataList = new List<FactionLogoTileData>();
    foreach (var allianceLogoData in AllianceLogoDataManager.Instance.GetDatabase())
    {
      // Matching is by ID; if no database entry matches, no tile is marked selected.
      bool bIsSelected = string.Equals(logoData.ID, allianceLogoData.ID);

      var data = new FactionLogoTileData(allianceLogoData, bIsSelected);
      data.DataPopulateCallback += LogoTileDataPopulateCallback;
      data.onTileSelected += onTileSelected;
      if (bIsSelected)
      {
        selectedTile = data;
      }
      tileDataList.Add(data);
    }

    // Sorting after the list is built sets display order by logo Index whatever the database
    // order; for example, indexes 3, 1, 2 show as 1, 2, 3.
    tileDataList.Sort((FactionLogoTileData a, FactionLogoTileData b) => {return (a.logoData.Index.CompareTo(b.logoData.Index));});
    logoScrollerController.SetData(tileDataList.ToArray());
    logoScrollerController.Reset();

    AllianceManager.Instance.ForceNextUpdate();
    return base.PushRoutine(info);
  }

  public void OnClickBuy()
  {
    int curAmount = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(selectedTile.logoData.CostCurrency.ID);
    int costAmount = selectedTile.logoData.CostAmount;

    // A balance equal to the cost counts as affordable.
    if (costAmount <= curAmount)
    {
      // Can afford it, buy it
      Buy();
    }
    else if (selectedTile.logoData.CostCurrency.ID == "HardCurrency")
    {
      // buy cash (special case, show pack popup)
      string extraMessage = "!!CURRENCY_CASH_FACTION_LOGO_PURCHASE".Get();

      // Passes the shortfall; for example, a cost of 50 with 30 on hand asks for 20. Buy is passed
      // as the offer's callback.
      StorePackOfferPopup.ShowCashPackOffer(costAmount - curAmount, extraMessage, () =>
      {
        Buy();
      }, new WPAnalyticsManager.ProposalContext(WPAnalyticsManager.ProposalLocationType.faction, "purchase_logo"));
    }
    else
    {
      // Not enough currency, show message.
      string missingCurrencyMsg = "!!FACTION_LOGO_NOT_ENOUGH_CURRENCY".Get();
      missingCurrencyMsg = missingCurrencyMsg.Replace("<currency>", selectedTile.logoData.CostCurrency.CurrencyName);
      SimplePopupController.Instance.ShowMessage(missingCurrencyMsg, string.Empty);
    }
  }

  private void Buy()
  {
    TFServerOp buyLogoMessage = Multiplayer.Multiplayer.SyndicatePurchaseLogo(SessionManager.Instance.theSession, selectedTile.logoData.ID, BuyCallback);
    // The wait for the purchase response is registered before Execute sends the request.
    ICMultiplayer.Instance.BlockTillMessage(TFServerOps.eMessages.SYNDICATE_OP_PURCHASE_LOGO_RESPONSE, null, buyLogoMessage);
    buyLogoMessage.Execute();
  }

  void BuyCallback(bool success, Dictionary<string, object> dict)
  {
    // On failure nothing changes: the screen stays open and the callback is not called.
    if (success)
    {
      // Immediately sets logo as available so users don't have to wait for an alliance update to get the logo
      AllianceManager.Instance.PlayerAlliance.AddLogoAsPurchased(selectedTile.logoData.Filename);
      OnClickConfirm();
    }
  }

  /// <summary>
  /// Reached from the use button and after a successful buy; the callback gets the selected logo
  /// before the screen closes.
  /// </summary>
  public void OnClickConfirm()
  {
    if (OnSelectLogo != null)
    {
      OnSelectLogo(selectedTile.logoData);
    }
    CloseScreen();
  }

  void onTileSelected(FactionLogoTileData tileData)
  {
		// Ignores deselect events and taps on the current tile. Otherwise it clears the old tile's
		// flag so only one tile stays marked as selected.
		if (tileData.isSelected == false || selectedTile == tileData) { return; }

		if (selectedTile != null)
		{
			selectedTile.isSelected = false;
		}
		selectedTile = tileData;
		SetSelectedFactionLogo(selectedTile.logoData);
		LORNETIASoundPlayer.Instance.PlayOneShot(clickSound);
	}
 
  /// <summary>
  /// Scroller populate hook: passes the entry to the FactionLogoTileController on the spawned
  /// object and skips objects without one.
  /// </summary>
  void LogoTileDataPopulateCallback(EnhancedScrollerCellView cellview, ScrollerDataBase data, GameObject go)
	{
		var tileController = go.GetComponent<FactionLogoTileController> ();
		if (tileController != null)
		{
			tileController.Populate (data as FactionLogoTileData);
		}
	}

  void SetSelectedFactionLogo(AllianceLogoData logoData)
  {
    chosenLogoText.text = logoData.Name.Get();
    
    // Use the loaded sprite if present, otherwise load it on demand
    Sprite existingLogoSprite = AllianceLogoDataManager.Instance.GetSprite(logoData);
    // Shows the manager's sprite if it is already loaded; otherwise it clears the override and
    // lets the on-demand loader fill the image.
    if (existingLogoSprite != null)
    {
      chosenLogoImage.overrideSprite = AllianceLogoDataManager.Instance.GetSprite(logoData);
    }
    else
    {
      chosenLogoImage.overrideSprite = null;
      AllianceLogoDataManager.Instance.LoadLogoIconFromODL(logoData, chosenLogoImage);
    }
    
    // There are three states. An unlocked, available logo gets an enabled use button. An unlocked
    // logo that is not available gets the buy button with its price. A locked logo shows its
    // requirements, the lock icon and a disabled use button.
    if (logoData.IsUnlocked())
    {
      logoLockedText.text = string.Empty;
      lockIconRoot.SetActive(false);
      if (AllianceManager.Instance.PlayerAlliance.IsLogoAvailable(logoData.Filename))
      {
        buyButton.gameObject.SetActive(false);
        useButton.gameObject.SetActive(true);
        useButtonSpawner.UpdateButtonInteractivity(true);
      }
      else
      {
        buyButton.gameObject.SetActive(true);
        useButton.gameObject.SetActive(false);
        
        buyButtonSpawner.UpdateButtonPriceIconByCurrencyData(logoData.CostCurrency);

        // The price text is formatted from the logo's cost and the player's soft currency balance.
        string priceFraction = UnityUtils.FormatPriceFraction(logoData.CostAmount, PlayerInfoScript.Instance.SaveData.ResourcesData.SoftCurrency);
        buyButtonSpawner.UpdateButtonPriceText(priceFraction);
      }
    }
    else
    {
      logoLockedText.text = logoData.GetRequirements();
      lockIconRoot.SetActive(true);
      buyButton.gameObject.SetActive(false);
      useButton.gameObject.SetActive(true);
      useButtonSpawner.UpdateButtonInteractivity(false);
    }
  }
}
