using System.Collections;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// Popup with a faction member's profile: name, role, level, power and when last online, and a
/// button to block the member. Opened for a join request it also shows the request's buttons.
/// </summary>
public class FactionPlayerProfileController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_faction_playerProfile";
	public const string INFO_UDID = "udid";
	public const string INFO_ALLIANCE = "alliance";
	public const string INFO_REQUEST = "request";

	[Header("Faction Player Profile")]
	[SerializeField]
	private LORNETIATextMeshProUGUI val_Name;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_Role;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_Level;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_Power;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_LastOnline;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_Faction;

	[SerializeField]
	private GameObject requestButtonsRoot;

	public string UDID
	{
		get;
		private set;
	}

	public static void OpenPlayerProfile(string udid, AllianceData alliance, bool isRequest)
	{
		ScreenInfo info = new ScreenInfo();
		info.Add(INFO_UDID, udid);
		info.Add(INFO_ALLIANCE, alliance);
		info.Add(INFO_REQUEST, isRequest);
		Singleton<UIManager>.Instance.QueuePush(PREFAB_NAME, info);
	}

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		UDID = info.TryGet<string>(INFO_UDID);
		AllianceData alliance = info.TryGet<AllianceData>(INFO_ALLIANCE);
		SetTitle("!!FACTION_PLAYER_PROFILE");
		AllianceUserData user = Singleton<AllianceManager>.Instance.GetAllianceUserData(UDID);
		if (user != null)
		{
			val_Name.text = user.Name;
			val_Role.text = user.GetRoleName();
			val_Level.text = LORNETIALocalization.Get("!!LV") + " " + user.PlayerLevel;
			val_Power.text = user.PlayerPower.ToString();
			val_LastOnline.text = user.GetLastOnlineText();
		}
		val_Faction.text = alliance != null ? alliance.Name : string.Empty;
		if (requestButtonsRoot != null)
		{
			requestButtonsRoot.SetActive(info.TryGet<bool>(INFO_REQUEST));
		}
		return base.PushRoutine(info);
	}

	/// <summary>
	/// Blocks the player: their chat messages are hidden until unblocked in the blocked users list.
	/// </summary>
	public void OnClickBlock()
	{
		Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.BlockUser(UDID, val_Name.text);
		Singleton<PlayerInfoScript>.Instance.SaveWP();
		CloseScreen();
	}
}
