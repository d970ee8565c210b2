using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tile for one reward, item or weapon with its count, stars, extra amount and crate states.
/// countPrefix, countSuffix and lastItemID stay set across Populate calls, so a reused tile keeps
/// them.
/// </summary>
public class ItemTileScript : MonoBehaviour
{
	// num label and image
	public TMPro.LORNETIATextMeshProUGUI numAmountText;
	public GameObject numRoot;
	public Image img_Item;
	public Image img_Item_GrayDown;

	public GameObject weaponSpawnTarget;
	public StackBubbleSpawner stackSpawner;

	public GameObject RarityStarGroup;
	public GameObject[] RarityStars;

	public GameObject LootCrateGroup;
	public Image[] LootCrates;
	public GameObject GachaXtraGroup;
	public TMPro.LORNETIATextMeshProUGUI GachaXtraAmountText;
	public Color LootCrateEmptyColor;

	/// <summary>
	/// Set from the caller, then the reward entry amount, then any override, in that order; the
	/// last one wins.
	/// </summary>
	private int itemCount;
	private string itemCountString;

	public CurrencyData rewardCurrency;
	public RewardEntry rewardEntry;

	public ItemNumberOrientation itemNumberOrientation;

	public Action<GameObject> onClick;

	public static string PREFAB_NAME = "all_item_tile";

	public AudioClip clickSound;

	public UITweenController setStarsSmallTween;
	public UITweenController setStarsLargeTween;
	public UITweenController RevealAmountTween;

	private bool showFullPoster = false;
	private string countPrefix = string.Empty;
	private string countSuffix = string.Empty;

	// these are for items that don't use the reward entry system.
	private bool suppressStars = false;
	private bool suppressInfoPopup = false;
	private bool noRedirect = false;

	private string lastItemID;

	public void SetNoRedirectFlag(bool _tf)
	{
		this.noRedirect = _tf;
	}

	public static ItemTileScript CreateItemTile(Transform parent)
	{
		ItemTileScript res = null;

		// Returns null when the prefab yields no object; callers must check.
		var tObjectGo = parent.InstantiateAsChild(UIPrefabs.GetPrefab(PREFAB_NAME));
		if(tObjectGo != null)
		{
			res = tObjectGo.GetComponent<ItemTileScript>();
		}

		return res;
	}

	/// <summary>
	/// Populate the specified item, itemNumOrient, itemCount, onClick and showExtraAmt.  The old tile scripts.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="itemNumOrient">Item number orient.</param>
	/// <param name="itemCount">Item count.</param>
	/// <param name="onClick">On click.</param>
	/// <param name="showExtraAmt">Show extra amt.</param>
	public void Populate(InventoryItem item, ItemNumberOrientation itemNumOrient = ItemNumberOrientation.None, int itemCount = 0, Action<GameObject> onClick = null, int showExtraAmt = -1)
	{
		this.itemCount = itemCount;
		// The count goes both into the entry and into itemCount, so it shows even if the entry
		// reports no amount.
		Populate(new RewardEntry(item, itemCount), itemNumOrient, -1, null, onClick, false, false, showExtraAmt);
	}

	public void Populate(string overrideName, Sprite overrideSprite, int overrideCount, ItemNumberOrientation itemNumOrient = ItemNumberOrientation.Overlapping, Action<GameObject> onClick = null )
	{
		// Ignores overrideName and reuses whatever rewardEntry this tile already holds; only the
		// sprite and count change.
		Populate(rewardEntry, itemNumOrient, overrideCount, overrideSprite, onClick, false, false, -1);
	}

