using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chat bubble tile: sender with role, message and age; help requests also show the wrestler asked
/// for and how far the help has come.
/// </summary>
public class FactionMessageTileController : FactionMessageTileControllerBase
{
	[Header("Message")]
	[SerializeField]
	private LORNETIATextMeshProUGUI userName;

	[SerializeField]
	private LORNETIATextMeshProUGUI timeStamp;

	[SerializeField]
	private LORNETIATextMeshProUGUI message;

	[Header("Help Request")]
	[SerializeField]
	private GameObject helpRoot;

	[SerializeField]
	private LORNETIATextMeshProUGUI helpProgress;

	protected override void PopulateImpl()
	{
		userName.text = data.isUser ? data.username + " " + data.RoleInBrackets : data.username;
		message.text = data.message;
		timeStamp.text = data.timeAgo;
		AllianceHelpChat help = data.chatInfo as AllianceHelpChat;
		if (helpRoot != null)
		{
			helpRoot.SetActive(help != null);
		}
		if (help != null && helpProgress != null)
		{
			WrestlerItem wrestler = data.wrestler;
			string wrestlerName = wrestler != null && wrestler.Form != null ? wrestler.Form.Name : help.WrestlerId;
			helpProgress.text = wrestlerName + " " + help.ProgressCurrent + "/" + help.ProgressMax;
		}
	}

	protected override void UpdateImpl()
	{
		// Refreshed every frame so the age keeps counting while the tile is shown.
		timeStamp.text = data.timeAgo;
	}
}
