/*
 * Wraps a chat entry as scroller data for the faction chat, exposing its fields as read-only
 * properties and choosing a tile prefab by entry type. The constructor hooks the populate callback
 * so the cell's FactionMessageTileControllerBase receives this data, and flags entries under three
 * seconds old as new; OnDestroy unhooks the callback.
 */
using System;
using EnhancedUI.EnhancedScroller;
using MisaFen;
using UnityEngine;

public class FactionMessageTileData : ChatEntryData
{
	/// <summary>
	/// The age in seconds under which the constructor marks a message as new.
	/// </summary>
	private const int IS_NEW_THRESHOLD = 3;

	public ChatEntryInfo.EType type => chatInfo.Type;

	public ChatEntryInfo.PolarityType polarity => chatInfo.Polarity;

	public string UDID => chatInfo.UDID;

	public bool isUser => chatInfo.isUser;

	public string message
	{
		// Non-user entries go through player blocking; user entries return the raw message.
		get
		{
			if (!chatInfo.isUser)
			{
				return chatInfo.GetMessageWithPlayerBlocking();
			}
			return chatInfo.Message;
		}
	}

	public string username => chatInfo.UserName;

	public string timeAgo => chatInfo.GetTimeAgo();

	public long timeStampSubmissionMS => chatInfo.TimestampSubmissionMS;

	public bool isFromPlayer => chatInfo.UDID == Singleton<SessionManager>.Instance.PlayerID;

	public string RoleInBrackets
	{
		get
		{
			AllianceUserData allianceUserData = Singleton<AllianceManager>.Instance.GetAllianceUserData(chatInfo.UDID);
			if (allianceUserData != null)
			{
				return $"[{allianceUserData.GetRoleName()}]";
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Builds a fresh WrestlerItem on every read for help entries, and returns null for any other
	/// entry.
	/// </summary>
	public WrestlerItem wrestler
	{
		get
		{
			if (chatInfo is AllianceHelpChat allianceHelpChat)
			{
				return new WrestlerItem(DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(allianceHelpChat.WrestlerId, true), 0);
			}
			return null;
		}
	}

	public bool isNew
	{
		get;
		set;
	}

	public FactionMessageTileData(ChatEntryInfo chatInfo)
		: base(chatInfo)
	{
		base.DataPopulateCallback += PopulateCellView;
		// Age is server time minus submission time; an entry sent 2.5 s ago is new, one sent 3 s
		// ago is not.
		isNew = (TFUtils.ServerTimeUtc - chatInfo.TimeOfSubmission).TotalSeconds < IS_NEW_THRESHOLD;
	}

	public void OnDestroy()
	{
		base.DataPopulateCallback -= PopulateCellView;
	}

	protected void PopulateCellView(EnhancedScrollerCellView cellview, ScrollerDataBase data, GameObject go)
	{
		// The cell prefab must carry a FactionMessageTileControllerBase, or this call throws.
		FactionMessageTileControllerBase component = go.GetComponent<FactionMessageTileControllerBase>();
		component.Populate(this);
	}

	public override string GetPrefabName()
	{
		// The three milestone types share the achievement tile; types other than trainer builds
		// fall back to the self or plain message tile according to isUser.
		switch (type)
		{
		case ChatEntryInfo.EType.MileStone_RosterSize:
		case ChatEntryInfo.EType.MileStone_PVE:
		case ChatEntryInfo.EType.MileStone_FC:
			return "frontEnd_faction_achievementTile";
		case ChatEntryInfo.EType.TrainerBuilds_v2:
			return "frontEnd_faction_trainerBuildTile";
		default:
			if (isUser)
			{
				return "frontEnd_faction_messageTileSelf";
			}
			return "frontEnd_faction_messageTile";
		}
	}
}
