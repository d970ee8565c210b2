using System.Collections.Generic;

namespace MisaFen
{
	/// <summary>
	/// One request to the game server. It is built by Multiplayer.Multiplayer, may be registered
	/// with ICMultiplayer.BlockTillMessage, and is sent by Execute. The server answers with the
	/// same message id; the callback runs after every message of the answer was handled.
	/// </summary>
	public class TFServerOp
	{
		public int MessageId;
		public Dictionary<string, object> Args;
		public MessageCallback Callback;

		public TFServerOp(int messageId, Dictionary<string, object> args, MessageCallback callback)
		{
			MessageId = messageId;
			Args = args ?? new Dictionary<string, object>();
			Callback = callback;
		}

		public void Execute()
		{
			ICMultiplayer.Instance.Send(this);
		}

		/// <summary>
		/// The last answer to this message in HTTP terms: 200 when it succeeded, 401 when the server
		/// does not know the player, 404 when it does not know the message, 400 for another error.
		/// </summary>
		public int Status()
		{
			int errorCode = ICMultiplayer.Instance.GetMessageResponse(MessageId).errorCode;
			if (errorCode >= ICErrorCode.OK)
			{
				return 200;
			}
			return errorCode == ICErrorCode.NOT_LOGGED_IN ? 401 : errorCode == ICErrorCode.UNKNOWN_MESSAGE ? 404 : 400;
		}

		/// <summary>
		/// The server's text with the last answer to this message.
		/// </summary>
		public string Response()
		{
			return ICMultiplayer.Instance.GetMessageResponse(MessageId).errorMessage;
		}
	}
}
