/*
 * Drives one inventory tile. A Populate overload first stores the click callback and quantity
 * through PopulateBase, then sets up the tile for its kind of item. For currencies it shows either
 * the numeric label or the stack bubbles. Health packs, fight card tokens and currencies with a
 * regeneration timer stay referenced in regenCurrency. Update polls that reference once per second
 * to show a MAX or countdown label and the live amount from save data. Boost tiles clear the
 * reference, so Update returns at once for them.
 */
using UnityEngine;
using System;
using MisaFen;

using UnityEngine.UI;
using TMPro;

public class InventoryTileScript : MonoBehaviour {

	[SerializeField] public Image ItemImage;
	[SerializeField] public LORNETIATextMeshProUGUI ItemAmount;
	[SerializeField] public LORNETIATextMeshProUGUI TPBonusAmount;
	[SerializeField] public LORNETIATextMeshProUGUI HealpackTimerText;
	[SerializeField] public GameObject HealthpackTimerObject;
	[SerializeField] public GameObject tpRoot;
	[SerializeField] public GameObject FuseGO;
	[SerializeField] public GameObject[] RarityStars; //An index of 0 corresponds to 1*, for example.
	[SerializeField] public GameObject HighlightRoot;
	[SerializeField] public GameObject StackObjectBlack;
    [SerializeField] public StackBubbleSpawner StackSpawner;

	[SerializeField] public LORNETIATextMeshProUGUI label;
	
	[NonSerialized]
	public int index = 0;
	
	[SerializeField] public UITweenController RevealTPBonusTween;
	[SerializeField] public UITweenController PulseTween;
	[SerializeField] public UITweenController EnbiggenTween;
	[SerializeField] public UITweenController DebiggenTween;
	[SerializeField] public UITweenController FadeOutTween;

	bool wasActive;

	private System.Action<InventoryTileScript> mOnClick;
	
	private CurrencyData regenCurrency;

	private const float UPDATE_TIME = 1f;
	/// <summary>
	/// Counts down to the next refresh. It starts at zero, so the first Update with a regen
	/// currency refreshes at once, then again every UPDATE_TIME second.
	/// </summary>
	private float timeTillUpdate;
	
	/// <summary>
	/// UpdateRegenLabels writes to this label and this container. It null-checks the label but not
	/// the container, so the container must be assigned on any tile that shows a regen currency.
	/// </summary>
	public LORNETIATextMeshProUGUI HealthPack_Timer;
	public GameObject HealthPackTimerObject;

	public AudioClip clickSound;

	/// <summary>
	/// The current cached data object.
	/// </summary>
	public object data
    {
		get;
		private set;
    }

	/// <summary>
	/// The last quantity that was used to populate this tile.
	/// </summary>
	public int quantity
    {
		get;
		private set;
    }

	public const string sFactionTokenID = "FactionToken";

    private Coroutine mRout;

	/// <summary>
	/// Shared first step of both Populate overloads. It runs before data is assigned, and it writes
	/// the quantity only to whichever of the label and the spawner are set.
	/// </summary>
	protected void PopulateBase(int aQuantity, Action<InventoryTileScript> click)
	{
		mOnClick = click;
		quantity = aQuantity;
		
		if (ItemAmount)
		{
			ItemAmount.text = quantity.ToString();
		}

		if (StackSpawner)
		{
			StackSpawner.SetCount(quantity, false);
		}
	}

	/// <summary>
	/// Hiding clears the black stack object, the spawner and the amount label, and resets the
	/// spawner count to 0. None of these are null-checked on this path.
	/// </summary>
	public void ToggleStackDisplay(bool show)
    {
		if (show)
			SwitchStackDisplay();
		else
        {
			StackObjectBlack.SetActive(false);
			StackSpawner.gameObject.SetActive(false);
			ItemAmount.gameObject.SetActive(false);

			StackSpawner.SetCount(0, false);
		}
	}

	/// <summary>
	/// Bag-token currencies show the stack bubbles. Any other data, including null, shows the black
	/// stack object and the numeric label. It reads data, so it must run after data is set.
	/// </summary>
	public void SwitchStackDisplay()
	{
		bool isGachaToken = false;

		CurrencyData currency = data as CurrencyData;

		if (currency != null && currency.CurrencyCategory == CurrencyCategoryEnum.BagToken)
			isGachaToken = true;

		if (StackObjectBlack != null)
			StackObjectBlack.SetActive(!isGachaToken);

		if (StackSpawner != null)
			StackSpawner.gameObject.SetActive(isGachaToken);

		ItemAmount.gameObject.SetActive(!isGachaToken);
	}

	/// <summary>
	/// An unhighlighted tile tints its image to 50% grey at full alpha. A highlighted one restores
	/// white.
	/// </summary>
	public void SetHighlightActive(bool aActive)
    {
		if (aActive)
        {
			HighlightRoot.SetActive(true);
			ItemImage.color = Color.white;
        }
		else
        {
			ItemImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			HighlightRoot.SetActive(false);
        }
    }

