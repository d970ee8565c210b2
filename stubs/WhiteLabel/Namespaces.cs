// Stand-in for the chat and message library's namespaces (WhiteLabel.Messages, WhiteLabel.Proxy,
// MessageFactory). The game names them in using directives only and calls nothing in them, so each
// holds just one empty type that makes the namespace exist.

namespace WhiteLabel.Messages
{
	public static class MessagesNamespace
	{
	}
}

namespace WhiteLabel.Proxy
{
	public static class ProxyNamespace
	{
	}
}

namespace MessageFactory
{
	public static class MessageFactoryNamespace
	{
	}
}
