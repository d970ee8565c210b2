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
	}
}
