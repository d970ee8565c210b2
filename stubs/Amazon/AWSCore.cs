// Stand-in for the AWS Mobile SDK's core: regions, the global AWSConfigs and its logging settings,
// the Unity initializer and the credentials base. Nothing here reaches the network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Amazon
{
	public enum LoggingOptions { None, UnityLogger }

	public enum ResponseLoggingOption { Never, OnError, Always }

	public enum LogMetricsFormatOption { Standard, JSON }

	/// <summary>
	/// A region by its system name ("us-east-1"); one instance per name.
	/// </summary>
	public class RegionEndpoint
	{
		private static readonly Dictionary<string, RegionEndpoint> regions = new Dictionary<string, RegionEndpoint>();

		public static readonly RegionEndpoint USEast1 = GetBySystemName("us-east-1");

		public string SystemName { get; private set; }

		private RegionEndpoint(string systemName)
		{
			SystemName = systemName;
		}

		public static RegionEndpoint GetBySystemName(string systemName)
		{
			if (string.IsNullOrEmpty(systemName))
			{
				throw new ArgumentNullException("systemName");
			}
			RegionEndpoint region;
			if (!regions.TryGetValue(systemName, out region))
			{
				region = new RegionEndpoint(systemName);
				regions[systemName] = region;
			}
			return region;
		}

		public override string ToString()
		{
			return SystemName;
		}
	}

	public static class AWSConfigs
	{
		public enum HttpClientOption { UnityWWW, UnityWebRequest }

		public static Util.LoggingConfig LoggingConfig = new Util.LoggingConfig();

		public static HttpClientOption HttpClient = HttpClientOption.UnityWWW;

		/// <summary>
		/// Added to the device clock when requests are signed.
		/// </summary>
		public static TimeSpan? ManualClockCorrection;
	}

	/// <summary>
	/// The SDK's clients need the object it is attached to; without it they refuse to be made.
	/// </summary>
	public static class UnityInitializer
	{
		public static GameObject AttachedTo { get; private set; }

		public static bool IsInitialized
		{
			get { return AttachedTo != null; }
		}

		public static void AttachToGameObject(GameObject gameObject)
		{
			if (gameObject == null)
			{
				throw new ArgumentNullException("gameObject");
			}
			AttachedTo = gameObject;
		}
	}
}

namespace Amazon.Util
{
	public class LoggingConfig
	{
		public LoggingOptions LogTo = LoggingOptions.None;
		public bool LogMetrics;
		public ResponseLoggingOption LogResponses = ResponseLoggingOption.Never;
		public int LogResponsesSizeLimit = 1024;
		public LogMetricsFormatOption LogMetricsFormat = LogMetricsFormatOption.Standard;
	}
}

namespace Amazon.Runtime
{
	public abstract class AWSCredentials
	{
	}
}

namespace Amazon.CognitoIdentity
{
	/// <summary>
	/// Credentials from an identity pool. A fresh device has no identity id until one is handed out,
	/// which never happens here.
	/// </summary>
	public class CognitoAWSCredentials : Runtime.AWSCredentials
	{
		public string IdentityPoolId { get; private set; }
		public RegionEndpoint Region { get; private set; }

		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
		{
			if (string.IsNullOrEmpty(identityPoolId))
			{
				throw new ArgumentNullException("identityPoolId");
			}
			if (region == null)
			{
				throw new ArgumentNullException("region");
			}
			IdentityPoolId = identityPoolId;
			Region = region;
		}
	}
}
