using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// Tile of one mission: what it asks for (its condition), a go button while it is open and a
/// claim button once it is done.
/// </summary>
public class MissionTileController : MonoBehaviour
{
	[SerializeField]
	private GameObject goButton;

	[SerializeField]
	private GameObject claimButton;

	private string condition = string.Empty;

	[SerializeField]
	private TMPro.LORNETIATextMeshProUGUI progressText;

	// The mission shown, with the player's progress.
	public MissionTileCell Cell { get; private set; }

	/// <summary>
	/// The mission's name and the player's points toward its next milestone, e.g. "Win fights 10/10".
	/// </summary>
	public void SetCell(MissionTileCell cell)
	{
		Cell = cell;
		if (progressText != null)
		{
			progressText.text = LORNETIALocalization.Get(cell.Event.EventName) + " " + cell.Score + "/" + cell.Goal;
		}
	}

	public void SetCondition(string condition, bool complete)
	{
		this.condition = condition ?? string.Empty;
		if (goButton != null)
		{
			goButton.SetActive(!complete);
		}
		if (claimButton != null)
		{
			claimButton.SetActive(complete);
		}
	}

	public string GetCondition()
	{
		return condition;
	}

	public GameObject GetGoButton()
	{
		return goButton;
	}

	public GameObject GetClaimButton()
	{
		return claimButton;
	}

	/// <summary>
	/// Claims the mission's reached milestones on the server; once the new progress is in, the
	/// missions screen lists its tab again.
	/// </summary>
	public void OnClickClaim()
	{
		if (Cell == null || !Cell.Claimable)
		{
			return;
		}
		Cell.User.OnClickClaim(delegate(bool success, Dictionary<string, object> dict)
		{
			MissionMainController screen = Singleton<UIManager>.Instance.TryGetScreen<MissionMainController>();
			if (screen != null)
			{
				screen.SelectTab(screen.CurrentTab);
			}
		});
	}
}