	public void Populate(CurrencyData gachaToken, int aQuantity, Action<InventoryTileScript> click)
	{
		PopulateBase(aQuantity, click);
		
		// Must be assigned before SwitchStackDisplay, which decides the display from data.
		data = gachaToken;

		SwitchStackDisplay();

		if (ItemImage)
		{
			gachaToken.LoadTextureToImage(ItemImage);
		}
		
		// Keeps the tile ticking only for health packs, fight card tokens, or currencies with a
		// regeneration timer; every other currency clears the reference and Update then does
		// nothing.
		regenCurrency = data as CurrencyData;
		if (regenCurrency != null &&
            regenCurrency.CurrencyCategory != CurrencyCategoryEnum.HealthPack &&
			regenCurrency.CurrencyCategory != CurrencyCategoryEnum.FightCardToken &&
			regenCurrency.RegenerationType == RegenerationTimerType.None)
		{
			regenCurrency = null;
		}
	}

	public void Populate(BoostData boost, int aQuantity, Action<InventoryTileScript> click)
	{
		PopulateBase(aQuantity, click);
		
		// Boosts have no timer. Clearing this stops Update from polling a currency left over from
		// an earlier Populate on the same tile.
		regenCurrency = null;
	}

	public void OnClickItem()
	{
		// The click sound plays only when a callback was supplied.
		if (mOnClick != null)
		{
			mOnClick(this);
            LORNETIASoundPlayer.Instance.PlayOneShot(clickSound);
		}
	}

	public void OnTriggerTPBonus()
	{
	}
	
	/// <summary>
	/// Throttled: after the first refresh, the timer work runs about once per UPDATE_TIME second,
	/// not every frame.
	/// </summary>
	void Update()
	{
		if (regenCurrency == null) {
			return;
		}
		
		timeTillUpdate -= Time.deltaTime;
		if (timeTillUpdate > 0) {
			return;
		}
		
		timeTillUpdate = UPDATE_TIME;

		switch (regenCurrency.CurrencyCategory)
		{
			case CurrencyCategoryEnum.HealthPack:
				UpdateHealthPack();
				break;

			case CurrencyCategoryEnum.FightCardToken:
				UpdateFightCardTicket();
				break;

			default:
				UpdateRegenCurrency();
				break;
		}
	}

	private void UpdateHealthPack() {
		if (MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.IsHealthPackBankMax()) {
			//Max Health Packs in bank show Max
			UpdateRegenLabels(true);
		} else {
			int seconds = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetTimeToRefillHealthPack();
			UpdateRegenLabels(false,seconds);
		}
	}
	
	private void UpdateFightCardTicket() {
		if (MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.IsFightTicketBankMax()) {
			UpdateRegenLabels(true);
		} else {
			uint restoreDate = UnityExtensions.UnixTimestamp(MiscParams.FightCardTicketRestoreDate);
			uint timeDiff = UnityExtensions.UnixTimestamp(MisaFen.TFUtils.ServerTimeUtc);
			// Both times are unsigned, so the comparison keeps the subtraction from wrapping. For
			// example, restore 1000 and now 940 give 60 seconds, while now 1010 gives 0, which
			// hides the timer.
			int restoreSeconds = (int)(restoreDate <= timeDiff ? 0 : restoreDate - timeDiff);
			UpdateRegenLabels(false,restoreSeconds);
		}
	}

	private void UpdateRegenCurrency()
	{
		int currentAmount = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(regenCurrency.ID);
		// An amount at or above RegenerationMax shows MAX. For example, a max of 5 and an amount
		// of 5 show MAX, and an amount of 4 shows a countdown.
		if (currentAmount >= regenCurrency.RegenerationMax)
		{
			UpdateRegenLabels(true);
		}
		else
		{
			int seconds = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetTimeToRefillRegenerationCurrency(regenCurrency.ID, regenCurrency.RegenerationTimeInMin);
			UpdateRegenLabels(false, seconds);
		}
	}

	/// <summary>
	/// There are three outcomes: max shows the localized MAX text, a positive time shows the new-in
	/// text plus the formatted time, and zero hides the container.
	/// </summary>
	private void UpdateRegenLabels(bool max, int time = 0)
	{
        if (max) {
			HealthPackTimerObject.SetActive(true);
			if (HealthPack_Timer != null) {
				HealthPack_Timer.text = LORNETIALocalization.Get("!!MAX");
			}
		}
		else if (time > 0){
			HealthPackTimerObject.SetActive(true);
			if (HealthPack_Timer != null) {
				HealthPack_Timer.text = LORNETIALocalization.Get("!!NEW_IN") + PlayerInfoScript.BuildSeasonDaysString(time);
			}
		}
		else {
			HealthPackTimerObject.SetActive(false);
		}

		if (ItemAmount != null) {
			// Replaces the quantity written by PopulateBase with the live save-data amount, so the
			// count follows regeneration while the tile is shown.
			ItemAmount.text = MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(regenCurrency.ID).ToString();
		}
	}
}
