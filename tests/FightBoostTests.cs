using MisaFen;
using UnityEngine;
using Xunit;

// The live battle boosts, built as the battle starts.
public class FightBoostTests
{
	// The flyer's first gear slot holds Boost_Gear_Health (+2% health, db_JaegerGear and
	// db_Boost_Elnevan): filled, as equipping its crafted gear does, it raises the battle's health.
	[Fact]
	public void AnEquippedGearsHealthBoostRaisesTheSuperstarsHealthInBattle()
	{
		RouteTests.ToPreMatch();
		WrestlerItem flyer = Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>().PlayerTeam[0];
		flyer.GearSlotState[0] = true;
		GameRun.Tap("FightButton");
		BattleTests.ToPlayerTurn();

		PlayerState player = WPGame.Instance.UserPlayers[0];
		int boosted = Mathf.CeilToInt(flyer.HP * 1.02f);
		Assert.True(boosted > flyer.HP);
		Assert.Equal(boosted, (int)player.MaxHP);
		Assert.Equal(boosted, (int)player.HP);
		Assert.Equal(boosted.ToString(), BattleHUDControllerATL.Instance.GetHeroPortrait(player).healthAmtText.text);
	}
}
