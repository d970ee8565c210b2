/// <summary>
/// One boost as a superstar's info lists it: its icon, the text of what it gives, and the rarity
/// of the trainer it comes from (0 when it comes from no trainer).
/// </summary>
public class Boost
{
	public string IconName;
	public string BoostBenefit;
	public int Rarity;

	public Boost(string iconName, string boostBenefit, int rarity)
	{
		IconName = iconName;
		BoostBenefit = boostBenefit;
		Rarity = rarity;
	}
}
