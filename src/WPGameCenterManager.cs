using System;
using UnityEngine;
using MisaFen;

/// <summary>
/// The player's account on the platform's game service. This build has no such service, so the
/// player is never signed in and the id and alias are empty.
/// </summary>
public class WPGameCenterManager : LORNETIASingleton<WPGameCenterManager>
{
	string mPlatformId = string.Empty;
	string mAlias = string.Empty;

	public string GetPlatformID()
	{
		return mPlatformId;
	}

	public string GetAlias()
	{
		return mAlias;
	}
}
