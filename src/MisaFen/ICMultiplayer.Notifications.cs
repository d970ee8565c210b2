using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The server's notifications and the answers that other screens listen for: inventory and
	/// wrestler updates, heal help, simulated battles, the faction and the faction feud.
	/// </summary>
	public partial class ICMultiplayer
	{
		public delegate WPNotification NotificationCreateFn(Dictionary<string, object> notifyRaw);
		public delegate void OnProcessAcceptHeal(string userId, string wrestlerId, string helperId, DateTime submitTimestamp, int healCurrent, int healMax);
		public delegate void OnProcessRemoveHealRequest(string userId, string wrestlerId);

		// Ids of the faction and faction feud messages.
		public const int ALLIANCE_DATA = 200;
		public const int ALLIANCE_MEMBER_ADDED = 201;
		public const int ALLIANCE_MEMBER_REMOVED = 202;
		public const int FACTION_FEUD_UNIFIED_UPDATE = 11000;

		/// <summary>
		/// The transaction of the last partial inventory update; the level-up and unlock analytics
		/// that follow it name its id.
		/// </summary>
		public static WPAnalyticsTransaction OnGoingTransaction;
		/// <summary>
		/// Set by a purchase before its inventory update arrives; that update's transaction takes
		/// it as its subtype.
		/// </summary>
		public static string OnGoingTransactionSubType;

		private Dictionary<string, NotificationCreateFn> _notificationCreateDict;
		private List<WPNotification> _notifications = new List<WPNotification>();
		private List<string> pendingAckNotifyIds = new List<string>();
		private bool processPendingAckNotifications;
		public ulong broadcastLastTimestamp { get; private set; }

		/// <summary>
		/// Raised after each inventory update is stored; true for a partial one.
		/// </summary>
		public event Action<bool> bku;
		/// <summary>
		/// Raised after the player's wrestler list is stored.
		/// </summary>
		public event Action bkw;
		private Action bky;
		private Action<bool> bkz;
		private OnProcessAcceptHeal bla;
		private OnProcessRemoveHealRequest blb;

		public event Action<List<RewardEntry>> onProcessSimBattleUpdate;
		public event Action<AllianceUserData> onProcessAddAllianceMember;
		public event Action<string, string, bool> onProcessRemoveAllianceMember;
		public event Action onProcessUpdateAllianceData;
		/// <summary>
		/// Runs once PVE progress is read again after the next replay-limit refresh; cleared then.
		/// </summary>
		public MessageCallback pveProgressCallbackAfterReplayRefresh;

		/// <summary>
		/// Asks the server for the faction feud's state, one request at a time: a call made while
		/// another runs waits for it. Input is held until the answer, which
		/// FactionFeudManager.ProcessUnifiedUpdate takes in; with Routing_FeudHub the feud hub then
		/// opens, unless it is open already.
		/// </summary>
		public IEnumerator QueueUnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag flag)
		{
			while (unifiedUpdateRunning)
			{
				yield return null;
			}
			unifiedUpdateRunning = true;
			bool done = false;
			bool success = false;
			TFServerOp op = new TFServerOp(FACTION_FEUD_UNIFIED_UPDATE, null, delegate(bool ok, Dictionary<string, object> dict)
			{
				success = ok;
				done = true;
				unifiedUpdateRunning = false;
			});
			BlockTillMessage(FACTION_FEUD_UNIFIED_UPDATE, null, op);
			op.Execute();
			while (!done)
			{
				yield return null;
			}
			if (success && flag == FactionFeudManager.UnifiedUpdateCallbackFlag.Routing_FeudHub && UIManager.Instance.TryGetScreen<FactionFeudController>() == null)
			{
				UIManager.Instance.QueuePush(FactionFeudController.prefabName, new UIScreen.ScreenInfo());
			}
		}

		private bool unifiedUpdateRunning;

		[CommMessageHandler(FACTION_FEUD_UNIFIED_UPDATE)]
		protected void ProcessUnifiedUpdate(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			if (response.errorCode >= 0)
			{
				FactionFeudManager.Instance.ProcessUnifiedUpdate((Dictionary<string, object>)dataEnumerator.Current);
			}
			else
			{
				LogErrorToConsole(response, message);
			}
		}

		/// <summary>
		/// After wrestlers changed: the feud state is asked for again, as in ProcessGetAllWrestlers,
		/// and the fight cards take the new wrestlers.
		/// </summary>
		private void QueueUnifiedUpdateAndRefreshOnWrestlerChange(WrestlerItem[] changedWrestlers)
		{
			if (changedWrestlers.Length == 0)
			{
				return;
			}
			AllianceData alliance = AllianceManager.Instance.PlayerAlliance;
			if (UIManager.Instance.FactionWars_r14_Active && FactionFeudManager.Instance.curFactionFeud != null && alliance != null && alliance.ID != null && alliance.ID != " ")
			{
				StartCoroutine(QueueUnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None));
			}
			FightCardManager.Instance.RefreshWrestlerListInFightCards();
		}

		/// <summary>
		/// The rewards of a simulated quest or fight card: records of "item_id" and "amount".
		/// </summary>
		[CommMessageHandler(8003)]
		protected void ProcessSimulateMatch(int message, List<object>.Enumerator dataEnumerator)
		{
			ProcessSimBattle(message, dataEnumerator);
		}

		[CommMessageHandler(8004)]
		protected void ProcessSimulateFightCard(int message, List<object>.Enumerator dataEnumerator)
		{
			ProcessSimBattle(message, dataEnumerator);
		}

		private void ProcessSimBattle(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			if (response.errorCode < 0)
			{
				LogErrorToConsole(response, message);
				return;
			}
			List<RewardEntry> rewards = new List<RewardEntry>();
			foreach (object o in (List<object>)dataEnumerator.Current)
			{
				Dictionary<string, object> reward = (Dictionary<string, object>)o;
				rewards.Add(new RewardEntry(TFUtils.LoadString(reward, "item_id"), TFUtils.LoadInt(reward, "amount", 1)));
			}
			if (onProcessSimBattleUpdate != null)
			{
				onProcessSimBattleUpdate(rewards);
			}
		}

		/// <summary>
		/// A quest's replay limit was bought off: PVE progress is read again, then the waiting
		/// callback runs.
		/// </summary>
		[CommMessageHandler(3157)]
		protected void ProcessRefreshPVELimit(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			MessageCallback callback = pveProgressCallbackAfterReplayRefresh;
			pveProgressCallbackAfterReplayRefresh = null;
			if (response.errorCode >= 0)
			{
				PlayerInfoScript.Instance.SaveData.PVEProgressionData.RefreshPVEProgress(callback);
				return;
			}
			LogErrorToConsole(response, message);
			if (callback != null)
			{
				callback(false, new Dictionary<string, object>());
			}
		}

		/// <summary>
		/// The faction's data as the server has it now: "alliance" and "members".
		/// </summary>
		[CommMessageHandler(ALLIANCE_DATA)]
		protected void ProcessAllianceData(int message, List<object>.Enumerator dataEnumerator)
		{
			ICMessageResponse response = GetMessageResponse(message);
			if (response.errorCode < 0)
			{
				LogErrorToConsole(response, message);
				return;
			}
			AllianceManager.Instance.ProcessAllianceData((Dictionary<string, object>)dataEnumerator.Current);
			if (onProcessUpdateAllianceData != null)
			{
				onProcessUpdateAllianceData();
			}
		}

		[CommMessageHandler(ALLIANCE_MEMBER_ADDED)]
		protected void ProcessAddAllianceMember(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode >= 0 && onProcessAddAllianceMember != null)
			{
				onProcessAddAllianceMember(new AllianceUserData((Dictionary<string, object>)dataEnumerator.Current));
			}
		}

		/// <summary>
		/// A member left the faction or was kicked: "alliance_id", "user_id" and "kicked".
		/// </summary>
		[CommMessageHandler(ALLIANCE_MEMBER_REMOVED)]
		protected void ProcessRemoveAllianceMember(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode >= 0 && onProcessRemoveAllianceMember != null)
			{
				Dictionary<string, object> removed = (Dictionary<string, object>)dataEnumerator.Current;
				onProcessRemoveAllianceMember(TFUtils.LoadString(removed, "alliance_id", string.Empty), TFUtils.LoadString(removed, "user_id", string.Empty), TFUtils.LoadBool(removed, "kicked"));
			}
		}
	}
}
