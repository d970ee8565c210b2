using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The fight cards of the blueprint, one FightCard each, made the first time they are asked for.
/// A card is current while its league is open.
/// </summary>
public class FightCardManager : Singleton<FightCardManager>
{
	private Dictionary<string, FightCard> cards = new Dictionary<string, FightCard>();

	private FightCard GetCard(FightCardData data)
	{
		FightCard card;
		if (!cards.TryGetValue(data.ID, out card))
		{
			card = new FightCard(data);
			card.Init();
			card.RefreshJoinState();
			card.RefreshWrestlerList();
			cards.Add(data.ID, card);
		}
		return card;
	}

	/// <summary>
	/// The cards whose league is open, by league priority; with joinedOnly, those the player joined.
	/// </summary>
	public List<FightCard> GetCurrentFightCards(bool joinedOnly)
	{
		List<FightCard> list = new List<FightCard>();
		foreach (FightCardData data in FightCardDataManager.Instance.GetDatabase())
		{
			FightCard card = GetCard(data);
			if (card.League == null || !card.League.Active)
				continue;
			if (joinedOnly && !card.IsJoined)
				continue;
			list.Add(card);
		}
		list.Sort((a, b) => b.League.Priority.CompareTo(a.League.Priority));
		return list;
	}

	/// <summary>
	/// The card that plays the league, or null when none does.
	/// </summary>
	public FightCard GetFightCardOfLeagueID(string leagueId)
	{
		foreach (FightCardData data in FightCardDataManager.Instance.GetDatabase())
		{
			if (data.LeagueID == leagueId)
				return GetCard(data);
		}
		return null;
	}

	/// <summary>
	/// The loot table of the card that plays the quest's league, with that card.
	/// </summary>
	public FightCardLootData GetFightCardLootData(QuestData quest, out FightCard card)
	{
		card = quest == null || quest.League == null ? null : GetFightCardOfLeagueID(quest.League.ID);
		return card == null ? null : FightCardLootDataManager.Instance.GetData(card.Data.LootTableID, true);
	}

	public void RecordPlayerVictory(string leagueId, string questId, List<WrestlerItem> opponents)
	{
		FightCard card = GetFightCardOfLeagueID(leagueId);
		if (card != null)
			card.RecordVictory(questId);
	}

	/// <summary>
	/// Called when the player's superstars change, so the lineups hold the new items.
	/// </summary>
	public void RefreshWrestlerListInFightCards()
	{
		foreach (FightCard card in cards.Values)
			card.RefreshWrestlerList();
	}

	/// <summary>
	/// Marks a card as waiting for the server to confirm a join.
	/// </summary>
	public void FlagFightCardForJoinPending(FightCard card)
	{
		if (card != null)
			card.JoinPending = true;
	}
}
