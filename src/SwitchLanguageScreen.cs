/*
 * Popup that lists the available languages as toggles and switches the game language after the
 * player confirms. InitToggles builds one toggle per language and maps each shown name back to its
 * language code. OnClickOK asks for confirmation only when the selection differs from the current
 * language. Confirming saves the code, switches the language and reloads the game; cancelling
 * rebuilds the toggles so the current language is selected again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using MisaFen;
using FullInspector.Internal;

public class SwitchLanguageScreen : PopupContentScreen
{
    public ToggleGroup TglGroup;
    public Toggle TglTemplate;

    /// <summary>
    /// Maps each displayed language name to its language code; the selection's text is looked up
    /// here.
    /// </summary>
    private Dictionary<string, string> LoadedLanguages = new Dictionary<string, string>();

    private int prevForceLow;
    private int prevForceFPS;

    /// <summary>
    /// Empty override, so the base Setup does not run for this screen.
    /// </summary>
    public override void Setup()
    {
    }
    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        SetTitle("!!CHANGE_LANGUAGE", false);

        InitToggles();

        yield return base.PushRoutine(info);

    }

    /// <summary>
    /// Rebuilds the list from scratch and turns on the toggle whose code matches the current
    /// language.
    /// </summary>
    private void InitToggles()
    {
        LoadedLanguages.Clear();

        TglGroup.transform.DestroyAllChildren();

        LanguageCode oldLanguage = Language.CurrentLanguage();

        var languages = Language.GetLanguages();
        foreach (var lang in languages)
        {
            // The template must carry a Toggle and at least one text child, because the first
            // text's value becomes the lookup key.
            var toggle = TglGroup.gameObject.InstantiateAsChild(TglTemplate);
            toggle.gameObject.SetActive(true);


            var langTextUIs = toggle.gameObject.GetComponentsInChildren<LORNETIATextMeshProUGUI>();
            foreach (var textUI in langTextUIs)
                textUI.text = Language.GetLanguageName(lang);

            // Dictionary.Add throws on a repeated key, so every language needs a different display
            // name.
            LoadedLanguages.Add(langTextUIs[0].text, lang);

            if (oldLanguage.ToString() == lang)
            {
                var toggleButton = toggle.GetComponent<Toggle>();
                toggleButton.isOn = true;
            }
        }
    }

    /// <summary>
    /// Needs an active toggle, because First throws on an empty sequence.
    /// </summary>
    public void OnClickOK()
    {
        var betaSelection = TglGroup.ActiveToggles().First();
        var betaSelText = betaSelection.GetComponentInChildren<LORNETIATextMeshProUGUI>();

        string curText = betaSelText.text;


        // The current language code is compared with the code stored for the displayed name.
        if (Language.CurrentLanguage().ToString() != LoadedLanguages[curText])
        {
            string title = LORNETIALocalization.Get("!!LANGUAGE_TITLE");
            string contents = LORNETIALocalization.Get("!!LANGUAGE_PROMPT").Replace("<LanguageName>", curText);

            // Confirming calls ApplyNewLanguage; cancelling calls CancelReload, which puts the
            // selection back on the current language.
            Singleton<SimplePopupController>.Instance.ShowPrompt(title, contents, ApplyNewLanguage, CancelReload, SimplePopupController.PopupPriority.Normal);
        }
        else
        {
            CloseScreen();
        }
    }

    void CancelReload()
    {
        InitToggles();
    }

    public void OnClickClose()
    {
        CloseScreen();
    }


    /// <summary>
    /// Reads the selection again and does nothing when it already matches the current language.
    /// </summary>
    private void ApplyNewLanguage()
    {
        var betaSelection = TglGroup.ActiveToggles().First();

        var betaSelText = betaSelection.GetComponentInChildren<LORNETIATextMeshProUGUI>();

        string newLanguage = string.Empty;
        // When the name is not in the map, TryGetValue leaves newLanguage null, and null never
        // equals the current language's string.
        LoadedLanguages.TryGetValue(betaSelText.text, out newLanguage);

        if (Language.CurrentLanguage().ToString() == newLanguage)
            return;

        Language.SwitchLanguage(newLanguage);


        // Stores the chosen code in player prefs so the choice is kept across sessions.
        PlayerPrefs.SetString("M2H_lastLanguage", newLanguage);

        Singleton<SessionManager>.Instance.theSession.ReloadGame();

        CloseScreen();
    }


}
