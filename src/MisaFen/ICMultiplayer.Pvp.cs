/*
 * Handlers bound to message numbers through CommMessageHandler. Each one reads the enumerator's
 * current element as a dictionary and stores what it parses. The matched tournament entry and the
 * player's tournament data are kept on this class; the battle log goes to the PVP hub. Join
 * replies reuse the PVP data parser.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The server's PVP answers: the running tournament, the player's place in it and the battle log.
	/// </summary>
	public partial class ICMultiplayer
	{
		/// <summary>
		/// The tournament that the server names, as the schedule describes it.
		/// </summary>
		[CommMessageHandler(2001)]
		protected void ProcessTournaments(int message, List<object>.Enumerator dataEnumerator)
		{
			// Every schedule is searched and a later match overwrites an earlier one, so the last
			// schedule holding the ID wins; with no match the entry stays null.
			string tournamentId = TFUtils.LoadString((Dictionary<string, object>)dataEnumerator.Current, "tournament_id", string.Empty);
			lastActiveTournamentEntry = null;
			foreach (PVPScheduleData schedule in PVPScheduleDataManager.Instance.GetDatabase())
			{
				PVPTournamentEntry entry = schedule.Tournaments.Find(t => t.TournamentID == tournamentId);
				if (entry != null)
				{
					lastActiveTournamentEntry = entry;
				}
			}
		}

		[CommMessageHandler(2003)]
		protected void ProcessJoinTournament(int message, List<object>.Enumerator dataEnumerator)
		{
			// Its own message number is passed on, so the error check reads the join reply's
			// response.
			ProcessPVPData(message, dataEnumerator);
		}

		[CommMessageHandler(2050)]
		protected void ProcessPVPData(int message, List<object>.Enumerator dataEnumerator)
		{
			Dictionary<string, object> dict = dataEnumerator.Current as Dictionary<string, object>;
			// A negative errorCode, or a payload that is not a dictionary, leaves
			// lastTournamentPlayerData at its previous value.
			if (GetMessageResponse(message).errorCode < 0 || dict == null)
			{
				return;
			}
			WPTournamentPlayerData data = new WPTournamentPlayerData();
			data.playerName = TFUtils.LoadString(dict, "player_name", string.Empty);
			data.leagueID = TFUtils.LoadString(dict, "league_id", string.Empty);
			data.battles = TFUtils.LoadInt(dict, "battles", 0);
			data.attackWins = TFUtils.LoadInt(dict, "attack_wins", 0);
			data.rankpoint = TFUtils.LoadInt(dict, "rank_point", 0);
			data.usedFreePlays = TFUtils.LoadInt(dict, "used_free_plays", 0);
			data.pvpCooldownTime = TFUtils.LoadInt(dict, "pvp_cooldown_time", 0);
			// A new object replaces the old one, so anyone still holding the old instance keeps
			// the old values.
			lastTournamentPlayerData = data;
		}

		/// <summary>
		/// The player's past PVP fights, newest first, for the battle log screen.
		/// </summary>
		[CommMessageHandler(2080)]
		protected void ProcessBattleLog(int message, List<object>.Enumerator dataEnumerator)
		{
			WPBattleLog log = new WPBattleLog();
			foreach (object o in TFUtils.LoadList<object>((Dictionary<string, object>)dataEnumerator.Current, "entries"))
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)o;
				WPBattleLogEntry entry = new WPBattleLogEntry();
				entry.opponent = new WPOpponentData();
				entry.opponent.playerName = TFUtils.LoadString(dict, "opponent_name", string.Empty);
				// A missing league id falls back to "Unranked"; that ID is looked up in the PVP
				// leaderboard data, and its LeagueName is localized.
				entry.opponent.currentLeagueName = LORNETIALocalization.Get(PVPLeaderboardDataManager.Instance.GetData(TFUtils.LoadString(dict, "opponent_league_id", "Unranked")).LeagueName);
				entry.win = TFUtils.LoadBool(dict, "win", false);
				entry.defender = TFUtils.LoadBool(dict, "defender", false);
				entry.revengeId = TFUtils.LoadString(dict, "revenge_id", string.Empty);
				entry.rankpointdelta = TFUtils.LoadInt(dict, "rank_point_delta", 0);
				// Read as seconds since the Unix epoch and turned into a UTC DateTime; a missing
				// value gives the epoch itself.
				entry.battleTime = DateTimeOffset.FromUnixTimeSeconds(TFUtils.LoadInt(dict, "battle_time", 0)).UtcDateTime;
				// Each wrestler entry is stored in its string form.
				entry.wrestlers = TFUtils.LoadList<object>(dict, "wrestlers").ConvertAll(w => Convert.ToString(w)).ToArray();
				entry.opponentrankpoint = TFUtils.LoadInt(dict, "opponent_rank_point", 0);
				// elosnapshot takes the entry's own rank_point field, separate from
				// rank_point_delta.
				entry.elosnapshot = TFUtils.LoadInt(dict, "rank_point", 0);
				// An opponent wrestler with no level defaults to level 1.
				entry.opponent.wrestlerData = TFUtils.LoadList<object>(dict, "opponent_wrestlers").ConvertAll(w => new WPOpponentWrestlerData
				{
					ID = TFUtils.LoadString((Dictionary<string, object>)w, "ID", string.Empty),
					level = TFUtils.LoadInt((Dictionary<string, object>)w, "level", 1)
				}).ToArray();
				log.AddEntry(entry);
			}
			// Each reply replaces the whole log on the hub singleton.
			Singleton<PVPHubController>.Instance.BattleLog = log;
		}
	}
}
