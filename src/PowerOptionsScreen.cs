/*
 * Popup for two power settings stored in PlayerPrefs: a low frame rate and a forced low-end device
 * mode. PushRoutine reads both values into the toggles and remembers the previous ones. OnClickOK
 * applies the frame-rate choice at once. A change to the low-end flag instead goes through a
 * prompt, and accepting it writes the pref, sets the KFFLODManager flag, reloads the game and
 * closes the screen.
 */
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

public class PowerOptionsScreen : PopupContentScreen
{
    public Toggle TglForceLowFPS;
    public Toggle TglForceLowrez;

    private int prevForceLow;
    private int prevForceFPS;

    public override void Setup()
    {

    }

    /// <summary>
    /// Loads the two stored power flags into the toggles each time the screen is pushed, and
    /// remembers them for comparison in OnClickOK.
    /// </summary>
    public override System.Collections.IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        SetTitle("!!POWER_SETTINGS");

        // PlayerPrefs.GetInt returns 0 for a missing key, so on first use both toggles start off.
        prevForceFPS = PlayerPrefs.GetInt("forceLowFPS");
        prevForceLow = PlayerPrefs.GetInt("forceLowEndDevice");

        TglForceLowFPS.isOn = prevForceFPS == 1;
        TglForceLowrez.isOn = prevForceLow == 1;

        yield return base.PushRoutine(info);
        
    }
    
    public void OnClickOK()
    {
        // Checked means 30 fps and unchecked means 60. This is applied and saved immediately,
        // without a prompt.
        Application.targetFrameRate = TglForceLowFPS.isOn ? 30 : 60;
        PlayerPrefs.SetInt("forceLowFPS", TglForceLowFPS.isOn ? 1 : 0);

        // Only a change from the stored low-end value opens a prompt; leaving it unchanged just
        // closes the screen.
        if (prevForceLow == 0 && TglForceLowrez.isOn)
        {
            string title = LORNETIALocalization.Get("!!POWER_RELOAD_GAME");
            string message = LORNETIALocalization.Get("!!POWER_QUALITY_LOW_PROMPT");

            MisaFen.Singleton<SimplePopupController>.Instance.ShowPrompt(title, message, ApplyForceLowCallback, OnClickClose, SimplePopupController.PopupPriority.Normal);
        }
        else if(prevForceLow == 1 && TglForceLowrez.isOn == false)
        {
            // On a device already detected as low end, turning the forced flag off would change
            // nothing, so a message is shown and the toggle is reset instead.
            if (KFFLODManager.IsDeviceLowEnd())
            {
                string title = LORNETIALocalization.Get("!!POWER_NO_EFFECT");
                string message = LORNETIALocalization.Get("!!POWER_NO_EFFECT_PROMPT");

                MisaFen.Singleton<SimplePopupController>.Instance.ShowMessage(title, message, ResetForceLow);
            }
            else
            {
                string title = LORNETIALocalization.Get("!!POWER_RELOAD_GAME");
                string message = LORNETIALocalization.Get("!!POWER_QUALITY_HI_PROMPT");

                Singleton<SimplePopupController>.Instance.ShowPrompt(title, message, RestoreFromForceLowCallback, OnClickClose, SimplePopupController.PopupPriority.Normal);
            }
        }
        else
        {
            CloseScreen();
        }
        
    }

    /// <summary>
    /// Only the toggle is reset; the stored pref stays at 1.
    /// </summary>
    private void ResetForceLow()
    {
        TglForceLowrez.isOn = false;
        CloseScreen();
    }

    public void ApplyForceLowCallback()
    {
        PlayerPrefs.SetInt("forceLowEndDevice", 1);
        KFFLODManager.forceLowEndDevice = true;
        
        Singleton<SessionManager>.Instance.theSession.ReloadGame();
        CloseScreen();
    }

    public void RestoreFromForceLowCallback()
    {
        PlayerPrefs.SetInt("forceLowEndDevice", 0);
        KFFLODManager.forceLowEndDevice = false;
        Singleton<SessionManager>.Instance.theSession.ReloadGame();
        CloseScreen();
    }


    public void OnClickClose()
    {
        CloseScreen();
    }

}
