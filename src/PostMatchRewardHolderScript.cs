/*
 * Holds one post-match reward. Populate fills the header, the optional guaranteed-reward labels
 * and an item tile, and can hide these parts. RevealReward later plays either the reveal tween or
 * the instant-show tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PostMatchRewardHolderScript : MonoBehaviour
{
	[SerializeField] public GameObject rewardAttachPoint;
	[SerializeField] public GameObject guaranteedHighlight;
	[SerializeField] public GameObject guaranteedHolder;
	[SerializeField] public GameObject headerHolder;
	[SerializeField] public LORNETIATextMeshProUGUI val_RewardHeader;
	[SerializeField] public LORNETIATextMeshProUGUI val_GuaranteedItemName;
	[SerializeField] public UITweenController RevealTween;
	[SerializeField] public UITweenController InstantShowTween;


    private void Start()
    {
		
    }

    /// <summary>
    /// A guaranteed reward shows the localized one-time header, with its name moved to the
    /// guaranteed label and the highlight on. Other rewards put their name in the header. The
    /// holder is activated only once an item tile is built.
    /// </summary>
    public void Populate(RewardEntry _re, bool startHidden = true, bool isGuaranteedReward = false)
	{
		// Populate!
		if(_re.ItemRewarded != null)
		{
			if(val_RewardHeader != null)
			{
				val_RewardHeader.text = (isGuaranteedReward == false) ? _re.DisplayName : LORNETIALocalization.Get("!!ONE_TIME_REWARD");
			}
			if(val_GuaranteedItemName != null)
			{
				val_GuaranteedItemName.gameObject.SetActive(isGuaranteedReward);
			}
			if(isGuaranteedReward == true && val_GuaranteedItemName != null)
			{
				val_GuaranteedItemName.text = _re.DisplayName;
			}
			if(guaranteedHighlight != null)
			{
				guaranteedHighlight.SetActive(isGuaranteedReward);
			}

			GameObject prefab = UIPrefabs.GetPrefab("all_item_tile");
            if (prefab != null)
            {
                GameObject go = rewardAttachPoint.InstantiateAsChild(prefab);
                if (go != null)
                {
					ItemTileScript ts = go.GetComponent<ItemTileScript>();
					if(ts != null)
                    {
						ts.Populate(_re.ItemRewarded, ItemNumberOrientation.Below, _re.Amount);
						gameObject.SetActive(true);
					}
				}
            }
		}

		// Hide...
		if(startHidden == true)
		{
	 		rewardAttachPoint.SetActive(false);
			if(headerHolder != null)
			{
	  			headerHolder.gameObject.SetActive(false);
			}
			if(guaranteedHolder != null)
			{
	  			guaranteedHolder.SetActive(false);
			}
		}
	}

	public void RevealReward(bool instant = false)
	{
		if(instant == true)
		{
			InstantShowTween.Play();
		}
		else
		{
			RevealTween.Play();
		}
	}
}
