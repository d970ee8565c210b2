// Stand-in for the AWS Mobile Analytics manager: events are kept in memory per app id, in the order
// recorded, so that they can be read back, and logged; nothing is sent.
using System;
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
	public class MobileAnalyticsManagerConfig
	{
		public bool AllowUseDataNetwork;
	}

	public class CustomEvent
	{
		public string EventType { get; private set; }
		public Dictionary<string, string> AllAttributes { get; private set; }
		public Dictionary<string, double> AllMetrics { get; private set; }

		public CustomEvent(string eventType)
		{
			if (string.IsNullOrEmpty(eventType))
			{
				throw new ArgumentNullException("eventType");
			}
			EventType = eventType;
			AllAttributes = new Dictionary<string, string>();
			AllMetrics = new Dictionary<string, double>();
		}

		public void AddAttribute(string attributeName, string attributeValue)
		{
			AllAttributes[attributeName] = attributeValue;
		}

		public void AddMetric(string metricName, double metricValue)
		{
			AllMetrics[metricName] = metricValue;
		}
	}

	public class MonetizationEvent : CustomEvent
	{
		public double? Quantity;
		public double? ItemPrice;
		public string ProductId;
		public string ItemPriceFormatted;
		public string Store;
		public string TransactionId;
		public string Currency;

		public MonetizationEvent()
			: base("Monetization")
		{
		}
	}

	public class MobileAnalyticsManager
	{
		private static readonly Dictionary<string, MobileAnalyticsManager> instances = new Dictionary<string, MobileAnalyticsManager>();

		public string AppId { get; private set; }
		public AWSCredentials Credentials { get; private set; }
		public RegionEndpoint Region { get; private set; }
		public MobileAnalyticsManagerConfig Config { get; private set; }
		public bool IsSessionPaused { get; private set; }
		public readonly List<CustomEvent> RecordedEvents = new List<CustomEvent>();

		private MobileAnalyticsManager(string appId, AWSCredentials credentials, RegionEndpoint region, MobileAnalyticsManagerConfig config)
		{
			AppId = appId;
			Credentials = credentials;
			Region = region;
			Config = config;
		}

		/// <summary>
		/// One manager per app id; a second call hands back the first one. Fails when the Unity
		/// initializer has not been attached or an argument is missing.
		/// </summary>
		public static MobileAnalyticsManager GetOrCreateInstance(string appId, AWSCredentials credentials, RegionEndpoint region, MobileAnalyticsManagerConfig config)
		{
			if (!UnityInitializer.IsInitialized)
			{
				throw new InvalidOperationException("UnityInitializer.AttachToGameObject must be called first");
			}
			if (string.IsNullOrEmpty(appId) || credentials == null || region == null)
			{
				throw new ArgumentNullException(string.IsNullOrEmpty(appId) ? "appId" : credentials == null ? "credentials" : "region");
			}
			MobileAnalyticsManager manager;
			if (!instances.TryGetValue(appId, out manager))
			{
				manager = new MobileAnalyticsManager(appId, credentials, region, config ?? new MobileAnalyticsManagerConfig());
				instances[appId] = manager;
			}
			return manager;
		}

		public void PauseSession()
		{
			IsSessionPaused = true;
		}

		public void ResumeSession()
		{
			IsSessionPaused = false;
		}

		/// <summary>
		/// Here the event is only added to RecordedEvents and written to the Unity log. The AWS
		/// SDK's manager instead queues events and sends them to the Mobile Analytics service, and
		/// it has no RecordedEvents list.
		/// </summary>
		public void RecordEvent(CustomEvent customEvent)
		{
			if (customEvent == null)
			{
				throw new ArgumentNullException("customEvent");
			}
			RecordedEvents.Add(customEvent);
			UnityEngine.Debug.Log("AWS analytics: " + customEvent.EventType + " " + string.Join(", ", customEvent.AllAttributes) + " " + string.Join(", ", customEvent.AllMetrics));
		}
	}
}
