using System;
using System.Collections.Generic;
using System.Net;
using SQServer;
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

		// Ids of the sign-in messages to the game server; an answer carries {"is_new", "user_id"}.
		const int CHECK_AUTH = 30;
		const int AUTH_FACEBOOK = 31;
		const int REMAP_AUTH_FACEBOOK = 32;
		const int DISCONNECT_AUTH_FACEBOOK = 33;

		/// <summary>
		/// dict is {"error": code} with {"data": the server's record} when it succeeded.
		/// </summary>
		public delegate void AuthCallback(Dictionary<string, object> dict, HttpStatusCode status);

		/// <summary>
		/// Links the player's account to a sign-in service and back to the device.
		/// </summary>
		public class AuthCalls
		{
			public void AuthFacebook(Session session, string fbIdToken, AuthCallback callback)
			{
				Send(AUTH_FACEBOOK, session, fbIdToken, LoginType.FACEBOOK, "fb", callback);
			}

			/// <summary>
			/// Moves the Facebook login from the account that has it to this one.
			/// </summary>
			public void RemapAuthFacebook(Session session, string fbIdToken, AuthCallback callback)
			{
				Send(REMAP_AUTH_FACEBOOK, session, fbIdToken, LoginType.FACEBOOK, "fb", callback);
			}

			public void DisconnectAuthFacebook(Session session, string fbIdToken, AuthCallback callback)
			{
				Send(DISCONNECT_AUTH_FACEBOOK, session, fbIdToken, LoginType.FACEBOOK, "device", callback);
			}
		}

		public class ServerCalls
		{
			/// <summary>
			/// Asks whether a sign-in is new to the server or which player has it.
			/// </summary>
			public void CheckAuth(string token, LoginType loginType, AuthCallback callback)
			{
				Send(CHECK_AUTH, null, token, loginType, null, callback);
			}
		}

		public AuthCalls Auth = new AuthCalls();
		public ServerCalls Server = new ServerCalls();

		/// <summary>
		/// Sends the sign-in message; on success the session takes the new auth method, if given. A
		/// server that does not know the player or the message answers as to a signed-out device.
		/// </summary>
		static void Send(int messageId, Session session, string token, LoginType loginType, string newAuthMethod, AuthCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			args["token"] = token ?? string.Empty;
			args["login_type"] = loginType.ToString();
			new TFServerOp(messageId, args, delegate(bool success, Dictionary<string, object> record)
			{
				int error = ICMultiplayer.Instance.GetMessageResponse(messageId).errorCode;
				Dictionary<string, object> answer = new Dictionary<string, object>();
				answer["error"] = error;
				if (success)
				{
					answer["data"] = record;
					if (session != null && newAuthMethod != null)
					{
						session.authMethod = newAuthMethod;
					}
				}
				if (callback != null)
				{
					callback(answer, success ? HttpStatusCode.OK : error == ICErrorCode.NOT_LOGGED_IN ? HttpStatusCode.Unauthorized : HttpStatusCode.BadRequest);
				}
			}).Execute();
		}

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
