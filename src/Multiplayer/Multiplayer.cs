using System.Collections.Generic;
using MisaFen;

namespace Multiplayer
{
	/// <summary>
	/// Builds the operations the client sends to the game server. Each one is sent by
	/// TFServerOp.Execute, and the answer comes back with the same message id.
	/// </summary>
	public static class Multiplayer
	{
		/// <summary>
		/// keysAndValues alternates argument names and values.
		/// </summary>
		private static TFServerOp Op(int messageId, MessageCallback callback, params object[] keysAndValues)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			{
				args[(string)keysAndValues[i]] = keysAndValues[i + 1];
			}
			return new TFServerOp(messageId, args, callback);
		}

		/// <summary>
		/// An empty playerId asks the server for a new player.
		/// </summary>
		public static TFServerOp Login(string playerId, MessageCallback callback)
		{
			return Op(ICMessageType.Login, callback, "player_id", playerId);
		}

		public static TFServerOp SavePlayerData(Dictionary<string, object> playerData, MessageCallback callback)
		{
			return Op(ICMessageType.SavePlayerData, callback, "player_data", playerData);
		}

		public static TFServerOp CheckAndSetUniquePlayerName(Session session, string name, int maxLength, MessageCallback callback)
		{
			return Op(ICMessageType.CheckAndSetUniquePlayerName, callback, "name", name, "max_length", maxLength);
		}

		public static TFServerOp GetWrestlers(Session session, MessageCallback callback)
		{
			return Op(7004, callback);
		}

		public static TFServerOp GetInventory(MessageCallback callback)
		{
			return Op(9001, callback);
		}

		public const int CONVERT_CURRENCY = 9010;

		public static TFServerOp ConvertCurrency(Session session, string storeId, int amount, MessageCallback callback)
		{
			return Op(CONVERT_CURRENCY, callback, "store_id", storeId, "amount", amount);
		}

		public static TFServerOp ResetUserFromTutorial(Session session, MessageCallback callback)
		{
			return Op(3082, callback);
		}

		public static TFServerOp LevelUpWrestler(Session session, string wrestlerId, Dictionary<string, int> xpKeyToCount, MessageCallback callback)
		{
			return Op(7000, callback, "wrestler_id", wrestlerId, "xp", xpKeyToCount);
		}

		/// <summary>
		/// Activates the wrestler (a row at its group's base rarity) with its group's shards.
		/// </summary>
		public static TFServerOp ActivateWrestler(Session session, string wrestlerId, MessageCallback callback)
		{
			return Op(7013, callback, "wrestler_id", wrestlerId);
		}

		/// <summary>
		/// Recruits the wrestler of the poster, using up one poster.
		/// </summary>
		public static TFServerOp RecruitWrestler(Session session, string posterId, MessageCallback callback)
		{
			return Op(7007, callback, "poster_id", posterId);
		}

		public const int PROMOTE_WRESTLER = 7014;

		/// <summary>
		/// Promotes the owned wrestler to its group's next rarity with the group's shards; the
		/// answer removes the wrestler and adds its promoted row.
		/// </summary>
		public static TFServerOp PromoteWrestler(Session session, string wrestlerId, MessageCallback callback)
		{
			return Op(PROMOTE_WRESTLER, callback, "wrestler_id", wrestlerId);
		}

		/// <summary>
		/// Raises the wrestler's move or passive one level for its upgrade cost.
		/// </summary>
		public static TFServerOp UpgradeMove(Session session, string wrestlerId, string moveId, MessageCallback callback)
		{
			return Op(7009, callback, "wrestler_id", wrestlerId, "move_id", moveId);
		}

		/// <summary>
		/// The wrestler wears the look (a skin visual of its group) that it holds.
		/// </summary>
		public static TFServerOp WearSkin(Session session, string wrestlerId, string skinVisualId, MessageCallback callback)
		{
			return Op(7020, callback, "wrestler_id", wrestlerId, "skin_visual", skinVisualId);
		}

		public static TFServerOp HealWrestler(Session session, string wrestlerId, MessageCallback callback)
		{
			return Op(7006, callback, "wrestler_id", wrestlerId, "max", false);
		}

