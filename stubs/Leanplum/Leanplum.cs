// Stand-in for the Leanplum SDK: it keeps the app keys, ids, user attributes, defined variables and
// tracked events that the game hands it, so that they can be read back (the events are logged), and answers as a fresh device
// that the server has sent nothing: every variable keeps its default. Nothing is sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LeanplumSDK
{
	/// <summary>
	/// The platform backend chosen at start. On this machine every backend records alike.
	/// </summary>
	public abstract class LeanplumSDKObject
	{
	}

	public class LeanplumNative : LeanplumSDKObject
	{
	}

	public class LeanplumAndroid : LeanplumSDKObject
	{
	}

	public static class LeanplumFactory
	{
		public static LeanplumSDKObject SDK;
	}

	public class SocketUtils
	{
	}

	public static class SocketUtilsFactory
	{
		public static SocketUtils Utils;
	}

	/// <summary>
	/// The object that carries the SDK's callbacks, made on first use.
	/// </summary>
	public class LeanplumUnityHelper : MonoBehaviour
	{
		private static LeanplumUnityHelper instance;

		public static LeanplumUnityHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("LeanplumUnityHelper").AddComponent<LeanplumUnityHelper>();
				}
				return instance;
			}
		}
	}

	/// <summary>
	/// A variable that the server may override; with no server answer its value is the default.
	/// </summary>
	public class Var<T>
	{
		public string Name { get; private set; }
		public T DefaultValue { get; private set; }

		public T Value
		{
			get { return DefaultValue; }
		}

		internal Var(string name, T defaultValue)
		{
			Name = name;
			DefaultValue = defaultValue;
		}
	}

	public static class Var
	{
		/// <summary>
		/// A name already defined with the same type gives back the first variable.
		/// </summary>
		public static Var<T> Define<T>(string name, T defaultValue)
		{
			object existing;
			if (Leanplum.Variables.TryGetValue(name, out existing) && existing is Var<T>)
			{
				return (Var<T>)existing;
			}
			Var<T> variable = new Var<T>(name, defaultValue);
			Leanplum.Variables[name] = variable;
			return variable;
		}
	}

	public static class Leanplum
	{
		public class TrackedEvent
		{
			public string Name;
			public double Value;
			public string Info;
			public Dictionary<string, object> Parameters;
		}

		public static event Action<bool> Started;
		public static event Action VariablesChanged;
		public static event Action VariablesChangedAndNoDownloadsPending;

		public static readonly Dictionary<string, object> Variables = new Dictionary<string, object>();
		public static readonly Dictionary<string, object> UserAttributes = new Dictionary<string, object>();
		public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();

		public static string AppId { get; private set; }
		public static string AccessKey { get; private set; }
		public static bool IsDevelopmentMode { get; private set; }
		public static bool RealtimeUpdatesInDevelopmentModeEnabled { get; private set; }
		public static string GcmSenderId { get; private set; }
		public static string AppVersion { get; private set; }
		public static string UserId { get; private set; }
		public static string DeviceId { get; private set; }
		public static bool HasStarted { get; private set; }
		public static int ContentUpdateCount { get; private set; }

		public static void SetGcmSenderId(string senderId)
		{
			GcmSenderId = senderId;
		}

		public static void SetRealtimeUpdatesInDevelopmentModeEnabled(bool enabled)
		{
			RealtimeUpdatesInDevelopmentModeEnabled = enabled;
		}

		public static void SetAppVersion(string version)
		{
			AppVersion = version;
		}

		public static void SetAppIdForProductionMode(string appId, string productionKey)
		{
			AppId = appId;
			AccessKey = productionKey;
			IsDevelopmentMode = false;
		}

		public static void SetAppIdForDevelopmentMode(string appId, string developmentKey)
		{
			AppId = appId;
			AccessKey = developmentKey;
			IsDevelopmentMode = true;
		}

		public static void SetUserId(string userId)
		{
			UserId = userId;
		}

		public static void SetDeviceId(string deviceId)
		{
			DeviceId = deviceId;
		}

		public static void SetUserAttributes(IDictionary<string, object> attributes)
		{
			if (attributes == null)
			{
				return;
			}
			foreach (KeyValuePair<string, object> pair in attributes)
			{
				UserAttributes[pair.Key] = pair.Value;
			}
		}

		/// <summary>
		/// Without app keys the start fails. Otherwise it succeeds at once: Started(true), then the
		/// variables (all at their defaults) are reported ready, with no downloads pending.
		/// </summary>
		public static void Start(string userId, IDictionary<string, object> attributes)
		{
			if (string.IsNullOrEmpty(AppId) || string.IsNullOrEmpty(AccessKey))
			{
				if (Started != null)
				{
					Started(false);
				}
				return;
			}
			if (!string.IsNullOrEmpty(userId))
			{
				UserId = userId;
			}
			SetUserAttributes(attributes);
			HasStarted = true;
			if (Started != null)
			{
				Started(true);
			}
			if (VariablesChanged != null)
			{
				VariablesChanged();
			}
			if (VariablesChangedAndNoDownloadsPending != null)
			{
				VariablesChangedAndNoDownloadsPending();
			}
		}

		/// <summary>
		/// The server has nothing new, so the callback is called at once.
		/// </summary>
		public static void ForceContentUpdate(Action callback)
		{
			ContentUpdateCount++;
			if (callback != null)
			{
				callback();
			}
		}

		public static void ForceContentUpdate()
		{
			ForceContentUpdate(null);
		}

		public static void Track(string eventName, IDictionary<string, object> parameters)
		{
			Track(eventName, 0.0, null, parameters);
		}

		public static void Track(string eventName, double value, IDictionary<string, object> parameters)
		{
			Track(eventName, value, null, parameters);
		}

		public static void Track(string eventName, double value, string info)
		{
			Track(eventName, value, info, null);
		}

		public static void Track(string eventName, double value, string info, IDictionary<string, object> parameters)
		{
			TrackedEvents.Add(new TrackedEvent
			{
				Name = eventName,
				Value = value,
				Info = info,
				Parameters = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>()
			});
			UnityEngine.Debug.Log("Leanplum: " + eventName + " " + string.Join(", ", TrackedEvents[TrackedEvents.Count - 1].Parameters));
		}
	}
}
