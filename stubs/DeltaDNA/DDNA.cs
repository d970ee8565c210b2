// Stand-in for the deltaDNA analytics SDK: the configuration read from XML, the SDK singleton that
// keeps the events it is handed (stamped by the timestamp function) so that they can be read back, logs them,
// and the transaction and product builders. Nothing is sent.
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
	/// <summary>
	/// One instance per type, made on first use.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
				}
				return instance;
			}
		}
	}

	/// <summary>
	/// Read from the "configuration" XML resource; elements it does not name are skipped.
	/// </summary>
	public class Configuration
	{
		public int environmentKey;
	}

	public static class Utils
	{
		public static object GetOrDefault(Dictionary<string, object> dictionary, string key, object defaultValue)
		{
			object value;
			if (dictionary != null && key != null && dictionary.TryGetValue(key, out value))
			{
				return value;
			}
			return defaultValue;
		}
	}

	public class Product
	{
		public string RealCurrencyType { get; private set; }
		public int RealCurrencyAmount { get; private set; }

		public Product SetRealCurrency(string currencyType, int currencyAmount)
		{
			if (string.IsNullOrEmpty(currencyType))
			{
				throw new ArgumentException("currencyType cannot be null or empty");
			}
			RealCurrencyType = currencyType;
			RealCurrencyAmount = currencyAmount;
			return this;
		}
	}

	public class GameEvent
	{
		public string Name { get; private set; }
		public Dictionary<string, object> Parameters { get; private set; }
		public DateTime? Timestamp;

		public GameEvent(string name, Dictionary<string, object> parameters)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("name cannot be null or empty");
			}
			Name = name;
			Parameters = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
		}
	}

	/// <summary>
	/// A "transaction" event; each setter adds its parameter and hands back the same transaction.
	/// </summary>
	public class Transaction : GameEvent
	{
		public Product ProductsReceived { get; private set; }
		public Product ProductsSpent { get; private set; }

		public Transaction(string name, string type, Product productsReceived, Product productsSpent)
			: base("transaction", null)
		{
			if (productsReceived == null || productsSpent == null)
			{
				throw new ArgumentNullException(productsReceived == null ? "productsReceived" : "productsSpent");
			}
			Parameters["transactionName"] = name;
			Parameters["transactionType"] = type;
			ProductsReceived = productsReceived;
			ProductsSpent = productsSpent;
		}

		public Transaction SetProductId(string productId)
		{
			return Set("productID", productId);
		}

		public Transaction SetServer(string server)
		{
			return Set("transactionServer", server);
		}

		public Transaction SetTransactionId(string transactionId)
		{
			return Set("transactionID", transactionId);
		}

		public Transaction SetReceipt(string receipt)
		{
			return Set("transactionReceipt", receipt);
		}

		public Transaction SetReceiptSignature(string receiptSignature)
		{
			return Set("transactionReceiptSignature", receiptSignature);
		}

		private Transaction Set(string key, string value)
		{
			Parameters[key] = value;
			return this;
		}
	}

	public class DDNA
	{
		private Func<DateTime?> timestampFunc;

		public bool HasStarted { get; private set; }
		public Configuration Config { get; private set; }
		public string UserID { get; private set; }
		public readonly List<GameEvent> RecordedEvents = new List<GameEvent>();

		public void SetTimestampFunc(Func<DateTime?> func)
		{
			timestampFunc = func;
		}

		/// <summary>
		/// A null or empty user id gets a new one, as on a fresh install.
		/// </summary>
		public void StartSDK(Configuration configuration, string userID)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}
			Config = configuration;
			UserID = string.IsNullOrEmpty(userID) ? Guid.NewGuid().ToString() : userID;
			HasStarted = true;
		}

		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
			RecordEvent(new GameEvent(eventName, eventParams));
		}

		/// <summary>
		/// Events before StartSDK are dropped, as the SDK does.
		/// </summary>
		public void RecordEvent(GameEvent gameEvent)
		{
			if (!HasStarted)
			{
				return;
			}
			DateTime? timestamp = timestampFunc != null ? timestampFunc() : null;
			gameEvent.Timestamp = timestamp ?? DateTime.UtcNow;
			RecordedEvents.Add(gameEvent);
			UnityEngine.Debug.Log("deltaDNA: " + gameEvent.Name + " " + string.Join(", ", gameEvent.Parameters ?? new Dictionary<string, object>()));
		}
	}
}
