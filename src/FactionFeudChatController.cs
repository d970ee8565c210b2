using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using MisaFen;

/// <summary>
/// Chat window for faction chat and team battle chat. It mirrors one ChatChannel's entries into
/// factionMessageTileList, which drives the scroller, and filters out blocked, stale and already
/// answered entries.
/// </summary>
public class FactionFeudChatController : MonoBehaviour
{
    #region Common Properties
    [SerializeField] private ChatScrollerController chatScrollerController;
    [SerializeField] private GameObject Spinner_Root;
    [SerializeField] private InputField chatInput;
    [SerializeField] private LORNETIATextMeshProUGUI val_ChatTitle;

    [Header("Faction Chat")]
    [SerializeField] private GameObject JumpToButton;
    [SerializeField] private GameObject JumpBackButton;

    [Header("Faction Feud Chat")]
    [SerializeField] private UITweenController showChatPopupTween;
    [SerializeField] private UITweenController hideChatPopupTween;
    [SerializeField] private LORNETIATextMeshProUGUI chatCurrentText;
    [SerializeField] private AudioClip expandSound;
    [SerializeField] private AudioClip collapseSound;
    [SerializeField] private AudioClip clickSound;
    [SerializeField] private AudioClip clickSound2;

    /// <summary>
    /// Null until SetChannelType is called, and Activate and Deactivate do nothing while it is
    /// null.
    /// </summary>
    private ChatChannelType? channelType;
    /// <summary>
    /// -1 means unknown, so the first scroll event always sets the button state.
    /// </summary>
    private int jumpUpShown = -1;
    private int jumpDownShown = -1;
    #endregion

    private List<FactionMessageTileData> factionMessageTileList = new List<FactionMessageTileData>();
    private bool firstChatRefresh = true;

    #region Unity Methods
    private void Start()
    {
        chatInput.onValidateInput += ValidateChatInput;
        if (JumpToButton != null) JumpToButton.SetActive(false);
        if (JumpBackButton != null) JumpBackButton.SetActive(false);
        // channelType is still null here, so this call does nothing.
        Activate(); // this hits first at non-faction-chat mode, so we are going to call SetChannelType() from outside later again on demand
    }
    void OnEnable()
    {
        Activate();
    }
    void OnDestroy()
    {
        chatInput.onValidateInput -= ValidateChatInput;
        ClearFactionMessageTileList();
    }
    void OnDisable()
    {
        Deactivate();
    }
    void Update()
    {
        if (chatInput != null && chatCurrentText != null) chatCurrentText.text = chatInput.text;

        // Runs every frame to stretch this panel to fill its parent and reset its offset,
        // overriding any layout change.
        ForceBiDirectionalStretch();
    }

    private void ForceBiDirectionalStretch()
    {
        RectTransform rtrans = gameObject.GetComponent<RectTransform>();

        rtrans.anchorMin = Vector2.zero;
        rtrans.anchorMax = Vector2.one;
        rtrans.localPosition = Vector3.zero;
        rtrans.sizeDelta = Vector2.zero;
    }
    #endregion

    #region Common Methods from Safety to Effectiveness
    /// <summary>
    /// Deactivate runs first so that a repeated OnEnable does not add every handler a second time.
    /// </summary>
    private void Activate()
    {
        if (channelType == null) return;

        Deactivate();

        ChatChannel curchannel = ChatChannelManager.Instance.GetChannel((ChatChannelType)channelType);

        curchannel.OnMessagesClear += OnAllianceChatClear;
        curchannel.OnMessageAdd += OnAllianceChatAdd;
        curchannel.OnMessageRemove += OnAllianceChatRemove;
        // Only the faction channel has help-update events; the cast assumes FACTION maps to a
        // FactionChatChannel.
        if (channelType == ChatChannelType.FACTION)
        {
            (curchannel as FactionChatChannel).OnAllianceHelpUpdate += UpdateAllianceHelp;
        }
        PlayerInfoScript.Instance.SaveData.PlayerData.onUnblockUser += OnUnblockUser;
        // A block, like an unblock, reloads the tiles, so the blocked player's messages go.
        PlayerInfoScript.Instance.SaveData.PlayerData.onBlockUser += OnUnblockUser;
        chatScrollerController.OnLoadStatusChanged += SetLoadingSpinnerActive;
        chatScrollerController.myScroller.scrollerScrolled += OnScrollerScrolled;
        chatScrollerController.loadMore = ChatChannelManager.Instance.GetChannel((ChatChannelType)channelType);
    }

