public class RewardRangeEntry
{
}