		public static TFServerOp HealWrestlerMax(Session session, string wrestlerId, MessageCallback callback)
		{
			return Op(ClientToGameServerOp.HealWrestlerMax, callback, "wrestler_id", wrestlerId, "max", true);
		}

		public static TFServerOp HealWrestlerListMax(Session session, string[] wrestlerIds, MessageCallback callback)
		{
			return Op(ClientToGameServerOp.HealWrestlerListMax, callback, "wrestler_ids", wrestlerIds);
		}

		public static TFServerOp SendHealRequest(Session session, string uniqueId, string wrestlerId, uint submitTime, uint recoveryTime, MessageCallback callback)
		{
			return Op(4003, callback, "unique_id", uniqueId, "wrestler_id", wrestlerId, "submit_time", submitTime, "recovery_time", recoveryTime);
		}

		/// <summary>
		/// Asks the alliance for help healing the wrestler, and sends the request at once.
		/// </summary>
		public static TFServerOp SendHealRequest(WrestlerItem wrestler, MessageCallback callback)
		{
			TFServerOp op = SendHealRequest(SessionManager.Instance.theSession, wrestler.UniqueId, wrestler.Form.ID,
				TFUtils.ServerTimeUtc.UnixTimestamp(), wrestler.GetTimeOfRecovery(), callback);
			ICMultiplayer.Instance.BlockTillMessage(4003, null, op);
			op.Execute();
			return op;
		}

		public static TFServerOp UseConsumable(Session session, string consumableId, MessageCallback callback)
		{
			return Op(3200, callback, "consumable_id", consumableId);
		}

		public static TFServerOp EndMatch(Session session, string eventName, string bookId, string leagueId, string questId, bool win, int lootDropReq,
			int fourMatchCount, int fiveMatchCount, string[] wrestlerIds, int[] hpLost, int starCount, int solosUsed, int duosUsed,
			int teamTalentBefore, int teamTalentAfter, int questDifficulty, float[] opponentHPs, string[] opponentIds, string battleId,
			Dictionary<string, int> wrestlerDamage, MessageCallback callback)
		{
			return Op(8001, callback, "event", eventName, "book_id", bookId, "league_id", leagueId, "quest_id", questId, "win", win,
				"loot_drop_req", lootDropReq, "four_matches", fourMatchCount, "five_matches", fiveMatchCount, "wrestler_ids", wrestlerIds,
				"hp_lost", hpLost, "stars", starCount, "solos", solosUsed, "duos", duosUsed, "talent_before", teamTalentBefore,
				"talent_after", teamTalentAfter, "difficulty", questDifficulty, "opponent_hps", opponentHPs, "opponent_ids", opponentIds,
				"battle_id", battleId, "damage", wrestlerDamage, "opponent_id", PVPOpponentID(eventName));
		}

		/// <summary>
		/// The id of the player (or bot) that a PVP match was fought against, so the server can score
		/// it and log it for both sides.
		/// </summary>
		static string PVPOpponentID(string eventName)
		{
			WPOpponentData opponent = eventName == "pvp" && Singleton<PlayerInfoScript>.HasInstance ? Singleton<PlayerInfoScript>.Instance.StateData.PVPOpponent : null;
			return opponent == null ? string.Empty : opponent.ID;
		}

		public static TFServerOp Resurrect(Session session, string wrestlerId, int rescueCount, string battleId, string questId, MessageCallback callback)
		{
			return Op(ICMessageType.ResurrectForBattle, callback, "wrestler_id", wrestlerId, "count", rescueCount, "battle_id", battleId, "quest_id", questId);
		}

		public static TFServerOp SimulateMatch(Session session, string bookId, string leagueId, string questId, int difficulty, int count, int talent, MessageCallback callback)
		{
			return Op(8003, callback, "book_id", bookId, "league_id", leagueId, "quest_id", questId, "difficulty", difficulty, "count", count, "talent", talent);
		}

		public static TFServerOp SimulateFightCard(Session session, string fightCardId, string[] wrestlerIds, int count, Dictionary<string, int> talentByLevel, MessageCallback callback)
		{
			return Op(8004, callback, "fight_card_id", fightCardId, "wrestler_ids", wrestlerIds, "count", count, "talent", talentByLevel);
		}

