using System;
using System.Collections.Generic;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// Hands the game's analytics events to the services that subscribe to them by event name; an
	/// event that no service subscribes to by name goes to those subscribed to "default". Player
	/// properties are kept here by name.
	/// </summary>
	public class LORNETIAAnalyticsManager : Singleton<LORNETIAAnalyticsManager>
	{
		public delegate void TrackEventDelegate(string name, Dictionary<string, object> parameters);

		public enum FinishPurchaseResult
		{
			Success,
			Cancel,
			Fail,
			Failed,
			Reject,
			ReceiptFail
		}

		public enum Gender
		{
			U,
			M,
			F
		}

		public enum ConnectionType
		{
			Guest,
			Facebook,
			GameCenter
		}

		public const string DefaultEvent = "default";
		public const string EventPayment = "sys.iap";

		public const string ParamLevel = "level";
		public const string ParamProductId = "product_id";
		public const string ParamPaymentSuccess = "success";
		public const string ParamPaymentError = "error";
		public const string ParamPaymentStoreSku = "store_sku";
		public const string ParamPaymentGameSku = "game_sku";
		public const string ParamPaymentSpecial = "special";
		public const string ParamPaymentSpecialId = "special_id";
		public const string ParamPaymentPaymentId = "payment_id";
		public const string ParamPaymentLocalCurrencyType = "local_currency_type";
		public const string ParamPaymentAmountUS = "amount_us";
		public const string ParamPaymentAmountLocal = "amount_local";
		public const string ParamPaymentReceipt = "receipt";

		Dictionary<string, TrackEventDelegate> mSubscribers = new Dictionary<string, TrackEventDelegate>();
		Dictionary<string, object> mProperties = new Dictionary<string, object>();

		// Off in development builds, whose players are marked as testers.
		public bool IsProduction = !Debug.isDebugBuild;

		public virtual bool IsReady { get; protected set; }

		// The id the analytics services know this device by.
		public string DeviceToken
		{
			get
			{
				return SystemInfo.deviceUniqueIdentifier;
			}
		}

		/// <summary>
		/// The manager of the given type: the one there is when it is of that type, else one found
		/// in the scene, else a new one.
		/// </summary>
		protected static LORNETIAAnalyticsManager GetInstance(Type type)
		{
			if (the_instance == null || !type.IsInstanceOfType(the_instance))
			{
				the_instance = (LORNETIAAnalyticsManager)FindObjectOfType(type);
				if (the_instance == null)
				{
					GameObject go = new GameObject(type.Name);
					DontDestroyOnLoad(go);
					the_instance = (LORNETIAAnalyticsManager)go.AddComponent(type);
				}
			}
			return the_instance;
		}

		/// <summary>
		/// The manager that the StartUp scene holds is kept across scene loads, with its
		/// subscribers.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			if (the_instance == this)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		public void SubscribeEvent(string name, TrackEventDelegate handler)
		{
			TrackEventDelegate handlers;
			mSubscribers.TryGetValue(name, out handlers);
			mSubscribers[name] = handlers + handler;
		}

		public void UnsubscribeEvent(string name, TrackEventDelegate handler)
		{
			TrackEventDelegate handlers;
			if (mSubscribers.TryGetValue(name, out handlers))
			{
				handlers -= handler;
				if (handlers == null)
				{
					mSubscribers.Remove(name);
				}
				else
				{
					mSubscribers[name] = handlers;
				}
			}
		}

		/// <summary>
		/// With keyOverride the event goes to the subscribers of that key instead of its name.
		/// </summary>
		public virtual void TrackEvent(string name, Dictionary<string, object> parameters = null, string keyOverride = null)
		{
			TrackEventDelegate handlers;
			if (!mSubscribers.TryGetValue(keyOverride ?? name, out handlers))
			{
				mSubscribers.TryGetValue(DefaultEvent, out handlers);
			}
			if (handlers != null)
			{
				handlers(name, parameters ?? new Dictionary<string, object>());
			}
		}

		public virtual void SetProperty(string name, object value, string keyOverride = null)
		{
			mProperties[keyOverride ?? name] = value;
		}

		public virtual object GetProperty(string name, Type type, string keyOverride = null)
		{
			object value;
			return mProperties.TryGetValue(keyOverride ?? name, out value) ? value : null;
		}

		public virtual void ClearProperty(string name, Type type, string keyOverride = null)
		{
			mProperties.Remove(keyOverride ?? name);
		}

		/// <summary>
		/// The install's attribution (where the player came from), sent as
		/// "receive_attribution_data".
		/// </summary>
		public void TrackReceiveAttributionData(Dictionary<string, object> attribution)
		{
			TrackEvent("receive_attribution_data", attribution);
		}

		/// <summary>
		/// The start of a store purchase, sent as "start_purchase" with the product and the count.
		/// </summary>
		public void TrackStartPurchase(string productId, int count, Dictionary<string, object> parameters)
		{
			Dictionary<string, object> all = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
			all[ParamProductId] = productId ?? string.Empty;
			all["count"] = count;
			TrackEvent("start_purchase", all);
		}

		/// <summary>
		/// The end of a store purchase, sent as "finish_purchase" with its result as "resultCode".
		/// </summary>
		public void TrackFinishPurchase(FinishPurchaseResult result, string transactionId, Dictionary<string, object> parameters)
		{
			Dictionary<string, object> all = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
			all["resultCode"] = result;
			all[ParamPaymentPaymentId] = transactionId ?? string.Empty;
			TrackEvent("finish_purchase", all);
		}

		/// <summary>
		/// A store purchase, sent as the "sys.iap" event with the payment fields and the extras.
		/// </summary>
		public void TrackPayment(bool success, string error, int amountLocal, int amountUS, string localCurrencyType, string special, string specialId, string storeSku, string gameSku, string paymentId, string receipt, Dictionary<string, object> extras)
		{
			Dictionary<string, object> parameters = extras != null ? new Dictionary<string, object>(extras) : new Dictionary<string, object>();
			parameters[ParamPaymentSuccess] = success;
			parameters[ParamPaymentError] = error ?? string.Empty;
			parameters[ParamPaymentAmountLocal] = amountLocal;
			parameters[ParamPaymentAmountUS] = amountUS;
			parameters[ParamPaymentLocalCurrencyType] = localCurrencyType ?? string.Empty;
			parameters[ParamPaymentSpecial] = special ?? string.Empty;
			parameters[ParamPaymentSpecialId] = specialId ?? string.Empty;
			parameters[ParamPaymentStoreSku] = storeSku ?? string.Empty;
			parameters[ParamPaymentGameSku] = gameSku ?? string.Empty;
			parameters[ParamPaymentPaymentId] = paymentId ?? string.Empty;
			if (!parameters.ContainsKey(ParamPaymentReceipt))
			{
				parameters[ParamPaymentReceipt] = receipt ?? string.Empty;
			}
			TrackEvent(EventPayment, parameters);
		}
	}
}
