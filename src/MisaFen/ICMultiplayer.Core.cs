/*
 * Each operation goes to GameServer.Handle as JSON with "op", "player" and "args", and the answer
 * is read a frame later. Every message in the answer has its error code stored in responses, then
 * its data is passed to the handler for its id, then any waits registered for that op and id are
 * released. Once all messages are handled, leftover waits for the op are dropped and the op's
 * callback gets the overall success and the first record. Handlers learn whether their message
 * failed through GetMessageResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The link to the game server: sends each TFServerOp and hands every message of the answer
	/// to the method marked [CommMessageHandler(id)] for its id.
	/// </summary>
	public partial class ICMultiplayer
	{
		public static WPTournamentPlayerData lastTournamentPlayerData;
		public static PVPTournamentEntry lastActiveTournamentEntry;
		public static WPBattleReward lastPVPBattleReward;
		public static string external_ip = string.Empty;
		/// <summary>
		/// The id the server gave at login; every later message is sent for this player.
		/// </summary>
		public static string LoggedInPlayerID;

		public event Action<string, OffersData, string> onVerifyAndAwardPurchase;
		public event Action<List<GrabBagPurchasableData>> onProcessGrabBagPurchasable;
		public event Action<List<GrabBagOpenData>, WPAnalyticsTransaction> onProcessGrabBagOpen;

		/// <summary>
		/// One wait added by BlockTillMessage. It ends when the answer to op carries messageId, or
		/// is dropped once that answer has been handled without it.
		/// </summary>
		private class BlockEntry
		{
			public int messageId;
			public Func<int, bool> callback;
			public TFServerOp op;
		}

		/// <summary>
		/// Static, so it outlives the instance and only Reset empties it. Each message id keeps
		/// only its latest answer.
		/// </summary>
		private static Dictionary<int, ICMessageResponse> responses = new Dictionary<int, ICMessageResponse>();
		/// <summary>
		/// Maps message id to handler. It is built by reflection on the first Dispatch; if two
		/// methods carry the same id, the one scanned later wins.
		/// </summary>
		private Dictionary<int, MethodInfo> handlers;
		private List<BlockEntry> blocks = new List<BlockEntry>();

		/// <summary>
		/// Forgets the state of the last session, for a reload of the game.
		/// </summary>
		public static void Reset()
		{
			lastTournamentPlayerData = null;
			lastActiveTournamentEntry = null;
			lastPVPBattleReward = null;
			LoggedInPlayerID = null;
			responses.Clear();
		}

		/// <summary>
		/// An id never answered gives a fresh response with UNKNOWN_MESSAGE (-1), so a handler's
		/// errorCode &lt; 0 check treats it as a failure.
		/// </summary>
		public ICMessageResponse GetMessageResponse(int messageType)
		{
			ICMessageResponse response;
			if (!responses.TryGetValue(messageType, out response))
			{
				response = new ICMessageResponse(messageType, ICErrorCode.UNKNOWN_MESSAGE, "no answer");
			}
			return response;
		}

		/// <summary>
		/// Holds input until the answer to op brings message messageId; then callback runs with
		/// that id. Register it before op.Execute.
		/// </summary>
		public void BlockTillMessage(int messageId, Func<int, bool> callback, TFServerOp op)
		{
			blocks.Add(new BlockEntry { messageId = messageId, callback = callback, op = op });
		}

		public bool IsBlocked()
		{
			return blocks.Count > 0;
		}

		public void Send(TFServerOp op)
		{
			StartCoroutine(SendAndDispatch(op));
		}

		/// <summary>
		/// The answer is handled one frame after sending, as a network answer would be.
		/// </summary>
		private IEnumerator SendAndDispatch(TFServerOp op)
		{
			Dictionary<string, object> request = new Dictionary<string, object>();
			request["op"] = op.MessageId;
			request["player"] = LoggedInPlayerID;
			request["args"] = op.Args;
			string answer = GameServer.GameServer.Handle(MiniJSON.Json.Serialize(request));
			yield return null;

			bool success = true;
			Dictionary<string, object> firstRecord = null;
			// The answer must be a dictionary whose "messages" list holds dictionaries with "id",
			// "error" and "data"; any other shape makes a cast or lookup throw.
			Dictionary<string, object> reply = (Dictionary<string, object>)MiniJSON.Json.Deserialize(answer);
			foreach (object o in (List<object>)reply["messages"])
			{
				Dictionary<string, object> message = (Dictionary<string, object>)o;
				int id = Convert.ToInt32(message["id"]);
				int errorCode = Convert.ToInt32(message["error"]);
				List<object> data = (List<object>)message["data"];
				// This is stored before Dispatch so the handler's GetMessageResponse sees this
				// message's own error code.
				responses[id] = new ICMessageResponse(id, errorCode, TFUtils.LoadString(message, "message", string.Empty));
				// Any failing message makes the whole op fail: errors 0 and -3 give false.
				success &= errorCode >= ICErrorCode.OK;
				if (firstRecord == null && data.Count > 0)
				{
					// A first item that is not a dictionary leaves this null, so a later message
					// may still supply the record.
					firstRecord = data[0] as Dictionary<string, object>;
				}
				Dispatch(id, errorCode, data);
				ReleaseBlocks(op, id);
			}
			// Waits whose message never arrived are removed here without their callback, so
			// IsBlocked cannot stay true after the answer.
			blocks.RemoveAll(b => b.op == op);

			if (op.Callback != null)
			{
				op.Callback(success, firstRecord ?? new Dictionary<string, object>());
			}
		}

		private void Dispatch(int id, int errorCode, List<object> data)
		{
			if (handlers == null)
			{
				handlers = new Dictionary<int, MethodInfo>();
				// Scans public and non-public instance methods of the runtime type, so handlers in
				// every part of the partial class register.
				foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					foreach (CommMessageHandlerAttribute attribute in method.GetCustomAttributes(typeof(CommMessageHandlerAttribute), true))
					{
						handlers[attribute.MessageId] = method;
					}
				}
			}
			MethodInfo handler;
			// A successful message without data has nothing for its handler to read.
			if (!handlers.TryGetValue(id, out handler) || (data.Count == 0 && errorCode >= ICErrorCode.OK))
			{
				return;
			}
			List<object>.Enumerator dataEnumerator = data.GetEnumerator();
			// Moving to the first item lets handlers read Current directly. Later items are
			// reached with MoveNext, as ProcessGrabBagOpen does for its transaction.
			dataEnumerator.MoveNext();
			handler.Invoke(this, new object[] { id, dataEnumerator });
		}

		private void ReleaseBlocks(TFServerOp op, int id)
		{
			// FindAll returns a copy, so removing from blocks inside the loop is allowed. The
			// callback's bool result is not used.
			foreach (BlockEntry block in blocks.FindAll(b => b.op == op && b.messageId == id))
			{
				blocks.Remove(block);
				if (block.callback != null)
				{
					block.callback(id);
				}
			}
		}

		[CommMessageHandler(ICMessageType.Login)]
		protected void ProcessLogin(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			if (response.errorCode >= 0)
			{
				// This id is sent as "player" with every later request.
				LoggedInPlayerID = TFUtils.LoadString((Dictionary<string, object>)dataEnumerator.Current, "ID");
				PlayerInfoScript.Instance.OnLoginAnswer((Dictionary<string, object>)dataEnumerator.Current);
			}
		}

		[CommMessageHandler(ICMessageType.CheckAndSetUniquePlayerName)]
		protected void ProcessUniquePlayerName(int message, List<object>.Enumerator dataEnumerator)
		{
			// The answer carries a free name to offer when the asked one is taken.
			string alternateName = Convert.ToString(dataEnumerator.Current);
			TutorialController.Instance.ProcessUniqueName(message, alternateName);
		}

		[CommMessageHandler(6505)]
		protected void ProcessGrabBagPurchasable(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode < 0 || onProcessGrabBagPurchasable == null)
			{
				return;
			}
			List<GrabBagPurchasableData> bags = new List<GrabBagPurchasableData>();
			foreach (object o in (List<object>)dataEnumerator.Current)
			{
				bags.Add(new GrabBagPurchasableData((Dictionary<string, object>)o));
			}
			onProcessGrabBagPurchasable(bags);
		}

		[CommMessageHandler(6500)]
		protected void ProcessGrabBagOpen(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode < 0 || onProcessGrabBagOpen == null)
			{
				return;
			}
			List<GrabBagOpenData> items = new List<GrabBagOpenData>();
			foreach (object o in (List<object>)dataEnumerator.Current)
			{
				items.Add(new GrabBagOpenData((Dictionary<string, object>)o));
			}
			WPAnalyticsTransaction transaction = null;
			// The transaction is optional: it is read only when data has a second item, otherwise
			// listeners get null.
			if (dataEnumerator.MoveNext())
			{
				transaction = new WPAnalyticsTransaction((Dictionary<string, object>)dataEnumerator.Current);
			}
			onProcessGrabBagOpen(items, transaction);
		}
	}
}
