/*
 * Spawns a new-mission banner, fills its two text fields from an event's first point-method
 * description, plays a show tween and locks input. After a delay, a coroutine flies a dummy icon
 * to the top menu's mission root, hides it and plays the hide tween. The hide tween's callback
 * runs the listener, unlocks input and destroys the banner.
 */
using MisaFen;
using System;
using System.Collections;
using UnityEngine;

public class NewMissionBannerController : MonoBehaviour
{
	public const string prefabName = "frontEnd_new_mission_banner";
    public const string infoEventID = "event_id";
    public const string infoHideTime = "hide_time";

    [SerializeField]
    public GameObject dummyMissionIconRoot;

    [SerializeField]
    public TMPro.LORNETIATextMeshProUGUI val_BannerText;

    [SerializeField]
    public TMPro.LORNETIATextMeshProUGUI val_BannerEchoText;

    [SerializeField]
    public UITweenController ShowBannerTween;

    [SerializeField]
    public UITweenController HideBannerTween;

	public Action onBannerHideComplete;


    private Coroutine bannerCo;

	public static void StartPresentation(string _rbeEventID, float autoHideTime = 2f)
	{
		// Loads the same name as prefabName; if no prefab is found, nothing is spawned.
		GameObject gameObject = UIPrefabs.GetPrefab("frontEnd_new_mission_banner");
		if (gameObject != null)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
			NewMissionBannerController component = gameObject2.GetComponent<NewMissionBannerController>();
			Canvas component2 = gameObject2.GetComponent<Canvas>();
			if (component2 != null)
			{
				UIScreen.AttachCamera(component2);
			}
			RBEEventData data = RBEEventDataManager.Instance.GetData(_rbeEventID, true);
			// Only the first method entry's description is used. If the event data, its group, the
			// entry list or the first entry is null, or the list is empty, ShowBanner is not
			// called.
			if (data != null && data.PointMethodGroup != null && data.PointMethodGroup.MethodEntries != null && data.PointMethodGroup.MethodEntries.Count > 0 && data.PointMethodGroup.MethodEntries[0] != null)
			{
				component.ShowBanner(LORNETIALocalization.Get(data.PointMethodGroup.MethodEntries[0].PointTypeDescription), autoHideTime);
			}
		}
	}

	public void ShowBanner(string _description, float _autoHideTime)
	{
		this.val_BannerText.text = LORNETIALocalization.Get(_description);
		this.val_BannerEchoText.text = LORNETIALocalization.Get(_description);
		this.ShowBannerTween.Play();
		InputLock.Lock();
        // Stops a running sequence so a repeated call restarts the delay instead of running two
        // sequences.
        if (this.bannerCo != null)
        {
            StopCoroutine(this.bannerCo);
        }
        this.bannerCo = StartCoroutine(this.ShowAndCloseSequence(_autoHideTime));
	}

    private IEnumerator ShowAndCloseSequence(float autoHideTime)
	{
		yield return new WaitForSeconds(autoHideTime);
		Vector3 position = this.dummyMissionIconRoot.transform.position;
		Vector3 position2 = MisaFen.Singleton<TopMenuController>.Instance.missionRoot.transform.position;
		// Travel time shared by the move and the scale. The wait below matches it, so the icon is
		// hidden only after it arrives, plus a further 0.1 second pause.
		float num = 0.3f;
		Vector3[] path = new Vector3[]
		{
			position,
			position2
		};
		Hashtable args = new Hashtable();
		args.Add("path", path);
		args.Add("time", num);
		args.Add("easeType", iTween.EaseType.easeInSine);
		args.Add("oncomplete", "SpawnStamp2");
		Vector3 to = new Vector3(1f, 1f, 1f);
		iTween.MoveTo(this.dummyMissionIconRoot, args);
		iTween.ScaleTo(this.dummyMissionIconRoot, to, num);
		yield return new WaitForSeconds(num);
		yield return new WaitForSeconds(0.1f);
		this.dummyMissionIconRoot.SetActive(false);
		// Passing OnBannerHideComplete here means the listener, unlock and destroy happen only
		// after the hide animation.
		this.HideBannerTween.PlayWithCallback(new EventDelegate.Callback(this.OnBannerHideComplete), true);
		yield break;
	}

	public void OnBannerHideComplete()
	{
		if (this.onBannerHideComplete != null)
		{
			this.onBannerHideComplete();
		}
		InputLock.Unlock();
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
