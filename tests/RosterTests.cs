using MisaFen;
using UnityEngine;
using Xunit;

// Issue 10: the roster, driven from the start.
public class RosterTests
{
	[Fact]
	public void RosterListsTheSuperstarsStrongestFirst()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("RosterButton", "Wrestler_wrestler_striker");
		Transform tiles = GameObject.Find("Tiles").transform;
		Assert.Equal(Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Count, tiles.childCount);
		for (int i = 1; i < tiles.childCount; i++)
		{
			Assert.True(tiles.GetChild(i - 1).GetComponent<WrestlerTileScript>().Wrestler.Talent >= tiles.GetChild(i).GetComponent<WrestlerTileScript>().Wrestler.Talent);
		}
	}
}
