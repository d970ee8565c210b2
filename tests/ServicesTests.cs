using System.Collections.Generic;
using System.Linq;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using LeanplumSDK;
using MisaFen;
using UnityEngine;
using Xunit;

// Issue 22: the analytics services that the StartUp scene holds get the game's events.
public class ServicesTests
{
	// The events that the AWS service has recorded (its app id is set in data/prefabs/services.txt).
	static List<CustomEvent> AwsEvents()
	{
		return MobileAnalyticsManager.GetOrCreateInstance("local-app", new CognitoAWSCredentials("pool", RegionEndpoint.USEast1), RegionEndpoint.USEast1, null).RecordedEvents;
	}

	[Fact]
	public void AWonBattleIsSentWithItsQuestAndStars()
	{
		GameRun.ToFrontEnd();
		AwsEvents().Clear();
		PlayerInfoScript.Instance.StateData.SetActiveQuest(QuestDataManager.Instance.GetData("Chapter1_Q2", true), null);
		WPGame.Instance.Teams[0].players = WPGame.Instance.UserPlayers;
		// As the battle's start tracks it; then it ends as BattleServerController.OnMatchOver ends it.
		WPAnalyticsManager.Instance.TrackBattleStart();
		PostMatchUtils.ResetEndMatchResult();
		PostMatchUtils.StartPostMatch(true);
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Default", "Chapter1", "Chapter1_Q2", true, 0, 0, 0,
			new string[0], new int[0], 1, 0, 0, 0, 0, 0, new float[0], new string[0], string.Empty, new Dictionary<string, int>(), null);
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		GameRun.RunUntil(() => PostMatchUtils.resultReceived);

		CustomEvent ended = AwsEvents().Single(e => e.EventType == "play_ends");
		Assert.Equal("Chapter1_Q2", ended.AllAttributes["map_name"]);
		Assert.Equal(1, ended.AllMetrics["stars"]);
	}

	[Fact]
	public void SegmentationVariablesAreDefinedWithLeanplumAndReadBackByTheAdsAndOffers()
	{
		GameRun.ToFrontEnd();
		GameRun.RunUntil(() => DetachedSingleton<GameSegmentationManager>.Instance.IsInitialized && Leanplum.UserId != null);
		Leanplum.TrackedEvents.Clear();

		Assert.Equal("false", ((Var<string>)Leanplum.Variables["ads.Interstitial"]).Value);
		Assert.False(DetachedSingleton<GameSegmentationManager>.Instance.IsAdvertPlacementActive(WPAdsPlacementType.Interstitial));
		WPAnalyticsManager.Instance.SendLeanPlumSegmentDataTrack();
		Leanplum.TrackedEvent sent = Leanplum.TrackedEvents.Single(e => e.Name == "offer_segments");
		Assert.Equal(new[] { "device_token" }, sent.Parameters.Keys);
	}

	// A manager of the game's own would add its notifications; the base's rule is what is tested.
	class PauseNotifications : LORNETIALocalNotificationManager<PauseNotifications>
	{
		public override void ScheduleLocalNotifications()
		{
			base.ScheduleLocalNotifications();
			ScheduleLocalNotification(3600, "Come back");
		}
	}

	[Fact]
	public void NotificationsAreScheduledOnPauseAndCancelledOnResume()
	{
		GameRun.ToFrontEnd();
		new GameObject("Notifications").AddComponent<PauseNotifications>();
		GameRun.Run(1);

		EngineLoop.Broadcast("OnApplicationPause", true);
		EngineLoop.Broadcast("OnApplicationPause", true);
		Assert.Equal(new[] { "Come back" }, Prime31.EtceteraAndroid.Scheduled.Select(n => n.Title));
		EngineLoop.Broadcast("OnApplicationPause", false);
		Assert.Empty(Prime31.EtceteraAndroid.Scheduled);
	}

	[Fact]
	public void ARefusedFacebookLoginLeavesTheDeviceAccountAndTheGameGoesOn()
	{
		GameRun.ToFrontEnd();
		WPFacebookManager.Instance.Link();
		GameRun.Run(5);

		Assert.False(WPFacebookManager.Instance.IsLoggedIn());
		Assert.Equal("device", SessionManager.Instance.theSession.authMethod);
		FrontEndTests.TapUntil("RosterButton", "SuperstarsTab");
	}
}
