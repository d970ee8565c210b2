/*
 * Keeps a set of images and texts colored to match a button's interactable state. Start snaps them
 * straight to NormalColor or DisabledColor. Update polls the button every frame; when the state
 * flips, StartColorBannerTween picks the from and to colors. It then starts a coroutine that eases
 * between them over ColorTintTime seconds and finally writes the exact target color.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class ButtonColorController : MonoBehaviour {

	[SerializeField]
	private Button mButton = null;
    [SerializeField]
    private UnityEngine.UI.Image[] mImages = null;
	[SerializeField]
	private LORNETIATextMeshProUGUI[] mTexts = null;

	private bool mButtonStatus = false;
	public Color NormalColor;
	public Color DisabledColor;

	public float ColorTintTime = 0.2f;
	private float mTimer = 0.0f;

	private Color mColor1 = Color.black;
	private Color mColor2 = Color.black;

	// Use this for initialization
	void Start () 
	{
		// With no button assigned, mButtonStatus stays false, so everything starts in
		// DisabledColor and Update never starts a tween.
		if(mButton != null)
		{
			mButtonStatus = mButton.IsInteractable();
		}

		Color targetColor = NormalColor;
		if(!mButtonStatus)
		{
			targetColor = DisabledColor;
		}

		foreach(Image image in mImages)
		{
			if(image != null)
			{
				image.color = targetColor;
			}
		}
		foreach(LORNETIATextMeshProUGUI text in mTexts)
		{
			if(text != null)
			{
				text.color = targetColor;
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(mButton != null)
		{
			bool status = mButton.IsInteractable();
			if(mButtonStatus != status)
			{
				mButtonStatus = status;
				StartColorBannerTween();
			}
		}
	}

	public void StartColorBannerTween()
	{
		// mTimer and the two colors are fields, so a coroutine that is still running reads the
		// values set here.
		mTimer = 0.0f;

		if(mButtonStatus)
		{
			mColor1  = DisabledColor;
			mColor2 = NormalColor;
		}
		else
		{
			mColor1  = NormalColor;
			mColor2 = DisabledColor;
		}
		
		
		StartCoroutine(ColorBannerTweenCoroutine());
	}

    private IEnumerator ColorBannerTweenCoroutine()
	{
		float rate = 0.0f;

		//tween color
		while( mTimer < ColorTintTime) 
		{
			// If ColorTintTime is zero or less, the loop is skipped and the colors jump straight
			// to the target.
			rate = mTimer/ColorTintTime;
			// Sine easing moves fast at first and slows near the end: halfway through the time,
			// rate is sin(π/4) ≈ 0.71.
			rate = Mathf.Sin(rate * Mathf.PI * 0.5f);

			foreach(Image image in mImages)
			{
				if(image != null)
				{
					image.color = Color.Lerp(mColor1, mColor2, rate);
				}
			}
			foreach(LORNETIATextMeshProUGUI text in mTexts)
			{
				if(text != null)
				{
					text.color = Color.Lerp(mColor1, mColor2, rate);
				}
			}

			mTimer +=Time.deltaTime;
			yield return null;
		}

		//release to target color
		foreach(Image image in mImages)
		{
			// The loop exits with rate below 1, so this step lands exactly on mColor2.
			if(image != null)
			{
				image.color = mColor2;
			}
		}
		foreach(LORNETIATextMeshProUGUI text in mTexts)
		{
			if(text != null)
			{
				text.color = mColor2;
			}
		}
	}
}
