using UnityEngine;
using MisaFen;

public class ICWaitIndicator : Singleton<ICWaitIndicator>
{
	public GameObject hidableRoot;
	public GameObject largeLoadingIcon;

	public UITweenController ShowTween;
	public UITweenController HideTween;

	public UnityEngine.UI.Image BG;
	public bool ClearColorBG;

	/// <summary>
	/// Captured from BG at Start, after which BG is destroyed and set to null, so SetBGColor does
	/// nothing from then on unless BG is reassigned.
	/// </summary>
	public Color defaultBGColor { get; set; }

	public bool disabled { get; set; }

	public bool Shown
	{
		get { return mShownCounter > 0;}
	}

	public bool ShownDarkPanel
	{
		get { return mDarkPanelCount > 0;} 
	}

	private int mShownCounter = 0;
	private int mHandheldActivityIndicatorCount = 0;

	public UITweenController DarkPanel_ShowTween;
	public UITweenController DarkPanel_HideTween;
	private int mDarkPanelCount = 0;

	void Start()
	{
		if(BG != null)
		{
			defaultBGColor = BG.color;
			Destroy(BG.gameObject);
			BG = null;
		}

		Transform cgDarkRoot = transform.Find("CanvasGroup_Dark");
		if(cgDarkRoot != null)
		{
			Transform loadIconCenter = cgDarkRoot.Find("LoadingIcon");
			if(loadIconCenter != null)
			{
				Transform spinningRoot = loadIconCenter.Find("Spinning_Root");
				if(spinningRoot != null)
				{
					largeLoadingIcon = spinningRoot.gameObject;
				}
			}
		}
	}

	/// <summary>
	/// Each Show must be paired with one Hide: both the counter and the input lock are nested.
	/// </summary>
	public void Show()
	{
		if(disabled)
		{
			return;
		}
		
		// The input lock is taken on every call, even when already shown.
		InputLock.Lock();
		if(mShownCounter < 1)
		{
			SetBGColor();
			// With no indicator prefab (a singleton made at run time) there is nothing to show.
			if (hidableRoot != null && ShowTween != null)
			{
				hidableRoot.SetActive(true);
				ShowTween.Play();
			}
			mShownCounter = 1;
		}
		else 
		{
			++mShownCounter;
		}
			
	}

	public void Hide()
	{
		if(disabled)
		{
			return;
		}

		// Unlocks even if the counter was already zero, so an extra Hide can release a lock taken
		// by another caller.
		InputLock.Unlock();
		
		if(mShownCounter > 0)
		{
			--mShownCounter;
		}

		if(mShownCounter < 1)
		{
			// When hidden, ClearColorBG resets to false so the next Show uses the default
			// background again.
			if (HideTween != null)
			{
				HideTween.PlayWithCallback(SetColorCallback, true);
			}
		}
	}

    public void SetBGColor()
    {
        if (BG != null)
        {
            if (ClearColorBG)
            {
                BG.color = Color.clear;
            }
            else
            {
                BG.color = defaultBGColor;
            }
        }
    }
	
	private void SetColorCallback()
	{
		ClearColorBG = false;
		SetBGColor();
	}

	/// <summary>
	/// Shares mShownCounter with Show and Hide but never touches the input lock, so it must be
	/// paired with HideWithoutInputlock.
	/// </summary>
	public void ShowWithoutInputlock()
	{
		if(disabled)
		{
			return;
		}
		if(mShownCounter < 1)
		{
			hidableRoot.SetActive(true);
			ShowTween.Play();
			mShownCounter = 1;
		}
		else 
		{
			++mShownCounter;
		}
			
	}
	
	public void HideWithoutInputlock()
	{
		if(disabled)
		{
			return;
		}
		if(mShownCounter > 0)
		{
			--mShownCounter;
		}
		
		if(mShownCounter < 1)
		{
			HideTween.Play();
		}
	}

	/// <summary>
	/// The dark panel keeps its own counter; the tween plays only on the first show and the last
	/// hide.
	/// </summary>
	public void ShowDarkPanelWithoutInputlock()
	{
		ShowNative();
		mDarkPanelCount++;
		if(mDarkPanelCount == 1)
		{
			DarkPanel_ShowTween.Play();
		}
	}

	public void HideDarkPanelWithoutInputlock()
	{
		HideNative();
		// Clamped at zero so an extra hide never goes negative; it does replay the hide tween.
		mDarkPanelCount = Mathf.Max(mDarkPanelCount - 1, 0);
		if(mDarkPanelCount == 0)
		{
			DarkPanel_HideTween.Play();
		}
	}

    /// <summary>
    /// The native spinner is only used on low-end Android devices, reference-counted so nested
    /// callers start and stop it once.
    /// </summary>
    public void ShowNative()
    {
        if (KFFLODManager.IsAndroidDevice() && KFFLODManager.IsLowEndDevice())
        {
            // track how many times we've tried to turn on the activity indicator
            mHandheldActivityIndicatorCount++;
            if (mHandheldActivityIndicatorCount == 1)
            {
                // the style is always set before starting the indicator
                Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
                Handheld.StartActivityIndicator();
            }
        }
    }

    public void HideNative()
    {
        if (KFFLODManager.IsAndroidDevice() && KFFLODManager.IsLowEndDevice())
        {
            // track how many times we've tried to turn off the activity indicator
            mHandheldActivityIndicatorCount = Mathf.Max( mHandheldActivityIndicatorCount-1, 0 );
            if (mHandheldActivityIndicatorCount == 0)
            {
                Handheld.StopActivityIndicator();
            }
        }
    }
}
