using UnityEngine;

public class WPIAPManagerAndroidAmazon : KFFIAPManagerAndroidAmazon {

	// We should override to setup store ID for development mode instead of set on Setting.
	public override string STORE_ID // Alternative to using a configuration setting, override this function in a subclass
	{
		// A fixed placeholder store ID instead of a configured one.
		get { return "invalid"; }
	}
}
