// Stand-in for the Facebook SDK: its entry point FB (named without a namespace by the game) and the
// Facebook.Unity access token. A fresh device is signed out; only a LogIn call signs it in, with a
// user id and token made on this machine. Nothing is sent.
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
	/// Signs in with the asked permissions and calls back with success and no error. Before Init it
	/// fails with an error text.
	/// </summary>
	public static void LogIn(LogInFlags flags, IEnumerable<string> permissions, Action<bool, string> callback)
	{
		if (!IsInitialized)
		{
			if (callback != null)
			{
				callback(false, "FB.Init has not been called");
			}
			return;
		}
		string userId = Math.Abs(Guid.NewGuid().GetHashCode()).ToString();
		AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), userId, new List<string>(permissions ?? new string[0]));
		if (callback != null)
		{
			callback(true, null);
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
