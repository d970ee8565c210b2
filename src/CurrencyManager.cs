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
}
