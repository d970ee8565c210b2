/*
 * Covers startup and settings paths: a broken blueprint, renewed terms, bans, power and language
 * options and the back key. Relaunch resets the engine loop, the quit flag, the server and the
 * scene table, then loads the first scene, so a test can check what survives a restart on the same
 * save. Shown reads a named text object or gives null, which lets waits poll before a popup
 * exists. OpenFromMore taps through the More menu and waits until the UI manager has no queued
 * screens and is not busy.
 */
using System;
using System.IO;
using MisaFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Data errors, terms, bans, language, power options, back key.
public class StartUpJobTests
{
	// Starts the program again on the same save folder, as a second launch of the host does.
	static void Relaunch()
	{
		EngineLoop.Reset();
		// Cleared so a quit asked for in the run before does not carry into this one.
		Application.quitRequested = false;
		GameServer.GameServer.Reload();
		// Emptied before the first scene loads from a freshly filled table.
		SceneManager.scenes.Clear();
		SceneManager.LoadFirstScene(Program.FillSceneTable());
	}

	static string Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<TMPro.LORNETIATextMeshProUGUI>().text;
	}

	// Opens a setting from the bottom menu's More menu, as a player does.
	static void OpenFromMore(string entry)
	{
		GameRun.Tap("MoreButton");
		GameRun.RunUntil(() => GameObject.Find(entry) != null);
		GameRun.Tap(entry);
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.QueueCount == 0 && !Singleton<UIManager>.Instance.isScreenBusy);
	}

	[Fact]
	public void BrokenBlueprintStopsLoadingWithTheRestartMessage()
	{
		string data = Application.dataPath;
		// A unique temp folder, so only the copy gets damaged.
		string copy = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
		{
			// Relative paths keep the copy's layout the same as the data folder's.
			string to = Path.Combine(copy, Path.GetRelativePath(data, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		// An object that stops after its first key cannot be parsed.
		File.WriteAllText(Path.Combine(copy, "Blueprints", "db_Tips.json"), "[{\"ID\": ");
		// Restored in the finally block so later tests load the intact data.
		Application.dataPath = copy;
		try
		{
			GameRun.Start();
			GameRun.RunUntil(() => Shown("SimplePopup_Title") == "DATA ERROR");
			Assert.Equal("Failed to Parse\nBlueprints/db_Tips.json", Shown("SimplePopup_Body"));
			Assert.Equal("Restart", Shown("SimplePopup_OK"));
			// A hundred more frames show loading stays stopped.
			GameRun.Run(100);
			Assert.False(LoadingManager.IsDoneLoading());
			Assert.False(SessionManager.Instance.IsReady());
		}
		finally
		{
			Application.dataPath = data;
		}
	}

	[Fact]
	public void OlderTermsVersionAsksAgainAndStoresTheAcceptance()
	{
		GameRun.ToFrontEnd();
		// One below the current version, saved so the relaunch reads it.
		PlayerInfoScript.Instance.SaveData.PlayerData.SetExperience("ToS_Version", MiscParams.ToSVersion - 1);
		PlayerInfoScript.Instance.SaveWPForTutorialBlockComplete();
		GameRun.Run(10);

		Relaunch();
		// The first relaunch asks for the terms again.
		GameRun.RunUntil(() => GameObject.Find("CheckmarkButton") != null);
		GameRun.Tap("CheckmarkButton");
		GameRun.Tap("AcceptButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		GameRun.Run(10);

		// The second relaunch must reach the front end without the terms, the new version stored.
		Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		int version;
		Assert.True(PlayerInfoScript.Instance.SaveData.PlayerData.GetExperience("ToS_Version", out version));
		Assert.Equal(MiscParams.ToSVersion, version);
		Assert.Null(GameObject.Find("CheckmarkButton"));
	}

	[Fact]
	public void BannedPlayerIsBlockedAsTheBanSays()
	{
		GameRun.ToFrontEnd();
		string id = ICMultiplayer.LoggedInPlayerID;
		// A one-day temporary ban on tournaments and chat with the reason "spam"; the call must
		// report true.
		Assert.True(GameServer.GameServer.Ban(id, (int)WPPlayerData.BanType.TournamentAndChat, (int)WPPlayerData.BanStatus.TempBan, DateTime.UtcNow.AddDays(1), "spam"));

		Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		UserSuspensionManager bans = UserSuspensionManager.Instance;
		Assert.True(bans.PlayerBannedFromChat && bans.PlayerBannedFromTournaments);
		// The tournament's entry shows the ban instead of the PVP hub.
		GameRun.Tap("PlayButton");
		GameRun.Run(30);
		GameRun.Tap("RivalriesButton");
		GameRun.Run(60);
		Assert.Equal("Chat and tournaments suspended", Shown("SimplePopup_Title"));
		Assert.Contains("spam", Shown("SimplePopup_Body"));
		Assert.Null(Singleton<UIManager>.Instance.TryGetScreen<PVPHubScreenController>());
		GameRun.Tap("SimplePopup_OK");
		// Asking for chat afterwards is also blocked and shows the ban body.
		Assert.True(bans.BlockChatAccessIfRequested());
		Assert.Equal(bans.BanBody, Shown("SimplePopup_Body"));
	}

	[Fact]
	public void PlayerBannedFromTheWholeGameStaysOutOfTheFrontEnd()
	{
		GameRun.ToFrontEnd();
		// A permanent ban on the whole game with the reason "cheating".
		GameServer.GameServer.Ban(ICMultiplayer.LoggedInPlayerID, (int)WPPlayerData.BanType.EntireApp, (int)WPPlayerData.BanStatus.PermaBan, DateTime.UtcNow.AddDays(1), "cheating");

		Relaunch();
		// Waits for the ban title, then 100 frames show the front end is never reached.
		GameRun.RunUntil(() => Shown("SimplePopup_Title") == UserSuspensionManager.Instance.BanTitle);
		GameRun.Run(100);
		Assert.False(GameRun.InFrontEnd);
		GameRun.Tap("SimplePopup_OK");
		// OK on the ban popup asks the program to quit.
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void PowerOptionsTurnLowPowerOnAndOffAndKeepIt()
	{
		GameRun.ToFrontEnd();
		OpenFromMore("PowerOptionsButton");
		Assert.False(GameObject.Find("LowPowerToggle").GetComponent<Toggle>().isOn);
		// Toggle, confirm and accept; the preference is stored as 1 at once, then the game leaves
		// and returns to the front end.
		GameRun.Tap("LowPowerToggle");
		GameRun.Tap("PowerOKButton");
		GameRun.Tap("SimplePopup_OK");
		Assert.Equal(1, PlayerPrefs.GetInt("forceLowEndDevice"));
		GameRun.RunUntil(() => !GameRun.InFrontEnd);
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		Assert.True(KFFLODManager.IsLowEndDevice());

		OpenFromMore("PowerOptionsButton");
		Assert.True(GameObject.Find("LowPowerToggle").GetComponent<Toggle>().isOn);
		GameRun.Tap("LowPowerToggle");
		GameRun.Tap("PowerOKButton");
		GameRun.Tap("SimplePopup_OK");
		Assert.Equal(0, PlayerPrefs.GetInt("forceLowEndDevice"));
		// Turning it off stores 0 and clears the force flag without waiting for a reload.
		Assert.False(KFFLODManager.forceLowEndDevice);
	}
	// The language toggles are copies of one template: the index-th of them, then OK.
	static void Choose(int index)
	{
		GameRun.Tap("LanguageName", index);
		GameRun.Tap("LanguageOKButton");
	}

	[Fact]
	public void SwitchingLanguageReloadsTheTextsInTheChosenLanguage()
	{
		GameRun.ToFrontEnd();
		OpenFromMore("LanguageButton");
		// The second entry differs from English, so the confirm popup shows, still in English.
		Choose(2);
		Assert.Equal("Language", Shown("SimplePopup_Title"));
		try
		{
			GameRun.Tap("SimplePopup_OK");
			GameRun.RunUntil(() => !GameRun.InFrontEnd);
			GameRun.RunUntil(() => GameRun.InFrontEnd);
			Assert.Equal("FR", PlayerPrefs.GetString("M2H_lastLanguage"));

			OpenFromMore("LanguageButton");
			Choose(1);
			Assert.Equal("Langue", Shown("SimplePopup_Title"));
		}
		finally
		{
			// Runs even when a check fails, so later tests start in English.
			Language.SwitchLanguage("EN");
		}
	}

	// OK on the current language closes the screen, asking nothing.
	[Fact]
	public void OKOnTheCurrentLanguageClosesTheScreen()
	{
		GameRun.ToFrontEnd();
		OpenFromMore("LanguageButton");
		Choose(1);
		// No popup opens, and the screen must close within 100 frames.
		Assert.Null(GameObject.Find("SimplePopup_Title"));
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<SwitchLanguageScreen>() == null, 100);
	}

	// The back key, pressed and let go as the host's "key Escape" does.
	public static void Back()
	{
		// The key is held for one frame and released; the five frames after let the screens react.
		Input.SetKey(KeyCode.Escape, true);
		GameRun.Run(1);
		Input.SetKey(KeyCode.Escape, false);
		Input.EndFrame();
		GameRun.Run(5);
	}

	[Fact]
	public void BackKeyClosesAPromptBeforeTheScreenUnderItAndAsksToQuitAtTheFrontEnd()
	{
		GameRun.ToFrontEnd();
		// Waits until the back button manager exists and can process, so the first press is
		// handled.
		GameRun.RunUntil(() => Singleton<BackButtonManager>.HasInstance && Singleton<BackButtonManager>.Instance.canProcess);
		Back();
		Assert.Equal("!!QUIT_GAME_TITLE", Shown("SimplePopup_Title"));
		// The second press closes the quit prompt without quitting.
		Back();
		Assert.Null(GameObject.Find("SimplePopup_Title"));
		Assert.False(Application.quitRequested);

		OpenFromMore("LanguageButton");
		Choose(2);
		Assert.NotNull(GameObject.Find("SimplePopup_Title"));
		// The first press closes only the popup, leaving the language screen; the next closes that
		// screen back to the More menu.
		Back();
		Assert.Null(GameObject.Find("SimplePopup_Title"));
		Assert.NotNull(Singleton<UIManager>.Instance.TryGetScreen<SwitchLanguageScreen>());
		Back();
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TryGetScreen<SwitchLanguageScreen>() == null);
		Assert.NotNull(Singleton<UIManager>.Instance.TryGetScreen<MoreMenuController>());
	}
}
