/*
 * Handles server replies for a multiplayer session and pushes the data into save data, analytics
 * and UI managers. Each [CommMessageHandler] method fetches the response for its message id and
 * reads its payload from an enumerator that already sits on the first element. A nonnegative
 * errorCode counts as success, except in the two alliance-help handlers, which need exactly zero;
 * most failures go to LogErrorToConsole. Wrestler records funnel through two
 * ProcessUpdateWrestlersAndPVP overloads, and the partial-inventory handler sets
 * OnGoingTransaction, which the unlock and level-up handlers later read. Notifications are fetched
 * from two running timestamps, built through a lookup table, merged into a private list and
 * acknowledged in per-frame batches by a guarded coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace MisaFen
{
    public partial class ICMultiplayer : Singleton<ICMultiplayer>
    {
        [CommMessageHandler(7004)]
        protected void ProcessGetAllWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            // Same shape as every handler below: the payload is read from dataEnumerator.Current
            // without a MoveNext first, so the caller must hand over an enumerator already on the
            // first payload element.
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if(response.errorCode >= 0)
            {
                Dictionary<string, object> wrestlerData = (Dictionary<string, object>)dataEnumerator.Current;
                // The "wrestler_data" field holds a JSON text, not a parsed object, so it is
                // turned into a string and parsed here; the cast below throws if that text is not
                // a JSON array.
                string wrestlerDataByte = System.Convert.ToString(wrestlerData["wrestler_data"]);
                List<object> wrestlerUpdatesList = (List<object>)MiniJSON.Json.Deserialize(wrestlerDataByte);

                PlayerInfoScript.Instance.SaveData.ResourcesData.DeserializeWrestlers(wrestlerUpdatesList);

                // bkw is an optional callback, fired only after the wrestler list has been
                // replaced in save data.
                if (bkw != null)
                {
                    bkw.Invoke();
                }

                // A unified update is queued only when the feature flag is on and the feud
                // manager, its current feud, the player's alliance and that alliance's ID all
                // exist, and the ID is not a single space; skipping any check would risk a null
                // dereference further on.
                if (UIManager.Instance.FactionWars_r14_Active && FactionFeudManager.Instance != null && FactionFeudManager.Instance.curFactionFeud != null && AllianceManager.Instance.PlayerAlliance != null && AllianceManager.Instance.PlayerAlliance.ID != null && AllianceManager.Instance.PlayerAlliance.ID != " ")
                {
                    StartCoroutine(Instance.QueueUnifiedUpdate(FactionFeudManager.UnifiedUpdateCallbackFlag.None));
                }

                // These run after the new list is stored, so fight cards and analytics counts see
                // the freshly deserialized wrestlers.
                FightCardManager.Instance.RefreshWrestlerListInFightCards();
                WPAnalyticsManager.Instance.TrackLeanPlumTotalTalent(false);
                WPAnalyticsManager.Instance.TrackLeanPlumCharacterCount(true);
                
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7001)]
        protected void ProcessAddWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {

            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7013)]
        protected void ProcessUnlockWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            // Payload is the wrestler record, optionally followed by a second element with
            // transaction details for analytics; transactionDetails stays null when there is no
            // second element.
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                Dictionary<string, object> wrestlerInfo = (Dictionary<string, object>)dataEnumerator.Current;
                WPAnalyticsTransaction transactionDetails = null;

                if (dataEnumerator.MoveNext())
                {
                    transactionDetails = new WPAnalyticsTransaction((Dictionary<string, object>)dataEnumerator.Current);
                }

                // The item returned here is used at once for its Form.GroupID, so the save-data
                // call is expected to return a non-null item for a successful unlock.
                WrestlerItem item = PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessUnlockWrestler(wrestlerInfo, transactionDetails);
                EvoSequenceController.Instance.QueueActivatePresentation(item.Form.GroupID);

                // The analytics transaction id comes from OnGoingTransaction, which only
                // ProcessUpdateInventoryPartial sets; it is empty when that handler's latest reply
                // carried no transaction details.
                string transactionId = string.Empty;
                if (OnGoingTransaction != null)
                {
                    transactionId = OnGoingTransaction.mTransactionID;
                }

                // Analytics looks the character up again from the raw dictionary, and tracking is
                // skipped when that lookup returns null.
                WrestlerItem wrestlerUnlocked = WPAnalyticsManager.Instance.GetCharacterDataByDict(wrestlerInfo);
                if (wrestlerUnlocked != null)
                {
                    WPAnalyticsManager.Instance.TrackCharacterActivate(wrestlerUnlocked, transactionId);
                }
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7007)]
        protected void ProcessRecuitWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                Dictionary<string, object> wrestlerInfo = (Dictionary<string, object>)dataEnumerator.Current;
                WPAnalyticsTransaction transactionDetails = null;

                if (dataEnumerator.MoveNext())
                {
                    transactionDetails = new WPAnalyticsTransaction((Dictionary<string, object>)dataEnumerator.Current);
                }

                // Unlike the unlock handler, the presentation is queued only when an
                // EvoSequenceController instance exists, so a recruit reply arriving outside that
                // scene does not need the controller.
                WrestlerItem item = PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessRecruitWrestler(wrestlerInfo, transactionDetails);
                if (EvoSequenceController.HasInstance)
                {
                    EvoSequenceController.Instance.QueueActivatePresentation(item.Form.GroupID);
                }
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7000)]
        protected void ProcessLevelUpWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                Dictionary<string, object> wrestlerInfo = (Dictionary<string, object>)dataEnumerator.Current;
                // The save-data update is applied before the analytics lookup, so the level-up
                // event is tracked against the updated record.
                ProcessUpdateWrestlersAndPVP(wrestlerInfo);
                WrestlerItem wrestlerInfos = WPAnalyticsManager.Instance.GetCharacterDataByDict(wrestlerInfo);
                string transactionId = string.Empty;

                if (OnGoingTransaction != null)
                {
                    transactionId = OnGoingTransaction.mTransactionID;
                }

                if (wrestlerInfos != null)
                {
                    WPAnalyticsManager.Instance.TrackCharacterLevelup(wrestlerInfos, transactionId);
                }
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7006)]
        protected void ProcessHealWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                Dictionary<string, object> wrestlerInfo = (Dictionary<string, object>)dataEnumerator.Current;
                ProcessUpdateWrestlersAndPVP(wrestlerInfo);
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7012)]
        protected void ProcessHealWrestlersBatch(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                // Unlike the single heal handler, the batch payload is a list of wrestler
                // dictionaries and goes to the list overload.
                List<object> wrestlerUpdatesList = (List<object>)dataEnumerator.Current;
                ProcessUpdateWrestlersAndPVP(wrestlerUpdatesList);
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7009)]
        protected void ProcessAssignMovesWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                Dictionary<string, object> wrestlerInfo = (Dictionary<string, object>)dataEnumerator.Current;
                ProcessUpdateWrestlersAndPVP(wrestlerInfo);
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }


        [CommMessageHandler(8000)]
        protected void ProcessStartMatch(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                // RankXP is snapshotted before the match starts so the value can later be compared
                // with post-match XP; it must be taken before any update that could change it.
                PlayerInfoScript.Instance.SaveData.PlayerData.PreMatchRankXP = PlayerInfoScript.Instance.SaveData.PlayerData.RankXP;

                List<object> wrestlerUpdatesList = (List<object>)dataEnumerator.Current;
                // The returned list is both applied to save data and, when the prep screen is
                // open, passed to it to confirm wrestler health.
                ProcessUpdateWrestlersAndPVP(wrestlerUpdatesList);
                string debug = TFUtils.DebugListToString(wrestlerUpdatesList);
                PVEPrepScreenController pvpScreen  = UIManager.Instance.TryGetScreen<PVEPrepScreenController>();
                if(pvpScreen != null)
                {
                    pvpScreen.ConfirmWrestlerHealthFF(wrestlerUpdatesList);
                }

                // End-of-match results are cleared only after a successful start, so a failed
                // start leaves the previous result untouched.
                PostMatchUtils.ResetEndMatchResult();
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(7002)]
        protected void ProcessUpdateWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                // The payload is either the literal 0 or a list of wrestler updates; for example a
                // boxed 0 gives "0" and is skipped, while a List gives its type name and is
                // processed.
                string responseString = System.Convert.ToString(dataEnumerator.Current);
                if (responseString != "0")
                {
                    List<object> wrestlerUpdatesList = (List<object>)dataEnumerator.Current;
                    ProcessUpdateWrestlersAndPVP(wrestlerUpdatesList);
                    WPAnalyticsManager.Instance.TrackLeanPlumTotalTalent(true);
                }
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        /// <summary>
        /// Applies each record through save data and keeps the non-null results; every list element
        /// must be a Dictionary&lt;string, object&gt;, or the foreach cast throws. The unified
        /// update and the PvP refresh both run even when no record produced an item, in which case
        /// they get empty arrays. When forceUpdatePvP is true, UpdatePvPData receives null instead
        /// of the updated items.
        /// </summary>
        private void ProcessUpdateWrestlersAndPVP(List<object> wrestlerUpdates, bool forceUpdatePvP = false)
        {

            List<WrestlerItem> updateItems = new List<WrestlerItem>();
            foreach (Dictionary<string, object> dict in wrestlerUpdates)
            {
                WrestlerItem updatedItem = PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessUpdateWrestler(dict);
                if (updatedItem != null)
                {
                    updateItems.Add(updatedItem);
                }
            }

            QueueUnifiedUpdateAndRefreshOnWrestlerChange(updateItems.ToArray());

            PlayerInfoScript.Instance.SaveData.MultiplayerData.UpdatePvPData(forceUpdatePvP ? null : updateItems.ToArray());
        }

        /// <summary>
        /// Single-record variant: nothing further happens when save data returns null. When it
        /// returns an item, PvP data is refreshed before the unified update is queued, the reverse
        /// of the list overload's order.
        /// </summary>
        private void ProcessUpdateWrestlersAndPVP(Dictionary<string, object> wrestlerUpdate)
        {
            WrestlerItem wrestlerUpdateItem = PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessUpdateWrestler(wrestlerUpdate);
            if (wrestlerUpdateItem != null)
            {
                PlayerInfoScript.Instance.SaveData.MultiplayerData.UpdatePvPData(new WrestlerItem[] { wrestlerUpdateItem });
                QueueUnifiedUpdateAndRefreshOnWrestlerChange(new WrestlerItem[] { wrestlerUpdateItem });
            }
        }

        [CommMessageHandler(9001)]
        protected void ProcessUpdateInventoryFull(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                // Full inventory update: transaction details are optional and are passed straight
                // to save data without touching OnGoingTransaction; bku is then invoked with false
                // to mark a full update.
                Dictionary<string, object> inventoryInfo = (Dictionary<string, object>)dataEnumerator.Current;
                WPAnalyticsTransaction      transactionDetails = null;

                if(dataEnumerator.MoveNext())
                {
                    transactionDetails = new WPAnalyticsTransaction((Dictionary<string, object>)dataEnumerator.Current);
                }
                
                PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessUpdateInventory(inventoryInfo, transactionDetails);

                if(bku != null)
                {
                    bku.Invoke(false);
                }
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(9000)]
        protected void ProcessUpdateInventoryPartial(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                Dictionary<string, object> inventoryInfo = (Dictionary<string, object>)dataEnumerator.Current;
                // OnGoingTransaction is reset first so a transaction from an earlier reply is
                // never reused; it stays null when this reply has no second element.
                OnGoingTransaction = null;

                if (dataEnumerator.MoveNext())
                {
                    OnGoingTransaction = new WPAnalyticsTransaction((Dictionary<string, object>)dataEnumerator.Current);
                }

                // A pending subtype is attached only when there is a transaction to carry it, yet
                // it is cleared below either way, so each subtype is consumed by at most one
                // partial-inventory reply.
                if (OnGoingTransaction != null && !string.IsNullOrEmpty(OnGoingTransactionSubType))
                {
                    OnGoingTransaction.SetSubType(OnGoingTransactionSubType);
                }

                PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessUpdateInventory(inventoryInfo, OnGoingTransaction);

                OnGoingTransactionSubType = null;

                if (bku != null)
                {
                    // bku receives true here and false in the full-inventory handler, which lets
                    // the callback tell the two kinds of update apart.
                    bku.Invoke(true);
                }
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(9002)]
        protected void ProcessUpdateHealthPackTimestamp(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                // Convert.ToUInt32 throws OverflowException for a negative value or one above
                // uint.MaxValue, so the payload must be a nonnegative 32-bit timestamp.
                uint timeStamp = System.Convert.ToUInt32(dataEnumerator.Current);
                PlayerInfoScript.Instance.SaveData.ResourcesData.UpdateHealthPackUpdatedTime(timeStamp);
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }
         
        [CommMessageHandler(7003)]
        protected void ProcessRemoveWrestlers(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode >= 0)
            {
                // Same payload layout as unlock: the wrestler record plus an optional transaction
                // dictionary, both handed to save data for removal.
                Dictionary<string, object> wrestlerInfo = (Dictionary<string, object>)dataEnumerator.Current;
                WPAnalyticsTransaction transactionDetails = null;

                if (dataEnumerator.MoveNext())
                {
                    transactionDetails = new WPAnalyticsTransaction((Dictionary<string, object>)dataEnumerator.Current);
                }

                PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessRemoveWrestler(wrestlerInfo, transactionDetails);

            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }
        
        /// <summary>
        /// Built lazily on first access and then reused; keys are each notification class's
        /// NOTIFY_TYPE as a string. Every NOTIFY_TYPE here must be distinct, because Dictionary.Add
        /// throws on a duplicate key and the first lookup would fail.
        /// </summary>
        private Dictionary<string, NotificationCreateFn>  notificationCreateDict { get { if(_notificationCreateDict == null) { _notificationCreateDict = new Dictionary<string, NotificationCreateFn>();
                                                                                                                                _notificationCreateDict.Add(WPAnnouncementNewTournament.NOTIFY_TYPE.ToString(), WPNotification.Create<WPAnnouncementNewTournament>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationLeaderboardReward.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationLeaderboardReward>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationMilestoneReward.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationMilestoneReward>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationRBELeaderboardReward.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationRBELeaderboardReward>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationRBEMilestoneReward.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationRBEMilestoneReward>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationLeagueChange.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationLeagueChange>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationGeneralReward.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationGeneralReward>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationCsAdminReward.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationCsAdminReward>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationFactionGift.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationFactionGift>);
                                                                                                                                _notificationCreateDict.Add(WPNotificationFactionFeudReward.NOTIFY_TYPE.ToString(), WPNotification.Create<WPNotificationFactionFeudReward>);
                                                                                                                            }   return _notificationCreateDict; } }


        /// <summary>
        /// Highest "ts" seen in any notification reply; it only moves forward because updates go
        /// through Math.Max, and it is sent on the next fetch.
        /// </summary>
        public ulong notifyLastTimestamp { get; private set; }
        public List<WPNotification> notifications
        {
            // Returns a shallow copy made by GetRange, so callers can reorder or clear the
            // returned list without affecting the internal one.
            get { return _notifications.GetRange(0, _notifications.Count); }
        }

        public TFServerOp RetrieveNotifications(MessageCallback callback = null)
        {
            // Sends both running timestamps with the request, and the reply is processed by
            // ProcessGetNotifications.
            return Multiplayer.Multiplayer.GetNotifications(SessionManager.Instance.theSession, notifyLastTimestamp, broadcastLastTimestamp, callback);
        }

        public void ExecuteAcknowledgeNotification(string notifyId)
        {
            // Resolves the id to the first matching index; an unknown id is ignored rather than
            // treated as an error.
            int idx = _notifications.FindIndex((elem) =>
            {
                return elem.id == notifyId;
            });

            if (idx < 0)
                return;

            ExecuteAcknowledgeNotification(idx);
        }

        public void ExecuteAcknowledgeNotification(int notifyItemIdx)
        {
            // An out-of-range index returns silently, so a stale index from an earlier copy of
            // notifications does nothing.
            if (notifyItemIdx < 0 || notifyItemIdx >= _notifications.Count)
                return;

            WPNotification notifyItem = _notifications[notifyItemIdx];
            // The notice leaves the local list in every category, but only manual-ack notices are
            // queued for the server, because auto-ack ones were queued when they arrived.
            _notifications.RemoveAt(notifyItemIdx);

            if (notifyItem.notifyCategory != WPNotification.WPNotifyCategory.UserNotificationManualAck)
                return;

            pendingAckNotifyIds.Add(notifyItem.id);
            StartCoroutine(CoroutineProcessPendingNotifyAcks());
        }

        /// <summary>
        /// Batches acknowledgements: the flag stops a second copy from running, and the one-frame
        /// yield lets every ack added in the same frame join a single server call. The flag is
        /// cleared in the same frame as the send, so no ids are left waiting between the clear and
        /// the next start.
        /// </summary>
        private System.Collections.IEnumerator CoroutineProcessPendingNotifyAcks()
        {
            if (processPendingAckNotifications)
                yield break;

            processPendingAckNotifications = true;
            yield return null;

            if (pendingAckNotifyIds.Count > 0)
            {
                // The call is fired with no callback, and the pending ids are cleared right after
                // it is executed.
                Multiplayer.Multiplayer.AcknowledgeNotifications(SessionManager.Instance.theSession, pendingAckNotifyIds, null).Execute();
                pendingAckNotifyIds.Clear();
            }

            processPendingAckNotifications = false;
        }

        [CommMessageHandler(2060)]
        protected void ProcessGetNotifications(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            // Unlike the other handlers, a failed notification reply returns without logging
            // anything.
            if (response.errorCode < 0)
                return;

            Dictionary<string, object> responseData = (Dictionary<string, object>)dataEnumerator.Current;
            // The reply's "ts" advances both timestamps, so the next fetch starts from the newest
            // point seen and never moves backward on an older reply.
            ulong newTS = System.Convert.ToUInt64(responseData["ts"]);
            notifyLastTimestamp = Math.Max(notifyLastTimestamp, newTS);
            broadcastLastTimestamp = Math.Max(broadcastLastTimestamp, newTS);

            List<string> autoAckNotifyIds = new List<string>();
            List<WPNotification> tmpNotifyList = new List<WPNotification>();

            AddNotifications((List<object>)responseData["user_notifies"], ref tmpNotifyList, ref autoAckNotifyIds);
            AddNotifications((List<object>)responseData["broadcasts"], ref tmpNotifyList, ref autoAckNotifyIds);

            if (tmpNotifyList.Count > 0)
            {
                WPNotificationLeagueChange lastLeagueChangeNotify = null;
                // Pulls every league-change notice out of the batch while remembering the one with
                // the largest ts; on equal ts the one met first is kept, since the check uses a
                // strict less-than.
                tmpNotifyList.RemoveAll(elem => {
                    bool retVal = (elem is WPNotificationLeagueChange);
                    if (retVal)
                    {
                        if (lastLeagueChangeNotify == null || lastLeagueChangeNotify.ts < elem.ts)
                        {
                            lastLeagueChangeNotify = elem as WPNotificationLeagueChange;
                        }
                    }

                    return retVal;
                });

                if (lastLeagueChangeNotify != null)
                    tmpNotifyList.Add(lastLeagueChangeNotify);

                // Puts the batch in ascending ts order; for example league changes at 100 and 250
                // plus a reward at 180 end up as reward 180, then league change 250.
                tmpNotifyList.Sort((elem1, elem2) => { return (int)(elem1.ts - elem2.ts); });

                // Drops earlier league-change notices already held, so only the newest one is ever
                // kept. This runs only when the batch carries a league-change notice; any other
                // reply leaves the existing notice in place.
                if (lastLeagueChangeNotify != null)
                    _notifications.RemoveAll(elem => { return elem is WPNotificationLeagueChange; });
                // New notices are appended after the existing ones, so each batch is sorted within
                // itself, not against notices already held.
                _notifications.AddRange(tmpNotifyList);

                if (autoAckNotifyIds.Count > 0)
                {
                    // Auto-ack ids join the same pending queue used by manual acks and are sent by
                    // the batching coroutine.
                    pendingAckNotifyIds.AddRange(autoAckNotifyIds);
                    StartCoroutine(CoroutineProcessPendingNotifyAcks());
                }
            }
        }

        private void AddNotifications(List<object> notifyObjList, ref List<WPNotification> notifyList, ref List<string> autoAckNotifyIds)
        {
            foreach (object o in notifyObjList)
            {
                // Each element must be a dictionary, or this cast throws. Notices with no
                // registered type come back null from CreateNotification and are skipped entirely.
                Dictionary<string, object> notifyRaw = (Dictionary<string, object>)o;
                WPNotification notifyItem = CreateNotification(notifyRaw);

                if (notifyItem == null)
                    continue;

                // General-reward notices are never stored in the list, but they are still
                // collected for auto-acknowledgement when their category asks for it.
                if (!(notifyItem is WPNotificationGeneralReward))
                {
                    notifyList.Add(notifyItem);
                }

                if (notifyItem.notifyCategory == WPNotification.WPNotifyCategory.UserNotificationAutoAck)
                {
                    autoAckNotifyIds.Add(notifyItem.id);
                }
            }
        }


        public WPNotification CreateNotification(Dictionary<string, object> notifyRaw)
        {
            // A missing "notify_id" key makes the indexer throw KeyNotFoundException; an
            // unregistered type only returns null.
            string notifyType = System.Convert.ToString(notifyRaw["notify_id"]);
            NotificationCreateFn notifyCreateFn = null;
            if (!notificationCreateDict.TryGetValue(notifyType, out notifyCreateFn))
            {
               return null;
            }

            return notifyCreateFn(notifyRaw);
        }

        private void LogErrorToConsole(ICMessageResponse response, int messageType)
        {
            // Reports the failure as an analytics error event rather than printing it; for example
            // errorCode -3 on message 7006 sends "-3" and "7006" as strings.
            WPAnalyticsManager.Instance.TrackErrorNotification("server_response_with_errorcode", response.errorCode.ToString(),
                messageType.ToString(), string.Empty);
        }


        #region process get pipcount
        /// <summary>
        /// Backing delegate is bky. Add and remove retry a compare-exchange until no other thread
        /// has changed bky between the read and the write, so concurrent subscribers are not lost.
        /// </summary>
        public event System.Action onProcessGetPipCount {
            add 
			{
                System.Action oldEvent, reads;
                do
                {
                    reads = bky;
                    System.Action newEvent = (System.Action)System.Delegate.Combine(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref bky, newEvent, reads);
                } while (oldEvent != reads);
            }
            remove 
			{
                System.Action oldEvent, reads;
                do
                {
                    reads = bky;
                    System.Action newEvent = (System.Action)System.Delegate.Remove(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref bky, newEvent, reads);
                } while (oldEvent != reads);
            }
        }
        #endregion process get pipcount

        #region process does alliance exist
        /// <summary>
        /// Same lock-free add/remove loop as above, over the bkz field.
        /// </summary>
        public event System.Action<bool> onProcessDoesAllianceExist {
            add 
            {
                System.Action<bool> oldEvent, reads;
                do
                {
                    reads = bkz;
                    System.Action<bool> newEvent = (System.Action<bool>)System.Delegate.Combine(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref bkz, newEvent, reads);
                } while (oldEvent != reads);
            }
            remove {
                System.Action<bool> oldEvent, reads;
                do
                {
                    reads = bkz;
                    System.Action<bool> newEvent = (System.Action<bool>)System.Delegate.Remove(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref bkz, newEvent, reads);
                } while (oldEvent != reads);
            }
        }
        #endregion process does alliance exist

        #region process alliance help update
        /// <summary>
        /// Same lock-free add/remove loop over bla, which ProcessAcceptHeal invokes directly on its
        /// older delivery path.
        /// </summary>
        public event OnProcessAcceptHeal onProcessAcceptHeal
        {
            add
            {
                OnProcessAcceptHeal oldEvent, reads;
                do
                {
                    reads = bla;
                    var newEvent = (OnProcessAcceptHeal)System.Delegate.Combine(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref bla, newEvent, reads);
                } while (oldEvent != reads);
            }
            remove
            {
                OnProcessAcceptHeal oldEvent, reads;
                do
                {
                    reads = bla;
                    var newEvent = (OnProcessAcceptHeal)System.Delegate.Remove(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref bla, newEvent, reads);
                } while (oldEvent != reads);
            }
        }
        #endregion process alliance help update

        #region process alliance help update
        /// <summary>
        /// Same lock-free add/remove loop over blb.
        /// </summary>
        public event OnProcessRemoveHealRequest onProcessRemoveHealRequest
        {
            add
            {
                OnProcessRemoveHealRequest oldEvent, reads;
                do
                {
                    reads = blb;
                    var newEvent = (OnProcessRemoveHealRequest)System.Delegate.Combine(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref blb, newEvent, reads);
                } while (oldEvent != reads);
            }
            remove
            {
                OnProcessRemoveHealRequest oldEvent, reads;
                do
                {
                    reads = blb;
                    var newEvent = (OnProcessRemoveHealRequest)System.Delegate.Remove(reads, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange(ref blb, newEvent, reads);
                } while (oldEvent != reads);
            }
        }

        [CommMessageHandler(4000)]
        public void ProcessHealRequest(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = Instance.GetMessageResponse(message);

            // Only an errorCode of exactly zero counts as success here, so positive codes are
            // logged as errors, unlike the handlers that accept any nonnegative code.
            if(response.errorCode == 0)
            {
                AllianceHelpChat update = new AllianceHelpChat();
                update.Deserialize(dataEnumerator.Current);
                ChatChannelManager.Instance.AddAllianceHelp(update);
            }      
            else
            {
                LogErrorToConsole(response, message);
            }
        }

        [CommMessageHandler(4001)]
        public void ProcessAcceptHeal(int message, List<object>.Enumerator dataEnumerator)
        {
            ICMessageResponse response = ICMultiplayer.Instance.GetMessageResponse(message);
            if (response.errorCode == 0)
            {
                Dictionary<string, object> helpUpdate = (Dictionary<string, object>)dataEnumerator.Current;

                Dictionary<string, object> wrestlerInfo = null;

                // The wrestler record is optional and is used only when the next element exists
                // and is a dictionary; otherwise wrestlerInfo stays null and the requester update
                // below is skipped.
                if (dataEnumerator.MoveNext() && dataEnumerator.Current is Dictionary<string, object>)
                {
                    wrestlerInfo = (Dictionary<string, object>)dataEnumerator.Current;
                }

                string userId = TFUtils.LoadString(helpUpdate, "UserId");
                string helperId = TFUtils.LoadString(helpUpdate, "helperPlayerId", string.Empty);
                long submitTS = TFUtils.LoadLong(helpUpdate, "timeSubmission");
                // timeSubmission is multiplied by 1000 before conversion; the raw submitTS is kept
                // for the comparison with HPInjuredTime below.
                DateTime submitTimestamp = TFUtils.ServerTimestamp(submitTS * 1000);
                int healCurrent = TFUtils.LoadInt(helpUpdate, "progressCurrent");
                int healMax = TFUtils.LoadInt(helpUpdate, "progressMax");
                string wrestlerID = TFUtils.LoadString(helpUpdate, "wrestlerId");

                // With the manager version at 2 or above, the update goes to the faction chat
                // channel and bla is not invoked. The cast assumes the FACTION channel is a
                // FactionChatChannel.
                if (PubNubManagerManager.PUBNUBMANAGER_VERSION >= 2)
                {
                    AllianceHelpUpdate allianceMessage = new AllianceHelpUpdate();
                    allianceMessage.Deserialize(helpUpdate);
                    FactionChatChannel factionChannel = (FactionChatChannel)ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION);
                    factionChannel.AddAllianceUpdate(allianceMessage);
                }
                else if (bla != null)
                {
                    bla(userId, wrestlerID, helperId, submitTimestamp, healCurrent, healMax);
                }

                /* Heal messages are sent back to add for the requester*/
                if (userId == SessionManager.Instance.PlayerID && wrestlerInfo != null && wrestlerInfo.Count > 0)
                {
                    // Applies only for the player who requested help and only for a wrestler
                    // already in save data, matched by Form.ID.
                    string wrestler_id = TFUtils.LoadString(wrestlerInfo, "ID", string.Empty);
                    WrestlerItem wrestler = PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers.Find(w => w.Form.ID == wrestler_id);
                    // The update is applied only while the wrestler is injured (HPInjuredTime
                    // nonzero) and the help was submitted at or after that injury. For example,
                    // injured at 1000 and helped at 1200 applies, but helped at 900 is ignored.
                    if (wrestler != null && (uint)wrestler.HPInjuredTime > 0 && submitTS >= (long)(uint)wrestler.HPInjuredTime)
                    {
                        WrestlerItem wrestlerUpdateItem = PlayerInfoScript.Instance.SaveData.ResourcesData.ProcessUpdateWrestler(wrestlerInfo, wrestler);
                        if (wrestlerUpdateItem != null)
                        {
                            // PvP data is refreshed with an empty array here rather than with the
                            // updated item.
                            PlayerInfoScript.Instance.SaveData.MultiplayerData.UpdatePvPData(new WrestlerItem[0]);
                        }
                    }
                }
            }
            else
            {
                LogErrorToConsole(response, message);
            }
        }
        #endregion process alliance help update
        
    }
}
