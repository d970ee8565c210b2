using UnityEngine;

/// <summary>
/// Google Play store manager used by WPIAPManager; it takes the public key for receipt checks from
/// GooglePlayDownloader instead of the settings.
/// </summary>
public class WPIAPManagerAndroidGoogle : KFFIAPManagerAndroidGoogle {

	// Override if you want to use a different public key than the default in Settings/LORNETIAConfiguration
	public override string GOOGLEPLAY_PUBLIC_KEY
	{
		get { return GooglePlayDownloader.GOOGLEPLAY_PUBLIC_KEY; }
	}
}
