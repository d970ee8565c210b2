using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using MisaFen;

/// <summary>
/// Runs the start-up: logs in to the game server, loads every blueprint table through
/// LoadingManager, and is ready once both are done. Blueprints are read from a zip made from the
/// shipped data/Blueprints folder.
/// </summary>
public class SessionManager : Singleton<SessionManager>
{
	public enum States
	{
		WAITING_FOR_USERID,
		LOAD_DATA,
		READY
	}

	/// <summary>
	/// Seconds that the login may take before it counts as failed.
	/// </summary>
	public const float LOGIN_TIMEOUT = 10f;

	const string BLUEPRINT_FOLDER = "Blueprints";
	const string BLUEPRINT_ZIP = "Blueprints.zip";

	// Cleared while a store purchase takes the game to the background, so its resume is not tracked.
	public static bool useResumeAnalytics = true;

	public Session theSession = new Session();
	public bool UseZipBlueprints = true;
	public bool UserLoginFailed;
	public event Action OnUserLoginFail;

	public States State { get; private set; }

	ZipArchive mZip;

	public string PlayerID
	{
		get
		{
			return theSession.ThePlayer.playerId;
		}
	}

	public static string GetClientVersionString()
	{
		return Application.version;
	}

	public bool IsLoggedIn()
	{
		return !string.IsNullOrEmpty(ICMultiplayer.LoggedInPlayerID);
	}

	public bool IsReady()
	{
		return State == States.READY;
	}

	void Start()
	{
		StartCoroutine(StartSession());
	}

	IEnumerator StartSession()
	{
		// The downloader shows the data error messages, so it must exist before anything loads.
		LORNETIASingleton<WPAssetBundleDownloader>.GetInstance();
		State = States.WAITING_FOR_USERID;
		theSession.ThePlayer.isNew = string.IsNullOrEmpty(PlayerPrefs.GetString(PlayerInfoScript.PLAYER_ID_KEY, string.Empty));
		// Facebook starts first; its start logs in to the game server.
		WPFacebookManager.Instance.Init();
		float waited = 0f;
		while (!IsLoggedIn())
		{
			waited += Time.unscaledDeltaTime;
			if (waited > LOGIN_TIMEOUT && !UserLoginFailed)
			{
				UserLoginFailed = true;
				if (OnUserLoginFail != null)
				{
					OnUserLoginFail();
				}
			}
			yield return null;
		}
		theSession.ThePlayer.playerId = ICMultiplayer.LoggedInPlayerID;

		State = States.LOAD_DATA;
		yield return StartCoroutine(LoadingManager.Instance.LoadAllData());
		while (!LoadingManager.IsDoneLoading() || !PlayerInfoScript.Instance.IsReady())
		{
			yield return null;
		}
		State = States.READY;
	}

	/// <summary>
	/// The session ends for a reload: the blueprint zip is closed and this object goes.
	/// </summary>
	public void Destroy()
	{
		if (mZip != null)
		{
			mZip.Dispose();
			mZip = null;
		}
		Destroy(gameObject);
	}

	public string GetStreamingAssetsPath(string path)
	{
		return Path.Combine(Application.streamingAssetsPath, path);
	}

	/// <summary>
	/// The JSON file at path (e.g. Blueprints/db_Tips.json) in the blueprint zip, parsed; null when
	/// the zip lacks it or it does not parse as a T.
	/// </summary>
	public T GetJsonAssetFromZip<T>(string path) where T : class
	{
		ZipArchive zip = OpenBlueprintZip();
		ZipArchiveEntry entry = zip != null ? zip.GetEntry(path.Replace('\\', '/')) : null;
		if (entry == null)
		{
			Debug.LogError("Blueprint not in zip: " + path);
			return null;
		}
		try
		{
			using (StreamReader reader = new StreamReader(entry.Open()))
			{
				return MiniJSON.Json.Deserialize(reader.ReadToEnd()) as T;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Blueprint does not parse: " + path + ": " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// The zip is made in the save folder from data/Blueprints on first use, and made again when a
	/// shipped blueprint is newer than it.
	/// </summary>
	ZipArchive OpenBlueprintZip()
	{
		if (mZip != null)
		{
			return mZip;
		}
		string source = Path.Combine(Application.streamingAssetsPath, BLUEPRINT_FOLDER);
		string zipPath = Path.Combine(Application.persistentDataPath, BLUEPRINT_ZIP);
		bool stale = !File.Exists(zipPath);
		if (!stale && Directory.Exists(source))
		{
			DateTime made = File.GetLastWriteTimeUtc(zipPath);
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				if (File.GetLastWriteTimeUtc(file) > made)
				{
					stale = true;
					break;
				}
			}
		}
		if (stale && Directory.Exists(source))
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.Delete(zipPath);
			using (ZipArchive made = ZipFile.Open(zipPath, ZipArchiveMode.Create))
			{
				foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
				{
					string name = BLUEPRINT_FOLDER + "/" + Path.GetRelativePath(source, file).Replace('\\', '/');
					made.CreateEntryFromFile(file, name);
				}
			}
		}
		if (!File.Exists(zipPath))
		{
			return null;
		}
		mZip = ZipFile.OpenRead(zipPath);
		return mZip;
	}

	protected override void OnDestroy()
	{
		if (mZip != null)
		{
			mZip.Dispose();
			mZip = null;
		}
		base.OnDestroy();
	}
}
