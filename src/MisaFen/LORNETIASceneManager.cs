using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MisaFen
{
	/// <summary>
	/// Loads scenes by name through the engine's SceneManager.
	/// </summary>
	public class LORNETIASceneManager : LORNETIASingleton<LORNETIASceneManager>
	{
		public void LoadLevel(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
		}

		public AsyncOperation LoadLevelAdditiveAsync(string sceneName)
		{
			return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		}
	}
}