    private void Deactivate()
    {
        if (channelType == null) return;

        // UIA-1634 fix
        if (ChatChannelManager.HasInstance)
        {
            ChatChannel curchannel = ChatChannelManager.Instance.GetChannel((ChatChannelType)channelType);
            curchannel.OnMessagesClear -= OnAllianceChatClear;
            curchannel.OnMessageAdd -= OnAllianceChatAdd;
            curchannel.OnMessageRemove -= OnAllianceChatRemove;
            if (channelType == ChatChannelType.FACTION)
            {
                (curchannel as FactionChatChannel).OnAllianceHelpUpdate -= UpdateAllianceHelp;
            }
        }

        chatScrollerController.OnLoadStatusChanged -= SetLoadingSpinnerActive;
        chatScrollerController.myScroller.scrollerScrolled -= OnScrollerScrolled;
        // UIA-1634 fix
        if (PlayerInfoScript.HasInstance && PlayerInfoScript.Instance.SaveData != null && PlayerInfoScript.Instance.SaveData.PlayerData != null)
        {
            PlayerInfoScript.Instance.SaveData.PlayerData.onUnblockUser -= OnUnblockUser;
            PlayerInfoScript.Instance.SaveData.PlayerData.onBlockUser -= OnUnblockUser;
        }
        chatScrollerController.loadMore = null;
    }

    public ChatChannelType? GetChannelType()
    {
        return channelType;
    }

