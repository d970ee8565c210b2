/*
 * Each frame, checks whether a deep-link target URI is cached and, the first time one is seen,
 * shows a stay-or-quit prompt. The PVP match state swaps in a different prompt message. Choosing
 * quit leaves the post-match flow through PostMatchUtils.Exit, while choosing stay does nothing.
 */
using MisaFen;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


public class PostMatchUIScreen : UIScreen
{
    
    /// <summary>
    /// Set once the prompt has been shown and never cleared, so the prompt appears at most once per
    /// screen instance, even after Stay leaves the URI cached.
    /// </summary>
    private bool mExitTriggeredByDeepLink = false;

    public PostMatchUIScreen()
    {
    }

    public override void Setup()
    {
    }

    private void Update()
    {
        if (DeepLinkManager.CachedTargetURI != null)
        {
            if (!mExitTriggeredByDeepLink)
            {
                string title = LORNETIALocalization.Get("!!GIVE_UP_TITLE");
                string message = LORNETIALocalization.Get("!!GIVE_UP_PROMPT1");
                if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP)
                {
                    message = LORNETIALocalization.Get("!!GIVE_UP_PROMPT2");
                }

                
                Singleton<SimplePopupController>.Instance.ShowPrompt(
                    title,
                    message,
                    new SimplePopupController.PopupButtonCallback( OnClickStayAfterDeeplink ),
                    new SimplePopupController.PopupButtonCallback( OnClickQuitAfterDeeplink),
                    LORNETIALocalization.Get("!!BUTTON_STAY"),
                    LORNETIALocalization.Get("!!BUTTON_QUIT"));

                mExitTriggeredByDeepLink = true;
                
                
            }
        }
    }

    void OnClickStayAfterDeeplink()
    {
    }

    void OnClickQuitAfterDeeplink()
    {
        PostMatchUtils.Exit(SceneFlowManager.ReturnLocation.NotSet);
    }
}
