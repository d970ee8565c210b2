/*
 * Shows a poster's texture and rarity stars and handles clicks according to TileMode.
 * Populate(RewardEntry) stores the reward, fills the tile from its poster, and installs a default
 * click callback that opens the poster details popup. Populate(PosterData) can also be called on
 * its own and leaves the callback as the caller set it. Clicks in MoveUpgrade mode are ignored.
 * Other handled modes invoke OnClickCallback, after which every sibling tile refreshes its
 * overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using LORNETIA.UI.ScrollSystem;

public class PosterTileScript : MonoBehaviour
{
    public UITweenController PrepRevealTween;
    public UITweenController RevealTween;

    public PosterData Poster;

    public PosterTileMode TileMode;

    public Image PosterIcon;
    public GameObject[] RarityStars;
    public GameObject RarityParent;

    /// <summary>
    /// Kept so OnClickPosterDefault can find the rewarded poster again.
    /// </summary>
    public RewardEntry mReward;

    public delegate void CallbackDelegate(PosterTileScript _p);
    public CallbackDelegate OnClickCallback;

    public PosterTileCell PosterTileCellData;

    public float ScaleInGrid = 0.2f;
    public float ScaleWhenZoomed = 1.0f;

    public AudioClip PosterSelectSound;
    public AudioClip PosterUnselectSound;

    public void Populate(RewardEntry reward)
    {
        mReward = reward;

        Populate(reward.ItemRewarded.Poster, reward.Amount);

        UpdatePosterBanner(reward.ItemRewarded.PosterUsage);

        // This overwrites any callback assigned earlier, so custom click handling must be set
        // after this call.
        OnClickCallback = OnClickPosterDefault;

    }

    public void UpdatePosterBanner(PosterUsageType _usage)
    {
        // Nothing to do outside of the poster reveal mode
        if (TileMode != PosterTileMode.PosterReveal) return;
    }

    public void Populate(PosterData poster, int amount = 1)
    {
        Poster = poster;
        // Resets the icon scale to 1 before loading the texture, undoing any zoom left from an
        // earlier use of the tile.
        PosterIcon.transform.localScale = Vector3.one;
        LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(Poster.PosterTexture, PosterIcon);

        int rarity = 0;

        rarity = poster.Rarity;

        // Star i is shown when rarity > i, so rarity 3 on a five-star row shows the first three.
        // Each shown star gets the sprite at index 0 when it has an Image.
        for (int i = 0; i < RarityStars.Length; i++)
        {
            RarityStars[i].SetActive(rarity > i);
            if(rarity > i)
            {
                Image image = RarityStars[i].GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = Singleton<SharedSpritesHolder>.Instance.GetRarityStarSprite(0);
                }
            }
        }

        RefreshOverlay();
    }
    public PosterData GetPosterData()
    {
        return Poster;
    }

    public void OnClickPoster()
    {
        if(TileMode == PosterTileMode.MoveUpgrade)
        {
            return;
        }

        // In RecruitFromGachaList mode the click only goes through if the parent gacha container
        // is neither sold nor recruited, and that container is then stored as the static selected
        // tile. If no container is found, canClick stays true.
        if ((TileMode == PosterTileMode.CompleteTierInfo) || (TileMode == PosterTileMode.RecruitFromGachaList))
        {
            bool canClick = true;
            if(TileMode == PosterTileMode.RecruitFromGachaList)
            {
                GachaContainerTileScript result = base.GetComponentInParent<GachaContainerTileScript>();
                if(result != null )
                {
                    canClick = !result.IsSold && !result.IsRecruited;
                    if (canClick)
                    {
                        GachaResultController.SelectedTile = result;
                    }
                }
            }

            if (OnClickCallback != null)
            {
                if (canClick)
                {
                    OnClickCallback(this);
                }
            }
        }
        else if(TileMode == PosterTileMode.PosterReveal || TileMode == PosterTileMode.PostMatch)
        {
            // If we have callback to do something, just do that
            if (OnClickCallback != null)
            {
                OnClickCallback(this);
            }
        } 

        // Runs for every mode except MoveUpgrade, which returned above.
        RefreshOverlayAll();
    }

    public void OnClickPosterDefault(PosterTileScript _p)
    {
        // No callback to use, show this if registered poster
        if (_p != null && _p.mReward != null && _p.mReward.ItemRewarded != null)
        {
            PosterManagementController.ShowPosterDetailsPopup(_p.mReward.ItemRewarded.Poster);
        }
    }
    public void RefreshOverlay()
    {
        // A tile that was never populated has no overlay to refresh.
        if (Poster == null)
        {
            return;
        }

        // When the tile is not under a GachaResultController, the glimmer effect of its first
        // FX_RandomControl child is forced off.
        if (!GetComponentInParent<GachaResultController>() ) 
        {
            // Dumb, but a simple fix to hide the glimmer FX in tile context
            FX_RandomControl fx = GetComponentInChildren<FX_RandomControl>();
            if(fx != null)
            {
                fx.ForceDisableGlimmer = true;
            }
        }
    }

    public void RefreshOverlayAll()
    {
        // Searches the parent's children, so the tile needs a parent; the result includes this
        // tile as well.
        PosterTileScript[] allTiles = transform.parent.GetComponentsInChildren<PosterTileScript>();
        foreach(PosterTileScript poster in allTiles)
        {
            poster.RefreshOverlay();
        }
    }

    public void PrepNewReveal()
    {
        PrepRevealTween.Play();
    }

    public void ShowNewReveal()
    {
        RevealTween.Play();
    }
}
