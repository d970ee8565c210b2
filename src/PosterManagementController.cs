using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// The poster details popup: a poster's name, picture and the superstar it recruits, with how
/// many of it the player holds. Opened with the poster, or with a superstar ("wrestler"), whose
/// group's poster it shows.
/// </summary>
public class PosterManagementController : PopupContentScreen
{
	public const string prefabName = "frontEnd_poster_detail";
	const string infoPoster = "poster";

	public LORNETIATextMeshProUGUI WrestlerText;
	public LORNETIATextMeshProUGUI CountText;
	public Image PosterImage;

	public PosterData Poster { get; private set; }

	public static void ShowPosterDetailsPopup(PosterData poster)
	{
		if (poster == null)
		{
			return;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoPoster, poster);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		WrestlerItem wrestler = info.TryGet<WrestlerItem>("wrestler");
		Poster = info.TryGet<PosterData>(infoPoster) ?? PosterDataManager.Instance.GetPosterBySSGroupId(wrestler.Form.GroupID);
		SetTitle(Poster.Name);
		if (WrestlerText != null && Poster.WrestlerToRecruit != null)
		{
			WrestlerText.text = LORNETIALocalization.Get(Poster.WrestlerToRecruit.Name);
		}
		if (CountText != null)
		{
			CountText.text = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetPosterCount(Poster).ToString();
		}
		if (PosterImage != null)
		{
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(Poster.PosterTexture, PosterImage);
		}
		return base.PushRoutine(info);
	}
}
