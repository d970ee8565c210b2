using MisaFen;
using UnityEngine;
using Xunit;

// Launch, log in, load the blueprints, reach the front end.
public class StartUpTests
{
	[Fact]
	public void LaunchLogsInLoadsEveryTableAndOpensTheFrontEnd()
	{
		GameRun.ToFrontEnd();

		Assert.True(SessionManager.Instance.IsReady());
		Assert.True(LoadingManager.IsDoneLoading());
		Assert.False(string.IsNullOrEmpty(ICMultiplayer.LoggedInPlayerID));
		Assert.True(GameRun.InFrontEnd);
	}
}
