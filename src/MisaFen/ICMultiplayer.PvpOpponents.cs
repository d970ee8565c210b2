using System.Collections.Generic;

namespace MisaFen
{
	public partial class ICMultiplayer
	{
		/// <summary>
		/// The opponents that the server found, each with its defensive team, for the offensive
		/// screen; their talent is that of the team.
		/// </summary>
		[CommMessageHandler(2005)]
		protected void ProcessOpponents(int message, List<object>.Enumerator dataEnumerator)
		{
			List<WPOpponentData> opponents = new List<WPOpponentData>();
			foreach (object o in TFUtils.LoadList<object>((Dictionary<string, object>)dataEnumerator.Current, "opponents"))
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)o;
				WPOpponentData opponent = new WPOpponentData();
				opponent.ID = TFUtils.LoadString(dict, "player_id", string.Empty);
				opponent.playerName = TFUtils.LoadString(dict, "player_name", string.Empty);
				opponent.elo = TFUtils.LoadInt(dict, "rank_point", 0);
				List<WPOpponentWrestlerData> team = new List<WPOpponentWrestlerData>();
				foreach (object w in TFUtils.LoadList<object>(dict, "wrestlers"))
				{
					WPOpponentWrestlerData wrestler = new WPOpponentWrestlerData();
					wrestler.ID = TFUtils.LoadString((Dictionary<string, object>)w, "ID", string.Empty);
					wrestler.level = TFUtils.LoadInt((Dictionary<string, object>)w, "level", 1);
					wrestler.wrestlerItem = new WrestlerItem(wrestler);
					opponent.talent += wrestler.wrestlerItem.Talent;
					team.Add(wrestler);
				}
				opponent.wrestlerData = team.ToArray();
				opponent.numWrestlers = team.Count;
				opponents.Add(opponent);
			}
			Singleton<PVPHubController>.Instance.RequestedOpponents = opponents;
		}

		/// <summary>
		/// The answer to a revenge request: the attacker, with its defensive team, as the opponent.
		/// </summary>
		[CommMessageHandler(2009)]
		protected void ProcessRevenge(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
			if (response.errorCode >= 0)
			{
				ProcessOpponents(message, dataEnumerator);
				Singleton<PVPHubController>.Instance.RevengeOpponent = Singleton<PVPHubController>.Instance.RequestedOpponents[0];
			}
			else
			{
				LogErrorToConsole(response, message);
			}
		}
	}
}
