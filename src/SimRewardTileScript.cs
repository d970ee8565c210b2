using UnityEngine;

/// <summary>
/// A reward tile of the loot info and sim results: the node its item tile is put under, the
/// highlight shown when it is the item the player looks for, and the tween that reveals it.
/// </summary>
public class SimRewardTileScript : MonoBehaviour
{
	public GameObject rewardAttachNode;
	public GameObject findItemHighlight;
	public UITweenController revealTween;
}
