/*
 * Shows one server-error or unauthorized-session popup at a time through SimplePopupController and
 * tracks whether it is showing. Show sends status 401 to ShowUnauthorized. Other statuses disable
 * the HTTP health monitor, log an analytics event and show a retry popup. Its button clears the
 * flag and runs the caller's retry callback. The unauthorized prompt offers reload or quit
 * instead. While the flag is set, Update removes tutorial objects through the popup controller
 * every frame.
 */
using UnityEngine;
using MisaFen;

/// <summary>
/// Indicates to the player when they're disconnected.
/// </summary>
public class ICDisconnectIndicator : Singleton<ICDisconnectIndicator>
{
	private bool isShowing;
	
	public bool IsShowing()
	{
		// If the popup controller is gone or inactive, the flag is cleared so that a new popup can
		// be shown.
		if(isShowing)
		{
			if(!Singleton<SimplePopupController>.HasInstance || !Singleton<SimplePopupController>.Instance.IsActive)
			{
				isShowing = false;
			}
		}
		return isShowing;
	}

    public static bool CanBeShown()
    {
        return Singleton<ICDisconnectIndicator>.HasInstance && Singleton<SimplePopupController>.HasInstance;
    }

    /**
    * Show the Disconnect message.
    */
   public void Show(TFServerOp inRetryServerOp, SimplePopupController.PopupButtonCallback retryCallBack)
    {
		if(IsShowing())
		{
			return;
		}
	
		if(inRetryServerOp.Status() == 401)
		{
			ShowUnauthorized(false);
		}
		else
		{
			LORNETIAHttpHealthMonitor.Disable();

			string errorTitle = LORNETIALocalization.Get("!!SERVER_ERROR");
			// The default message joins the status code and the raw response body on separate
			// lines.
			string errorMSG = string.Format(LORNETIALocalization.Get("!!SERVER_RESPONSE"), (inRetryServerOp.Status() + "\n" + inRetryServerOp.Response()));

			// A 408 timeout replaces both the generic title and the status-plus-response message
			// with a connection warning.
			if (inRetryServerOp.Status() == 408)
			{
				errorTitle = LORNETIALocalization.Get("!!WARNING_CONNECTIONERROR");
				errorMSG = LORNETIALocalization.Get("!!SERVER_RESPONSE_REQUEST_TIMEOUT");
			}
			
			isShowing = true;

			WPAnalyticsManager.Instance.TrackErrorNotification("server_disconnected", string.Empty, "server_disconnected", string.Empty);

			Singleton<SimplePopupController>.Instance.ShowServerErrorMessage(errorTitle, errorMSG, inRetryServerOp.Response(), () => 
			{
				isShowing = false;
				retryCallBack();
			}, LORNETIALocalization.Get("!!BUTTON_RETRY"));
		}
	}

	public void ShowUnauthorized(bool multipleDevices)
	{
		if(IsShowing())
		{
			return;
		}
	
		// Set before the prompt opens, so a second call while it is up returns early.
		isShowing = true;

		string errorTitle;
		string errorMSG;
		
		if(multipleDevices)
		{
			errorTitle = LORNETIALocalization.Get("!!MULTI_DEVICE_TITLE");
			errorMSG = LORNETIALocalization.Get("!!MULTI_DEVICE_TEXT");
		}
		else
		{
			errorTitle = LORNETIALocalization.Get("!!SERVER_ERROR");
			errorMSG = LORNETIALocalization.Get("!!SESSION_UNAUTHORIZED_ERROR");
		}

		Singleton<SimplePopupController>.Instance.ShowPrompt(
		errorTitle,
		errorMSG,
		OnPressReload,
		OnPressQuit,
		LORNETIALocalization.Get("!!BUTTON_OK"),
		LORNETIALocalization.Get("!!BUTTON_QUIT"));
	}
	
	private void OnPressReload()
	{
		LORNETIAHttpHealthMonitor.Disable();
		isShowing = false;
		// Reload and quit both disable the health monitor first, the same as the retry path in
		// Show.
		Singleton<SessionManager>.Instance.theSession.ReloadGame();
	}

	private void OnPressQuit()
	{
		LORNETIAHttpHealthMonitor.Disable();
		isShowing = false;
		Application.Quit();
	}
	
	public void Update()
	{
		if(isShowing && Singleton<SimplePopupController>.HasInstance)
		{
			Singleton<SimplePopupController>.Instance.RemoveTutorialObjects();
		}
	}
	
	public void Hide()
	{
		// Goes straight to the popup controller; isShowing is cleared later by IsShowing once the
		// popup is inactive.
		Singleton<SimplePopupController>.Instance.OnClickClose();
	}
}
