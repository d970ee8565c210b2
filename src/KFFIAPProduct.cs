/// <summary>
/// A product as the app store describes it: its id, names and price.
/// </summary>
public class KFFIAPProduct
{
	public string title;
	public string description;
	public string productId;
	// Price in the player's currency, in cents.
	public int priceInCents;
	public int priceInCentsUsd;
	// The price as the store shows it, for example "$4.99".
	public string priceFormatted;
	public string currencyCode;

	public KFFIAPProduct(string _title, string _description, string _productId, int _priceInCents, int _priceInCentsUsd, string _priceFormatted, string _currencyCode)
	{
		title = _title;
		description = _description;
		productId = _productId;
		priceInCents = _priceInCents;
		priceInCentsUsd = _priceInCentsUsd;
		priceFormatted = _priceFormatted;
		currencyCode = _currencyCode;
	}
}
