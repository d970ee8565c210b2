/*
 * Shows a localized banner and a second echo text with the same string, then plays the show tween.
 * If a delay is given, the banner also hides and destroys itself after that delay.
 * CreateAndShowBanner creates the prefab under a parent and calls ShowBanner. A timed show locks
 * input and waits in a coroutine, then plays the hide tween. When that tween completes, its
 * callback fires onBannerHideComplete, unlocks input and destroys the banner.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using MisaFen;

public class BannerController : MonoBehaviour {

	public const string prefabName = "frontEnd_banner";

	[SerializeField]public LORNETIATextMeshProUGUI val_BannerText;
	[SerializeField]public LORNETIATextMeshProUGUI val_BannerEchoText;
	[SerializeField]public UITweenController ShowBannerTween;
	[SerializeField]public UITweenController HideBannerTween;

	public System.Action onBannerHideComplete;

	static public BannerController CreateAndShowBanner(GameObject parent, string bannerText, float autoHideTime = -1)
	{
		GameObject newObject = parent.InstantiateAsChild(UIPrefabs.GetPrefab(prefabName));
		BannerController controller = newObject.GetComponent<BannerController>();
		controller.ShowBanner(bannerText, autoHideTime);

		return controller;
	}

	public void ShowBanner(string bannerText, float autoHideTime = -1)
	{
		val_BannerText.text = LORNETIALocalization.Get (bannerText);
		val_BannerEchoText.text = LORNETIALocalization.Get (bannerText);
		ShowBannerTween.Play ();

		// -1 means no auto-hide: the banner stays up and this method takes no input lock.
		if (autoHideTime != -1)
		{
			// Paired with the Unlock in OnBannerHideComplete, so input stays locked until the hide
			// tween finishes and the banner is destroyed.
			// A second timed ShowBanner restarts the timer; only the first call takes the Lock.
			if (bannerCo != null)
			{
				StopCoroutine(bannerCo);
			}
			else
			{
				InputLock.Lock ();
			}

			bannerCo = StartCoroutine (ShowAndCloseSequence(autoHideTime));
		}
	}

	private Coroutine bannerCo;

    private IEnumerator ShowAndCloseSequence(float autoHideTime)
	{
		yield return new WaitForSeconds(autoHideTime);

		// The completion callback is what releases the input lock, so the banner must not be
		// destroyed before the tween finishes.
		HideBannerTween.PlayWithCallback (new EventDelegate.Callback (OnBannerHideComplete), true);
	}

	public void OnBannerHideComplete()
	{
		if (onBannerHideComplete != null)
		{
			onBannerHideComplete();
		}

		InputLock.Unlock ();
		// Destroys the whole banner object, not just this component.
		Destroy (gameObject);
	}
}
