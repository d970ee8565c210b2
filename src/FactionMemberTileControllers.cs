/*
 * Holds one faction member row's data and fills its view. The data forwards clicks to an optional
 * callback and names the member tile prefab; the view copies name, role, level, power and
 * last-online text from the member's AllianceUserData and afterwards refreshes only the
 * last-online text on a timer.
 */
using System;
using EnhancedUI.EnhancedScroller;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FactionMemberTileData : MultiViewScrollerData
{
	public delegate void OnClickCallback(FactionMemberTileData cell);

	public AllianceUserData UserData;

	public FactionRosterController rosterController;

	public bool myEntry;

	public bool Invited;

	public OnClickCallback onClick;

	public void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	public override string GetPrefabName()
	{
		return "frontEnd_tile_faction_member";
	}
}
public class FactionMemberTileController : MonoBehaviour
{
	[Header("Faction Member Tile")]
	[SerializeField]
	private LORNETIATextMeshProUGUI memberName;

	[SerializeField]
	private LORNETIATextMeshProUGUI level;

	[SerializeField]
	private LORNETIATextMeshProUGUI role;

	[SerializeField]
	private LORNETIATextMeshProUGUI power;

	[SerializeField]
	private LORNETIATextMeshProUGUI teamwork;

	[SerializeField]
	private LORNETIATextMeshProUGUI rank;

	[SerializeField]
	private LORNETIATextMeshProUGUI lastOnline;

	[SerializeField]
	private UIToolTipController.Config tooltipConfig;

	[SerializeField]
	private GameObject tooltipTarget;

	private int powerVal;

	public FactionMemberTileData data;

	private float timeUtilNextUpdate = 30f;

	public void Populate(FactionMemberTileData _data)
	{
		if (_data != null)
		{
			data = _data;
			memberName.text = _data.UserData.Name;
			role.text = _data.UserData.GetRoleName();
			level.text = LORNETIALocalization.Get("!!LV") + " " + _data.UserData.PlayerLevel;
			powerVal = _data.UserData.PlayerPower;
			power.text = UnityUtils.FormatTruncateLargeNum(powerVal);
			lastOnline.text = _data.UserData.GetLastOnlineText();
			// The first refresh is offset by rank modulo 10, spreading tiles over 30 to 39
			// seconds; e.g. rank 23 gives 30 + 3 = 33. Later refreshes use a flat 30.
			timeUtilNextUpdate = 30f + (float)(data.UserData.PlayerRankInFaction % 10);
		}
	}

	private void Update()
	{
		timeUtilNextUpdate -= Time.deltaTime;
		// The text refreshes only once the session is ready; until then the timer stays at or
		// below zero and the check repeats every frame.
		if (timeUtilNextUpdate <= 0f && Singleton<SessionManager>.HasInstance && Singleton<SessionManager>.Instance.IsReady())
		{
			timeUtilNextUpdate = 30f;
			lastOnline.text = data.UserData.GetLastOnlineText();
		}
	}

	public void OnClick()
	{
		if (data != null)
		{
			data.OnClick();
		}
	}

	public void OnTapTotalTalent()
	{
		string text = LORNETIALocalization.Get("!!ROSTER_TOTAL_TALENT");
		// Shows the full power with thousands separators, unlike the truncated value on the tile.
		text = text.Replace("<val>", powerVal.ToString("N0"));
		Singleton<UIToolTipController>.Instance.Show(tooltipTarget, tooltipConfig, text);
	}
}
