/// <summary>
/// Google Play store manager. This build has no Google Play, so it answers like the base class.
/// </summary>
public class KFFIAPManagerAndroidGoogle : KFFIAPManager
{
	// Public key that receipts are checked with; a subclass may give its own.
	public virtual string GOOGLEPLAY_PUBLIC_KEY
	{
		get { return googlePlayPublicKey; }
	}

	public string googlePlayPublicKey = string.Empty;
}