		public static TFServerOp OpenLockedLootBox(Session session, int lootIndex, int totalTalent, MessageCallback callback)
		{
			return Op(8005, callback, "loot_index", lootIndex, "talent", totalTalent);
		}

		public static TFServerOp GetPVEProgress(Session session, MessageCallback callback)
		{
			return Op(3150, callback);
		}

		public static TFServerOp JoinFightCard(Session session, string fightCardId, string[] wrestlerIds, MessageCallback callback)
		{
			return Op(3155, callback, "fight_card_id", fightCardId, "wrestler_ids", wrestlerIds);
		}

		public static TFServerOp RefreshPVELimitByHC(Session session, string bookId, int difficulty, string leagueId, string questId, MessageCallback callback)
		{
			return Op(3157, callback, "book_id", bookId, "difficulty", difficulty, "league_id", leagueId, "quest_id", questId);
		}

		public static TFServerOp GetRulesBasedEventsProgress(Session session, MessageCallback callback)
		{
			return Op((int)EMessageCode.RULES_BASED_EVENT_PROGRESS, callback);
		}

		public static TFServerOp GetRulesBasedEventProgress(Session session, string eventId, MessageCallback callback)
		{
			return Op((int)EMessageCode.RULES_BASED_EVENT_PROGRESS, callback, "event_id", eventId);
		}

		public static TFServerOp ClaimRulesBasedEventMilestoneReward(Session session, string eventId, MessageCallback callback)
		{
			return Op((int)EMessageCode.RULES_BASED_EVENT_CLAIM_MILESTONE_REWARD, callback, "event_id", eventId);
		}

		/// <summary>
		/// The event's leaderboard, most points first: {"eventID", "lb": [{"user_id", "name", "score"}]}.
		/// </summary>
		public static TFServerOp GetRulesBasedEventLeaderboard(Session session, string eventId, MessageCallback callback)
		{
			return Op(3404, callback, "event_id", eventId);
		}

		public static TFServerOp GetTournaments(Session session, MessageCallback callback)
		{
			return Op(2001, callback);
		}

		public static TFServerOp JoinTournament(Session session, MessageCallback callback)
		{
			return Op(2003, callback);
		}

		public static TFServerOp SetPVPData(Session session, string playerName, object wrestlers, int talent, MessageCallback callback)
		{
			return Op(2040, callback, "name", playerName, "wrestlers", wrestlers, "talent", talent);
		}

		/// <summary>
		/// Other players' defensive teams to fight, and bots where too few are found.
		/// </summary>
		public static TFServerOp FindOpponents(Session session, MessageCallback callback)
		{
			return Op(2005, callback);
		}

		public static TFServerOp GetPVPData(Session session, MessageCallback callback)
		{
			return Op(2050, callback);
		}

		/// <summary>
		/// Sends GetPVPData at once, holding input until its answer arrives.
		/// </summary>
		public static void ExecuteBlockingGetPVPData(Session session, MessageCallback callback)
		{
			TFServerOp op = GetPVPData(session, callback);
			ICMultiplayer.Instance.BlockTillMessage(2050, null, op);
			op.Execute();
		}

		public static TFServerOp GetNotifications(Session session, ulong notifyTimestamp, ulong broadcastTimestamp, MessageCallback callback)
		{
			return Op(2060, callback, "notify_ts", notifyTimestamp, "broadcast_ts", broadcastTimestamp);
		}

		public static TFServerOp AcknowledgeNotifications(Session session, List<string> notifyIds, MessageCallback callback)
		{
			return Op(2061, callback, "notify_ids", new List<string>(notifyIds));
		}

		public static TFServerOp GetBattleLog(Session session, MessageCallback callback)
		{
			return Op(2080, callback);
		}

		/// <summary>
		/// The running tournament's top players, best first: {"players": [{"rank", "player_name", "rank_point"}]}.
		/// </summary>
		public static TFServerOp GetPVPLeaderboard(Session session, MessageCallback callback)
		{
			return Op(2070, callback);
		}

		public static TFServerOp RequestRevenge(Session session, string revengeId, MessageCallback callback)
		{
			return Op(2009, callback, "revenge_id", revengeId);
		}

		public static TFServerOp PostChat(Session session, ChatChannel channel, string message, MessageCallback callback)
		{
			return Op(5000, callback, "channel", channel.ToString(), "message", message);
		}