	/// <summary>
	/// Populate the specified entry, itemNumOrient, itemCountOverride, spriteOverride, onClick, suppressInfo, showOneCount and showExtraAmt.
	/// This is the new tile system that uses reward entries.
	/// </summary>
	/// <param name="entry">Entry.</param>
	/// <param name="itemNumOrient">Item number orient.</param>
	/// <param name="itemCountOverride">Item count override.</param>
	/// <param name="spriteOverride">Spite override.</param>
	/// <param name="onClick">On click.</param>
	/// <param name="suppressInfo">If set to <c>true</c> suppress info.</param>
	/// <param name="showOneCount">If set to <c>true</c> show one count.</param>
	/// <param name="showExtraAmt">Show extra amt.</param>
	public void Populate(RewardEntry entry, ItemNumberOrientation itemNumOrient = ItemNumberOrientation.Below, int itemCountOverride = -1, Sprite spriteOverride = null, Action<GameObject> onClick = null, bool suppressInfo = false, bool showOneCount = false, int showExtraAmt = -1 )
	{
		rewardEntry = entry;

		this.onClick = onClick;
		suppressInfoPopup = suppressInfo;

		// Stars start hidden on every call and only poster rewards with a wrestler turn them back
		// on.
		RarityStarGroup.SetActive(false);

		// if there's a weapon, just show that
		if(rewardEntry != null && rewardEntry.ItemRewarded != null && rewardEntry.ItemRewarded.Weapon != null)
		{
			// A clear color hides the icon but keeps its layout, so the weapon tile shows in its
			// place.
			img_Item.color = Color.clear;
			weaponSpawnTarget.SetActive(true);

			// Clears the weapon from a previous Populate so tiles do not pile up.
			weaponSpawnTarget.transform.DestroyAllChildren();

			var weaponTile = WeaponTileScript.CreateWeaponTile(weaponSpawnTarget.transform);
			weaponTile.Populate(new WeaponTileCell(new WeaponItem(rewardEntry.ItemRewarded.Weapon.ID, 0), 0), false);
			weaponTile.SetNewLabel(false);
		}
		// else load the item icon, etc
		else
		{
			// if the size chages, save the reset size here
			Vector2 iconOrigSize = new Vector2(img_Item.rectTransform.rect.width, img_Item.rectTransform.rect.height);

			if (spriteOverride != null)
			{
				img_Item.sprite = spriteOverride;
				FitPrizeImage(iconOrigSize);
			}
			else if (rewardEntry != null)
		    {
				string itemID = rewardEntry.GetItemID();

				// Skips reloading when the same item is shown again. lastItemID is set only once
				// the load callback runs, so a load that never finishes is retried next time.
				if (itemID != lastItemID)
				{
					rewardEntry.LoadItemTextureToImage(img_Item, (textureName, loadedTexture, loadTextureCallbackParam) =>
					{
						lastItemID = itemID;

						FitPrizeImage(iconOrigSize);
					});

					// The gray copy below uses the same texture and only appears when an extra
					// amount is asked for.
					if (showExtraAmt != -1)
					{
						img_Item_GrayDown.gameObject.SetActive(true);
						rewardEntry.LoadItemTextureToImage(img_Item_GrayDown, null);
					}
				}
		    }
		}

		if (rewardEntry != null)
		{
			if (rewardEntry.ItemRewarded != null)
			{
				if(rewardEntry.ItemRewarded.Poster != null)

				{
					// Set up some info about the poster
					if( rewardEntry.ItemRewarded.Poster.WrestlerToRecruit != null)
					{
						int rarity = rewardEntry.ItemRewarded.Poster.Rarity;

						if( !suppressStars )
						{
							RarityStarGroup.gameObject.SetActive(true);
							
							if (setStarsLargeTween != null)
								setStarsLargeTween.Play();
						
							WrestlerTileScript.SetRarityStars(rarity, RarityStars);
						}
					}
				}
				else if(rewardEntry.ItemRewarded.Currency != null )
				{
					if(rewardEntry.ItemRewarded.Currency.ID == "FF_LootBox_Health" )
					{
						// The suffix is never cleared, so later entries on this tile also get "%"
						// and keep the default prefix off.
						countSuffix = "%";
					}
				}
			}

			itemCount = rewardEntry.Amount;
		}

		// if the count has been overridden, use that
		bool overridingItemCount = false;
		if(itemCountOverride != -1)
		{
			itemCount = itemCountOverride;
			overridingItemCount = true;
		}

		// If the itemCountString was overridden though, don't mess with it, just use that
		if (String.IsNullOrEmpty(countPrefix) && String.IsNullOrEmpty(countSuffix))
		{
			countPrefix = "<size=66%><voffset=.25em>x</voffset></size>";
		}

		// set the count label
		if (numAmountText)
		{
			// Without an override a count of 1 gets no label; an override also shows 1, so only 0
			// or less is blank. Example: override 1 gives "x1", entry amount 1 gives "".
			int minCountShown = 1;
			if( overridingItemCount )
				minCountShown = 0;
			
			if( itemCount > minCountShown)
			{
				itemCountString = countPrefix + itemCount + countSuffix;
			}
			else
			{
				itemCountString = String.Empty;
			}
		}

		itemNumberOrientation = itemNumOrient;
		// An override always forces the one-count mode, so the label shows for a count of 1.
		SetNumberOrientation(itemNumberOrientation, (overridingItemCount ? true : showOneCount) );
		// show the count gray below
		if (showExtraAmt != -1)
			ShowXtra(showExtraAmt);




		var tutorialController = MisaFen.Singleton<TutorialController>.Instance;
		if(tutorialController.IsAnyTutorialActive())
		{
			// While a tutorial runs taps on this tile are locked. The component is added again on
			// each Populate.
			var ignoreButInp = gameObject.AddComponent<IgnoreButtonInput>();
			if(ignoreButInp != null)
			{
				ignoreButInp.Lock = true;
			}
		}
	}

