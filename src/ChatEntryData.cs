/// <summary>
/// Scroller row of one chat entry; the row kinds pick their tile prefab from the entry.
/// </summary>
public abstract class ChatEntryData : MultiViewScrollerData
{
	public ChatEntryInfo chatInfo;

	protected ChatEntryData(ChatEntryInfo chatInfo)
	{
		this.chatInfo = chatInfo;
	}
}
