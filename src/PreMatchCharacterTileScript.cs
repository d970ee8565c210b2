/*
 * One squad slot tile in the pre-match screen, showing either a character (portrait, power, injury
 * skull, improve bubble, health and boost marker) or an empty slot with any quest requirement for
 * that slot. Populate decides whether the portrait texture needs reloading. Update initialises the
 * select state once the tweens are ready and keeps the skull in sync every frame. SelectTile plays
 * the select or deselect tween and animates the LayoutElement width between 114.5 and 106 in a
 * coroutine that calls the begin and complete actions. Clicks and drops are passed to the assigned
 * actions, and Improve pushes the roster screen.
 */
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

public class PreMatchCharacterTileScript : MonoBehaviour
{
    [SerializeField]
    private GameObject infoDeselected_Root;
    [SerializeField]
    private StackBubbleSpawner stackSpawner_Improvable;
    [SerializeField]
    private Image val_PortraitBackground;
    [SerializeField]
    private Image val_CharPortrait;
    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI val_Power;
    [SerializeField]
    private GameObject skull_Root;
    [SerializeField]
    private GameObject bloodSplat_Root;
    [SerializeField]
    private GameObject infoFilled_Root;
    [SerializeField]
    private GameObject infoUnfilled_Root;
    [SerializeField]
    private Image[] requirementImages;
    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI lbl_Required;
    [SerializeField]
    private AnimationCurve adjustWidthCurve;
    [SerializeField]
    private UITweenController SelectTween;
    [SerializeField]
    private UITweenController DeselectTween;
    [SerializeField]
    private HealthInfoGroup healthInfoScript;
    [SerializeField]
    private GameObject boostRoot;

    /// <summary>
    /// Records whether Populate has run at least once. Together with isInit it forces a portrait
    /// load the first time.
    /// </summary>
    private bool isCharSet = false;
    public WrestlerItem characterItem;
    public int slotIndex = 0;
    public System.Action<WrestlerItem, int> actionOnClickCharacterTile;
    public System.Action<WrestlerItem, int> actionOnDropCharacterTile;
    public System.Action<WrestlerItem, int> actionOnClickPvpOppTile;
    public System.Action selectToggleBegin;
    public System.Action selectToggleComplete;

    /// <summary>
    /// Can be set before the tile is initialised; InitTile then applies it by snapping the matching
    /// tween to its end.
    /// </summary>
    private bool isSelected = false;
    private bool isInit = false;
    private bool isCompressed = false;

    /// <summary>
    /// The inverse of Populate's diableModify argument. It gates the improve bubble and
    /// CompressPortrait, and SelectTile passes it back inverted when it repopulates.
    /// </summary>
    public bool canModify;

    private bool _IsOpponent;
    /// <summary>
    /// The setter also pushes the value to the health group when that group is present.
    /// </summary>
    public bool isOpponent { get
        {
            return _IsOpponent;
        }
        set
        {
            _IsOpponent = value;
            if(healthInfoScript != null)
            {
                healthInfoScript.isOpponent = _IsOpponent;
            }
        }
    }

    /// <summary>
    /// The running width coroutine, kept so that starting a new shift can stop the old one.
    /// </summary>
    private Coroutine shiftWidthCo;

    void Start()
    {
    }

    void Update()
    {
        // Initialisation is retried every frame until either tween has a Tweens list, because
        // InitTile only sets isInit at that point.
        if (!isInit)
        {
            InitTile();
        }

        if(characterItem != null)
        {
            // Refreshed every frame because injury can change without Populate being called again.
            skull_Root.SetActive(characterItem.CalculateIsInjured());
        }
    }

    private void InitTile()
    {
        // Play followed by ForceEnd jumps straight to the tween's final state. The width is then
        // set to match: 114.5 when selected and 106 otherwise.
        if (SelectTween.Tweens != null || DeselectTween.Tweens != null)
        {
            if (isSelected)
            {
                SelectTween.Play();
                SelectTween.ForceEnd();
                gameObject.GetComponent<LayoutElement>().preferredWidth = 114.5f;
            }
            else
            {
                DeselectTween.Play();
                DeselectTween.ForceEnd();
                gameObject.GetComponent<LayoutElement>().preferredWidth = 106f;
            }
            isInit = true;
        }
    }

