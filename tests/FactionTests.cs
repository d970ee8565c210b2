/*
 * Plays factions and chat through the front end. Two players on one server come from keeping one
 * device's PlayerPrefs file, starting a fresh player, and later writing that file back and
 * relaunching. Chat tests reset the relay's static instance so no earlier messages remain, and
 * they seed channels by publishing serialized ChatEntryInfo entries. Screens are read through the
 * text of named TextMeshPro objects.
 */
using MisaFen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Factions and chat.
public class FactionTests
{
	// From the front end: the faction button asks a new player's name, then opens the faction home.
	static FactionHomeController OpenFactionHome()
	{
		GameRun.ToFrontEnd();
		return OpenFactionHomeFromFrontEnd();
	}

	static FactionHomeController OpenFactionHomeFromFrontEnd()
	{
		GameRun.Tap("AllianceButton");
		// The name typed here comes back later as member name, chat sender and blocked user.
		GameObject.Find("SimplePopup_Input").GetComponent<InputField>().text = "Ana";
		GameRun.Tap("SimplePopup_OK");
		// The 30 frames after the home is on top let its lists fill before callers read them.
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is FactionHomeController);
		GameRun.Run(30);
		return (FactionHomeController)Singleton<UIManager>.Instance.TopScreen();
	}

	static string Text(string name)
	{
		// Looks an object up by name, so the name must be unique on screen when read.
		return GameObject.Find(name).GetComponent<TMPro.LORNETIATextMeshProUGUI>().text;
	}

	[Fact]
	public void FactionHomeShowsThePlayersFactionAndItsMembers()
	{
		OpenFactionHome();

		Assert.Equal("Faction 1", Text("Name"));
		// A new faction holds only its founder.
		Assert.Equal("1 / 30", Text("Members"));
		// The tile only, not its template.
		Assert.Null(GameObject.Find("FactionTile"));
		Assert.True(Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName());
	}

	[Fact]
	public void TheFactionTileOpensTheDetailsListingTheMembersWithTheirPower()
	{
		OpenFactionHome();
		GameRun.Tap("FactionTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("MemberTile(Clone)") != null);

		Assert.Null(GameObject.Find("MemberTile"));
		Assert.Equal("Ana", Text("MemberName"));
		// Member power and faction power agree at 196 because Ana is the only member.
		Assert.Equal("196", Text("MemberPower"));
		Assert.Equal("196", Text("FactionPower"));
	}

	// A second player on the same server: a new device's launch through the tutorial, then the
	// front end, as GameRun.ToFrontEnd plays it.
	static void NewPlayerOnTheSameServer()
	{
		// With PlayerPrefs cleared, the relaunch starts as a new player. Callers must read the old
		// prefs file before this.
		PlayerPrefs.DeleteAll();
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameObject.Find("CheckmarkButton") != null);
		GameRun.Tap("CheckmarkButton");
		GameRun.Tap("AcceptButton");
		// Each pass waits for Continue to reappear, then taps it, until the tutorial reports it is
		// complete.
		while (!Singleton<TutorialController>.Instance.IsFTUEComplete())
		{
			GameRun.RunUntil(() => GameObject.Find("ContinueButton") != null);
			GameRun.Tap("ContinueButton");
		}
		GameRun.Run(10);
		// A second relaunch after the tutorial lands in the front end, where callers continue.
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
	}

	static void ChooseTheLastLogo()
	{
		GameRun.Tap("FactionTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("EditButton") != null);
		GameRun.Tap("EditButton");
		GameRun.RunUntil(() => GameObject.Find("ChooseLogoButton") != null);
		GameRun.Tap("ChooseLogoButton");
		GameRun.RunUntil(() => GameObject.Find("Logos") != null);
		GameObject[] tiles = GameObject.Find("Logos").GetComponent<ScrollerController>().GetActiveCells();
		// Logo cells have no unique names, so the last active cell is tapped directly through the
		// event system.
		UnityEngine.EventSystems.EventSystem.Tap(tiles[tiles.Length - 1]);
		GameRun.Run(5);
		GameRun.Tap("BuyButton");
		GameRun.Run(30);
	}

	// Ana founds the faction, then Bea joins it from another device on the same server and opens
	// the faction home; returns Ana's device (its PlayerPrefs).
	static string AnaThenBeaInOneFaction()
	{
		OpenFactionHome();
		// Ana's prefs file is read before NewPlayerOnTheSameServer clears PlayerPrefs. The
		// returned string stands for her device in BackToDevice.
		string ana = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
		NewPlayerOnTheSameServer();
		GameRun.Tap("AllianceButton");
		GameObject.Find("SimplePopup_Input").GetComponent<InputField>().text = "Bea";
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => GameObject.Find("FactionTile(Clone)") != null);
		GameRun.Run(30);
		return ana;
	}

	// The program started on the device of those PlayerPrefs, up to its faction home.
	static void BackToDevice(string prefs)
	{
		System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), prefs);
		// Setting PlayerPrefs's private static values to null drops the prefs held in memory, so
		// the file just written is the one in effect after the relaunch.
		typeof(PlayerPrefs).GetField("values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		GameRun.Tap("AllianceButton");
		GameRun.RunUntil(() => GameObject.Find("FactionTile(Clone)") != null);
		GameRun.Run(30);
	}

	[Fact]
	public void ALogoChosenByOneMemberShowsToAnother()
	{
		string ana = AnaThenBeaInOneFaction();
		ChooseTheLastLogo();
		// Bea's choice shows as the logo's localization key.
		Assert.Equal("!!FACTION_LOGO_2", Text("Logo"));

		BackToDevice(ana);
		GameRun.Tap("FactionTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("MemberTile(Clone)") != null);

		// Back on Ana's device, the details count both members and show the logo Bea chose.
		Assert.Equal("2 / 30", Text("MemberCount"));
		Assert.Equal("!!FACTION_LOGO_2", Text("FactionLogo"));
	}

	[Fact]
	public void AMessageSentInFactionChatComesBackInTheList()
	{
		// The relay is cleared before anything opens chat, so only this test's message is listed.
		ClearRelay();
		OpenFactionHome();

		GameObject.Find("ChatInput").GetComponent<InputField>().text = "hello faction";
		GameRun.Tap("SendButton");

		Assert.Equal("hello faction", Text("Message"));
		// StartsWith leaves room for anything that follows the name in that text.
		Assert.StartsWith("Ana", Text("UserName"));
	}

	// A chat message from another member, as the relay hands it on.
	static string Entry(string udid, string name, string text)
	{
		ChatEntryInfo entry = new ChatEntryInfo { UDID = udid, UserName = name, Message = text, TimeOfSubmission = System.DateTime.UtcNow };
		// The serialized entry is the message body that Publish takes.
		return entry.Serialize();
	}

	// The chat relay lives as long as the process: each test starts from an empty one.
	static void ClearRelay()
	{
		typeof(PubNubManager_v2).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	static string[] ShownMessages()
	{
		// Reads the Message text of each tile under FactionChat, in child order.
		return System.Array.ConvertAll(GameObject.Find("FactionChat").GetComponentsInChildren<FactionMessageTileController>(), t => t.transform.Find("Message").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
	}

	// The program started again on the same save folder: the chat relay reads its messages anew.
	static void RelaunchToFrontEnd()
	{
		ClearRelay();
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
	}

	[Fact]
	public void AGlobalChatMessageSentFromTheChatButtonIsReadAfterARelaunch()
	{
		GameRun.ToFrontEnd();
		ClearRelay();
		// Thirty frames after clearing let the front end settle before the chat button is tapped.
		GameRun.Run(30);
		GameRun.Tap("ChatButton");
		GameObject.Find("SimplePopup_Input").GetComponent<InputField>().text = "Ana";
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => GameObject.Find("ChatWindowInput") != null);
		GameObject.Find("ChatWindowInput").GetComponent<InputField>().text = "hello world";
		GameRun.Tap("ChatSendButton");
		// Global chat shows each message as "name: text" in the single Messages text.
		Assert.Equal("Ana: hello world", Text("Messages"));

		RelaunchToFrontEnd();
		GameRun.Run(30);
		GameRun.Tap("ChatButton");
		GameRun.RunUntil(() => GameObject.Find("Messages") != null);
		Assert.Equal("Ana: hello world", Text("Messages"));
	}

	// The chat's faction tab joins the faction's channel itself, the faction home
	// not opened.
	[Fact]
	public void TheChatsFactionTabOpenedFirstShowsTheFactionsMessages()
	{
		GameRun.ToFrontEnd();
		ClearRelay();
		// The channel name is CHAT_PREFIX plus the player's faction name "Faction 1" and a fixed
		// suffix.
		PubNubManager_v2.Instance.Publish(Common.CHAT_PREFIX + "Faction 1_$Faction", Entry("other", "Bo", "hi team"));
		GameRun.Run(30);
		GameRun.Tap("ChatButton");
		GameObject.Find("SimplePopup_Input").GetComponent<InputField>().text = "Ana";
		GameRun.Tap("SimplePopup_OK");
		GameRun.RunUntil(() => GameObject.Find("AllianceTab") != null);
		GameRun.Tap("AllianceTab");
		Assert.Equal("Bo: hi team", Text("Messages"));
	}

	[Fact]
	public void JumpingToTheTopOfFactionChatAfterARelaunchLoadsOlderMessages()
	{
		GameRun.ToFrontEnd();
		ClearRelay();
		for (int i = 1; i <= 25; i++)
		{
			PubNubManager_v2.Instance.Publish(Common.CHAT_PREFIX + "Faction 1_$Faction", Entry("other", "Bo", "old " + i));
		}
		RelaunchToFrontEnd();
		OpenFactionHomeFromFrontEnd();
		// Of the 25 published messages, only 20 are loaded after the relaunch.
		Assert.Equal(20, ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION).chatEntries.Count);

		GameRun.Tap("JumpUp");
		GameRun.Run(30);

		Assert.Equal(25, ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION).chatEntries.Count);
		// chatEntries is a linked list. After JumpUp it holds all 25, with "old 1" first and shown
		// in the list.
		Assert.Equal("old 1", ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION).chatEntries.First.Value.Message);
		Assert.Contains("old 1", ShownMessages());
	}

	[Fact]
	public void BuyingALogoStoresItForTheFaction()
	{
		OpenFactionHome();
		// The choose-logo screen is pushed directly with an empty ScreenInfo instead of going
		// through the faction details.
		Singleton<UIManager>.Instance.QueuePush(FactionChooseLogoController.PREFAB_NAME, new UIScreen.ScreenInfo());
		// Either button marks the screen as ready, since the selected logo may or may not be
		// owned.
		GameRun.RunUntil(() => GameObject.Find("BuyButton") != null || GameObject.Find("UseButton") != null);

		// The tiles go by the logos' Index: the last is Logo2's.
		GameObject[] tiles = GameObject.Find("Logos").GetComponent<ScrollerController>().GetActiveCells();
		UnityEngine.EventSystems.EventSystem.Tap(tiles[tiles.Length - 1]);
		GameRun.Run(5);
		// The last logo is not owned yet, so Buy shows rather than Use.
		Assert.NotNull(GameObject.Find("BuyButton"));
		GameRun.Tap("BuyButton");
		GameRun.Run(30);

		Assert.True(Singleton<AllianceManager>.Instance.PlayerAlliance.IsLogoAvailable("Logo_02"));
		// The purchase is checked on both sides: the faction now holds Logo_02, and 500 soft
		// currency remain.
		Assert.Equal(500, PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount("SoftCurrency"));
		Assert.Null(GameObject.Find("ChosenLogo"));
	}

	[Fact]
	public void AMemberBlockedFromAChatMessagesSenderIsUnblockedInTheBlockedList()
	{
		// Bea sends from her device, and Ana reads the message after switching back.
		string ana = AnaThenBeaInOneFaction();
		GameObject.Find("ChatInput").GetComponent<InputField>().text = "hi from Bea";
		GameRun.Tap("SendButton");
		BackToDevice(ana);
		Assert.Contains("hi from Bea", ShownMessages());

		GameRun.Tap("UserName");
		// Tapping the sender's name opens a context popup, and its first option leads to the block
		// button.
		GameRun.Tap("SimplePopup_Context0");
		GameRun.RunUntil(() => GameObject.Find("BlockButton") != null);
		GameRun.Tap("BlockButton");
		GameRun.Run(30);
		// Once the sender is blocked, that sender's message leaves the list.
		Assert.DoesNotContain("hi from Bea", ShownMessages());

		GameRun.Tap("MoreButton");
		GameRun.RunUntil(() => GameObject.Find("BlockedUsersButton") != null);
		GameRun.Tap("BlockedUsersButton");
		GameRun.RunUntil(() => GameObject.Find("BlockedUser(Clone)") != null);
		Assert.Equal("Bea", Text("BlockedName"));
		GameRun.Tap("BlockedUser(Clone)");
		GameRun.Tap("SimplePopup_OK");
		// Confirming on the blocked row unblocks Bea, and the row is gone at once.
		Assert.Null(GameObject.Find("BlockedUser(Clone)"));

		GameRun.Tap("AllianceButton");
		GameRun.RunUntil(() => GameObject.Find("FactionChat") != null);
		GameRun.Run(30);
		// Reopening faction chat after the unblock shows Bea's message again.
		Assert.Contains("hi from Bea", ShownMessages());
	}
}
