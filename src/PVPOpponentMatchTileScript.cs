/*
 * Fills an opponent card from WPOpponentData. It resolves each entry of the opponent's wrestler
 * list into a WrestlerItem, rebuilds the blade grid from those items, and fills the name, elo and
 * talent labels. After population, Update runs every frame and fades the info panel by the card's
 * horizontal world position, so only cards near x = 0 show their details. The info button selects
 * this card's opponent on the offensive screen controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using MisaFen;

public class PVPOpponentMatchTileScript : MonoBehaviour
{
    [SerializeField]
    private GameObject OpponentCharacterBladeGrid;

    [SerializeField]
    private GameObject InfoRoot;

    [SerializeField]
    private GameObject SquadInBattleObj;

    [SerializeField]
    private UITweenController ShowInfoTween;
    [SerializeField]
    private UITweenController HideInfoTween;

    public TMPro.LORNETIATextMeshProUGUI OpponentName;

    public TMPro.LORNETIATextMeshProUGUI OpponentElo;

    public TMPro.LORNETIATextMeshProUGUI TeamTalent;

    /// <summary>
    /// Looked up from the parent's ancestors on the first Populate call and reused after that.
    /// </summary>
    private PVPOffensiveSSController pvpController;

    private WPOpponentData mData;

    private PVEPrepScreenWrestlerSlot[] mOpponentSlots;

    /// <summary>
    /// Replaced with a new list on every Populate.
    /// </summary>
    public List<WrestlerItem> opponentItems;

    public GameObject BoostVFX;
    public TMPro.LORNETIATextMeshProUGUI val_BoostCounter;

    public GameObject BuffVFX;
    public TMPro.LORNETIATextMeshProUGUI BuffCountText;

    /// <summary>
    /// Populate appends one blade script per item it builds, in grid order.
    /// </summary>
    public List<CharacterBladeScript> opponentBlades;

    public Action onClickTalent;

    private bool _isClaimed = false;

    public WPOpponentData data
    {
        get { return mData; }
    }

    /// <summary>
    /// The setter keeps the squad-in-battle marker's visibility in step with the flag.
    /// </summary>
    public bool IsClaimed
    {
        get { return _isClaimed; }
        set
        {
            _isClaimed = value;
            SquadInBattleObj.SetActive( _isClaimed );
        }
    }

    /// <summary>
    /// Builds the item list first, then the blades from it. The optional flag is passed only to
    /// WrestlerItems built here, not to prebuilt ones.
    /// </summary>
    public void Populate(WPOpponentData aData, bool _player_owned_ss=false)
    {
        if (pvpController == null)
        {
            pvpController = transform.parent.GetComponentInParent<PVPOffensiveSSController>();
        }

        mData = aData;

        var items = new List<WrestlerItem>();

        // With no wrestler array, the item list stays empty, but the grid is still cleared and the
        // labels are still set.
        if (mData.wrestlerData != null)
        {
            for (int i = 0; i < mData.wrestlerData.Length; ++i)
            {
                if( mData.wrestlerData[i] == null )
                {
                    continue;
                }

                // A wrestler entry that already carries an item is used as is and is not looked
                // up.
                if( mData.wrestlerData[i].wrestlerItem != null )
                {
                    items.Add( mData.wrestlerData[i].wrestlerItem );
                    continue; //skip the generation stuff
                }
                // Entries whose ID is not found in WrestlerDataManager are dropped, so the blade
                // count can be smaller than the array length.
                var data = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData( mData.wrestlerData[i].ID, true );
                if( data != null)
                {
                    var wrestlerItem = new WrestlerItem( mData.wrestlerData[i], 0, _player_owned_ss );
                    items.Add( wrestlerItem );
                }
            }
        }
        opponentItems = items;

        // Old blades are destroyed before new ones are added, so repeated calls do not stack
        // blades in the grid.
        UnityExtensions.DestroyAllChildren(OpponentCharacterBladeGrid.transform);

        for (int i = 0; i < items.Count; i++)
        {
            GameObject slotObj;

            slotObj = UnityExtensions.InstantiateAsChild(OpponentCharacterBladeGrid, UIPrefabs.GetPrefab("frontEnd_characterBlade_opponent"));
            var bladeScript = slotObj.GetComponent<CharacterBladeScript>();
            opponentBlades.Add( bladeScript );
            // The loop index is passed to each blade, so the blade at position i gets i.
            bladeScript.Populate( items[i], true, i );
        }

        // Each label is optional; a missing reference simply skips that text.
        if (OpponentName)
        {
            OpponentName.text = mData.playerName;
        }

        if (OpponentElo)
        {
            OpponentElo.text = mData.elo.ToString();
        }

        if (TeamTalent)
        {
            TeamTalent.text = mData.talent.ToString();
        }

        UpdateBoostCount();
    }

    public void UpdateBoostCount()
    {
    }

    /// <summary>
    /// Counts below 1, including the default 0 and negatives, hide the boost effect. Any other
    /// count shows it with the number, so 3 shows "3".
    /// </summary>
    public void SetBoostCount(int boostCount = 0)
    {
        if (boostCount < 1)
        {
            BoostVFX.SetActive(false);
            return;
        }

        BoostVFX.SetActive(true);
        val_BoostCounter.text = boostCount.ToString();
    }

    /// <summary>
    /// Waits the delay only when it is nonzero. It then polls once per frame until the card is
    /// active in the hierarchy, so the effects update never runs on a hidden card.
    /// </summary>
    public IEnumerator UpdateRPSFXSequence(float _wait=0.0f)
    {
        if( _wait != 0.0f ) {
            yield return new WaitForSeconds(_wait);
        }
        while( !(this.gameObject.activeInHierarchy) ) { yield return null; }
        UpdateRPSFX();
        yield break;
    }

    private void UpdateRPSFX()
    {
    }

    public void StopRPSCoroutine()
    {
    }

    public void OnClickInfo()
    {
        // Opens the shared info view on the offensive screen with a fixed first argument of 0, if
        // that screen is found. The card's opponent becomes the selected one.
        var controller = Singleton<UIManager>.Instance.GetScreen<PVPOffensiveSSController>();
        if (controller != null)
        {
            // IndexOf gives -1 when mData is not in the controller's Opponents list, and that
            // value is passed on unchanged.
            controller.SelectOpponent(controller.Opponents.IndexOf(mData));
            controller.ShowSSInfo(0, true);
        }
    }

    /// <summary>
    /// Fades the info panel over the band from 0.1 to 1.2 in |x|. For example, x = 0.65 gives (0.65
    /// − 0.1) / 1.1 = 0.5, so alpha is 0.5. At |x| &lt; 0.1 alpha is 1, and at |x| ≥ 1.2 the panel
    /// is turned off.
    /// </summary>
    void Update()
    {
        float maxDistance = 1.2f;
        float minDistance = 0.1f;
        if (this.gameObject.transform.position.x < maxDistance && this.gameObject.transform.position.x > -maxDistance)
        {
            if (this.gameObject.transform.position.x < minDistance && this.gameObject.transform.position.x > -minDistance)
            {
                InfoRoot.SetActive(true);
                InfoRoot.GetComponent<CanvasGroup>().alpha = 1f;
            }
            else
            {
                float mathVal = (Mathf.Abs(this.gameObject.transform.position.x) - minDistance) / (maxDistance - minDistance);
                InfoRoot.SetActive(true);
                InfoRoot.GetComponent<CanvasGroup>().alpha = 1f - mathVal;
            }
        }
        else
        {
            InfoRoot.SetActive(false);
        }
    }
}
