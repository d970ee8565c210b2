using System;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// The Leanplum variables defined so far, by name, with the session settings they were defined
/// for. Fetch reads their values again and then runs a start handler that waited for them.
/// </summary>
public class LORNETIALeanplumVariableCache : LORNETIASingleton<LORNETIALeanplumVariableCache>
{
	Dictionary<string, LORNETIASegmentationVariable> mVariables = new Dictionary<string, LORNETIASegmentationVariable>();
	Dictionary<string, string> mValues = new Dictionary<string, string>();
	Action<bool> mDeferredStartHandler;

	public bool Initialized { get; private set; }
	public bool IsProduction { get; private set; }
	public string UserId { get; private set; }
	public string DeviceToken { get; private set; }
	public string AppId { get; private set; }
	public string AccessKey { get; private set; }

	public void Init(bool isProduction, string userId, string deviceToken, string appId, string productionKey, string developmentKey)
	{
		IsProduction = isProduction;
		UserId = userId;
		DeviceToken = deviceToken;
		AppId = appId;
		AccessKey = isProduction ? productionKey : developmentKey;
		Initialized = true;
	}

	public Dictionary<string, LORNETIASegmentationVariable> GetAll()
	{
		return mVariables;
	}

	public bool Exists(string name)
	{
		return mVariables.ContainsKey(name);
	}

	public LORNETIASegmentationVariable GetValue(string name)
	{
		LORNETIASegmentationVariable variable;
		return mVariables.TryGetValue(name, out variable) ? variable : null;
	}

	public void Add(string name, LORNETIASegmentationVariable variable)
	{
		mVariables[name] = variable;
		mValues[name] = variable.Value;
	}

	/// <summary>
	/// The value each variable had when last fetched.
	/// </summary>
	public string GetCachedValue(string name)
	{
		string value;
		return mValues.TryGetValue(name, out value) ? value : null;
	}

	public void SetDeferredStartHandler(Action<bool> handler)
	{
		mDeferredStartHandler = handler;
	}

	/// <summary>
	/// Reads every variable's value again; a waiting start handler then runs once.
	/// </summary>
	public void Fetch()
	{
		foreach (KeyValuePair<string, LORNETIASegmentationVariable> pair in mVariables)
		{
			mValues[pair.Key] = pair.Value.Value;
		}
		Action<bool> handler = mDeferredStartHandler;
		mDeferredStartHandler = null;
		if (handler != null)
		{
			handler(true);
		}
	}

	public void RefreshVariableCache(Action callback)
	{
		Fetch();
	}
}
