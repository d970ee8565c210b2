// The start: builds the first scene of data/prefabs.txt (StartUp), steps the engine stand-in's frames and takes typed input.
// Commands, one a line: tap NAME [N] | type NAME TEXT | drag FROM TO [N [M]] | run N | key KEY | show | list | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
	const int FramesAfterInput = 5;

	public static int Main(string[] args)
	{
		Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(Path.GetTempPath(), "game-save");
		Directory.CreateDirectory(Application.persistentDataPath);
		// Ship the game's own code to the stand-in's type lookups.
		Assembly.Load("Game");
		SceneManager.LoadFirstScene(FillSceneTable());
		EngineLoop.Run(FramesAfterInput);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			try
			{
				if (!Command(words))
				{
					break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
		}
		return 0;
	}

	// Each scene is made of the prefabs named Scenes/<scene>/<object> in the prefab table
	// (data/prefabs.txt, then data/prefabs/*.txt); the first is the one that the program starts with.
	public static string FillSceneTable()
	{
		List<string> paths = Resources.PrefabPaths().Where(p => p.StartsWith("Scenes/")).ToList();
		foreach (string scene in paths.Select(p => p.Split('/')[1]).Distinct())
		{
			string prefix = "Scenes/" + scene + "/";
			List<string> prefabs = paths.Where(p => p.StartsWith(prefix) && p.IndexOf('/', prefix.Length) < 0).ToList();
			SceneManager.scenes.Add(new KeyValuePair<string, Action>(scene, () =>
			{
				foreach (string path in prefabs)
				{
					GameObject made = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path));
					made.name = path.Substring(prefix.Length);
				}
			}));
		}
		return SceneManager.scenes[0].Key;
	}

	static bool Command(string[] words)
	{
		switch (words[0].ToLowerInvariant())
		{
		case "quit":
			Application.Quit();
			return false;
		case "run":
			EngineLoop.Run(words.Length > 1 ? int.Parse(words[1]) : 1);
			break;
		case "tap":
			EventSystem.Tap(Named(words[1], words.Length > 2 ? int.Parse(words[2]) : 1));
			EngineLoop.Run(FramesAfterInput);
			break;
		case "type":
			UnityEngine.UI.InputField field = Named(words[1]).GetComponentInChildren<UnityEngine.UI.InputField>();
			field.text = "";
			field.Append(string.Join(" ", words.Skip(2)));
			field.DeactivateInputField();
			EngineLoop.Run(FramesAfterInput);
			break;
		case "drag":
			Drag(Named(words[1], words.Length > 3 ? int.Parse(words[3]) : 1), Named(words[2], words.Length > 4 ? int.Parse(words[4]) : 1));
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
			Input.SetKey(key, true);
			EngineLoop.Step();
			Input.SetKey(key, false);
			Input.EndFrame();
			EngineLoop.Run(FramesAfterInput);
			break;
		case "show":
			Show();
			break;
		case "list":
			foreach (GameObject go in EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy))
			{
				Console.WriteLine("  " + go.name);
			}
			break;
		default:
			Console.WriteLine("? tap NAME [N] | type NAME TEXT | drag FROM TO [N [M]] | run N | key KEY | show | list | quit");
			break;
		}
		return true;
	}

	// The index-th (from 1) active object of that name (or path, "Parent/Name"), in the order that
	// "list" prints them: of several clones, the first is 1.
	public static GameObject Named(string name, int index = 1)
	{
		string[] parts = name.Trim('/').Split('/');
		GameObject go = EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy && Matches(g.transform, parts, name.StartsWith("/"))).Skip(index - 1).FirstOrDefault();
		if (go == null)
		{
			throw new ArgumentException("no active object named " + name + (index > 1 ? " number " + index : ""));
		}
		return go;
	}

	static bool Matches(Transform t, string[] parts, bool fromRoot)
	{
		for (int i = parts.Length - 1; i > 0; i--, t = t.parent)
		{
			if (t.name != parts[i] || t.parent == null)
			{
				return false;
			}
		}
		return t.name == parts[0] && (!fromRoot || t.parent == null);
	}

	// The mouse goes down on one object, moves to the other over a few frames and comes up there.
	public static void Drag(GameObject from, GameObject to)
	{
		Vector3 a = from.transform.position, b = to.transform.position;
		Input.mousePosition = a;
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.EndFrame();
		for (int i = 1; i <= 4; i++)
		{
			Input.mousePosition = Vector3.Lerp(a, b, i / 4f);
			EngineLoop.Step();
		}
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
		Input.EndFrame();
		EngineLoop.Run(FramesAfterInput);
	}

	// The texts that the open screens show: every active component with a text.
	static void Show()
	{
		foreach (GameObject go in EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy))
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				PropertyInfo text = c.GetType().GetProperty("text", typeof(string));
				string value = text != null ? text.GetValue(c) as string : null;
				if (!string.IsNullOrEmpty(value))
				{
					Console.WriteLine("  " + go.name + ": " + value);
				}
			}
		}
	}
}