	/// <summary>
	/// Fits the sprite in the original box with its aspect kept. Example: box 100x100, sprite 2x1
	/// gives 100x50; sprite 1x2 gives 50x100. A zero-height sprite is skipped to avoid dividing by
	/// zero.
	/// </summary>
	private void FitPrizeImage(Vector2 iconOrigSize)
	{
		// resize based on image's rect (r:1)
		if (img_Item == null || img_Item.sprite == null) return;

		if (img_Item.sprite.bounds.size.x > img_Item.sprite.bounds.size.y)
		{
			if (img_Item.rectTransform != null)
			{
				img_Item.rectTransform.sizeDelta = new Vector2(iconOrigSize.x,
					(iconOrigSize.x * img_Item.sprite.bounds.size.y) / img_Item.sprite.bounds.size.x);
			}
		}
		else
		{
			if (img_Item.sprite.bounds.size.y > 0 && img_Item.rectTransform != null)
			{
				img_Item.rectTransform.sizeDelta = new Vector2((iconOrigSize.y * img_Item.sprite.bounds.size.x) / img_Item.sprite.bounds.size.y,
					iconOrigSize.y);
			}
		}
	}

	private void SetNumberOrientation(ItemNumberOrientation itemNumOrient, bool showOneCount = false)
	{
		// Visible for 2 or more, or 1 or more in one-count mode; the None check below can still
		// hide it.
		numRoot.gameObject.SetActive((itemCount > (!showOneCount? 1: 0)));
		stackSpawner.gameObject.SetActive(false);

		// override the number orientation if we don't have at least 2 of something
		if (itemCount < (!showOneCount? 2: 1))
		{
			itemNumOrient = ItemNumberOrientation.None;
		}

		numAmountText.text = itemCountString;

		// enlarge the number when the tile is shown scaled down
		float tileScale;
		// Reads the parent's scale, so the tile must have a parent. Only the X scale is used.
		tileScale = transform.localScale.x * transform.parent.transform.localScale.x;
		if(tileScale < 1.0f)
		{
			// Grows the label by what the tile shrank. Example: scale 0.8 gives 1.2. Scales of 1
			// or more leave the label scale as it was.
			float scaleFactor = 1.0f + (1.0f - tileScale);
			numRoot.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
		}

		// set the orientation of the number and image
		if(itemNumOrient == ItemNumberOrientation.None)
		{
			numRoot.gameObject.SetActive(false);
		}
		else if (itemNumOrient == ItemNumberOrientation.Below)
		{
			numAmountText.alignment = TMPro.TextAlignmentOptions.Center;	// Center Horizontal
			numRoot.transform.SetLocalPositionX(0);
			numRoot.transform.SetLocalPositionY(-60);
			img_Item.transform.SetLocalPositionX(0);
			img_Item.transform.SetLocalPositionY(15);
		}
		else if (itemNumOrient == ItemNumberOrientation.Above)
		{
			numAmountText.alignment = TMPro.TextAlignmentOptions.Center;	// Center Horizontal
			numRoot.transform.SetLocalPositionX(0);
			numRoot.transform.SetLocalPositionY(60);
			img_Item.transform.SetLocalPositionX(0);
			img_Item.transform.SetLocalPositionY(-15);
		}
		else if (itemNumOrient == ItemNumberOrientation.OnLeft)
		{
			numAmountText.alignment = TMPro.TextAlignmentOptions.Center;	// Center Horizontal
			numRoot.transform.SetLocalPositionX(-60);
			numRoot.transform.SetLocalPositionY(0);
			img_Item.transform.SetLocalPositionX(15);
			img_Item.transform.SetLocalPositionY(0);
		}
		else if (itemNumOrient == ItemNumberOrientation.OnRight)
		{
			numAmountText.alignment = TMPro.TextAlignmentOptions.Center;	// Center Horizontal
			numRoot.transform.SetLocalPositionX(60);
			numRoot.transform.SetLocalPositionY(0);
			img_Item.transform.SetLocalPositionX(-15);
			img_Item.transform.SetLocalPositionY(0);
		}
		else if(itemNumOrient == ItemNumberOrientation.InStack)
		{
			numRoot.gameObject.SetActive(false);
			numAmountText.alignment = TMPro.TextAlignmentOptions.Center;	// Center Horizontal
			img_Item.transform.SetLocalPositionX(0);
			img_Item.transform.SetLocalPositionY(0);

			// spawn the stack bubble
			stackSpawner.gameObject.SetActive(true);
			// The count goes to the stack bubble and the normal label stays hidden.
			stackSpawner.SetCountString(itemCountString, false);
		}
		else if (itemNumOrient == ItemNumberOrientation.Overlapping)
		{
			numAmountText.alignment = TMPro.TextAlignmentOptions.Center;	// Center Horizontal
			numRoot.transform.SetLocalPositionX(0);
			numRoot.transform.SetLocalPositionY(-45);

			img_Item.transform.SetLocalPositionX(0);
			img_Item.transform.SetLocalPositionY(0);
		}
		else if (itemNumOrient == ItemNumberOrientation.XP)
		{
			numAmountText.alignment = TMPro.TextAlignmentOptions.Center;	// Center Horizontal
			numRoot.transform.SetLocalPositionX(-10);
			// XP moves only the number; the image keeps the position from before.
			numRoot.transform.SetLocalPositionY(-40.5f);
		}
	}

