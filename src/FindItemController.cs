/*
 * Builds the find popup from screen info. OpenFindPopup queues the screen with one target.
 * PushRoutine reads that target and any target list, writes one line per item, then scans every
 * league's quests and every grab bag for the wanted items. It creates a link tile for each match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// The "where to find" popup for items the player lacks: each item with how many are held, and
/// below them the places that give them (the quests that drop them, the store's open grab bags
/// whose pools hold them), each tile with its go button.
/// </summary>
public class FindItemController : PopupContentScreen
{
	public const string prefabName = "frontEnd_find_item";
	const string infoTarget = "target_currency";
	const string infoTargetList = "target_currencyList";

	public LORNETIATextMeshProUGUI ItemsText;
	public Transform LinkGroup;
	public GameObject LinkTilePrefab;

	public List<RewardEntry> Targets { get; private set; }
	public List<FindDialogueLinkData> Links { get; private set; }

	/// <summary>
	/// showOwned false leaves out how many the player holds.
	/// </summary>
	public static void OpenFindPopup(string currencyId, bool showOwned = true, int amount = 1)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoTarget, new RewardEntry(currencyId, amount));
		info.Add("showOwned", showOwned);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	public override void Setup()
	{
		LinkTilePrefab = LORNETIAPrefabManager.Instance.FixPrefab(LinkTilePrefab) as GameObject;
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		// A list stored under infoTargetList is used when present, otherwise a new one; the single
		// target is appended after it, so both keys can be combined.
		Targets = info.TryGet<List<RewardEntry>>(infoTargetList) ?? new List<RewardEntry>();
		RewardEntry target = info.TryGet<RewardEntry>(infoTarget);
		if (target != null)
		{
			Targets.Add(target);
		}
		// showOwned is true when the key is absent; when the key is present, its stored value
		// decides.
		bool showOwned = !info.KeyExists("showOwned") || info.TryGet<bool>("showOwned");
		SetTitle("!!FIND_ITEM");

		List<string> lines = new List<string>();
		foreach (RewardEntry entry in Targets)
		{
			// Example: a target of 3 of an item the player holds 1 of reads "Name x3  (<!!OWN
			// text>: 1)".
			string line = entry.GetItemName() + " x" + entry.Amount;
			if (showOwned)
			{
				line += "  (" + LORNETIALocalization.Get("!!OWN") + ": " + Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(entry.GetItemID()) + ")";
			}
			lines.Add(line);
		}
		ItemsText.text = string.Join("\n", lines.ToArray());

		Links = new List<FindDialogueLinkData>();
		foreach (LeagueData league in LeagueDataManager.Instance.GetDatabase())
		{
			for (int difficulty = 0; difficulty < LeagueData.DIFFICULTY_COUNT; difficulty++)
			{
				foreach (QuestData quest in league.QuestsWithDifficulty[difficulty])
				{
					// Only a quest's guaranteed drop is compared, by item ID. A matching quest
					// gets one link for each difficulty list it appears in.
					if (quest.GuaranteedDrop != null && Targets.Exists(t => t.GetItemID() == quest.GuaranteedDrop.GetItemID()))
					{
						Links.Add(new FindDialoguePVELinkData(quest, difficulty, quest.GuaranteedDrop.GetItemID()));
					}
				}
			}
		}
		foreach (GrabBagData bag in GrabBagDataManager.Instance.GetDatabase())
		{
			// A bag is linked when it is shown in the store, IsActive, and one of its pools has an
			// entry whose ItemID, cut at the first ':', equals a target's ID; "A:5" matches target
			// "A". A pool ID with no weight list counts as empty.
			if (bag.ShowInStore && bag.IsActive() && bag.BagPoolIDs.Exists(pool => (GrabBagPoolDataManager.Instance.GetPoolDataListByWeightID(pool) ?? new List<GrabBagPoolWeight>()).Exists(w => Targets.Exists(t => t.GetItemID() == w.data.ItemID.Split(':')[0]))))
			{
				Links.Add(new FindDialogueGrabBagLinkData(bag));
			}
		}

		// Old tiles are removed first, so pushing the screen again does not stack links.
		LinkGroup.DestroyAllChildren();
		foreach (FindDialogueLinkData link in Links)
		{
			LinkGroup.InstantiateAsChild(LinkTilePrefab).GetComponent<FindDialogueLinkTileScript>().Populate(link);
		}
		return base.PushRoutine(info);
	}
}
