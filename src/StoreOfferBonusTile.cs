/*
 * Shows one reward entry as a tile and opens a matching detail view when it is clicked. Populate
 * stores the RewardEntry and fills the name, sprite, poster stars and count from it. OnClick later
 * reads that stored entry without null checks, so Populate has to run first. Bag-token currency
 * that resolves to a grab bag opens the grab bag info screen, other currency opens a loot dialog,
 * and posters open the poster details popup. SetFactionBonusLabel sets the flag passed to the loot
 * dialog, so it has to be called before the click to take effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

public class StoreOfferBonusTile : MonoBehaviour
{
    public LORNETIATextMeshProUGUI   ItemDescription;
    public Image                ItemImage;
    public LORNETIATextMeshProUGUI   ItemCount;
    public Image                PosterStarImage;
    public GridLayoutGroup      PosterStarGrid;					
    [SerializeField]
    private GameObject          lblFactionBonus;

    /// <summary>
    /// Set by Populate and read by OnClick; it stays null until Populate runs.
    /// </summary>
    private RewardEntry                     mEntry;
    private bool                            bFactionBonus = false;
    private List<Image>                     posterStarImages = new List<Image>();
    /// <summary>
    /// Size map passed by reference to StoreMain.LoadSpriteToImage on each sprite load, and kept
    /// for the life of the tile.
    /// </summary>
    private Dictionary<Image, Vector2>      originalImageSizes = new Dictionary<Image, Vector2>();

    public void Populate(RewardEntry entry)
    {
        mEntry = entry;

        if (ItemDescription != null)
        {
            ItemDescription.text = (entry != null ? entry.GetItemName() : string.Empty);
        }

        if (ItemImage != null)
        {
            // Disabled first, and nothing here enables it again when the entry or its item is
            // null, so a tile repopulated with a null entry keeps the image disabled.
            ItemImage.enabled = false;
            if (entry != null && entry.ItemRewarded != null)
            {
                LoadSpriteToImage(ItemImage, entry.ItemRewarded.LoadItemTextureToImage);

                StoreConfirmModals.SetupPosterStars(entry, PosterStarImage, PosterStarGrid, posterStarImages);
            }
        }

        if (ItemCount != null)
        {
            int quantity = (entry != null ? entry.Amount : 0);
            // The count shows only above one: a null entry counts as 0 and hides it, an amount of
            // 1 hides it, and an amount of 3 shows the formatted 3.
            ItemCount.enabled = quantity > 1;
            if (quantity > 1)
            {
                ItemCount.text = LORNETIALocalization.GetFormattedNumber(quantity);
            }
        }
    }

    public void SetFactionBonusLabel(bool _tf)
    {
        bFactionBonus = _tf;
        if (lblFactionBonus != null)
        {
            lblFactionBonus.SetActive(bFactionBonus);
        }
    }


    private void LoadSpriteToImage(Image image, Action<Image, Action<string, Texture, object>, object> loadSpriteFunction)
    {
        StoreMain.LoadSpriteToImage(image, loadSpriteFunction, ref originalImageSizes);
    }

    public void OnClick()
    {
        string desc = LORNETIALocalization.Get("!!OFFER_FACTION_BONUS_DESC");
        switch (mEntry.ItemRewarded.ItemType)
        {
            case InventoryItemType.Currency:
                // Cleared only when a bag token resolves to a grab bag, so a token with no
                // matching bag still falls back to the loot dialog.
                bool bShowNormalDialog = true;
                CurrencyData currency = mEntry.ItemRewarded.Currency;
                if(currency.CurrencyCategory == CurrencyCategoryEnum.BagToken)
                {                    
                    GrabBagData grabbag = Singleton<GrabBagManager>.Instance.GetFirstGrabBagInfoByTokenID(currency.ID);
                    if(grabbag != null)
                    {
                        ShowGrabBagInfo(grabbag, desc);
                        bShowNormalDialog = false;   
                    }
                }

                if(bShowNormalDialog)
                {
                    // bFactionBonus carries the value from the last SetFactionBonusLabel call, or
                    // false if it was never called.
                    InventoryModalsScript.ShowLoot(mEntry.ItemRewarded.Currency, mEntry.Amount, true, bFactionBonus, desc);
                }
                
                break;

            case InventoryItemType.Poster:
                PosterManagementController.ShowPosterDetailsPopup(mEntry.ItemRewarded.Poster);
                break;
            // Item types other than currency and poster do nothing on click.
            default:
                break;
        }
    }

    /// <summary>
    /// Builds a GrabBag populated with count 1 and wraps it in a GrabBagInfo whose pool is
    /// generated. It then queues the grab bag screen in info-view mode, with an empty progress
    /// text, no reward available, and the faction bonus text as the custom bottom description.
    /// </summary>
    private void ShowGrabBagInfo(GrabBagData _bagdata, string _bonus_desc)
    {
        GrabBag grabbag = new GrabBag(null, false);
        grabbag.Populate(_bagdata.ID, _bagdata, 1);
        GrabBagInfo grabbaginfo = new GrabBagInfo();
        grabbaginfo.SetAvailableGrabBag(grabbag);
        grabbaginfo.GeneratePool(-1);
        UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
        screenInfo.Add("grabbag_mode", GrabBagMode.InfoView);
        screenInfo.Add("grabbag_progress_description", string.Empty);
        screenInfo.Add("grabbag_reward_available", false);
        screenInfo.Add("custom_desc_bottom", _bonus_desc);
        screenInfo.Add("grabbag", grabbaginfo);
        Singleton<UIManager>.Instance.QueuePush("frontEnd_grabBag", screenInfo);
    }
}
