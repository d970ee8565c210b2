// Stand-in for the Facebook SDK: its entry point FB (named without a namespace by the game) and the
// Facebook.Unity access token. A fresh device is signed out and a LogIn is refused (and logged). Nothing is sent.
using System;
using System.Collections.Generic;
using Facebook.Unity;

public static class FB
{
	public enum LogInFlags { None }

	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn
	{
		get { return AccessToken.CurrentAccessToken != null; }
	}

	public static void Init(Action onInitComplete)
	{
		IsInitialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	/// <summary>
	/// The sign-in refuses: there is no Facebook account on this machine, so the callback gets
	/// failure and an error text, and the device stays signed out.
	/// </summary>
	public static void LogIn(LogInFlags flags, IEnumerable<string> permissions, Action<bool, string> callback)
	{
		string error = IsInitialized ? "no Facebook account on this device" : "FB.Init has not been called";
		UnityEngine.Debug.Log("Facebook: login refused: " + error);
		if (callback != null)
		{
			callback(false, error);
		}
	}

	public static void LogOut()
	{
		AccessToken.CurrentAccessToken = null;
	}
}

namespace Facebook.Unity
{
	public class AccessToken
	{
		/// <summary>
		/// Null while signed out.
		/// </summary>
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public List<string> Permissions { get; private set; }

		public AccessToken(string tokenString, string userId, List<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}
	}
}