    /// <summary>
    /// Setting the same type returns early, which skips the subscribe and the reload.
    /// </summary>
    public void SetChannelType(ChatChannelType channelType)
    {
        if (this.channelType == channelType) return;

        Deactivate();

        // The field must be set between Deactivate and Activate so handlers move from the old
        // channel to the new one.
        this.channelType = channelType;

        Activate();

        if (channelType == ChatChannelType.FACTION)
        {
            if (!ChatChannelManager.Instance.IsSubscribedToFaction())
            {
                ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION).Subscribe(MisaFen.Singleton<AllianceManager>.Instance.PlayerAlliance.Name);  // make sure not multiple subscription
            }
            if (val_ChatTitle != null) val_ChatTitle.text = LORNETIALocalization.Get("!!FF_FACTION_CHAT");
        }
        else if (channelType == ChatChannelType.FACTION_FEUD)
        {
            if (!ChatChannelManager.Instance.IsSubscribedToFactionFeud())
            {
                ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION_FEUD).Subscribe(MisaFen.Singleton<AllianceManager>.Instance.PlayerAlliance.Name);  // make sure not multiple subscription
            }
            if (val_ChatTitle != null) val_ChatTitle.text = LORNETIALocalization.Get("!!FF_TEAM_CHAT");
        }

        // this will call only whenever we switch just one time
        firstChatRefresh = true;
        ReloadFactionMessageTileList();
    }

    /// <summary>
    /// where above zero jumps to the end, and below zero scrolls to the top so that rows inserted
    /// at the head can be seen. Zero rebuilds without scrolling.
    /// </summary>
    public void RefreshChatScroller(bool jumpToEnd = false, int where = Common.APPEND_ON_TAIL)
    {
        if (chatScrollerController == null) return;

        chatScrollerController.SetData(factionMessageTileList.ToArray());
        chatScrollerController.Reset();

        if (jumpToEnd)
        {
            if (where > 0)
            {
                chatScrollerController.myScroller.JumpToEnd();
            }
            else if (where < 0)
            {
                // scroll whole chatting lists to the top so users can see newly added messages (which INSERT_HEAD adds array properly
                // otherwise it scrolls to bottom by default in a reverse manner
                chatScrollerController.myScroller.ScrollPosition = 0f;
            }
        }

        // Called after the data reset, because the padding is taken from the new ScrollSize.
        AdjustPadding(chatScrollerController);
    }

    private void RefreshChatScrollerDelayed()
    {
        RefreshChatScroller();
    }

    /// <summary>
    /// Each tile's OnDestroy is called before the list is cleared.
    /// </summary>
    private void ClearFactionMessageTileList()
    {
        foreach (FactionMessageTileData tileData in factionMessageTileList)
        {
            tileData.OnDestroy();
        }
        factionMessageTileList.Clear();
    }

    public void ReloadFactionMessageTileList()
    {
        ClearFactionMessageTileList();

        if (channelType == null) return;

        foreach(ChatEntryInfo entry in ChatChannelManager.Instance.GetChannel((ChatChannelType)channelType).chatEntries)
        {
            // A null entry ends the reload early, so later entries are not added and the scroller
            // is not refreshed.
            if (entry == null)
            {
                // this should never happens, but anyway ......
                return;
            }

            AddFactionMessageTile(entry, Common.APPEND_ON_TAIL);
        }

        RefreshChatScroller(firstChatRefresh, Common.APPEND_ON_TAIL);

        firstChatRefresh = false;
    }

    /// <summary>
    /// Returns false when the entry is not shown. The checks are: blocked sender, battle start or
    /// end notices whose Unix time has passed or cannot be parsed, finished help requests,
    /// update-only entries, and requests already answered. For team battle chat the TeamID must
    /// also match the current matchup.
    /// </summary>
    private bool AddFactionMessageTile(ChatEntryInfo chatInfo, int where = Common.APPEND_ON_TAIL)
    {
        if (PlayerInfoScript.Instance.SaveData.PlayerData.IsUserBlocked(chatInfo.UDID))
        {
            return false;
        }

        switch (chatInfo.Type)
        {
            case ChatEntryInfo.EType.FactionFeud_Starting:
            case ChatEntryInfo.EType.FactionFeud_Ending:
                {
                    float InFFSeconds = 0;
                    try
                    {
                        // For these types the message body holds a Unix timestamp in seconds; the
                        // notice is shown only while that time is still in the future.
                        InFFSeconds = float.Parse(chatInfo.Message);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (TFUtils.ServerTimeUtc.UnixTimestamp() >= InFFSeconds)
                    {
                        return false;
                    }
                }
                break;

            case ChatEntryInfo.EType.AllianceHelp:
                {
                    AllianceHelpChat helpChat = chatInfo as AllianceHelpChat;
                    if (helpChat.IsComplete || helpChat.IsExpired)
                    {
                        return false;
                    }
                }
                break;
            case ChatEntryInfo.EType.AllianceHelpRemove:
            case ChatEntryInfo.EType.AllianceHelpUpdate:
                // these messages are just for invoking event, NOT actually displayed in the chat container as it's an update of existing message
                return false;
            // Removes the answered request and then falls through, so the accept or reject notice
            // is still added.
            case ChatEntryInfo.EType.RequestAccepted:
            case ChatEntryInfo.EType.RequestRejected:
                // if the user accepted or rejected the request, we need to remove the original chat of 'Request Join' message from the appearance
                RemoveFactionMessageTile(ChatEntryInfo.EType.Request, chatInfo.UDID);
                break;
            // A revoke adds no tile of its own; the result shows whether a request tile was
            // removed.
            case ChatEntryInfo.EType.RequestRevoked:
                // if the user revoked the request, we need to remove the original chat of 'Request Join' message from the appearance
                return RemoveFactionMessageTile(ChatEntryInfo.EType.Request, chatInfo.UDID);
            case ChatEntryInfo.EType.Request:  // Request to Join Chat
                {
                    // Double check if the same alliance request message was answered in between in joins list from another member
                    FactionChatChannel channel = ChatChannelManager.Instance.GetChannel((ChatChannelType)channelType) as FactionChatChannel;
                    if (channel.ContainsRequestAcceptedOrRejectedOrRevoked(chatInfo))
                    {
                        // Since the message is already outdated, don't hook it to the chat container at all
                        return false;
                    }
                }
                break;
        }

        if (channelType == ChatChannelType.FACTION_FEUD)
        {
            // double check with 'TeamId' everytime
            string myRoomID = FactionFeudManager.Instance.curAllianceMatchup == null ? null : FactionFeudManager.Instance.curAllianceMatchup.teamID;
            bool nullOrEmpty = string.IsNullOrEmpty(myRoomID);
            // With no current team, only entries without a TeamID are shown, so messages from an
            // earlier battle team stay hidden.
            if (nullOrEmpty)
            {
                // should not display my chatInfo that might be posted before with player ID in message dictionary, but out of TeamID(alliance penal ID) in a same player name
                if (!string.IsNullOrEmpty(chatInfo.TeamID))
                {
                    return false;
                }
            }
            else
            {
                // should not display someone else's chatInfo as well
                if (chatInfo.TeamID != myRoomID)
                {
                    return false;
                }
            }

            // reset the count of new FF chat messages while the faction feud chat is open
            FactionFeudController factionFeudScreen = UIManager.Instance.GetScreen<FactionFeudController>();
            if (factionFeudScreen != null && factionFeudScreen.chatPopupShown)
            {
                PlayerInfoScript.Instance.SaveData.PlayerData.ResetFactionFeudChatStackCounter();
            }
        }

        FactionMessageTileData tileData = new FactionMessageTileData(chatInfo);

        if (where < 0)
        {
            factionMessageTileList.Insert(0, tileData);
        }
        else
        {
            factionMessageTileList.Add(tileData);
        }
        return true;
    }

    /// <summary>
    /// A visible cell is removed after its tween and the scroller refreshes 0.1 s later. Otherwise
    /// the first matching row is removed from the data at once, without a refresh. Only the first
    /// match is removed.
    /// </summary>
    private bool RemoveFactionMessageTile(ChatEntryInfo.EType type, string UDID)
    {
        GameObject[] cells = chatScrollerController.GetActiveCells();
        foreach (GameObject cell in cells)
        {
            if (cell != null)
            {
                FactionMessageTileController tile = cell.GetComponent(typeof(FactionMessageTileController)) as FactionMessageTileController;
                if (tile != null && tile.data.chatInfo.Type == type && tile.data.chatInfo.UDID == UDID)
                {
                    tile.PlayRemoveTween(delegate
                    {
                        RemoveFactionMessageTile(tile.data.chatInfo);
                        Invoke("RefreshChatScrollerDelayed", 0.1f);
                    });
                    return true;
                }
            }
        }
        for (int i = 0; i < factionMessageTileList.Count; i++)
        {
            FactionMessageTileData tileData = factionMessageTileList[i];
            if (tileData != null && tileData.chatInfo.Type == type && tileData.chatInfo.UDID == UDID)
            {
                factionMessageTileList.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    private bool RemoveFactionMessageTile(ChatEntryInfo chatEntryInfo)
    {
        int index = factionMessageTileList.FindIndex(tile => tile.chatInfo.Equals(chatEntryInfo));

        if (index >= 0)
        {
            factionMessageTileList.RemoveAt(index);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A non-negative where removes the last tile and a negative one removes the first, matching
    /// the sides where tiles are added.
    /// </summary>
    private void RemoveFactionMessageTile(int where)
    {
        if (factionMessageTileList.Count > 0)
        {
            factionMessageTileList.RemoveAt(where >= 0 ? (factionMessageTileList.Count - 1) : 0);
        }
    }
    #endregion

    #region Chat Scroller Utility
    public void AdjustPadding(ScrollerController control)
    {
        // When content is shorter than the view, ScrollSize is negative, and top padding of its
        // size pushes the rows to the bottom. For example, -120 gives 120 padding.
        control.myScroller.mPaddingResource.top = control.myScroller.ScrollSize < 0 ? (int)(-control.myScroller.ScrollSize) : 0;
    }

    public void SetLoadingSpinnerActive(bool _tf)
    {
        if (Spinner_Root != null)
        {
            Spinner_Root.SetActive(_tf);
        }
    }

    private bool IsScrollerAtBottom()
    {
        ChatScrollerController scrollCtrl = chatScrollerController;
        if (scrollCtrl != null && scrollCtrl.myScroller != null && scrollCtrl.myScroller.GetContainer != null && scrollCtrl.myScroller.scrollRect != null)
        {
            // Counts as at the bottom within 5 units of the end, or when the content does not fill
            // the view.
            return scrollCtrl.myScroller.ScrollSize <= 0f || (scrollCtrl.myScroller.ScrollSize - scrollCtrl.GetScrollerPos()) <= 5f;
        }

        return false;
    }
    #endregion

    #region Event for Buttons
    /// <summary>
    /// The text is filtered for profanity and then trimmed. An empty result sends nothing and
    /// leaves the input as it is.
    /// </summary>
    public void OnClickSend()
    {
        if (UserSuspensionManager.Instance.BlockChatAccessIfRequested()) return;

        if (chatInput == null || !AllianceManager.Instance.PlayerAlliance.hasRealAllianceName())
        {
            return;
        }

        string sendMsg = chatInput.text;
        if (DataManagerCore<ProfanityFilterDataManager, ProfanityFilterData>.Instance != null)
        {
            sendMsg = DataManagerCore<ProfanityFilterDataManager, ProfanityFilterData>.Instance.ReplaceProfanity(sendMsg);
        }

        if (clickSound2 != null) LORNETIASoundPlayer.Instance.PlayOneShot(clickSound2);

        sendMsg = sendMsg.Trim();
        if (!string.IsNullOrEmpty(sendMsg))
        {
            chatInput.text = string.Empty;
            SendChat(sendMsg);
        }
    }

    public void SendChat(string text)
    {
        if (UserSuspensionManager.Instance.BlockChatAccessIfRequested()) return;

        if (chatInput == null || !AllianceManager.Instance.PlayerAlliance.hasRealAllianceName())
        {
            return;
        }

        ChatEntryInfo msg = new ChatEntryInfo();

        string EventName = string.Empty;
        // The analytics event name is the feud channel name, with the 4-character chat prefix
        // removed when present.
        if (channelType == ChatChannelType.FACTION_FEUD)
        {
            EventName = ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION_FEUD).channelName;
            if (EventName.StartsWith(Common.CHAT_PREFIX))
            {
                EventName = EventName.Substring(4);
            }

            msg.TeamID = FactionFeudManager.Instance.curAllianceMatchup == null ? string.Empty : FactionFeudManager.Instance.curAllianceMatchup.teamID; // alliance penal id, think of it as instance id
        }
        else if (channelType == ChatChannelType.FACTION)
        {
            EventName = AllianceManager.Instance.PlayerAlliance.ID;
        }
        WPAnalyticsManager.Instance.TrackChat(EventName, text);

        // Always publishes on the FACTION channel, for team battle messages too. The type is told
        // apart only by TeamID.
        ChatChannel curchannel = ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION);
        msg.UDID = MisaFen.Singleton<SessionManager>.Instance.theSession.ThePlayer.playerId;
        msg.UserName = PlayerInfoScript.Instance.SaveData.PlayerData.MultiplayerPlayerName;
        msg.Message = text;
        msg.TargetAlliance = MisaFen.Singleton<AllianceManager>.Instance.PlayerAlliance.Name;
        msg.AllianceId = MisaFen.Singleton<AllianceManager>.Instance.PlayerAlliance.ID;
        msg.TimeOfSubmission = MisaFen.TFUtils.ServerTimeUtc;

        curchannel.Publish(msg.Serialize());
    }

    /// <summary>
    /// Scans upward from firstVisibleIndex - 1 for a Request or AllianceHelp row. It returns 0 when
    /// none is found, so the result is never negative.
    /// </summary>
    private int FindNextIndexToJumpTo(int firstVisibleIndex)
    {
        // Search down from the firstVisibleIndex
        for (int i = firstVisibleIndex - 1; i >= 0; --i)
        {
            ChatEntryInfo chatInfo = factionMessageTileList[i].chatInfo;
            if (chatInfo != null)
            {
                switch (chatInfo.Type)
                {
                    case ChatEntryInfo.EType.Request:
                    case ChatEntryInfo.EType.AllianceHelp:
                        // Actual request item!
                        return i;
                    default:
                        // Not a valid jump spot, keep going
                        break;
                }
            }
        }
        // We didn't find anything, go to the top of the list
        return 0;
    }

    public void JumpUp()
    {
        if (channelType == ChatChannelType.FACTION_FEUD)
        {
            chatScrollerController.ScrollToPosition(0f);
        }
        else
        {
            GameObject[] cells = chatScrollerController.GetActiveCells();
            if (cells != null && cells.Length > 0)
            {
                FactionMessageTileController controller = cells[0].GetComponent(typeof(FactionMessageTileController)) as FactionMessageTileController;
                if (controller != null && controller.data != null && controller.data.chatInfo != null)
                {
                    int index = -1;
                    for (int i = 0; i < factionMessageTileList.Count; ++i)
                    {
                        ChatEntryInfo info = factionMessageTileList[i].chatInfo;
                        if (info != null && info == controller.data.chatInfo)
                        {
                            index = i;
                            break;
                        }
                    }

                    if (index >= 0)
                    {
                        EnhancedScroller scroll = chatScrollerController.myScroller;
                        float currPos = scroll.ScrollPosition;
                        float cellPos = scroll.GetScrollPositionForCell(index, EnhancedScroller.CellViewPositionEnum.Before);
                        // 0.1 allows for float error. When the view is partway through the top
                        // cell, index moves up by one so that this cell can itself be the target.
                        bool atCellStart = (currPos <= (cellPos + 0.1f));
                        if (!atCellStart)   // Move to the bottom of the current index if not at the bottom of it
                        {
                            ++index;
                        }

                        int pos = FindNextIndexToJumpTo(index);
                        if (pos >= 0)
                        {
                            chatScrollerController.ScrollToPosition(scroll.GetScrollPositionForCell(pos, EnhancedScroller.CellViewPositionEnum.Before));
                        }
                    }
                }
            }
        }
    }

    public void JumpBack()
    {
        chatScrollerController.ScrollToPosition(chatScrollerController.myScroller.ScrollSize);
    }
    #endregion

    #region Event Handlers
    void OnScrollerScrolled(EnhancedScroller scroller, Vector2 val, float scrollPosition)
    {
        UpdateJumpButtons();
    }

	private void UpdateJumpButtons()
    {
        EnhancedScroller myScroller = chatScrollerController.myScroller;
        if (myScroller != null && myScroller.GetContainer != null)
        {
            // Each button is changed only when its state flips, and it is moved to the last
            // sibling so it draws above the list.
            int showUp = (!chatScrollerController.autoScrolling && myScroller.ScrollPosition > 1.0f) ? 1 : 0;
            if (jumpUpShown != showUp)
            {
                jumpUpShown = showUp;
                if (JumpToButton != null) JumpToButton.SetActive((jumpUpShown != 0));
                if (JumpToButton != null)
                {
                    JumpToButton.transform.SetSiblingIndex(JumpToButton.transform.parent.transform.childCount - 1);
                }
            }

            int showDown = ((!chatScrollerController.autoScrolling && myScroller.ScrollPosition < (myScroller.ScrollSize - 1.0f)) ? 1 : 0);
            if (jumpDownShown != showDown)
            {
                jumpDownShown = showDown;
                if (JumpBackButton != null) JumpBackButton.SetActive(jumpDownShown != 0);
                if (JumpBackButton != null)
                {
                    JumpBackButton.transform.SetSiblingIndex(JumpBackButton.transform.parent.transform.childCount - 1);
                }
            }
        }
    }

    private char ValidateChatInput(string text, int charIndex, char addedChar)
    {
        // Drops surrogate halves, so characters outside the Basic Multilingual Plane, such as most
        // emoji, cannot be typed.
        if (char.IsSurrogate(addedChar))
        {
            return '\0';
        }
        return addedChar;
    }

    /// <summary>
    /// After unblocking someone, we reload the entire message list so messages from that
    /// player now appear in the chat window.
    /// </summary>
    private void OnUnblockUser(string uuid)
    {
        // Reload the message tile list and adjust the scroll
        ReloadFactionMessageTileList();
    }

    private void OnAllianceChatClear()
    {
        ClearFactionMessageTileList();
        RefreshChatScroller();

        // Visually clear the chat, ask for re-display
        ReloadFactionMessageTileList();
    }
    public void OnAllianceChatAdd(ChatEntryInfo chatInfo, int where)
    {
        bool success = AddFactionMessageTile(chatInfo, where);
        if (success)
        {
            // Follows new messages when the user sent them to the tail, or when the view was
            // already at the bottom before the refresh.
            RefreshChatScroller((chatInfo.isUser && where == Common.APPEND_ON_TAIL) || IsScrollerAtBottom(), where);
        }
    }

    public void OnAllianceChatRemove(int where)
    {
        RemoveFactionMessageTile(where);
        RefreshChatScroller();
    }

    /// <summary>
    /// A visible tile is repopulated and, once finished, tweened out. A finished entry that is
    /// off-screen is removed straight from the data.
    /// </summary>
    private void UpdateAllianceHelp(AllianceHelpChat entry)
    {
        GameObject[] cells = chatScrollerController.GetActiveCells();
        foreach (GameObject cell in cells)
        {
            FactionMessageTileController tile = cell.GetComponent(typeof(FactionMessageTileController)) as FactionMessageTileController;
            if (tile != null && tile.data.chatInfo.Equals(entry))
            {
                tile.Populate(tile.data);
                if (entry.IsExpired || entry.IsComplete)
                {
                    tile.PlayRemoveTween(delegate
                    {
                        RemoveFactionMessageTile(entry);
                        Invoke("RefreshChatScrollerDelayed", 0.1f);
                    });
                }
                return;
            }
        }

        if (entry.IsExpired || entry.IsComplete)
        {
            RemoveFactionMessageTile(entry);
            RefreshChatScroller();
        }
    }
    #endregion

    #region Show / Hide Controller ( for feud chat )
    public void Show()
    {
        if (showChatPopupTween != null) showChatPopupTween.Play();
        if (expandSound != null) MisaFen.Singleton<MisaFen.LORNETIASoundPlayer>.Instance.PlayOneShot(expandSound);
    }

    public void Hide()
    {
        if (hideChatPopupTween != null) hideChatPopupTween.Play();
        if (collapseSound != null) MisaFen.Singleton<MisaFen.LORNETIASoundPlayer>.Instance.PlayOneShot(collapseSound);
    }
    #endregion
}
