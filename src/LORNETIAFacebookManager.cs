using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using MisaFen;

/// <summary>
/// The Facebook sign-in: starts the SDK, logs in and out, and reports a connection to the
/// analytics as "sys.connect". The profile fields are those the SDK gave at the last login; the
/// SDK in this build gives only the user id.
/// </summary>
public class LORNETIAFacebookManager : LORNETIASingleton<LORNETIAFacebookManager>
{
	public const string EventConnect = "sys.connect";

	// The player's profile by field (first_name, last_name, gender, email, birthday).
	protected Dictionary<string, string> mProfile = new Dictionary<string, string>();

	/// <summary>
	/// The suffix of the app's URL scheme for the login's return; null for none.
	/// </summary>
	public virtual string GetURLSchemeSuffix()
	{
		return null;
	}

	// The login's token, empty while signed out.
	public string FbIdToken
	{
		get
		{
			return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : string.Empty;
		}
	}

	/// <summary>
	/// The sign-in lives as long as the app: the one the StartUp scene holds is kept across scene
	/// loads.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (the_instance == this)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	public void Init(Action callback)
	{
		FB.Init(callback);
	}

	/// <summary>
	/// With initFirst the SDK is started first when it is not yet; else a login before Init fails.
	/// </summary>
	public void Login(FB.LogInFlags flags, IEnumerable<string> permissions, Action<bool, string> callback, bool initFirst)
	{
		if (initFirst && !FB.IsInitialized)
		{
			FB.Init(() => FB.LogIn(flags, permissions, callback));
			return;
		}
		FB.LogIn(flags, permissions, callback);
	}

	public void Logout()
	{
		FB.LogOut();
		mProfile.Clear();
	}

	public string GetMyUserID()
	{
		return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : string.Empty;
	}

	public string GetMyFirstName()
	{
		return ProfileField("first_name");
	}

	public string GetMyLastName()
	{
		return ProfileField("last_name");
	}

	// "M", "F" or "U" as LORNETIAAnalyticsManager.Gender names them.
	public string GetMyGender()
	{
		string gender = ProfileField("gender");
		return gender.StartsWith("m", StringComparison.OrdinalIgnoreCase) ? "M" : gender.StartsWith("f", StringComparison.OrdinalIgnoreCase) ? "F" : "U";
	}

	public string GetMyEmail()
	{
		return ProfileField("email");
	}

	public string GetMyBirthday()
	{
		return ProfileField("birthday");
	}

	string ProfileField(string field)
	{
		string value;
		return mProfile.TryGetValue(field, out value) ? value : string.Empty;
	}

	public void TrackFacebookConnect(string firstName, string lastName, string gender, string userId, string email, string birthday)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["connection"] = LORNETIAAnalyticsManager.ConnectionType.Facebook.ToString();
		parameters["first_name"] = firstName;
		parameters["last_name"] = lastName;
		parameters["gender"] = gender;
		parameters["fb_id"] = userId;
		parameters["email"] = email;
		if (!string.IsNullOrEmpty(birthday))
		{
			parameters["birthday"] = birthday;
		}
		Singleton<LORNETIAAnalyticsManager>.Instance.TrackEvent(EventConnect, parameters);
	}
}
