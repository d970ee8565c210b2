/*
 * One row of the blocked-user list. Clicking it asks for confirmation by name, and confirming
 * unblocks the stored UUID and saves.
 */
using UnityEngine;
using MisaFen;

public class WLUIBlockedUserItem : MonoBehaviour
{
	public TMPro.LORNETIATextMeshProUGUI Name;

	public string UUID { get; set; }

	// =====================
	// Button Actions
	// =====================

	/// <summary>
	/// Unblocks the user
	/// </summary>
	private void OnUnblockUser()
	{
		// Unblock and save
		Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.UnblockUser(this.UUID);
		// Saving straight after unblocking makes the change persist.
		Singleton<PlayerInfoScript>.Instance.SaveWP();

		// Chat is notified only when a chat controller exists.
		if (WLUIChatController.Instance)
			WLUIChatController.Instance.OnUnblockedPlayer(this.UUID);
	}

	public void OnClicked()
	{
		Singleton<SimplePopupController>.Instance.ShowPrompt(
			LORNETIALocalization.Get("!!USER_BLOCK_UNBLOCK_PROMPT_TITLE"),
			string.Format(LORNETIALocalization.Get("!!USER_BLOCK_UNBLOCK_PROMPT_MESSAGE"), Name.text),
			OnUnblockUser);
	}

}
