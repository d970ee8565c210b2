using System;

namespace MisaFen
{
	/// <summary>
	/// Marks an ICMultiplayer method as the handler of the server message with this id. The
	/// method takes (int message, List&lt;object&gt;.Enumerator dataEnumerator).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class CommMessageHandlerAttribute : Attribute
	{
		public int MessageId;

		public CommMessageHandlerAttribute(int messageId)
		{
			MessageId = messageId;
		}
	}
}
