using System;
using System.Collections.Generic;

/// <summary>
/// A segmentation service: it starts a session for the player, gives the variables it sets for
/// them, and takes their attributes and events.
/// </summary>
public abstract class LORNETIASegmentationProvider
{
	public abstract Dictionary<string, LORNETIASegmentationVariable> GetAllVariables();
	public abstract LORNETIASegmentationVariable AddVariable(string varName, string varValue);
	// False when the service cannot be set up; startHandler is called once the session started.
	public abstract bool Initialize(Action<bool> startHandler);
	public abstract void Start(bool isProduction, string userId, string deviceToken, IDictionary<string, object> userAttributes, Action changedHandler, Action contentDownloadedHandler);
	public abstract void ForceContentUpdate(Action callback);
	public abstract void SetUserId(string userId);
	public abstract void SetDeviceId(string deviceId);
	public abstract void SetUserAttributes(Dictionary<string, object> atts);
	public abstract void Track(string property, Dictionary<string, object> extras);
	public abstract void Track(string property, Dictionary<string, object> extras, double value);
	public abstract void Track(string property, Dictionary<string, object> extras, double value, string info);
	public abstract void TrackPayment(double usDollars, string sku);
}
