/*
 * Decides from the saved player data whether a suspension or ban applies, and if so blocks the
 * feature with a localized popup. Each check needs loaded player data, the banned flag and a
 * matching ban kind in UserBanStatus, and the server UTC time must not be past UserBannedUntil.
 * When a check hits, the popup's title and body are built from localized templates. The body text
 * gets a pointer-up trigger that opens a localized FAQ address. Update keeps polling the app-wide
 * check every frame until its quit-only popup has been shown once.
 */
using UnityEngine;
using MisaFen;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/**
 * Use this class to block a used by appearing a banner per servertime when the user is suspended.
 */
public class UserSuspensionManager : Singleton<UserSuspensionManager>
{
    public static string MailTitleLocalizationString = "!!BAN_TOOL_LOC_TITLE";
    public static string MailBodyLocalizationString = "!!BAN_TOOL_LOC_BODY";

    /// <summary>
    /// Stays true until BlockOnlyIfPermaBanned shows its popup; Update stops polling once it turns
    /// false.
    /// </summary>
    private bool mBanDialogNotShown = true;
    /// <summary>
    /// Refreshed from localization each time a link is attached to a popup body; ClickExternalUrl
    /// reads it.
    /// </summary>
    public string ExternalUrl;

    /// <summary>
    /// Button callback for the app-wide ban popup, so closing that popup ends the application.
    /// </summary>
    private void CloseApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Returns false when tournament access must be refused (TournamentOnly or TournamentAndChat,
    /// still within the ban window), and true otherwise; the inverse polarity of
    /// BlockChatAccessIfRequested.
    /// </summary>
    public bool BlockTournamentAccessIfRequested()
    {
        if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerDataLoaded && Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanned && (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.TournamentOnly || Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.TournamentAndChat) && TFUtils.ServerTimeUtc <= Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBannedUntil)
        {            //display a message
            // Closing this popup only strips the link trigger from the shared popup body; the app
            // keeps running.
            Singleton<SimplePopupController>.Instance.ShowMessage(BanTitle, BanBody, new SimplePopupController.PopupButtonCallback(ClearEventTrigger), SimplePopupController.PopupPriority.QuitButton, false);

            // Attached after ShowMessage so that the link trigger goes on the body text of the
            // popup just shown.
            AddEventTriggerForUrl(Singleton<SimplePopupController>.Instance.Body);

            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true when chat must be refused (ChatOnly or TournamentAndChat, still within the ban
    /// window), and false otherwise.
    /// </summary>
    public bool BlockChatAccessIfRequested()
    {
        if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerDataLoaded && Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanned && (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.ChatOnly || Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.TournamentAndChat) && TFUtils.ServerTimeUtc <= Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBannedUntil)
        {            //display a message
            Singleton<SimplePopupController>.Instance.ShowMessage(BanTitle, BanBody, new SimplePopupController.PopupButtonCallback(ClearEventTrigger), SimplePopupController.PopupPriority.QuitButton, false);
            AddEventTriggerForUrl(Singleton<SimplePopupController>.Instance.Body);

            return true;
        }
        return false;
    }

    // this method shuts down the app when a user is banned from the entire app
    public bool BlockOnlyIfPermaBanned()
    {
        // Once the server time passes UserBannedUntil, this stays false and nothing blocks, even
        // though UserBanned may still be set.
        if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerDataLoaded && Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanned && Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.EntireApp && TFUtils.ServerTimeUtc <= Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBannedUntil)
        {
            Singleton<SimplePopupController>.Instance.ShowMessage(BanTitle, BanBody, new SimplePopupController.PopupButtonCallback(CloseApp), SimplePopupController.PopupPriority.QuitButton, false);
            AddEventTriggerForUrl(Singleton<SimplePopupController>.Instance.Body);

            // Clearing the flag here is what stops Update from showing the popup again on the next
            // frame.
            mBanDialogNotShown = false;
            return false;
        }
        return true;
    }

    //add a clickable link to the popup body
    private void AddEventTriggerForUrl(LORNETIATextMeshProUGUI bodyText)
    {
        // add an event trigger to the bansimplepopup body
        EventTrigger trigger = bodyText.gameObject.GetComponent<EventTrigger>();
        // The EventTrigger component is reused if the body already has one, so repeated popups do
        // not stack components.
        if (trigger == null)
        {
            trigger = bodyText.gameObject.AddComponent<EventTrigger>();
            // Only a freshly added trigger turns on raycastTarget, which lets the text receive
            // pointer events at all.
            bodyText.raycastTarget = true;
        }
        // NOTE: remove any potenetial previous trigger before assigning new one
        trigger.triggers.Clear();
        var pointerUpEvent = new EventTrigger.TriggerEvent();
        // The pointer event data is ignored; any pointer-up on the body opens the link.
        pointerUpEvent.AddListener((PointerEventData) => {
            ClickExternalUrl();
            });

        var pointerUpEntry = new EventTrigger.Entry
        {
            callback = pointerUpEvent,
            eventID = EventTriggerType.PointerUp,
        };
        trigger.triggers.Add(pointerUpEntry);

        // The address is looked up at attach time, so a language change takes effect on the next
        // popup.
        ExternalUrl = LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_FAQ_URL");
    }

    /// <summary>
    /// Opens the stored address unless it is empty.
    /// </summary>
    private void ClickExternalUrl()
    {
        if (ExternalUrl != string.Empty)
        {
            Application.OpenURL(ExternalUrl);
        }
    }

    /// <summary>
    /// Used as the close callback of the tournament and chat popups, so the shared popup body
    /// carries no link after they close.
    /// </summary>
    private void ClearEventTrigger()
    {
        EventTrigger trigger = Singleton<SimplePopupController>.Instance.Body.gameObject.GetComponent<EventTrigger>();
        // NOTE: remove any potenetial previous trigger before assigning new one
        trigger.triggers.Clear();
    }
    
    /// <summary>
    /// Polls every frame; once the popup has been shown, the check is never run again for this
    /// instance.
    /// </summary>
    private void Update()
    {
        if (mBanDialogNotShown)
        {
            mBanDialogNotShown = BlockOnlyIfPermaBanned();
        }
    }

    /**
     * Actual implementation of the texts shown to a banned user
     */
    public string ComputeBanTypeVerbose(WPPlayerData.BanType banType)
    {
        WPPlayerData.BanType type = banType;
        switch (type)
        {
        case WPPlayerData.BanType.EntireApp:
            return LORNETIALocalization.Get("!!BAN_TOOL_STATUS_APP");
        case WPPlayerData.BanType.ChatOnly:
            return LORNETIALocalization.Get("!!BAN_TOOL_STATUS_CHAT");
        case WPPlayerData.BanType.TournamentOnly:
            return LORNETIALocalization.Get("!!BAN_TOOL_STATUS_PVP");
        case WPPlayerData.BanType.TournamentAndChat:
            return LORNETIALocalization.Get("!!BAN_TOOL_STATUS_PVP_CHAT");
        // Any other value, including a not-banned state, gets this fixed text, which is not
        // localized.
        default:
            return "Not Banned";
        }
    }

    /// <summary>
    /// Picks one of eight localized titles: PermaBan selects the BAN keys and any other status
    /// selects the SUSPEND keys, then the ban type picks the variant. For example, a non-PermaBan
    /// status with ChatOnly gives TITLE_CHAT_SUSPEND. EntireApp and unlisted types fall to the
    /// generic title.
    /// </summary>
    public string ComputeBanTitle(WPPlayerData.BanStatus banStatus, WPPlayerData.BanType banType)
    {
        if (banStatus == WPPlayerData.BanStatus.PermaBan)
        {
            switch (banType)
            {
                case WPPlayerData.BanType.ChatOnly:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_CHAT_BAN");
                case WPPlayerData.BanType.TournamentOnly:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_TOURNEY_BAN");
                case WPPlayerData.BanType.TournamentAndChat:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_CHAT_TOURNEY_BAN");
                default:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_BAN");
            }
        }
        else
        {
            switch (banType)
            {
                case WPPlayerData.BanType.ChatOnly:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_CHAT_SUSPEND");
                case WPPlayerData.BanType.TournamentOnly:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_TOURNEY_SUSPEND");
                case WPPlayerData.BanType.TournamentAndChat:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_CHAT_TOURNEY_SUSPEND");
                default:
                    return LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_TITLE_SUSPEND");
            }
        }
    }

    /// <summary>
    /// Only the template is chosen by status: PermaBan uses the ban body and every other status
    /// uses the suspend body.
    /// </summary>
    public string ComputeBanBody(WPPlayerData.BanStatus banStatus, WPPlayerData.BanType banType, System.DateTime banUntil, string banReason)
    {
        string text = LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_BODY_SUSPEND");
        string text2 = LORNETIALocalization.Get("!!BAN_TOOL_CONTACT_BODY_BAN");
        string text3 = ComputeBanTypeVerbose(banType);
        string text4 = string.Empty;
        if (banStatus == WPPlayerData.BanStatus.PermaBan)
        {
            text4 = text2;
        }
        else
        {
            text4 = text;
        }
        // Fills three placeholders. {{ban_type}} gets the verbose type, {{ban_length}} gets
        // banUntil in the general short date-time format of the current culture, and
        // {{ban_reason}} gets the reason plus two newlines, so "spam" becomes "spam\n\n".
        // Placeholders missing from a template are simply not replaced.
        text4 = (((text4.Replace("{{ban_type}}", text3).Replace("{{ban_length}}", string.Format("{0:g}", banUntil))).Replace("{{ban_reason}}", banReason + "\n\n")));
        return text4;
    }

    /**
     * Public de facto methods and accessors.
     */
    public string BanTypeVerbose
    {
        // These properties recompute from the current save data on every read, and their empty
        // private setters discard any assignment.
        get { return ComputeBanTypeVerbose(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus); }
        private set { }
    }

    public string BanTitle
    {
        // Passes UserBanType as the status argument and UserBanStatus as the type argument of
        // ComputeBanTitle; BanBody below uses the same order.
        get { return ComputeBanTitle(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanType, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus); }
        private set { }
    }

    public string BanBody
    {
        get { return ComputeBanBody(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanType, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBannedUntil, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanReason); }
        private set { }
    }

    /// <summary>
    /// Mail text is the same as the popup title and body.
    /// </summary>
    public string MailTitle
    {
        get { return BanTitle; }
        private set { }
    }

    public string MailBody
    {
        get { return BanBody; }
        private set { }
    }

    /// <summary>
    /// Unlike the Block methods, this property checks neither PlayerDataLoaded nor the ban end
    /// time, so it only reflects the stored flag and ban kind.
    /// </summary>
    public bool PlayerBannedFromChat
    {
        get
        {
            if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanned && (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.ChatOnly || Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.TournamentAndChat))
            {
                return true;
            }
            return false;
        }
        private set { }
    }

    public bool PlayerBannedFromTournaments
    {
        get
        {
            if (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanned && (Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.TournamentOnly||Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UserBanStatus == WPPlayerData.BanType.TournamentAndChat))
            {
                return true;
            }
            return false;
        }
        private set { }
    }
}
