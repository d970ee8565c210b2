/*
 * Drives the FrontEnd debug menu's widgets by calling them directly. OpenDebugMenu brings the menu
 * up through the More menu. Each test then feeds one widget (the dropdown, the text prompt or the
 * ODL panel) and checks what it shows and what it reports to its listeners.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The debug menu of the FrontEnd scene. It hides itself at start; the More menu's debug
// entry shows it. Nothing in the game gives its dropdown options or opens its prompt.
public class DebugTests
{
	static GameObject OpenDebugMenu()
	{
		GameRun.ToFrontEnd();
		// The menu is searched among all objects because it starts inactive, as the next assert
		// confirms.
		GameObject menu = EngineLoop.AllGameObjects().Single(g => g.name == "DebugMenu");
		Assert.False(menu.activeSelf);
		GameRun.Tap("MoreButton");
		GameRun.RunUntil(() => GameObject.Find("DebugMenuButton") != null);
		GameRun.Tap("DebugMenuButton");
		Assert.True(menu.activeSelf);
		return menu;
	}

	[Fact]
	public void TheDropdownListsItsOptionsAndReportsTheTappedOne()
	{
		// Passing true makes the search include inactive children, since the dropdown stays hidden
		// until Open.
		DebugMenuDropdown dropdown = OpenDebugMenu().GetComponentInChildren<DebugMenuDropdown>(true);
		List<int> chosen = new List<int>();
		dropdown.onSelect.AddListener(chosen.Add);
		// A null first argument still yields the header "Menu", as asserted below.
		dropdown.Init(null, new[] { "CycleWrestlers", "SuspendAI" });
		dropdown.Open();
		GameRun.Run(1);

		Assert.Equal("Menu", GameObject.Find("DropdownHeader").GetComponent<LORNETIATextMeshProUGUI>().text);
		// Option 0 starts disabled. Tapping SuspendAI reports index 1, sets selectionText and
		// makes option 0 tappable again.
		Assert.False(GameObject.Find("CycleWrestlers").GetComponent<Button>().interactable);
		GameRun.Tap("SuspendAI");
		Assert.Equal(new[] { 1 }, chosen);
		Assert.Equal("SuspendAI", dropdown.selectionText);
		Assert.True(GameObject.Find("CycleWrestlers").GetComponent<Button>().interactable);
		GameRun.Tap("DropdownClose");
		Assert.Null(GameObject.Find("DebugDropdown"));
	}

	[Fact]
	public void TheTextPromptPassesWhatWasTypedButNotAnEscapedEdit()
	{
		DebugTextInput prompt = OpenDebugMenu().GetComponentInChildren<DebugTextInput>(true);
		List<string> entered = new List<string>();
		prompt.onTextInputEvent.AddListener(entered.Add);
		Assert.True(prompt.Open("Player name", "old"));
		// A second Open while the prompt is up returns false, and the header stays "Player name".
		Assert.False(prompt.Open("Again"));
		GameRun.Run(1);

		InputField field = GameObject.Find("TextInputField").GetComponent<InputField>();
		field.text = "";
		field.Append("Tester");
		field.DeactivateInputField();
		// Only one entry is expected after both calls, so the deactivation passed true must not
		// hand the text on.
		field.DeactivateInputField(true);
		Assert.Equal(new[] { "Tester" }, entered);
		Assert.Equal("Player name", GameObject.Find("TextInputHeader").GetComponent<LORNETIATextMeshProUGUI>().text);
	}

	[Fact]
	public void TheODLPanelListsTheManifestsUIBundlesAndLoadsEachImage()
	{
		OpenDebugMenu();
		GameRun.Tap("ODLPopulateButton");

		DebugODLTileScript[] tiles = GameObject.Find("ODLTiles").GetComponentsInChildren<DebugODLTileScript>();
		// Three tiles, two of whose paths differ only in case, each with its image component
		// enabled.
		Assert.Equal(new[] { "UI/Misc/RBE_Logo", "ui/misc/rbe_logo", "ui/store/store_banner" }, tiles.Select(t => t.pathLabel.text));
		Assert.All(tiles, t => Assert.True(t.im.enabled));
		GameRun.Tap("ODLClearButton");
		// Clearing removes every tile from ODLTiles.
		Assert.Equal(0, GameObject.Find("ODLTiles").transform.childCount);
	}
}
