using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// Starts the program as the host does, on a fresh save folder, and drives it as a player would.
public static class GameRun
{
	static readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

	public static void Start()
	{
		log.Clear();
		Application.logMessageReceived -= Keep;
		Application.logMessageReceived += Keep;
		EngineLoop.Reset();
		Application.quitRequested = false;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		GameServer.GameServer.Reload();
		// What one run leaves in the game's static state does not carry into the next.
		MisaFen.ICMultiplayer.Reset();
		InputLock.ForceUnlock();
		InputLock.StopButtonLock();
		PostMatchUtils.ResetEndMatchResult();
		PostMatchUtils.matchWarScore = null;
		SceneManager.scenes.Clear();
		SceneManager.LoadFirstScene(Program.FillSceneTable());
	}

	static void Keep(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Log && type != LogType.Warning)
		{
			log.AppendLine(type + ": " + condition + "\n" + stackTrace);
		}
	}

	// The exceptions that the game logs while play runs, one a line.
	public static string Exceptions(Action play)
	{
		System.Text.StringBuilder errors = new System.Text.StringBuilder();
		Application.LogCallback keep = (condition, stackTrace, type) => { if (type == LogType.Exception) errors.AppendLine(condition); };
		Application.logMessageReceived += keep;
		try
		{
			play();
		}
		finally
		{
			Application.logMessageReceived -= keep;
		}
		return errors.ToString();
	}

	public static void Run(int frames)
	{
		EngineLoop.Run(frames);
	}

	// Taps the index-th (from 1) active object of that name and lets five frames pass, as the
	// host's "tap NAME N" does.
	public static void Tap(string name, int index = 1)
	{
		EventSystem.Tap(Program.Named(name, index));
		Run(5);
	}

	// Runs frames until the condition holds, or fails after the given number.
	public static void RunUntil(Func<bool> condition, int frames = 3000)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			EngineLoop.Step();
		}
		if (!condition())
		{
			throw new TimeoutException("condition not met after " + frames + " frames; the log:\n" + log + "\nscene " + SceneManager.GetActiveScene().name + ": " + string.Join(", ", System.Linq.Enumerable.Select(EngineLoop.Roots(), g => g.name)));
		}
	}

	// A new player's launch: log in, load, accept the terms, play the tutorial's steps (it ends by
	// loading the first fight).
	public static void ThroughTheTutorial()
	{
		Start();
		RunUntil(() => GameObject.Find("CheckmarkButton") != null);
		Tap("CheckmarkButton");
		Tap("AcceptButton");
		while (!MisaFen.Singleton<TutorialController>.Instance.IsFTUEComplete())
		{
			RunUntil(() => GameObject.Find("ContinueButton") != null);
			Tap("ContinueButton");
		}
	}

	// A new player's launch up to the front end: the tutorial, then launch again: the finished
	// tutorial is not shown again and the front end opens.
	public static void ToFrontEnd()
	{
		ThroughTheTutorial();
		Run(10);
		Relaunch();
		RunUntil(() => InFrontEnd);
	}

	// Starts the program again on the same save folder, as a second launch of the host does.
	public static void Relaunch()
	{
		EngineLoop.Reset();
		InputLock.ForceUnlock();
		InputLock.StopButtonLock();
		Application.quitRequested = false;
		GameServer.GameServer.Reload();
		SceneManager.scenes.Clear();
		SceneManager.LoadFirstScene(Program.FillSceneTable());
	}

	public static bool InFrontEnd
	{
		get { return MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.InFrontEnd() && MisaFen.Singleton<MainMenuController>.HasInstance && MisaFen.Singleton<MainMenuController>.Instance.isPopulated; }
	}
}
