/*
 * Links and unlinks a Facebook login to the game account. Link logs in, tracks the connection, and
 * asks the server whether the token already belongs to an account. A new token is bound with
 * AuthFacebook; a token owned by another player prompts the user either to load that account,
 * which reloads the game, or to remap the token to the current one. Server responses are passed to
 * MainThread before any game state is touched. Init starts a coroutine that waits for startup
 * login and logs out of Facebook when the session was not authenticated through it.
 */
using MisaFen;
using SQServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class WPFacebookManager : LORNETIAFacebookManager
{
    static Action pendingAction;

    private readonly string[] PERMISSIONS = { "email", "public_profile" };
    /// <summary>
    /// Holds a single pending unlink callback; a second Unlink before the reply arrives replaces
    /// it.
    /// </summary>
    private Action unlinkCallback;

    public WPFacebookManager()
        : base()
    {
    }

    public static WPFacebookManager Instance => LORNETIASingleton<LORNETIAFacebookManager>.Instance as WPFacebookManager;

    /// <summary>
    /// Always returns null.
    /// </summary>
    public override string GetURLSchemeSuffix()
    {
        string suffix = null;

        return suffix;
    }

    public void Unlink( Action callback )
    {
        // Captured before Logout, so the disconnect request uses the token from before logout.
        string oldFBIdToken = FbIdToken;

        Logout();

        if ( Singleton<SessionManager>.Instance.IsLoggedIn() )
        {
            unlinkCallback = callback;
            Singleton<SessionManager>.Instance.theSession.Auth.DisconnectAuthFacebook(Singleton<SessionManager>.Instance.theSession, oldFBIdToken, DisconnectAuthFacebookCallback);
        }
        else
        {
            // Without a server session, the callback runs at once, synchronously.
            callback();
        }
    }

    void DisconnectAuthFacebookCallback( Dictionary<string, object> dict, HttpStatusCode status )
    {
        // The response body and status are ignored; the callback runs on the main thread whatever
        // the outcome and is then cleared.
        MisaFen.Singleton<MainThread>.Instance.Call( () =>
        {
            unlinkCallback();
            unlinkCallback = null;
        } );
    }

    public void Link()
    {
        Login(FB.LogInFlags.None, PERMISSIONS, LoginCallback, false);
    }

    /// <summary>
    /// A failed login does nothing, and err is not used.
    /// </summary>
    private void LoginCallback(bool success, string err)
    {
        if (success)
        {
            MisaFen.Singleton<MainThread>.Instance.Call(() =>
            {
                TrackFacebookConnect(GetMyFirstName(), GetMyLastName(), GetMyGender(), GetMyUserID(), GetMyEmail(), GetMyBirthday());
                Singleton<SessionManager>.Instance.theSession.Server.CheckAuth(FbIdToken, LoginType.FACEBOOK, LoginCheckAuthCallback);
            });
        }
    }

    public void LoginCheckAuthCallback( Dictionary<string, object> dict, HttpStatusCode status )
    {
        // Responses without data, or without is_new, are ignored.
        bool isValidResponse = dict.ContainsKey("data");
        if ( !isValidResponse )
        {
            return;
        }

        Dictionary<string, object> resultDict = ( Dictionary<string, object> )dict[ "data" ];
        if ( resultDict.ContainsKey( "is_new" ) )
        {
            bool isNew = Convert.ToBoolean( resultDict[ "is_new" ] );
            if ( !isNew )
            {
                string userid = ( string )resultDict[ "user_id" ];
                // Same player: nothing further happens. Different player: the user is asked which
                // account's data to keep.
                if ( Singleton<SessionManager>.Instance.theSession.ThePlayer.playerId == userid )
                {
                    MisaFen.Singleton<MainThread>.Instance.Call( () =>
                    {
                    } );
                }
                else
                {
                    MisaFen.Singleton<MainThread>.Instance.Call( ShowPromptDialog );
                }
            }
            else
            {
                MisaFen.Singleton<MainThread>.Instance.Call( AuthFacebook );
            }
        }
    }

    void ShowPromptDialog()
    {
        string header = LORNETIALocalization.Get( "!!FB_SETTINGS_LINKED" );
        string fbText = LORNETIALocalization.Get( "!!FB_SETTINGS_LINKED_DESC" );
        string linkButton = LORNETIALocalization.Get( "!!LOAD_DATA" );
        string overrideButton = LORNETIALocalization.Get( "!!OVERRIDE_DATA" );
        // Logout is also passed to the popup alongside the load and override handlers.
        MisaFen.Singleton<SimplePopupController>.Instance.ShowPrompt(header, fbText, OnConfirmLoadLinkedAccount, OnConfirmOverrideLinkedAccount, linkButton, overrideButton, SimplePopupController.PopupPriority.Normal, true, Logout, false, string.Empty, 0);
    }

    void AuthFacebook()
    {
        Singleton<SessionManager>.Instance.theSession.Auth.AuthFacebook(Singleton<SessionManager>.Instance.theSession, FbIdToken, 
            ( Dictionary<string, object> dict, HttpStatusCode status ) => 
            {
                MisaFen.Singleton<MainThread>.Instance.Call( AuthFacebookCallback );
            }
        );
    }

    void AuthFacebookCallback()
    {
    }

    /// <summary>
    /// Clears this device's analytics properties and generates a new player name before the game
    /// reloads.
    /// </summary>
    void OnConfirmLoadLinkedAccount()
    {
        WPAnalyticsManager.Instance.ClearDevicePropertiesForUser();
        PlayerInfoScript.SaveAnalyticsRepopulate(true);

        PlayerInfoScript.GenerateNewPlayerName();

        Singleton<SessionManager>.Instance.theSession.ReloadGame();
    }

    void OnConfirmOverrideLinkedAccount()
    {
        // The response is ignored, and the callback it schedules is empty.
        Singleton<SessionManager>.Instance.theSession.Auth.RemapAuthFacebook(Singleton<SessionManager>.Instance.theSession, FbIdToken,
            ( Dictionary<string, object> dict, HttpStatusCode status ) =>
            {
                MisaFen.Singleton<MainThread>.Instance.Call( RemapAuthFacebookCallback );
            }
        );
    }

    void RemapAuthFacebookCallback()
    {
    }

    public void Init()
    {
        Init( InitCallback );
    }

    void InitCallback()
    {
        Singleton<MainThread>.Instance.CallCoroutine( InitCallbackImpl );
    }

    IEnumerator InitCallbackImpl()
    {
        // Names starting with "fb_" are replaced with a generated name.
        if ( PlayerInfoScript.Instance.SaveData.PlayerData.PlayerName.StartsWith( "fb_" ) )
        {
            PlayerInfoScript.GenerateNewPlayerName();
        }

        while ( !PlayerInfoScript.Instance.IsStartupPlatformIDReady )
        {
            yield return null;
        }

        PlayerInfoScript.Instance.DoLogin();

        // Only when Facebook reports a login does this wait for the server session and then log
        // out unless authMethod is "fb".
        if ( IsLoggedIn() )
        {
            while ( !SessionManager.Instance.IsLoggedIn() )
            {
                yield return null;
            }

            if ( SessionManager.Instance.theSession.authMethod != "fb" )
            {
                Logout();
            }
        }
    }
}
