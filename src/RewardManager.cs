public class RewardManager
{
}
