// Stand-in for the engine's SceneManager: a scene is built by name from a table that the host fills
// (the name and a method that makes its root objects); loading one ends the old scene's objects,
// except those kept with DontDestroyOnLoad, at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string sceneName;
		internal int index;

		public string name
		{
			get { return sceneName; }
		}

		public int buildIndex
		{
			get { return index; }
		}

		public bool isLoaded
		{
			get { return sceneName != null; }
		}

		public bool IsValid()
		{
			return sceneName != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			return EngineLoop.Roots().ToArray();
		}
	}

	public static class SceneManager
	{
		/// <summary>The scenes that can be loaded, by name, in build order; the host fills it.</summary>
		public static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();

		static Scene active;
		static readonly List<KeyValuePair<Scene, KeyValuePair<LoadSceneMode, AsyncOperation>>> pending = new List<KeyValuePair<Scene, KeyValuePair<LoadSceneMode, AsyncOperation>>>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount
		{
			get { return active.isLoaded ? 1 : 0; }
		}

		public static int sceneCountInBuildSettings
		{
			get { return scenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return active;
		}

		public static Scene GetSceneByName(string name)
		{
			return active.name == name ? active : new Scene();
		}

		static Scene Named(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				throw new ArgumentException("Scene '" + name + "' is not in the host's scene table");
			}
			return new Scene { sceneName = name, index = index };
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadScene(scenes[sceneBuildIndex].Key, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation op = new AsyncOperation();
			pending.Add(new KeyValuePair<Scene, KeyValuePair<LoadSceneMode, AsyncOperation>>(Named(sceneName), new KeyValuePair<LoadSceneMode, AsyncOperation>(mode, op)));
			EngineLoop.EndOfFrame -= LoadPending;
			EngineLoop.EndOfFrame += LoadPending;
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}

		/// <summary>Builds a scene now, as the first scene of the program is.</summary>
		public static void LoadFirstScene(string sceneName)
		{
			Load(Named(sceneName), LoadSceneMode.Single);
			// The event system that takes the mouse stands from the start, as a scene's own one
			// does, not only from the first tap on.
			GameObject events = EventSystems.EventSystem.current.gameObject;
		}

		static void LoadPending()
		{
			foreach (var load in pending.ToList())
			{
				if (!load.Value.Value.allowSceneActivation)
				{
					continue;
				}
				pending.Remove(load);
				Load(load.Key, load.Value.Key);
				load.Value.Value.Finish();
			}
		}

		static void Load(Scene scene, LoadSceneMode mode)
		{
			Scene old = active;
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in EngineLoop.Roots())
				{
					if (!root.keepOnLoad)
					{
						Object.DestroyImmediate(root);
					}
				}
				if (old.isLoaded)
				{
					sceneUnloaded?.Invoke(old);
				}
				active = scene;
				Time.LevelLoaded();
			}
			scenes[scene.index].Value();
			if (mode == LoadSceneMode.Single)
			{
				activeSceneChanged?.Invoke(old, scene);
			}
			sceneLoaded?.Invoke(scene, mode);
		}
	}
}
