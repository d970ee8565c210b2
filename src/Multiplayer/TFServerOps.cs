namespace Multiplayer
{
	public static class TFServerOps
	{
		/// <summary>
		/// Ids of the alliance (syndicate) messages.
		/// </summary>
		public static class eMessages
		{
			public const int SYNDICATE_OP_SET_HEADLINE_RESPONSE = 230;
			public const int SYNDICATE_OP_PURCHASE_LOGO_RESPONSE = 240;
			public const int SYNDICATE_OP_SET_LOGO_RESPONSE = 250;
		}
	}
}
