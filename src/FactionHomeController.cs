/*
 * Drives the faction home screen. On push it picks the faction to show (the player's own, or one
 * passed in the screen info), fills the faction tile, headline text and feud tray, and starts the
 * coroutine held in InjuredSSUpdateCoroutine, which PopRoutine stops; on focus it refills from the
 * stored faction. Setup subscribes three multiplayer callbacks that refresh the tile's level,
 * power and member count, and OnDestroy removes them along with the tile. Editing the headline
 * goes through a popup input, a profanity filter and a server op that blocks until its reply.
 * After the screen tween the chat list is set or reloaded, and while loadingMessages is set,
 * Update relays out the chat once its content height changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FactionHomeController : UIScreen
{
	public const string prefabName = "frontEnd_allianceMain";
	/// <summary>
	/// Key under which PushRoutine looks for an AllianceData in the ScreenInfo; PushRoutine uses
	/// the same literal, so the two must stay equal.
	/// </summary>
	public const string infoFactionID = "faction_id";

	[Header("Faction Home")]
	[SerializeField]
	private GameObject factionTile_Prefab;

	[SerializeField]
	private Transform factionTile_Root;

	[SerializeField]
	private LORNETIATextMeshProUGUI messageOfTheDay;

	[SerializeField]
	private Button messageOfTheDayButton;

	[SerializeField]
	private GameObject ChatScrollerRoot;

	[SerializeField]
	private GameObject HelpStack_Root;

	[SerializeField]
	private UIButtonArtSpawner helpButtonArt;

	[SerializeField]
	private StackBubbleSpawner HelpStack_Spawner;

	[SerializeField]
	public AllianceFactionFeudTrayScript FactionFeudTray;

	[SerializeField]
	private GameObject FeudButton;

	public FactionFeudChatController chatController;

	/// <summary>
	/// Snapshots of the feud manager's current and previous feud, refreshed in Populate only while
	/// faction wars are active; OnFocus shows the tray if either is set.
	/// </summary>
	private FactionFeudData currentFeud;

	private FactionFeudData prevFeud;

	private AllianceData currentFaction;

	private FactionTileController factionTile;

	private FactionTileData factionTileData;

	/// <summary>
	/// -1 means no baseline yet; Update stores the chat content height here and treats any later
	/// different height as the end of loading.
	/// </summary>
	private float loadingMessageHeight = -1f;

	/// <summary>
	/// While set, Populate leaves the feud tray's active state alone so it stays hidden; OnFocus
	/// does not check it.
	/// </summary>
	private bool hideTrayForTutorial;

	public const string sHealRequestTutorialBlockName = "FactionHeal";

	private bool loadingMessages;

	/// <summary>
	/// Handle of the running InjuredSSStackCoroutine, kept so a restart or PopRoutine can stop the
	/// previous run.
	/// </summary>
	private Coroutine InjuredSSUpdateCoroutine;

	public override void Setup()
	{
		// Replaces the serialized prefab reference with the one the prefab manager returns,
		// without destroying the old object, before any tile is instantiated from it.
		factionTile_Prefab = (LORNETIASingleton<LORNETIAPrefabManager>.Instance.FixPrefab(factionTile_Prefab, doDestroy: false) as GameObject);
		// OnDestroy removes these three handlers; calling Setup twice on one instance would
		// subscribe each handler twice.
		Singleton<ICMultiplayer>.Instance.onProcessRemoveAllianceMember += OnFactionMemberRemove;
		Singleton<ICMultiplayer>.Instance.onProcessAddAllianceMember += OnFactionMemberAdd;
		Singleton<ICMultiplayer>.Instance.onProcessUpdateAllianceData += OnProcessUpdateAllianceData;
	}

	private void OnDestroy()
	{
		DestroyFactionTile();
		// During teardown the multiplayer singleton may already be gone, in which case
		// unsubscribing is skipped.
		if (Singleton<ICMultiplayer>.HasInstance)
		{
			Singleton<ICMultiplayer>.Instance.onProcessUpdateAllianceData -= OnProcessUpdateAllianceData;
			Singleton<ICMultiplayer>.Instance.onProcessRemoveAllianceMember -= OnFactionMemberRemove;
			Singleton<ICMultiplayer>.Instance.onProcessAddAllianceMember -= OnFactionMemberAdd;
		}
	}

	/// <summary>
	/// Unhooks the click handler before dropping the data, so the old FactionTileData no longer
	/// calls into this screen, then destroys the tile object; whichever of the two is null is
	/// skipped.
	/// </summary>
	private void DestroyFactionTile()
	{
		if (factionTileData != null)
		{
			factionTileData.onClick -= FactionTileOnClickCallback;
			factionTileData = null;
		}
		if (factionTile != null)
		{
			UnityEngine.Object.Destroy(factionTile.gameObject);
			factionTile = null;
		}
	}

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		// Defaults to the player's own faction; a "faction_id" entry in the screen info overrides
		// it, so another faction can be shown.
		AllianceData value = Singleton<AllianceManager>.Instance.PlayerAlliance;
		if (info.KeyExists("faction_id"))
		{
			value = info.TryGet<AllianceData>("faction_id");
		}
		Populate(value);
		StartInjuredSSUpdate();
		// Only with faction wars active: an upcoming feud starts the prep tutorial, an active one
		// the open tutorial, and any other state starts neither.
		if (Singleton<UIManager>.Instance.FactionWars_r14_Active)
		{
			if (Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Upcoming)
			{
				Singleton<FactionFeudManager>.Instance.StartFactionFeudPrepTutorial();
			}
			else if (Singleton<FactionFeudManager>.Instance.curState == FactionFeudManager.State.Active)
			{
				Singleton<FactionFeudManager>.Instance.StartFactionFeudOpenTutorial();
			}
		}
		else if (Singleton<UIManager>.Instance.FactionWars_r14_Active && Singleton<SimplePopupController>.Instance.IsActive && FactionFeudTray != null)
		{
			hideTrayForTutorial = true;
			FactionFeudTray.gameObject.SetActive(value: false);
		}
		return base.PushRoutine(info);
	}

	public override void PostTween()
	{
		if (chatController != null)
		{
			// A null channel type means the chat has no channel yet, so it is set to the faction
			// channel; otherwise the existing message list is only reloaded.
			ChatChannelType? channelType = chatController.GetChannelType();
			if (!channelType.HasValue)
			{
				chatController.SetChannelType(ChatChannelType.FACTION);
			}
			else
			{
				chatController.ReloadFactionMessageTileList();
			}
		}
	}

	public override IEnumerator PopRoutine()
	{
		StopInjuredSSUpdate();
		return base.PopRoutine();
	}

	public override void OnFocus()
	{
		// Refills from the stored faction, so returning here shows whichever faction was last
		// pushed, not necessarily the player's.
		Populate(currentFaction);
		// Unlike Populate, this re-enables the tray whenever either feud snapshot exists, even
		// while hideTrayForTutorial is set.
		if (currentFeud != null || prevFeud != null)
		{
			if (FactionFeudTray != null)
			{
				FactionFeudTray.gameObject.SetActive(value: true);
				FactionFeudTray.Populate(v2_consts: true);
			}
		}
		base.OnFocus();
	}

	public void OnClickEditMessageOfTheDay()
	{
		// The input is limited to 140 characters and prefilled with the player's own faction
		// headline, whichever faction is shown; EditMOTDDoneCallback runs on confirm.
		Singleton<SimplePopupController>.Instance.ShowInput(LORNETIALocalization.Get("!!FACTION_MOTD"), EditMOTDDoneCallback, null, SimplePopupController.PopupPriority.Normal, LORNETIALocalization.Get("!!BUTTON_CONFIRM"), null, new SimplePopupController.InputFieldConfig(140, Singleton<AllianceManager>.Instance.PlayerAlliance.Headline));
	}

	public void onClickGoToFeud(string routing = "")
	{
		// The routing string, empty by default, becomes the flag for the queued unified update,
		// which runs as a coroutine on this screen and stops if the screen object is destroyed.
		FactionFeudManager.UnifiedUpdateCallbackFlag flag = Singleton<FactionFeudManager>.Instance.ConvertRoutingStringToFlag(routing);
		StartCoroutine(Singleton<ICMultiplayer>.Instance.QueueUnifiedUpdate(flag));
	}

	private void EditMOTDDoneCallback()
	{
		string inputValue = Singleton<SimplePopupController>.Instance.GetInputValue();
		// Profanity is replaced only when the filter manager exists; otherwise the raw input is
		// sent.
		if (DataManagerCore<ProfanityFilterDataManager, ProfanityFilterData>.Instance != null)
		{
			inputValue = DataManagerCore<ProfanityFilterDataManager, ProfanityFilterData>.Instance.ReplaceProfanity(inputValue);
		}
		// An empty result becomes a single space, so clearing the field sends " " rather than an
		// empty headline.
		if (string.IsNullOrEmpty(inputValue))
		{
			inputValue = " ";
		}
		// The headline is set for the player's own faction ID, not for currentFaction.
		TFServerOp op = Multiplayer.Multiplayer.SetAllianceHeadline(Singleton<SessionManager>.Instance.theSession, Singleton<AllianceManager>.Instance.PlayerAlliance.ID, inputValue, null);
		// The block is registered before Execute so it is in place before any reply can arrive.
		Singleton<ICMultiplayer>.Instance.BlockTillMessage(230, null, op);
		op.Execute();
		WPAnalyticsManager.Instance.TrackAllianceAttributeDataV2("edit_day_message");
	}

	public void OnClickRequestHelp()
	{
	}

	public void OnClickHelpRequestOpen()
	{
	}

	public void OnClickStore()
	{
		ScreenInfo info = new ScreenInfo();
		Singleton<UIManager>.Instance.QueuePush("", info);
	}

	public void OnClickConfirm()
	{
	}

	private void FactionTileOnClickCallback(FactionTileData _p)
	{
		OpenFactionDetails();
	}

	/// <summary>
	/// Passes the shown faction, not necessarily the player's, under the "faction" key to the
	/// detail screen.
	/// </summary>
	public void OpenFactionDetails()
	{
		ScreenInfo screenInfo = new ScreenInfo();
		screenInfo.Add("faction", currentFaction);
		Singleton<UIManager>.Instance.QueuePush("frontEnd_allianceDetail", screenInfo);
	}

	private void StartInjuredSSUpdate()
	{
		// Stopping first keeps at most one run of the coroutine alive when the screen is pushed
		// again.
		StopInjuredSSUpdate();
		InjuredSSUpdateCoroutine = StartCoroutine(InjuredSSStackCoroutine());
	}

	private void StopInjuredSSUpdate()
	{
		if (InjuredSSUpdateCoroutine != null)
		{
			StopCoroutine(InjuredSSUpdateCoroutine);
			InjuredSSUpdateCoroutine = null;
		}
	}

	/// <summary>
	/// Stores factionData as currentFaction, which OnFocus, IsPlayerFaction and OpenFactionDetails
	/// read later, then rebuilds the tile, headline and edit button from it.
	/// </summary>
	private void Populate(AllianceData factionData)
	{
		Singleton<GlobalBGScreenFadeController>.Instance.SetODLBackground("UI/Backgrounds/BG_Factions");
		currentFaction = factionData;
		// Without faction wars the feud snapshots keep their earlier values.
		if (Singleton<UIManager>.Instance.FactionWars_r14_Active)
		{
			currentFeud = Singleton<FactionFeudManager>.Instance.curFactionFeud;
			prevFeud = Singleton<FactionFeudManager>.Instance.prevFactionFeud;
			// The tray is shown only if a current or previous feud exists.
			if (FactionFeudTray != null && !hideTrayForTutorial)
			{
				FactionFeudTray.gameObject.SetActive(currentFeud != null || prevFeud != null);
				if (currentFeud == null && prevFeud == null)
				{
					FactionFeudTray.gameObject.SetActive(value: false);
				}
			}
		}
		PopulateFactionTile(currentFaction);
		UpdatePIP();
		// currentFaction must be non-null here, or reading Headline throws.
		messageOfTheDay.text = currentFaction.Headline;
		// Permissions are looked up for the player, not the shown faction; the edit button stays
		// disabled without permission data and is enabled only by EditFactionDetails.
		FactionPermissionData permissionData = Singleton<AllianceManager>.Instance.GetPermissionData(Singleton<SessionManager>.Instance.PlayerID);
		if (messageOfTheDayButton != null)
		{
			messageOfTheDayButton.interactable = false;
			if (permissionData != null)
			{
				messageOfTheDayButton.interactable = permissionData.EditFactionDetails;
			}
		}
		// Fills the cached last PVE quest from save data only when none is cached yet.
		if (Singleton<AllianceManager>.Instance.LastPVEQuest == null)
		{
			Singleton<AllianceManager>.Instance.LastPVEQuest = Singleton<PlayerInfoScript>.Instance.SaveData.PVEProgressionData.FindLastQuest(0);
		}
		Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ResetAllianceChatStackCounter();
	}

	/// <summary>
	/// Waits until no simple popup is active, then starts the FactionHeal block only if injured
	/// wrestlers outnumber heal requests, a slot is free, the player is not in a feud state and no
	/// tutorial is active; e.g. 3 slots, 1 request and 2 injured give 2-1=1&gt;0 and 3-1=2&gt;0, so
	/// it starts.
	/// </summary>
	private IEnumerator HealTutorialCheckSequence()
	{
		if (Singleton<SimplePopupController>.Instance.IsActive)
		{
			while (Singleton<SimplePopupController>.Instance.IsActive)
			{
				yield return null;
			}
		}
		int currentCount = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.HealRequestedSS.Count;
		int healRequestSlotCount = MiscParams.HealRequestSlotCount;
		int availableCount = healRequestSlotCount - currentCount;
		if (GetInjuredSSCount() - currentCount > 0 && availableCount > 0 && !Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud && !Singleton<TutorialController>.Instance.IsAnyTutorialActive())
		{
			Singleton<TutorialController>.Instance.StartTutorialBlock("FactionHeal");
		}
	}

	private void PopulateFactionTile(AllianceData _data)
	{
		// The tile is rebuilt from scratch each time: the old tile and its click hook go first,
		// then a fresh instance is created under the root.
		DestroyFactionTile();
		GameObject obj = factionTile_Root.InstantiateAsChild(factionTile_Prefab);
		factionTile = (obj.GetComponent(typeof(FactionTileController)) as FactionTileController);
		// Without a FactionTileController on the instance, no data or click handler is attached
		// and the update handlers skip the tile.
		if (factionTile != null)
		{
			factionTileData = new FactionTileData(_data);
			factionTileData.onClick += FactionTileOnClickCallback;
			factionTile.Populate(factionTileData, showMisMatchDialog: true);
		}
	}

	private IEnumerator InjuredSSStackCoroutine()
	{
		yield break;
	}

	/// <summary>
	/// Counts injured wrestlers not already placed in a fight card or a faction feud;
	/// HealTutorialCheckSequence compares this count with the heal requests.
	/// </summary>
	private int GetInjuredSSCount()
	{
		int injuredCount = 0;
		foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			if (!wrestler.InFightCard && !wrestler.InFactionFeud && wrestler.CalculateIsInjured())
			{
				injuredCount++;
			}
		}
		return injuredCount;
	}

	private void UpdateHealRequestDataCallback(bool success, Dictionary<string, object> dict)
	{
	}

	/// <summary>
	/// False when either the shown or the player's faction is null, so a player without a faction
	/// never matches.
	/// </summary>
	public bool IsPlayerFaction()
	{
		if (currentFaction != null && Singleton<AllianceManager>.Instance.PlayerAlliance != null && currentFaction.ID == Singleton<AllianceManager>.Instance.PlayerAlliance.ID)
		{
			return true;
		}
		return false;
	}

	protected void UpdatePIP()
	{
	}

	public void AdjustPadding(ScrollerController control)
	{
		// A negative scroll size becomes that many pixels of top padding, floored: ScrollSize
		// -12.7 gives FloorToInt(12.7) = 12, while zero or more gives 0; the immediate rebuild
		// applies the padding this frame.
		control.myScroller.mPaddingResource.top = ((!(control.myScroller.ScrollSize < 0f)) ? 0 : Mathf.FloorToInt(0f - control.myScroller.ScrollSize));
		LayoutRebuilder.ForceRebuildLayoutImmediate(ChatScrollerRoot.GetComponent<RectTransform>());
	}

	/// <summary>
	/// The changed member is not inspected; adds and removes alike just refresh power and member
	/// count.
	/// </summary>
	public void OnFactionMemberAdd(AllianceUserData _user)
	{
		UpdateFactionInfo();
	}

	public void OnFactionMemberRemove(string _faction_id, string _user_id, bool _kicked)
	{
		UpdateFactionInfo();
	}

	private void UpdateFactionInfo()
	{
		// Reads the player's faction even when another faction is shown, and does nothing without
		// a tile or when that faction has no real name.
		if (factionTile != null && Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName())
		{
			factionTile.UpdateFactionPower((int)Singleton<AllianceManager>.Instance.PlayerAlliance.Power);
			factionTile.UpdateMemberCount();
		}
	}

	/// <summary>
	/// True only when the acting user's rank value is strictly below the target's; equal ranks or a
	/// null user give false.
	/// </summary>
	public static bool CanChangeRole(AllianceUserData _user, AllianceUserData _mydata)
	{
		if (_user == null || _mydata == null)
		{
			return false;
		}
		if (AllianceUserData.RoleToRank(_mydata.Role) < AllianceUserData.RoleToRank(_user.Role))
		{
			return true;
		}
		return false;
	}

	private void OnProcessUpdateAllianceData()
	{
		// Power is set here and again inside UpdateFactionInfo, which also refreshes the member
		// count.
		if (Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName() && factionTile != null)
		{
			factionTile.UpdateFactionLevel();
			factionTile.UpdateFactionPower((int)Singleton<AllianceManager>.Instance.PlayerAlliance.Power);
			UpdateFactionInfo();
		}
	}

	private void Update()
	{
		// The first frame records the content height as a baseline; the first frame with a
		// different height (e.g. 400 then 620) clears the flag, resets the baseline to -1 and
		// marks the chat layout for rebuild.
		if (loadingMessages)
		{
			float height = ChatScrollerRoot.GetComponent<ScrollRect>().content.GetComponent<RectTransform>().GetHeight();
			if (loadingMessageHeight == -1f)
			{
				loadingMessageHeight = height;
			}
			if (height != loadingMessageHeight)
			{
				loadingMessages = false;
				loadingMessageHeight = -1f;
				LayoutRebuilder.MarkLayoutForRebuild(ChatScrollerRoot.GetComponent<RectTransform>());
			}
		}
	}
}
