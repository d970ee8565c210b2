using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// Details screen of one RBE event ("event" in the screen info): its name as the title, its
/// description, banner, and the player's score and rank in it.
/// </summary>
public class RBEEventDetailsController : PopupContentScreen
{
	public const string prefabName = "frontEnd_rbe_event_details";

	public Image bannerImage;					// The event's hub banner, else its icon
	public LORNETIATextMeshProUGUI descriptionText;
	public LORNETIATextMeshProUGUI scoreText;	// Player's current score
	public LORNETIATextMeshProUGUI rankText;	// Player's current rank

	RBEEventData mEvent = null;

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		if (info != null)
		{
			mEvent = info.TryGet<RBEEventData>("event");
		}
		Populate();
		return base.PushRoutine(info);
	}

	//=========================================================================
	/// <summary>
	/// Shows the event; a player with no progress in it gets a dash and the unranked text.
	/// </summary>
	public void Populate()
	{
		if (mEvent == null)
		{
			return;
		}
		SetTitle(mEvent.EventName);
		if (descriptionText != null)
		{
			descriptionText.text = LORNETIALocalization.Get(mEvent.Description);
		}
		RBEUser playerRbe = Singleton<RBEManager>.Instance.GetRBEUser(mEvent.ID);
		if (scoreText != null)
		{
			scoreText.text = playerRbe == null ? "-" : playerRbe.Score.ToString();
		}
		if (rankText != null)
		{
			rankText.text = playerRbe == null || playerRbe.Rank <= 0 ? LORNETIALocalization.Get("!!PVP_UNRANKED") : LORNETIALocalization.Get("!!RANK") + " " + playerRbe.Rank.ToString();
		}
		if (bannerImage != null)
		{
			string texture = string.IsNullOrEmpty(mEvent.EventHubBannerTexture) ? mEvent.EventIcon : mEvent.EventHubBannerTexture;
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(texture, bannerImage);
		}
	}
}
