using System;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// Loads and shows rewarded videos, interstitials and the offer wall. This build reaches no ad
/// network: every load answers "no ad", so nothing becomes available and nothing is shown.
/// </summary>
public class WPAdsManager : LORNETIASingleton<WPAdsManager>
{
	public const string NO_AD = "no ad";

	enum AdKind
	{
		RewardedVideo,
		Interstitial,
		OfferWall
	}

	// True while an advert covers the game, false when it has gone.
	public event Action<bool> OnAdvertShowing;

	// Called whenever a load has answered.
	public event Action OnLoadStateChange;

	// The last answer of the ad network.
	public string LastError { get; private set; }

	// The adverts loaded and ready to show; the network never fills it.
	HashSet<AdKind> mLoaded = new HashSet<AdKind>();

	public void LoadRewardedVideo(Action<bool> _callback)
	{
		Load(AdKind.RewardedVideo, _callback);
	}

	public void LoadInterstitial(Action<bool> _callback)
	{
		Load(AdKind.Interstitial, _callback);
	}

	public void LoadOfferWall(Action<bool> _callback)
	{
		Load(AdKind.OfferWall, _callback);
	}

	public bool IsRewardedVideoAvailable()
	{
		return mLoaded.Contains(AdKind.RewardedVideo);
	}

	public bool IsInterstitialAvailable()
	{
		return mLoaded.Contains(AdKind.Interstitial);
	}

	public bool IsOfferWallAvailable()
	{
		return mLoaded.Contains(AdKind.OfferWall);
	}

	// False when there was no advert to show.
	public bool ShowRewardedVideo(WPAdsPlacementType _placement)
	{
		return Show(AdKind.RewardedVideo, _placement);
	}

	public bool ShowInterstitial(WPAdsPlacementType _placement)
	{
		return Show(AdKind.Interstitial, _placement);
	}

	public bool ShowOfferWall(WPAdsPlacementType _placement)
	{
		return Show(AdKind.OfferWall, _placement);
	}

	// The network has no advert: the load fails and the listeners hear of it.
	void Load(AdKind _kind, Action<bool> _callback)
	{
		mLoaded.Remove(_kind);
		LastError = NO_AD;
		if (_callback != null)
		{
			_callback(false);
		}
		if (OnLoadStateChange != null)
		{
			OnLoadStateChange();
		}
	}

	// A shown advert is used up; one that was never loaded is not shown.
	bool Show(AdKind _kind, WPAdsPlacementType _placement)
	{
		if (!mLoaded.Remove(_kind))
		{
			Debug.Log("WPAdsManager: " + NO_AD + " for " + _kind + " at " + _placement);
			if (OnAdvertShowing != null)
			{
				OnAdvertShowing(false);
			}
			return false;
		}
		if (OnAdvertShowing != null)
		{
			OnAdvertShowing(true);
		}
		return true;
	}
}
