using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Asks the player's age once. The answer is kept on the device and reported to analytics, where a
/// player under MIN_AGE counts as underage; an answer that is not an age asks again.
/// </summary>
public static class AgeGateController
{
	public const int MIN_AGE = 13;
	public const string AGE_PREF_KEY = "AgeGateAge";

	/// <summary>
	/// With allowCancel the player may close the question unanswered.
	/// </summary>
	public static void ShowAgeGatePopup(bool allowCancel)
	{
		SimplePopupController popups = Singleton<SimplePopupController>.Instance;
		SimplePopupController.InputFieldConfig config = new SimplePopupController.InputFieldConfig(3);
		SimplePopupController.PopupButtonCallback done = () => OnAgeEntered(popups.GetInputValue(), allowCancel);
		if (allowCancel)
		{
			popups.ShowInput(LORNETIALocalization.Get("!!AGE_GATE_TITLE"), done, null, SimplePopupController.PopupPriority.Normal, null, null, config);
		}
		else
		{
			popups.ShowInputNoCancel(LORNETIALocalization.Get("!!AGE_GATE_TITLE"), done, SimplePopupController.PopupPriority.Normal, null, config);
		}
	}

	static void OnAgeEntered(string text, bool allowCancel)
	{
		int age;
		if (!int.TryParse((text ?? string.Empty).Trim(), out age) || age <= 0 || age > 120)
		{
			ShowAgeGatePopup(allowCancel);
			return;
		}
		PlayerPrefs.SetInt(AGE_PREF_KEY, age);
		PlayerPrefs.Save();
		WPAnalyticsManager.Instance.TrackAgeGate(age, age < MIN_AGE, new Dictionary<string, object>());
	}
}
