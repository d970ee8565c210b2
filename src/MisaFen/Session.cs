using System;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The logged in session with the game server: who is playing and how they signed in.
	/// </summary>
	public partial class Session
	{
		public class Player
		{
			public string playerId;
			// true when this device had no player id before the login, so the server made one
			public bool isNew;
		}

		public Player ThePlayer = new Player();

		// "device" until the player links a sign-in service, e.g. "fb"
		public string authMethod = "device";

		/// <summary>
		/// Tears the running game down and starts it again from the start-up scene.
		/// </summary>
		public void ReloadGame()
		{
			GameObject go = new GameObject("DestroyAndReload");
			go.AddComponent<DestroyAndReload>();
		}
	}
}
