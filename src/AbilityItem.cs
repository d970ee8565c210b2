public class AbilityItem
{
	public AbilityItem(AbilityData d, bool passive, bool x) { }
}
