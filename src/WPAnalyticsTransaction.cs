using System;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// What a change of the player's items belongs to, for the analytics: its type and description
/// (e.g. "rewards", "tutorial"), an id shared by every item change of it and when it started.
/// The server sends one with its replies; IGNORE marks changes that are not reported.
/// </summary>
public class WPAnalyticsTransaction
{
	public static readonly WPAnalyticsTransaction IGNORE = new WPAnalyticsTransaction { ignoreGameTransactions = true };

	const string UNKNOWN = "unknown";

	public string mTransactionID;
	public string mTransactionType;
	public string mTransactionDescription;
	public string mTransactionSubType;
	// Unix seconds on the server's clock.
	public long mTransactionStartTime;
	public bool ignoreGameTransactions;
	public Dictionary<string, object> _extra_info;

	public WPAnalyticsTransaction()
	{
		mTransactionID = Guid.NewGuid().ToString();
		mTransactionStartTime = TFUtils.ServerTimeUtc.UnixTimestamp();
	}

	public WPAnalyticsTransaction(string type, string description, Dictionary<string, object> extraInfo = null) : this()
	{
		mTransactionType = type;
		mTransactionDescription = description;
		_extra_info = extraInfo;
	}

	/// <summary>
	/// From the server: transaction_id, type, description, sub_type and start_time (unix seconds).
	/// </summary>
	public WPAnalyticsTransaction(Dictionary<string, object> dict) : this()
	{
		mTransactionID = TFUtils.LoadString(dict, "transaction_id", mTransactionID);
		mTransactionType = TFUtils.TryLoadString(dict, "type");
		mTransactionDescription = TFUtils.TryLoadString(dict, "description");
		mTransactionSubType = TFUtils.TryLoadString(dict, "sub_type");
		mTransactionStartTime = TFUtils.LoadLong(dict, "start_time", mTransactionStartTime);
	}

	public void SetSubType(string subType)
	{
		mTransactionSubType = subType;
	}

	/// <summary>
	/// A missing type or description is reported as "unknown", with a warning.
	/// </summary>
	public void ValidateTypeAndDescription()
	{
		if (string.IsNullOrEmpty(mTransactionType) || string.IsNullOrEmpty(mTransactionDescription))
		{
			Debug.LogWarning("WPAnalyticsTransaction " + mTransactionID + " has no type or description");
			mTransactionType = string.IsNullOrEmpty(mTransactionType) ? UNKNOWN : mTransactionType;
			mTransactionDescription = string.IsNullOrEmpty(mTransactionDescription) ? UNKNOWN : mTransactionDescription;
		}
	}
}
