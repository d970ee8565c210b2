using System;
using System.Collections;
using UnityEngine;
using MisaFen;

/// <summary>
/// Jumps to a place of the front end: a link that came from outside (CachedTargetURI, a
/// "dat://dat.action.&lt;target&gt;/..." address as Redirect reads it) or a target the game sets
/// (after a battle). StartDeepLinkJump goes there; JumpActive is true until the jump is done.
/// </summary>
public class DeepLinkManager : Singleton<DeepLinkManager>
{
	// A link that came in and has not been followed yet; null when none.
	public static Uri CachedTargetURI;

	Redirect mPendingRedirect;

	public bool JumpActive { get; private set; }

	public void JumpToPvPTournament()
	{
		mPendingRedirect = new RedirectToPVP();
	}

	/// <summary>
	/// The next jump opens the league's channel select.
	/// </summary>
	public void SetLeagueToOpen(LeagueData league)
	{
		mPendingRedirect = new RedirectToModeSelect(league);
	}

	/// <summary>
	/// The next jump opens the quest of the league at the difficulty (counted from 0), or the
	/// league when the quest is not known.
	/// </summary>
	public void JumpToPvELeague(string leagueId, string questId, int difficulty, bool fromBattle)
	{
		string path = "/league=" + leagueId + "/quest=" + questId + "/difficulty=" + (difficulty + 1);
		mPendingRedirect = Redirect.CreateFromUri(new Uri("dat://dat.action.quests" + path));
	}

	/// <summary>
	/// Follows the target set by the game (a pending redirect or the scene flow's jump location),
	/// else the cached link. With clearCachedLink the cached link is dropped once it is followed.
	/// </summary>
	public void StartDeepLinkJump(bool clearCachedLink)
	{
		Redirect redirect = mPendingRedirect;
		mPendingRedirect = null;
		// Back from a feud battle, the jump location alone names the feud.
		SceneFlowManager flow = LORNETIASingleton<SceneFlowManager>.Instance;
		SceneFlowManager.ReturnLocation location = flow.GetDeepLinkJumpLocation();
		flow.SetDeepLinkJumpLocation(SceneFlowManager.ReturnLocation.NotSet);
		if (redirect == null && (location == SceneFlowManager.ReturnLocation.FactionFeud || location == SceneFlowManager.ReturnLocation.FactionFeudPrep))
		{
			redirect = new RedirectToFactionFeud();
		}
		if (redirect == null && CachedTargetURI != null)
		{
			redirect = Redirect.CreateFromUri(CachedTargetURI);
			if (clearCachedLink)
			{
				CachedTargetURI = null;
			}
		}
		if (redirect == null)
		{
			JumpActive = false;
			return;
		}
		JumpActive = true;
		redirect.Go(success =>
		{
			if (!success)
			{
				Debug.LogWarning("DeepLinkManager: the jump could not be made");
			}
			JumpActive = false;
		});
	}
}
