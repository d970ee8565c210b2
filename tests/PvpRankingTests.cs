/*
 * Opens the PVP leaderboard from the hub and checks its rows and the rank rewards. The second test
 * creates a rival straight through the game server's message handler and gives them a won fight,
 * so they rank above the player. Server wraps each message as op, player and args and serialises
 * it to JSON for the server. It returns the first record of the answer's first message.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using TMPro;
using Xunit;

// The PVP leaderboard and its rank rewards, opened from the hub.
public class PvpRankingTests
{
	[Fact]
	public void TheLeaderboardListsTheTopPlayersAndTheRankRewards()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		GameRun.Tap("LeaderboardButton");
		GameRun.RunUntil(() => GameObject.Find("PlayerTile(Clone)") != null, 300);
		PVPLeaderboardTileScript tile = GameObject.Find("PlayerTile(Clone)").GetComponent<PVPLeaderboardTileScript>();
		Assert.Equal("1", tile.RankText.text);
		Assert.Equal("Tester", tile.PlayerName.text);
		Assert.Equal("0", tile.Score.text);

		// Back leaves the list before the rewards button is tapped.
		GameRun.Tap("BackButton");
		GameRun.Tap("RankRewardsButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPLeaderboardRewardsController, 300);
		GameRun.Run(5);
		// The expected text is built from the reward's own DisplayName, so it matches however that
		// name is formatted.
		Assert.Equal("1: " + new RewardEntry("HardCurrency", 100).DisplayName, GameObject.Find("RewardTile(Clone)").GetComponent<LORNETIATextMeshProUGUI>().text);
	}

	[Fact]
	public void APlayerWithMoreRankPointsIsListedAbove()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		// A rival joins after the player and wins a PVP fight.
		string rival = (string)Server(1, null, new Dictionary<string, object> { { "player_id", "" } })["ID"];
		Server(2040, rival, new Dictionary<string, object> { { "name", "Rival" } });
		Server(2003, rival, null);
		// Reuses the args EndMatch builds, here with a null session, and sends them as the rival.
		Server(8001, rival, Multiplayer.Multiplayer.EndMatch(null, "pvp", "", "", "", true, 0, 0, 0, new[] { "wrestler_striker" }, new int[0], 0, 0, 0, 0, 0, 0,
			new float[0], new string[0], "b1", new Dictionary<string, int>(), null).Args);

		// Called on the hub directly, so the list is fetched after the rival's fight.
		Singleton<PVPHubController>.Instance.OnClickLeaderboard(false);
		GameRun.RunUntil(() => GameObject.Find("PlayerTile(Clone)") != null, 300);
		Transform players = GameObject.Find("Players").transform;
		// The rival with 5 points comes before the player with 0.
		Assert.Equal("Rival 5", Row(players.GetChild(0)));
		Assert.Equal("Tester 0", Row(players.GetChild(1)));
	}

	static string Row(Transform tile)
	{
		PVPLeaderboardTileScript script = tile.GetComponent<PVPLeaderboardTileScript>();
		return script.PlayerName.text + " " + script.Score.text;
	}

	// The first record of the server's answer to a message sent as the given player.
	static Dictionary<string, object> Server(int op, string player, Dictionary<string, object> args)
	{
		Dictionary<string, object> request = new Dictionary<string, object> { { "op", op }, { "player", player }, { "args", args } };
		Dictionary<string, object> answer = (Dictionary<string, object>)MiniJSON.Json.Deserialize(GameServer.GameServer.Handle(MiniJSON.Json.Serialize(request)));
		List<object> data = (List<object>)((Dictionary<string, object>)((List<object>)answer["messages"])[0])["data"];
		// Gives null when the data list is empty, or when its first record is not a dictionary; an
		// answer of another shape makes the casts above throw.
		return data.Count > 0 ? data[0] as Dictionary<string, object> : null;
	}
}
