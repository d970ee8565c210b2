using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Legal popup view controller.
/// </summary>
public class LegalPopupViewController : UIScreen
{
	public const string prefabName = "frontEnd_legal_popup";
	public const string infoUpgrade = "upgrade";
	public const string infoCallback = "callback";

	[SerializeField] Image ODL_BG;

	[Header("Texts")]
	[SerializeField] private LORNETIATextMeshProUGUI valBody;
    [SerializeField] private LORNETIATextMeshProUGUI valButtonAccept;

	[Header("Checkmark")]
	[SerializeField] private GameObject goCheckmark;

	[Header("Buttons")]
	[SerializeField] private UIButtonArtSpawner acceptButtonArt;

    [SerializeField] private HyperlinkController hyperLinkHandler;
    
	List<MultiViewScrollerData> mItemList;

	/// <summary>
	/// Whether the popup is shown for updated terms, and whether the checkbox is ticked.
	/// </summary>
	bool isUpdate;
	bool check;

	/// <summary>
	/// Closed Callback function.
	/// </summary>
	Action callback;

    /// <summary>
    /// The callback runs when the player accepts, before the version is saved and the screen
    /// closes.
    /// </summary>
    public static void OpenLegalPopup(bool _upgrade, Action _callback)
	{
		// open popup screen, input string parameters
		var screenInfo = new UIScreen.ScreenInfo();
		screenInfo.Add(infoUpgrade, _upgrade);
		screenInfo.Add(infoCallback, _callback);

		MisaFen.Singleton<UIManager>.Instance.QueuePush(prefabName, screenInfo); 
	}
	
	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage("UI/Tips/LegalPopup_BG", ODL_BG);
		
		// TryGet is used for both values, so an absent flag or callback is read as the default.
		isUpdate = info.TryGet<bool>(infoUpgrade);
		callback = info.TryGet<Action>(infoCallback);

		Populate();
		
		// The prompt is tracked each time the screen is pushed.
		WPAnalyticsManager.Instance.TrackTOSAction("prompt", isUpdate, MiscParams.ToSVersion);

		return base.PushRoutine(info);
	}

	public void Populate()
	{
        if(hyperLinkHandler != null)
        {
			hyperLinkHandler.OnOpenCallback = OnTaOpenLink;
        }
	}

	public void Update()
	{
		// always wait until checkmark
		if( acceptButtonArt != null)
			acceptButtonArt.UpdateButtonInteractivity(check);

		if (goCheckmark != null)
			goCheckmark.SetActive(check);
	}

	// Called when a link in the text is opened
	public void OnTaOpenLink()
	{
		WPAnalyticsManager.Instance.TrackTOSAction("open", isUpdate, MiscParams.ToSVersion);
	}

	/// <summary>
	/// Called when the player accepts.
	/// The accepted terms version is saved to the player data immediately.
	/// </summary>
	public void OnTapAccept()
	{
		if (callback != null)
		{
			callback();
		}

		WPAnalyticsManager.Instance.TrackTOSAction("accept", isUpdate, MiscParams.ToSVersion);

		// Saves the accepted version so it can be compared with MiscParams.ToSVersion.
		MisaFen.Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetExperience("ToS_Version", MiscParams.ToSVersion);
		MisaFen.Singleton<PlayerInfoScript>.Instance.SaveWPForTutorialBlockComplete();
		CloseScreen();
	}

	/// <summary>
	/// toggle the checkbox
	/// </summary>
	public void OnTapCheckmark ()
	{
		// Only ticking is tracked; unticking sends no event.
		check = !check;

		if(check)
		{
			WPAnalyticsManager.Instance.TrackTOSAction("check", isUpdate, MiscParams.ToSVersion);
		}
	}


}
