/// <summary>
/// A reward a loot source can give and the range of its amount, from min to max.
/// </summary>
public class RewardRangeEntry
{
	public RewardEntry Entry;
	public int min;
	public int max;

	public RewardRangeEntry(RewardEntry _entry) : this(_entry, _entry.Amount)
	{
	}

	public RewardRangeEntry(RewardEntry _entry, int _amount)
	{
		Entry = _entry;
		min = _amount;
		max = _amount;
	}
}
