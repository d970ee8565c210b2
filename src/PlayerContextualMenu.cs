using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Small menu by a player's row in a list: viewing the player's profile.
/// </summary>
public static class PlayerContextualMenu
{
	public static void Show(GameObject anchor, string userId, string allianceId)
	{
		AllianceData alliance = Singleton<AllianceManager>.Instance.PlayerAlliance;
		// Only the player's own faction is known in detail, so other factions' players show
		// without one.
		AllianceData known = alliance != null && alliance.ID == allianceId ? alliance : null;
		List<SimplePopupController.NewButtonContext> buttons = new List<SimplePopupController.NewButtonContext>();
		buttons.Add(new SimplePopupController.NewButtonContext
		{
			Title = LORNETIALocalization.Get("!!BUTTON_VIEW"),
			OnClickCallback = () => FactionPlayerProfileController.OpenPlayerProfile(userId, known, false),
			BtnColor = SimplePopupController.NewButtonContext.ButtonColor.Green
		});
		Singleton<SimplePopupController>.Instance.ShowNewContext(anchor.transform.position, buttons.ToArray());
	}
}
