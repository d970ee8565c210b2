// Stand-in for the engine's Application: paths on this machine, the log event, Quit and the
// platform facts the game reads.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>Where the game keeps what it saves; the host and the tests may point it elsewhere.</summary>
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent");

		/// <summary>The folder of the shipped data (blueprints, prefab table, texts).</summary>
		public static string dataPath = FindDataFolder();

		public static string version = "1.0.0";
		public static string productName = "Game";
		public static string identifier = "com.example.game";
		public static string unityVersion = "stand-in";
		public static int targetFrameRate = 30;
		public static bool runInBackground;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		/// <summary>Set when the game asks to quit; the host stops on it.</summary>
		public static bool quitRequested;

		/// <summary>The last address that the game asked to open.</summary>
		public static string lastOpenedUrl;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isMobilePlatform
		{
			get { return false; }
		}

		public static string streamingAssetsPath
		{
			get { return dataPath; }
		}

		public static string temporaryCachePath
		{
			get { return Path.Combine(persistentDataPath, "cache"); }
		}

		public static void Quit()
		{
			quitRequested = true;
			EngineLoop.Broadcast("OnApplicationQuit");
		}

		public static void OpenURL(string url)
		{
			lastOpenedUrl = url;
			Debug.Log("OpenURL: " + url);
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		// The data/ folder of the checkout, found upward from the program's folder.
		static string FindDataFolder()
		{
			string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (!string.IsNullOrEmpty(env))
			{
				return env;
			}
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "data");
				if (Directory.Exists(candidate) && File.Exists(Path.Combine(d.FullName, "Game.csproj")))
				{
					return candidate;
				}
			}
			return Path.Combine(AppContext.BaseDirectory, "data");
		}
	}
}
