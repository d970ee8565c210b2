using System.Collections.Generic;
using System.Linq;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using LeanplumSDK;
using MisaFen;
using UnityEngine;
using Xunit;

// The analytics services that the StartUp scene holds get the game's events.
public class ServicesTests
{
	// The events that the AWS service has recorded (its app id is set in data/prefabs/services.txt).
	static List<CustomEvent> AwsEvents()
	{
		return MobileAnalyticsManager.GetOrCreateInstance("local-app", new CognitoAWSCredentials("pool", RegionEndpoint.USEast1), RegionEndpoint.USEast1, null).RecordedEvents;
	}

	// From the front end by taps: the quest's pre-match, its fight, and its win (all opponents
	// down), up to the post-match's leaving to the front end.
	static void WinQuest(string questId)
	{
		RouteTests.ToChapterTiles();
		GameRun.Tap("ChapterTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find(questId) != null, 300);
		GameRun.Tap(questId);
		GameRun.Tap("GoButton");
		GameRun.RunUntil(() => GameObject.Find("FightButton") != null, 300);
		GameRun.Tap("FightButton");
		BattleTests.ToPlayerTurn();
		foreach (PlayerState opponent in WPGame.Instance.OpponentPlayers)
			opponent.HP = 0;
		BattleServerController.OnMatchOver(true);
		PostMatchTests.ToExit();
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TryGetScreen<PostMatchVictoryController>() == null);
	}

	// The pre-match's fight starts the battle's tracking and its win completes it; the
	// rank that the second win's XP reaches is sent too.
	[Fact]
	public void WonBattlesAndTheRankUpTheyGiveAreSentWithTheQuestAndStars()
	{
		GameRun.ToFrontEnd();
		AwsEvents().Clear();
		WinQuest("Chapter1_Q1");
		Assert.Equal("Chapter1_Q1", AwsEvents().Single(e => e.EventType == "play_starts").AllAttributes["map_name"]);
		CustomEvent ended = AwsEvents().Single(e => e.EventType == "play_ends");
		Assert.Equal("Chapter1_Q1", ended.AllAttributes["map_name"]);
		Assert.Equal(1, ended.AllMetrics["stars"]);
		Assert.DoesNotContain(AwsEvents(), e => e.EventType == "player_level_ups");

		WinQuest("Chapter1_Q2");
		Assert.Equal(2, PlayerInfoScript.Instance.SaveData.PlayerData.GetPlayerRank());
		Assert.Equal(2, AwsEvents().Single(e => e.EventType == "player_level_ups").AllMetrics["new_level"]);
	}

	[Fact]
	public void SegmentationVariablesAreDefinedWithLeanplumAndReadBackByTheAdsAndOffers()
	{
		Leanplum.TrackedEvents.Clear();
		GameRun.ToFrontEnd();
		GameRun.RunUntil(() => DetachedSingleton<GameSegmentationManager>.Instance.IsInitialized && Leanplum.UserId != null);

		Assert.Equal("false", ((Var<string>)Leanplum.Variables["ads.Interstitial"]).Value);
		Assert.False(DetachedSingleton<GameSegmentationManager>.Instance.IsAdvertPlacementActive(WPAdsPlacementType.Interstitial));
		// The front end's load sends the offer segments once the segmentation is in.
		GameRun.RunUntil(() => Leanplum.TrackedEvents.Any(e => e.Name == "offer_segments"));
		Leanplum.TrackedEvent sent = Leanplum.TrackedEvents.Single(e => e.Name == "offer_segments");
		Assert.Equal(new[] { "device_token" }, sent.Parameters.Keys);
	}

	// The tutorial's end reaches Adjust as its milestone, and only once.
	[Fact]
	public void TheTutorialsEndIsSentToAdjustOnce()
	{
		com.adjust.sdk.Adjust.TrackedEvents.Clear();
		GameRun.ToFrontEnd();
		GameRun.Run(10);
		Assert.Equal(new[] { "tutorial" }, com.adjust.sdk.Adjust.TrackedEvents.Select(e => e.EventToken));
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
		GameRun.Tap("MoreButton");
		GameRun.RunUntil(() => GameObject.Find("FacebookConnectButton") != null);
		GameRun.Tap("FacebookConnectButton");
		GameRun.Tap("MoreCloseButton");

		Assert.False(WPFacebookManager.Instance.IsLoggedIn());
		Assert.Equal("device", SessionManager.Instance.theSession.authMethod);
		FrontEndTests.TapUntil("RosterButton", "SuperstarsTab");
	}
}
