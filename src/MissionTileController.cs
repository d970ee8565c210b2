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
}
