/*
 * Fills a multi-reward tile by creating an item tile under the attach point, showing the reward
 * with its number below, and setting the reward name.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;

public class PostMatchMultiRewardTileScript : MonoBehaviour
{
	#region Serializable Variables
	public LORNETIATextMeshProUGUI val_RewardName;
	public GameObject itemAttachPoint;
	public UITweenController ShowTween;
	public UITweenController HideTween;
	#endregion

	public void Populate(RewardEntry reward)
	{
		ItemTileScript itemTile = ItemTileScript.CreateItemTile(itemAttachPoint.transform);
		itemTile.Populate(reward, ItemNumberOrientation.Below);
		val_RewardName.text = reward.DisplayName;
	}
}
