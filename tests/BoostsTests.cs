using System.Linq;
using MisaFen;
using Xunit;

// Issue 19: boosts.
public class BoostsTests
{
	[Fact]
	public void ABoostWhoseTimeHasRunOutNoLongerApplies()
	{
		GameRun.ToFrontEnd();
		WrestlerItem wrestler = PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers.First();
		BoostData expired = BoostDataManager.Instance.GetData("Boost_Event_Old");

		Assert.True(expired.IsBoostActive(wrestler.Form));
		Assert.DoesNotContain(expired, BoostDataManager.Instance.GetActiveBoosts(wrestler.Form, MatchMode.PVE));
	}
}
