using MisaFen;

/// <summary>
/// Asks the server for the player's amounts; the inventory answer (message 9001) updates them.
/// </summary>
public class CurrencyManager : Singleton<CurrencyManager>
{
	public void RefreshCurrency(MessageCallback callback)
	{
		Multiplayer.Multiplayer.GetInventory(callback).Execute();
	}

	/// <summary>
	/// Buys at least amount of what the store row storeId converts to, in whole packs, paying in
	/// the currency it converts from. The server answers with the new inventory; callback gets
	/// false when the player can't pay.
	/// </summary>
	public void ConvertCurrency(string storeId, MessageCallback callback, int amount = 1)
	{
		TFServerOp op = Multiplayer.Multiplayer.ConvertCurrency(SessionManager.Instance.theSession, storeId, amount, callback);
		ICMultiplayer.Instance.BlockTillMessage(Multiplayer.Multiplayer.CONVERT_CURRENCY, null, op);
		op.Execute();
	}
}