		public static TFServerOp SetAllianceHeadline(Session session, string allianceId, string headline, MessageCallback callback)
		{
			return Op(TFServerOps.eMessages.SYNDICATE_OP_SET_HEADLINE_RESPONSE, callback, "alliance_id", allianceId, "headline", headline);
		}

		/// <summary>
		/// The player's faction ("alliance") and its "members"; ICMultiplayer stores them.
		/// </summary>
		public static TFServerOp GetAllianceData(Session session, MessageCallback callback)
		{
			return Op(ICMultiplayer.ALLIANCE_DATA, callback);
		}

		public static TFServerOp SyndicatePurchaseLogo(Session session, string logoId, MessageCallback callback)
		{
			return Op(TFServerOps.eMessages.SYNDICATE_OP_PURCHASE_LOGO_RESPONSE, callback, "logo_id", logoId);
		}

		/// <summary>
		/// Sets the faction's logo (a logo's Filename); answers the faction as GetAllianceData does.
		/// </summary>
		public static TFServerOp SetAllianceLogo(Session session, string allianceId, string logo, MessageCallback callback)
		{
			return Op(TFServerOps.eMessages.SYNDICATE_OP_SET_LOGO_RESPONSE, callback, "alliance_id", allianceId, "logo", logo);
		}

		/// <summary>
		/// Joins the running feud's brawl with a lineup and a feud token; the server answers the
		/// feud's state as a unified update.
		/// </summary>
		public static TFServerOp JoinFactionFeud(Session session, string tokenId, List<string> wrestlerIds, MessageCallback callback)
		{
			return Op(11001, callback, "token_id", tokenId, "wrestler_ids", wrestlerIds);
		}

		public static TFServerOp OpenGacha(Session session, string eventId, bool useToken, int amount, int amountGuaranteed, MessageCallback callback)
		{
			return Op(6000, callback, "event_id", eventId, "use_token", useToken, "amount", amount, "guaranteed", amountGuaranteed);
		}

		public static TFServerOp GetGachaDetails(Session session, MessageCallback callback)
		{
			return Op(6005, callback);
		}

		public static TFServerOp GrabBagOpen(Session session, string bagId, bool useToken, int count, bool isBuy, MessageCallback callback)
		{
			return Op(6500, callback, "bag_id", bagId, "use_token", useToken, "count", count, "buy", isBuy);
		}

		public static TFServerOp GrabBagPurchasable(Session session, bool tokenBags, bool isStore, MessageCallback callback)
		{
			return Op(6505, callback, "token", tokenBags, "store", isStore);
		}

		/// <summary>
		/// Makes one of the currency from its recipe's ingredients.
		/// </summary>
		public static TFServerOp CraftItem(Session session, string currencyId, MessageCallback callback)
		{
			return Op(12002, callback, "currency_id", currencyId);
		}

		public static TFServerOp JaegerGearEquip(Session session, string jaegerId, int slotIndex, MessageCallback callback)
		{
			return Op(12000, callback, "jaeger_id", jaegerId, "slot", slotIndex);
		}

		public static TFServerOp JaegerGearLevelUpgrade(Session session, string jaegerId, MessageCallback callback)
		{
			return Op(12001, callback, "jaeger_id", jaegerId);
		}

		// The player's weapons, answered as 12100.
		public static TFServerOp GetWeapons(MessageCallback callback)
		{
			return Op(12100, callback);
		}

		public static TFServerOp WeaponEquip(Session session, string wrestlerId, string weaponId, MessageCallback callback)
		{
			return Op(12101, callback, "wrestler_id", wrestlerId, "weapon_id", weaponId);
		}

		public static TFServerOp WeaponDrop(Session session, string weaponId, MessageCallback callback)
		{
			return Op(12102, callback, "weapon_id", weaponId);
		}

		public static TFServerOp WeaponUpgrade(Session session, string weaponId, string[] consumedWeaponIds, MessageCallback callback)
		{
			return Op(12103, callback, "weapon_id", weaponId, "consumed", consumedWeaponIds);
		}

		public static TFServerOp WeaponIncreaseLimit(Session session, MessageCallback callback)
		{
			return Op(12104, callback);
		}
	}
}
