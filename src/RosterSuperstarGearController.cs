/*
 * Drives the gear tab for one wrestler. Populate looks up gear data by group ID and reads the tier
 * for the level captured in gearLevelOnLastFocus rather than the live level. It builds or
 * refreshes one slot controller per attach point, or clears the slots at a max-level tier. It then
 * shows either the upgrade button with its price, the offer button, or the level display. OnFocus
 * compares the captured level with the live one: a rise plays the intro tween and queues the
 * upgrade sequence, and the next focus plays the outro. The static methods send equip and upgrade
 * requests to the server while blocking on a reply.
 */
using MisaFen;
using Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RosterSuperstarGearController : UITabScreen
{
    [Header("Gear Tab Controller")]
    [SerializeField] GameObject GearSlotPrefab;
    [SerializeField] GameObject[] GearSlotAttachPoints;
    [SerializeField] GameObject gearLevelRoot;
    [SerializeField] LORNETIATextMeshProUGUI textGearLevel;
    [SerializeField] LORNETIATextMeshProUGUI textGearMax;
    [SerializeField] GameObject gearOfferButton;
    [SerializeField] Image gearOfferImage;
    [SerializeField] GameObject goUpgradeButton;
    [SerializeField] UIButtonArtSpawner gearUpgradeButtonArt;

    /// <summary>
    /// Sized to the number of attach points on the first Populate and reused afterwards, so slot
    /// objects are created once and re-initialised later.
    /// </summary>
    private RosterSuperstarGearSlotController[] SlotController = null;
    public RosterSuperstarGearSlotController[] GearSlotControllers {get{return SlotController;}}

    [Header("Extra Tweens")]
    [SerializeField] UITweenController upgradeIntroTween;
    [SerializeField] UITweenController upgradeOutroTween;
    /// <summary>
    /// Set when the upgrade sequence is queued and cleared on the next focus, which is the return
    /// from that sequence.
    /// </summary>
    private bool upgardeSequenceInProgress = false;
    /// <summary>
    /// The gear level the tab is drawn for; after an upgrade it stays behind the wrestler's
    /// GearLevel until OnFocus catches up.
    /// </summary>
    int gearLevelOnLastFocus = 0;

    private WrestlerItem w;

    public override void Setup() {
        // nothing to set up.
    }

    public override void Cleanup() {}

    public override void OnFocus() {
        // The first focus after the sequence screen plays the outro and fires the interstitial
        // trigger once.
        if (upgardeSequenceInProgress) {
            upgradeOutroTween.Play();
            upgardeSequenceInProgress = false;
            WPAnalyticsManager.Instance.TriggerInterstitialForLeanPlum("trigger.interstitial_gear_level_up", string.Empty, string.Empty);
            }

        // E.g. captured 2 and live 3: the intro and sequence play and the captured level becomes
        // 3. This reads w, so Populate must have run before the first focus.
        if (gearLevelOnLastFocus < w.GearLevel) {
            upgradeIntroTween.Play();
            PlayUpgradeSequence();
            gearLevelOnLastFocus = w.GearLevel;
       }
    }

    #region [[ Population ]] // ==========================================================================================
    public override void Populate(UIScreen.ScreenInfo info ) {
        // Scale is reset to one on each populate.
        transform.localScale = Vector3.one;

        var _w = info.Get<WrestlerItem>("wrestler");

        if (_w == null) return;

        // The captured level is reset only on the first wrestler or a different group, so
        // reopening the same wrestler keeps the older level and a rise can still be detected.
        if (w == null || w.Form.GroupID != _w.Form.GroupID)
            gearLevelOnLastFocus = _w.GearLevel;

        w = _w;

        if(SlotController == null)
            SlotController = new RosterSuperstarGearSlotController[GearSlotAttachPoints.Length];

        bool canUpgradeGear = false;
        bool can_show_find_button = false;

        var gearData = JaegerGearDataDataManager.Instance.GetData(w.Form.GroupID, true);

        if(gearData != null) {
            // A captured level of 3 reads Tiers[2] even if GearLevel is already 4.
            int currentLevel = gearLevelOnLastFocus - 1; // GearLevel property will contain the "future" level after an upgrade. This will hurt animations.
            bool isMaxGear = gearData.Tiers[currentLevel].MaxLevel;

            if(!isMaxGear){
                canUpgradeGear = w.CanUpgradeGear();
                for (int i = 0; i < GearSlotAttachPoints.Length; i++) {
                    if(GearSlotAttachPoints[i] != null)
                    {
                        // A slot object is instantiated only when its controller is missing;
                        // existing ones are just initialised again.
                        if(SlotController[i] == null) {
                            GameObject _go = GearSlotAttachPoints[i].InstantiateAsChild(GearSlotPrefab);
                            _go.transform.localPosition = Vector3.zero;
                            _go.SetActive(true);
                            SlotController[i] = _go.GetComponent<RosterSuperstarGearSlotController>();
                        }
                        if(SlotController[i] != null)
                        {
                            SlotController[i].Init(w, gearData.Tiers[currentLevel].Slots[i], i);
                            SlotController[i].UpdateButton();
                            // Any slot in a find state makes the offer button a candidate below.
                            if (SlotController[i].State == GearSlotState.GEAR_FIND ||
                                SlotController[i].State == GearSlotState.GEAR_LOCKED_FIND)
                                can_show_find_button = true;
                        }
                    }
                }

                textGearLevel.text = LORNETIALocalization.Get("!!BTN_GEAR_LEVEL_UP").Replace("<level>", w.GearLevel.ToString());
                textGearMax.gameObject.SetActive(false);
            } else {
                // At a max-level tier the slot objects are destroyed; because destroyed Unity
                // objects compare equal to null, a later non-max populate creates them again.
                for (int i = 0; i < GearSlotAttachPoints.Length; i++) {
                    if(GearSlotAttachPoints[i] != null)
                    {
                        GearSlotAttachPoints[i].transform.DestroyAllChildren();
                    }
                }

                textGearLevel.text = LORNETIALocalization.Get("!!BTN_GEAR_LEVEL_UP").Replace("<level>", w.GearLevel.ToString());
                textGearMax.gameObject.SetActive(true);
            }

            // The upgrade button and the level display are never shown together.
            goUpgradeButton.gameObject.SetActive(canUpgradeGear);
            gearLevelRoot.gameObject.SetActive(!canUpgradeGear);

            if (canUpgradeGear) {
                gearOfferButton.SetActive(false);
                // The price is read from the tier of the live GearLevel, not the captured level.
                var itemdata = gearData.Tiers[(w.GearLevel-1)].UpgradeCost;
                int currency = itemdata.CurrencyAmount;
                string priceString = UnityUtils.FormatPriceFraction(currency, PlayerInfoScript.Instance.SaveData.ResourcesData.SoftCurrency);
                gearUpgradeButtonArt.UpdateButtonPriceText(priceString);
            }
            else if (can_show_find_button) {
                string contextUpsell = gearData.Tiers[currentLevel].ContextualUpsellBag;

                // An empty bag name skips the data lookup and leaves grabbag null.
                var grabbag = string.IsNullOrEmpty(contextUpsell) ? null : GrabBagDataManager.Instance.GetData(contextUpsell);

                if (grabbag != null) {
                    gearOfferButton.SetActive(true);
                    // The bag texture is requested only if it isn't already loading into this
                    // image, at a quarter scale.
                    if (!LORNETIASingleton<LORNETIAResourceManager>.Instance.IsODLLoading(grabbag.BagTextureStore, gearOfferImage))
                        LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(grabbag.BagTextureStore, gearOfferImage, scale:0.25f);
                } else
                    gearOfferButton.SetActive(false);

            } else {
                gearOfferButton.SetActive(false);
            }
        }
    }
	#endregion

    public void OnTapGearOffer() {
        // Uses the live GearLevel tier, and returns without pushing anything when that tier names
        // no upsell bag.
        var gearData = JaegerGearDataDataManager.Instance.GetData(w.Form.GroupID, true);
        string contextUpsell = gearData.Tiers[(w.GearLevel-1)].ContextualUpsellBag;
        var grabbag = string.IsNullOrEmpty(contextUpsell) ? null : GrabBagDataManager.Instance.GetData(contextUpsell);

        if (string.IsNullOrEmpty(contextUpsell))
            return;

        GrabBagData gbd = GrabBagDataManager.Instance.GetData(contextUpsell);
        GrabBag bag = new GrabBag();
        // The bag is built with a count of 1 and its pool generated before the grab bag screen is
        // queued.
        bag.Populate(gbd.ID, gbd, 1);

        GrabBagInfo gbi = new GrabBagInfo();
        gbi.SetAvailableGrabBag(bag);
        gbi.GeneratePool();

        var info = new UIScreen.ScreenInfo();
        info.Add("grabbag", gbi);
        UIManager.Instance.QueuePush("frontEnd_grabBag", info);
    }

    public void OnTapUpgrade() {
        var info = new UIScreen.ScreenInfo();
        // The level-up screen receives the wrestler under the "jaeger_item" key.
        info.Add("jaeger_item", w);
        UIManager.Instance.QueuePush("frontEnd_gear_level_up", info);
    }

    #region side effects

    void Update() {
        // Runs every frame, so any layout change to this rect is undone on the next frame.
        ForceBiDirectionalStretch();
    }

    public static void EquipGear(string _jaeger_id, int _slot_index,
        MessageCallback callback = null) {
        // The block is registered for this op before Execute sends it; the upgrade request below
        // follows the same order.
        TFServerOp op = Multiplayer.Multiplayer.JaegerGearEquip(SessionManager.Instance.theSession, _jaeger_id, _slot_index, callback);
        ICMultiplayer.Instance.BlockTillMessage(12000, null, op);
        op.Execute();
    }

    public static void GearLevelUpgrade(string _jaeger_id,
        MessageCallback callback = null) {
        TFServerOp op = Multiplayer.Multiplayer.JaegerGearLevelUpgrade(SessionManager.Instance.theSession, _jaeger_id, callback);
        ICMultiplayer.Instance.BlockTillMessage(12001, null, op);
        op.Execute();
    }

    /// <summary>
    /// Reads currency ids from slot controllers 0 through 5, so it relies on six created slots. It
    /// also hides the hub with its tween before queuing the sequence screen.
    /// </summary>
    void PlayUpgradeSequence() {
        upgardeSequenceInProgress = true;
        RosterSuperstarHubController superstarHub = MisaFen.Singleton<UIManager>.Instance.GetScreen<RosterSuperstarHubController>();
        superstarHub.HideForUpgradeSeq.Play();

        var info = new UIScreen.ScreenInfo();
        info.Add("CURRENCY_ID_1", SlotController[0].currency_id);
        info.Add("CURRENCY_ID_2", SlotController[1].currency_id);
        info.Add("CURRENCY_ID_3", SlotController[2].currency_id);
        info.Add("CURRENCY_ID_4", SlotController[3].currency_id);
        info.Add("CURRENCY_ID_5", SlotController[4].currency_id);
        info.Add("CURRENCY_ID_6", SlotController[5].currency_id);
        UIManager.Instance.QueuePush("frontEnd_upgradeSequence", info);
    }

    /// <summary>
    /// This tab controller gets a very awkward size when moved around in testbed, so let's fix it.
    /// </summary>
    void ForceBiDirectionalStretch() {
        // Anchors spanning 0 to 1 with a zero size delta make the rect fill its parent exactly,
        // centred at local zero.
        var rt = gameObject.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector2.zero;
    }
    #endregion
}
