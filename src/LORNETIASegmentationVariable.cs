using System;

/// <summary>
/// A value the segmentation service may set for this player, with the default it has until the
/// service gives one.
/// </summary>
public abstract class LORNETIASegmentationVariable
{
	public string Name { get; private set; }
	public string DefaultValue { get; private set; }

	protected LORNETIASegmentationVariable(string name, string defaultValue)
	{
		Name = name;
		DefaultValue = defaultValue;
	}

	/// <summary>
	/// The service's value, or the default when the service has none.
	/// </summary>
	public string Value
	{
		get
		{
			string value = GetValueFromProvider();
			return value ?? DefaultValue;
		}
	}

	protected abstract string GetValueFromProvider();
}
