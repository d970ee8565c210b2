/// <summary>
/// Amazon store manager. This build has no Amazon store, so it answers like the base class.
/// </summary>
public class KFFIAPManagerAndroidAmazon : KFFIAPManager
{
	// Store id of the app; a subclass may give its own.
	public virtual string STORE_ID
	{
		get { return storeId; }
	}

	public string storeId = string.Empty;
}
