using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// The player's session with the segmentation service (Leanplum): started once the player has
/// logged in, it takes the player's attributes and events, and after every content update hands
/// the service's variables to GameSegmentationManager.
/// </summary>
public class LORNETIASegmentationManager : LORNETIASingleton<LORNETIASegmentationManager>
{
	LORNETIASegmentationProvider mProvider = new LORNETIALeanplumManager();
	Dictionary<string, object> mAttributes = new Dictionary<string, object>();
	string mUserId = string.Empty;

	void Start()
	{
		StartCoroutine(StartSession());
	}

	IEnumerator StartSession()
	{
		while (!Singleton<SessionManager>.HasInstance || !Singleton<SessionManager>.Instance.IsLoggedIn())
		{
			yield return null;
		}
		mUserId = Singleton<SessionManager>.Instance.PlayerID;
		DetachedSingleton<GameSegmentationManager>.Instance.DefineVariables(mProvider);
		if (!mProvider.Initialize(OnStarted))
		{
			yield break;
		}
		bool isProduction = Singleton<LORNETIAAnalyticsManager>.Instance.IsProduction;
		mProvider.Start(isProduction, mUserId, GetDeviceToken(), mAttributes, OnVariablesChanged, OnVariablesChanged);
	}

	void OnStarted(bool success)
	{
		if (success)
		{
			OnVariablesChanged();
		}
	}

	void OnVariablesChanged()
	{
		DetachedSingleton<GameSegmentationManager>.Instance.UpdateFromVariables();
	}

	public string GetUserId()
	{
		return mUserId;
	}

	public string GetDeviceToken()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public void TrackCustomEvent(string name, Dictionary<string, object> parameters)
	{
		mProvider.Track(name, parameters ?? new Dictionary<string, object>());
	}

	public void SetProfileCustom(string name, int value)
	{
		SetAttribute(name, value);
	}

	public void SetProfileCustom(string name, float value)
	{
		SetAttribute(name, value);
	}

	public void SetProfileCustom(string name, string value)
	{
		SetAttribute(name, value);
	}

	void SetAttribute(string name, object value)
	{
		mAttributes[name] = value;
		mProvider.SetUserAttributes(new Dictionary<string, object> { { name, value } });
	}

	/// <summary>
	/// Asks the service for this player's variables again.
	/// </summary>
	public void ForceContentUpdate()
	{
		mProvider.ForceContentUpdate(OnVariablesChanged);
	}
}
