using MisaFen;
using UnityEngine;
using Xunit;

// Issue 7: the pre-match screen and the battle HUD.
public class HudTests
{
	[Fact]
	public void PreMatchShowsBothTeamsBeforeTheFight()
	{
		GameRun.ToFrontEnd();
		// What the quest tile's Go does once its hide tween ends.
		QuestData quest = DataManagerCore<QuestDataManager, QuestData>.Instance.GetData("Chapter1_Q1");
		PreMatchController.OpenPvePrematch(quest, 0);
		GameRun.RunUntil(() => GameObject.Find("FightButton") != null);

		PVEPrepScreenController screen = Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>();
		Assert.Single(screen.PlayerTeam);
		Assert.Equal(screen.PlayerTeam[0].Form.Name, screen.playerBlades[0].NameText.text);
		Assert.Equal(quest.SetLoadouts.Count, screen.OpponentTeam.Count);
		Assert.Equal(screen.OpponentTeam[0].Form.Name, screen.opponentBlades[0].NameText.text);
		Assert.True(screen.opponentBlades[0].gameObject.activeInHierarchy);
		Assert.False(screen.OpponentBladePrefab.activeSelf);
	}
}