    public bool IsBoostActive()
    {
        // An empty slot never shows the boost marker.
        if (characterItem == null)
        {
            return false;
        }

        // Ltboost toggle
        return characterItem.IsLTBoosted(PreMatchUtils.GetGameMode());
    }
    
    public void Populate(WrestlerItem characterItem
        , int slotIndex
        , bool diableModify = false)
    {
        bool changedChar = true;

        if (this.characterItem == characterItem)
        {
            changedChar = false;
        }

        // The portrait is reloaded only when the character changes, on the first Populate, or
        // before initialisation. Repopulating the same character after init skips the texture load
        // but still refreshes everything else.
        if(!isCharSet || !isInit)
        {
            changedChar = true;
        }

        this.characterItem = characterItem;
        isCharSet = true;
        this.slotIndex = slotIndex;
        canModify = !diableModify;

        if (characterItem == null)
        {
            if (changedChar)
            {
                LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage("UI/Wrestlers/Portrait_Character_Empty", val_CharPortrait);
            }

            if (val_PortraitBackground != null)
            {
                val_PortraitBackground.color = Color.white;
            }

            infoFilled_Root.SetActive(false);
            infoUnfilled_Root.SetActive(true);

            bool hasRequirement = false;
            // The requirement is shown only when the active quest has a non-null entry at this
            // slot's index. An index past the array or a null entry hides the label and leaves
            // requirementImages untouched.
            QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
            if(quest != null)
            {
                if (quest.QuestRequirements != null)
                {
                    if (slotIndex < quest.QuestRequirements.Length)
                    {
                        if (quest.QuestRequirements[slotIndex] != null)
                        {
                            hasRequirement = true;
                            PreMatchUtils.SetQuestRequirements(quest.GetQuestRequirements(slotIndex), requirementImages);
                        }
                    }
                }
            }
            lbl_Required.gameObject.SetActive(hasRequirement);

            // A count of 0 clears the improve bubble on an empty slot.
            stackSpawner_Improvable.SetCount(0, false);
            skull_Root.SetActive(false);
        }
        else
        {
            if (val_PortraitBackground != null)
            {
                val_PortraitBackground.color = Singleton<SharedSpritesHolder>.Instance.GetGemColor(characterItem.GetMainGemType());
            }

            infoFilled_Root.SetActive(true);
            infoUnfilled_Root.SetActive(false);

            UpdateCharacterState(changedChar);
        }

        // Gives the blood splat a fresh random roll between -180 and 180 degrees on every
        // Populate.
        bloodSplat_Root.transform.localRotation = Quaternion.Euler(
            new Vector3(0, 0, UnityEngine.Random.RandomRange(-180f, 180f)));


        boostRoot.SetActive(IsBoostActive());
    }

    /// <summary>
    /// Shows the empty portrait and hides the unfilled info, but leaves characterItem and the
    /// filled info as they are.
    /// </summary>
    public void SetBlankPortrait(bool isBlank = true)
    {
        infoUnfilled_Root.SetActive(false);
        LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage("UI/Wrestlers/Portrait_Character_Empty", val_CharPortrait);

        if(val_PortraitBackground != null)
        {
            val_PortraitBackground.color = Color.white;
        }
    }

    public void UpdateCharacterState(bool redraw)
    {
        if (characterItem != null)
        {
            // redraw is Populate's changedChar, so the portrait texture is only reloaded for a new
            // character or the first fill.
            if (redraw) 
            {
                LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(characterItem.PortraitTextureODL, val_CharPortrait);
            }
            val_Power.text = "<sprite=\"PowerIcon_Inline\" index=0> " + characterItem.Talent;
            skull_Root.SetActive(characterItem.CalculateIsInjured());

            {
                WrestlerItem item = characterItem;
                // Sums the pending level-ups, move upgrades and gear stacks. For example, 0 + 1 +
                // 0 = 1 makes the character improvable.
                int num = item.GetLevelupStackCount() + item.GetAvailableMoveUpgrades() + DataManagerCore<JaegerGearDataDataManager, JaegerGroupGearData>.Instance.GetGearStackCount(item);
                // When the tile can't be modified, the bubble is not touched and keeps whatever
                // count it had before.
                if (canModify)
                {
                    bool canImprove = num > 0 || item.CanPromoteNow();
                    // An improvable character gets -1 and any other gets 0, the same value
                    // Populate uses for an empty slot.
                    stackSpawner_Improvable.SetCount(!canImprove ? 0 : -1, false);
                }
            }
            healthInfoScript.Populate(characterItem);
        }
    }

