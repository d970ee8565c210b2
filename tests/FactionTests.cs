using MisaFen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 16: factions and chat.
public class FactionTests
{
	// From the front end: the faction button asks a new player's name, then opens the faction home.
	static FactionHomeController OpenFactionHome()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("AllianceButton");
		GameObject.Find("SimplePopup_Input").GetComponent<InputField>().text = "Ana";
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionHomeController);
		GameRun.Run(30);
		return (FactionHomeController)Singleton<UIManager>.Instance.TopScreen();
	}

	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<TMPro.LORNETIATextMeshProUGUI>().text;
	}

	[Fact]
	public void FactionHomeShowsThePlayersFactionAndItsMembers()
	{
		OpenFactionHome();

		Assert.Equal("Faction 1", Text("Name"));
		Assert.Equal("1 / 30", Text("Members"));
		Assert.True(Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName());
	}

	[Fact]
	public void AMessageSentInFactionChatComesBackInTheList()
	{
		OpenFactionHome();

		GameObject.Find("ChatInput").GetComponent<InputField>().text = "hello faction";
		GameRun.Tap("SendButton");

		Assert.Equal("hello faction", Text("Message"));
		Assert.StartsWith("Ana", Text("UserName"));
	}
}
