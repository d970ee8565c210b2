/*
 * Shows one reward in the post-match scroller, optionally on a loot crate background. Both
 * Populate overloads set the crate sprite and the reward-type text. They then create an item tile
 * under the plain spawn point for None and under the loot spawn point otherwise. One overload
 * takes a sprite with numeric text and can style the tile as XP; the other takes a RewardEntry.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostMatchRewardScrollerTile : MonoBehaviour
{
	public enum LootCrateType
	{
		None = 0,
		White = 1,
		Silver = 2,
		Gold = 3
	}

    #region Serializable Variables
    public Image LootCrateBG;
	public LORNETIATextMeshProUGUI val_RewardType;
	public GameObject RewardSpawnPoint;
	public GameObject LootRewardSpawnPoint;

	public Sprite LootCrateWhiteClosed;
	public Sprite LootCrateWhiteOpen;
	public Sprite LootCrateSilverClosed;
	public Sprite LootCrateSilverOpen;
	public Sprite LootCrateGoldClosed;
	public Sprite LootCrateGoldOpen;

    public Color colorXP;
    public Material materialXP;
    public Color colorXPtext;
    #endregion

    public void Populate(LootCrateType lootCrateType, string rewardType, Sprite sprite, string text, bool spaceyLayout = false, bool showShadow = false, Action<GameObject> onClick=null, bool isXP=false)
    {
        // This overload always shows the crate in its open state.
        SetLootCrateBGByType(lootCrateType, true);

        val_RewardType.text = rewardType;

        var spawnPoint = lootCrateType == LootCrateType.None ? RewardSpawnPoint.transform : LootRewardSpawnPoint.transform;

        // TryParse sets count to 0 when the text is not an integer, so "25" gives 25 and "abc"
        // gives 0.
        Int32.TryParse(text, out int count);
        ItemTileScript tile = ItemTileScript.CreateItemTile(spawnPoint.transform);
        var overrideLayout = isXP ? ItemNumberOrientation.OnRight : ItemNumberOrientation.Below;
        // XP tiles get a custom color, material and text color, the number on the right, and a "+"
        // prefix, so a count of 25 reads "+25".
        if (isXP)
        {
            tile.OverrideImageColorAndMaterial(colorXP, materialXP);
            tile.OverrideTextColor(colorXPtext);
            tile.OverrideCountPrefixAndSuffix("+", string.Empty);
        }
        tile.Populate("reward", sprite, count, overrideLayout, onClick);
     }

    public void Populate(LootCrateType lootCrateType, string rewardType, RewardEntry reward = null, bool spaceyLayout = false, bool showShadow = false)
	{
        // Without a reward the crate is shown closed and no item tile is created.
        SetLootCrateBGByType(lootCrateType, reward != null);

        val_RewardType.text = rewardType;

		if (reward != null)
		{
            var spawnPoint = lootCrateType == LootCrateType.None ? RewardSpawnPoint.transform : LootRewardSpawnPoint.transform;

            ItemTileScript tile = ItemTileScript.CreateItemTile(spawnPoint.transform);
            tile.Populate(reward, ItemNumberOrientation.Overlapping);
        }
    }

    /// <summary>
    /// The background is activated first and turned off only for None, which also clears the
    /// sprite. A value outside the four cases leaves the sprite as it was.
    /// </summary>
    private void SetLootCrateBGByType(LootCrateType type, bool isOpen)
    {
        LootCrateBG.gameObject.SetActive(true);
        switch (type)
        {
            case LootCrateType.None:
                LootCrateBG.sprite = null;
                LootCrateBG.gameObject.SetActive(false);
                break;
            case LootCrateType.White:
                LootCrateBG.sprite = isOpen ? LootCrateWhiteOpen : LootCrateWhiteClosed;
                break;
            case LootCrateType.Silver:
                LootCrateBG.sprite = isOpen ? LootCrateSilverOpen : LootCrateSilverClosed;
                break;
            case LootCrateType.Gold:
                LootCrateBG.sprite = isOpen ? LootCrateGoldOpen : LootCrateGoldClosed;
                break;
        }
    }
}
