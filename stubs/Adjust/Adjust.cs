// Stand-in for the Adjust attribution SDK: it keeps its settings and the events it is handed, so that
// they can be read back (and logs the events), and answers as a fresh device with no attribution and no ad id. Nothing is
// sent.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }

	public enum AdjustLogLevel { Verbose, Debug, Info, Warn, Error, Assert, Suppress }

	public class AdjustAttribution
	{
		public string adid;
		public string network;
		public string adgroup;
		public string campaign;
		public string creative;
		public string clickLabel;
		public string trackerName;
		public string trackerToken;
	}

	public class AdjustEventFailure
	{
		public string Message;
		public string EventToken;
	}

	public class AdjustSessionFailure
	{
		public string Message;
	}

	public class AdjustConfig
	{
		public string AppToken { get; private set; }
		public AdjustEnvironment Environment { get; private set; }
		public bool AllowSuppressLogLevel { get; private set; }
		public AdjustLogLevel LogLevel = AdjustLogLevel.Info;
		public bool SendInBackground;
		public bool EventBufferingEnabled;
		public bool LaunchDeferredDeeplink;
		public long[] AppSecret;
		public Action<AdjustEventFailure> EventFailureDelegate;
		public Action<AdjustSessionFailure> SessionFailureDelegate;
		public Action<AdjustAttribution> AttributionChangedDelegate;

		public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
		{
			AppToken = appToken;
			Environment = environment;
			AllowSuppressLogLevel = allowSuppressLogLevel;
		}

		public void setLogLevel(AdjustLogLevel logLevel)
		{
			LogLevel = logLevel;
		}

		public void setSendInBackground(bool sendInBackground)
		{
			SendInBackground = sendInBackground;
		}

		public void setEventBufferingEnabled(bool eventBufferingEnabled)
		{
			EventBufferingEnabled = eventBufferingEnabled;
		}

		public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink)
		{
			LaunchDeferredDeeplink = launchDeferredDeeplink;
		}

		public void setEventFailureDelegate(Action<AdjustEventFailure> failureDelegate, string sceneName = "Adjust")
		{
			EventFailureDelegate = failureDelegate;
		}

		public void setSessionFailureDelegate(Action<AdjustSessionFailure> failureDelegate, string sceneName = "Adjust")
		{
			SessionFailureDelegate = failureDelegate;
		}

		public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionDelegate, string sceneName = "Adjust")
		{
			AttributionChangedDelegate = attributionDelegate;
		}

		public void setAppSecret(long secretId, long info1, long info2, long info3, long info4)
		{
			AppSecret = new long[] { secretId, info1, info2, info3, info4 };
		}
	}

	public class AdjustEvent
	{
		public string EventToken { get; private set; }
		public double? Revenue { get; private set; }
		public string Currency { get; private set; }
		public string TransactionId { get; private set; }

		public AdjustEvent(string eventToken)
		{
			EventToken = eventToken;
		}

		public void setRevenue(double amount, string currency)
		{
			Revenue = amount;
			Currency = currency;
		}

		public void setTransactionId(string transactionId)
		{
			TransactionId = transactionId;
		}
	}

	public static class Adjust
	{
		public static AdjustConfig Config { get; private set; }
		public static string DeviceToken { get; private set; }
		public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

		/// <summary>
		/// Starts once; a second start is ignored. A config without an app token is refused.
		/// </summary>
		public static void start(AdjustConfig adjustConfig)
		{
			if (adjustConfig == null || string.IsNullOrEmpty(adjustConfig.AppToken) || Config != null)
			{
				return;
			}
			Config = adjustConfig;
		}

		public static void setDeviceToken(string deviceToken)
		{
			DeviceToken = deviceToken;
		}

		/// <summary>
		/// Events before start, or with no token, fail through the config's failure delegate (when
		/// there is one) and are not kept.
		/// </summary>
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (Config == null || adjustEvent == null || string.IsNullOrEmpty(adjustEvent.EventToken))
			{
				if (Config != null && Config.EventFailureDelegate != null)
				{
					Config.EventFailureDelegate(new AdjustEventFailure { Message = "Missing event token", EventToken = adjustEvent == null ? null : adjustEvent.EventToken });
				}
				return;
			}
			TrackedEvents.Add(adjustEvent);
			UnityEngine.Debug.Log("Adjust: event " + adjustEvent.EventToken + (adjustEvent.Revenue.HasValue ? " " + adjustEvent.Revenue + " " + adjustEvent.Currency : ""));
		}

		/// <summary>
		/// Null: a fresh device has had no attribution from the server.
		/// </summary>
		public static AdjustAttribution getAttribution()
		{
			return null;
		}

		/// <summary>
		/// This machine has no advertising id, so the callback gets an empty string at once.
		/// </summary>
		public static void getGoogleAdId(Action<string> onDeviceIdsRead)
		{
			if (onDeviceIdsRead != null)
			{
				onDeviceIdsRead(string.Empty);
			}
		}
	}

	/// <summary>
	/// The Android bridge's session pause and resume, kept as a flag.
	/// </summary>
	public static class AdjustAndroid
	{
		public static bool IsPaused { get; private set; }

		public static void OnPause()
		{
			IsPaused = true;
		}

		public static void OnResume()
		{
			IsPaused = false;
		}
	}
}
