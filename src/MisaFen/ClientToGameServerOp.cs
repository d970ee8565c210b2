namespace MisaFen
{
	/// <summary>
	/// Ids of operations the client sends; the answer comes back with the same id.
	/// </summary>
	public static class ClientToGameServerOp
	{
		public const int HealWrestlerMax = 7006;
		public const int HealWrestlerListMax = 7012;
	}
}
