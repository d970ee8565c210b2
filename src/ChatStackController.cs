using System.Collections;
using UnityEngine;
using MisaFen;

/// <summary>
/// The chat screen ("frontEnd_chat"), pushed with the tab to open ("tab", a
/// BottomMenuController.ChatTab) and whether the bottom menu hides when it closes
/// ("hideBottomOnClose"). Each tab shows its channel (global, alliance) in the chat window, and
/// opening a tab clears its unread count.
/// </summary>
public class ChatStackController : UIScreen
{
	public const string prefabName = "frontEnd_chat";

	public WLUIChatController ChatWindow;
	// Shown on the tab that is open, in ChatTab order.
	public GameObject[] TabSelected;

	bool mHideBottomOnClose;

	public BottomMenuController.ChatTab CurrentTab { get; private set; }

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		mHideBottomOnClose = info != null && info.KeyExists("hideBottomOnClose") && info.Get<bool>("hideBottomOnClose");
		BottomMenuController.ChatTab tab = BottomMenuController.ChatTab.Global;
		if (info != null && info.KeyExists("tab"))
		{
			tab = info.Get<BottomMenuController.ChatTab>("tab");
		}
		ShowTab(tab);
		return base.PushRoutine(info);
	}

	public void OnClickGlobalTab()
	{
		ShowTab(BottomMenuController.ChatTab.Global);
	}

	public void OnClickAllianceTab()
	{
		ShowTab(BottomMenuController.ChatTab.Alliance);
	}

	public void ShowTab(BottomMenuController.ChatTab tab)
	{
		CurrentTab = tab;
		bool alliance = tab == BottomMenuController.ChatTab.Alliance;
		if (TabSelected != null)
		{
			for (int i = 0; i < TabSelected.Length; i++)
			{
				if (TabSelected[i] != null)
				{
					TabSelected[i].SetActive(i == (int)tab);
				}
			}
		}
		// The global channel is joined on its first showing (a sub-channel of the player's language),
		// the faction's as the faction home joins it.
		if (!alliance && !ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL).IsSubscribed)
		{
			((GlobalChatChannel)ChatChannelManager.Instance.GetChannel(ChatChannelType.GLOBAL)).Subscribe();
		}
		else if (alliance && !ChatChannelManager.Instance.IsSubscribedToFaction() && Singleton<AllianceManager>.Instance.PlayerAlliance != null)
		{
			ChatChannelManager.Instance.GetChannel(ChatChannelType.FACTION).Subscribe(Singleton<AllianceManager>.Instance.PlayerAlliance.Name);
		}
		if (ChatWindow != null && ChatChannelManager.HasInstance)
		{
			ChatWindow.SetChannel(ChatChannelManager.Instance.GetChannel(alliance ? ChatChannelType.FACTION : ChatChannelType.GLOBAL));
		}
		if (StackCountManager.HasInstance)
		{
			StackCountManager.Instance.Set(alliance ? StackCountType.Stack_AllianceChat : StackCountType.stack_GlobalChat, 0);
		}
	}

	public override void CloseScreen()
	{
		base.CloseScreen();
		if (mHideBottomOnClose && Singleton<BottomMenuController>.HasInstance)
		{
			Singleton<BottomMenuController>.Instance.HideBottomMenuButtons();
		}
	}
}