	public void OnClickItem()
	{
		// A callback replaces the info popup. The sound plays after the callback.
		if(this.onClick != null)
		{
			this.onClick(this.gameObject);
			MisaFen.Singleton<MisaFen.LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound, false);
		}
		else if(rewardEntry != null && !suppressInfoPopup)
		{
			// items being clicked in the store don't seem to have a callback,
			// so also check if the screen is blocked?
			if(MisaFen.Singleton<UIManager>.Instance.GetScreen<InventoryModalsScript>() != null)
				return;

			MisaFen.Singleton<MisaFen.LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound, false);

			InventoryModalsScript.ShowReward(rewardEntry, noRedirect);
		}
	}

	private void OnClickPoster(WrestlerItem mCurrentWrestler)
	{
		// Only reacts while the top screen is RosterSuperstarHubController.
		if (MisaFen.Singleton<UIManager>.Instance.TopScreen() as RosterSuperstarHubController == null)
			return;
		
		var screenInfo = new UIScreen.ScreenInfo();
		screenInfo.Add("wrestler", mCurrentWrestler);
		screenInfo.Add("showDetails", true);
		screenInfo.Add("showCurrent", true);

		// Check if we are in RosterInventoryController and the Loot or Selector has been enlarged version 
		var hubController = MisaFen.Singleton<UIManager>.Instance.TryGetScreen<RosterHubController>();
		if(hubController != null)
		{
			if(hubController.TabManager.activeTabScreen is RosterInventoryController)
			{
				var inventoryController = hubController.TabManager.activeTabScreen as RosterInventoryController;
				// Adds the loot id only when the inventory tab has one for this wrestler's group.
				if(inventoryController.GET_LOOT_SS_DICT.ContainsKey(mCurrentWrestler.Form.GroupID))
				{
					screenInfo.Add("loot_id", inventoryController.GET_LOOT_SS_DICT[mCurrentWrestler.Form.GroupID]);
				}
			}
		}

		MisaFen.Singleton<UIManager>.Instance.QueuePush("frontEnd_poster_detail", screenInfo);
	}

	// call this to change the color of the item/poster image
	public void OverrideImageColorAndMaterial(Color newColor, Material newMat)
	{
		img_Item.color = newColor;
		if( newMat != null )
			img_Item.material = newMat;
	}

	public void OverrideTextColor(Color newColor)
	{
		numAmountText.color = newColor;
	}

	public void OverrideCountPrefixAndSuffix(string newPrefix, string newSuffix)
	{
		// Null or empty values keep the current prefix or suffix, so neither can be cleared here.
		if (!String.IsNullOrEmpty(newPrefix))
		{
			countPrefix = newPrefix;
		}

		if (!String.IsNullOrEmpty(newSuffix))
		{
			countSuffix = newSuffix;
		}
	}

	public void OverrideCountDisplay(string newAmtStr)
	{
		// Populate and SetNumberOrientation write the label again later and replace this text.
		numAmountText.text = newAmtStr;
	}

	// this is used when the item amount isn't coming from the reward entry system
	public void SupressRarityStars()
	{
		// Despite its name this shows the star group with the small tween; it only stops Populate
		// from setting stars.
		suppressStars = true;

		RarityStarGroup.gameObject.SetActive(true);
		
		if (setStarsSmallTween != null)
			setStarsSmallTween.Play();
	}

	public void ShowXtra(int amount)
	{
		GachaXtraGroup.SetActive(true);
		GachaXtraAmountText.text = "+" + amount;
	}

	public void ShowLootCrates(System.Collections.Generic.IEnumerable<bool> isUsedStates)
	{
		LootCrateGroup.SetActive(true);

		int i = 0;
		// States past the number of crate images are ignored. Crates are only recolored, never
		// reset, so an earlier empty color stays.
		foreach (bool isUsed in isUsedStates)
		{
			if (i < LootCrates.Length)
			{
				if (!isUsed)
					LootCrates[i].color = LootCrateEmptyColor;
				i++;
			}
			else
				break;
		}
	}
}
