/*
 * PushRoutine clears old tiles, builds a leaderboard request for the current session, registers a
 * block until message 2070 arrives, and sends the request. OnGetLeaderboard later creates one tile
 * per player entry, in the server's order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// The PVP leaderboard screen: the running tournament's top players as the server ranks them, a
/// tile each with the rank, the name and the rank points.
/// </summary>
public class PVPLeaderboardController : UIScreen
{
	public GameObject TilePrefab;
	public GameObject TileGrid;

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		TileGrid.transform.DestroyAllChildren();
		var toMessage_lb = Multiplayer.Multiplayer.GetPVPLeaderboard(SessionManager.Instance.theSession, OnGetLeaderboard);
		ICMultiplayer.Instance.BlockTillMessage(2070, null, toMessage_lb);
		toMessage_lb.Execute();
		// The screen is pushed without waiting for the reply; tiles appear later, in
		// OnGetLeaderboard.
		return base.PushRoutine(info);
	}

	void OnGetLeaderboard(bool success, Dictionary<string, object> dict)
	{
		if (!success)
		{
			// On failure the same localized text serves as title and body, and no tiles are made.
			SimplePopupController.Instance.ShowMessage(LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"), LORNETIALocalization.Get("!!ERR_FAILED_GET_PVPDATA"));
			LORNETIADebug.LogCriticalError("Get PVP Leaderboard Fail");
			return;
		}

		foreach (object o in TFUtils.LoadList<object>(dict, "players"))
		{
			Dictionary<string, object> player = (Dictionary<string, object>)o;
			PVPLeaderboardTileScript tile = TileGrid.InstantiateAsChild(TilePrefab).GetComponent<PVPLeaderboardTileScript>();
			// Each tile is switched on, so it shows even if the prefab is inactive; a missing rank
			// or rank_point gives 0.
			tile.gameObject.SetActive(true);
			tile.Populate(TFUtils.LoadInt(player, "rank", 0), TFUtils.LoadString(player, "player_name", string.Empty), TFUtils.LoadInt(player, "rank_point", 0));
		}
	}

	public void OnClickBack()
	{
		CloseScreen();
	}
}
