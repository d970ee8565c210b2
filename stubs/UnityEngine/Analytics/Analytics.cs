// Stand-in for the engine's analytics service. There is no service here: events and facts about
// the user are kept in memory (Sent, User) for the host and the tests to read; each event is logged.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

	public enum Gender { Male = 0, Female = 1, Unknown = 2 }

	public static class Analytics
	{
		// A custom event carries at most this many parameters.
		const int MaxItems = 10;

		public static bool enabled = true;
		public static bool deviceStatsEnabled;
		public static bool limitUserTracking;

		/// <summary>Each event taken, by name with its parameters; a transaction is named "transaction".</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

		/// <summary>What the game told about the user: "id", "gender", "birthYear".</summary>
		public static readonly Dictionary<string, object> User = new Dictionary<string, object>();

		static AnalyticsResult Take(string name, IDictionary<string, object> data)
		{
			if (!enabled)
			{
				return AnalyticsResult.AnalyticsDisabled;
			}
			if (string.IsNullOrEmpty(name))
			{
				return AnalyticsResult.InvalidData;
			}
			if (data != null && data.Count > MaxItems)
			{
				return AnalyticsResult.TooManyItems;
			}
			Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(name, new Dictionary<string, object>(data ?? new Dictionary<string, object>())));
			Debug.Log("Unity analytics: " + name + " " + string.Join(", ", Sent[Sent.Count - 1].Value));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			return Take(customEventName, eventData);
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
		{
			return Transaction(productId, amount, currency, null, null);
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "productId", productId }, { "amount", amount }, { "currency", currency }, { "receipt", receiptPurchaseData }, { "signature", signature }
			};
			return Take("transaction", data);
		}

		public static AnalyticsResult SetUserId(string userId)
		{
			User["id"] = userId;
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserGender(Gender gender)
		{
			User["gender"] = gender;
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserBirthYear(int birthYear)
		{
			User["birthYear"] = birthYear;
			return AnalyticsResult.Ok;
		}
	}
}