    public void SelectTile(bool isSelected, bool force = false)
    {
        // Repeated calls with the same state are ignored unless force is set.
        if(this.isSelected == isSelected && !force)
        {
            return;
        }
        this.isSelected = isSelected;

        // Before init the new state is only stored; InitTile applies it later without animation.
        if (!isInit)
        {
            return;
        }

        if (isSelected)
        {
            SelectTween.Play();
            StartShiftWidth(114.5f);
        }
        else
        {            
            // Deselecting repopulates with the same character and slot, passing !canModify so the
            // modify state is kept. The character is unchanged, so the portrait is not reloaded.
            Populate(characterItem, slotIndex, !canModify);
            DeselectTween.Play();
            StartShiftWidth(106f);
        }
    }

    public void CompressPortrait(bool doCompress = true, bool forceEnd = false)
    {
        // Does nothing when the tile can't be modified; otherwise it only records the flag.
        if (!canModify)
        {
            return;
        }

        if(isCompressed != doCompress)
        {
            isCompressed = doCompress;
        }
    }

    public void OnClickCharacterTile()
    {
        if (actionOnClickCharacterTile != null)
        {
            actionOnClickCharacterTile(this.characterItem, this.slotIndex);
        }
    }

    public void OnDropCharacterTile()
    {
        if(actionOnDropCharacterTile != null)
        {
            actionOnDropCharacterTile(this.characterItem, this.slotIndex);
        }
    }

    public void OnClickImprove()
    {
        UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
        info.Add("wrestler", this.characterItem);
        // panelFrom is added only for PVE, PVP and FC; any other mode pushes the screen with just
        // the wrestler.
        switch (PreMatchUtils.GetGameMode())
        {
            case MatchMode.PVE:
                info.Add("panelFrom", PanelFromEnum.PVE);
                break;
            case MatchMode.PVP:
                info.Add("panelFrom", PanelFromEnum.PVP_OffensiveSS);
                break;
            case MatchMode.FC:
                info.Add("panelFrom", PanelFromEnum.FightCard);
                break;
        }
        Singleton<UIManager>.Instance.QueuePush("frontEnd_roster_ss", info);
    }

    private void StartShiftWidth(float targetWidth)
    {
        // Stopping the previous run means the new one starts from the current mid-animation width.
        // selectToggleBegin fires again, and the stopped run's complete action never fires.
        if (shiftWidthCo != null)
        {
            StopCoroutine(shiftWidthCo);
        }
        shiftWidthCo = StartCoroutine(ShiftWidthSequence(targetWidth));
    }

    private IEnumerator ShiftWidthSequence(float targetWidth)
    {
        // The starting width is read once, when the shift begins.
        float startWidth = gameObject.GetComponent<LayoutElement>().preferredWidth;

        float timePassed = 0;
        float pct = 0;

        float animTime = 0.2f;

        if (selectToggleBegin != null)
        {
            selectToggleBegin();
        }

        while (pct < 1)
        {
            timePassed += Time.deltaTime;
            // pct reaches 1 after animTime (0.2 s), and the curve reshapes it. For example, a
            // curve value of 0.5 moves 106 toward 114.5 to 110.25.
            pct = Mathf.Clamp01(timePassed / animTime);
            float smoothedPct = adjustWidthCurve.Evaluate(pct);
            gameObject.GetComponent<LayoutElement>().preferredWidth = Mathf.Lerp(startWidth, targetWidth, smoothedPct);
            // Advances one step per frame until pct reaches 1.
            yield return null;
        }

        if (selectToggleComplete != null)
        {
            selectToggleComplete();
        }
    }
}
