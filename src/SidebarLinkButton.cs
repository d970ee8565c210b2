using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One sidebar link on screen: it shows its link's title, opens the offer or URI when tapped, and
/// counts down the link's display time, after which the sidebar may rotate it out. Made by
/// SidebarLinkButtonScript, which holds it.
/// </summary>
[Serializable]
public class SidebarLinkButton
{
	/// <summary>
	/// A tween group whose OnFinished delegates run, once, when a Play has ended; with no group
	/// they run at once.
	/// </summary>
	[Serializable]
	public class ButtonTween
	{
		public UITweenController Tween;
		public List<EventDelegate> OnFinished = new List<EventDelegate>();

		public void Play()
		{
			List<EventDelegate> finished = new List<EventDelegate>(OnFinished);
			if (Tween == null)
			{
				EventDelegate.Execute(finished);
				return;
			}
			Tween.PlayWithCallback(() => EventDelegate.Execute(finished));
		}

		public bool AnyTweenPlaying()
		{
			return Tween != null && Tween.AnyTweenPlaying();
		}
	}

	public GameObject ButtonParent;
	public Button button;
	public LORNETIATextMeshProUGUI titleText;
	public GameObject sparkle;
	public ButtonTween ShowButtonTween = new ButtonTween();
	public ButtonTween HideButtonTween = new ButtonTween();

	[NonSerialized]
	public bool advertTimerExpired;

	[NonSerialized]
	public bool isDataSet;

	SidebarLinkData mData;
	SidebarLinkLocation mLocation;
	float mTimeLeft;

	public SidebarLinkData Data
	{
		get
		{
			return mData;
		}
	}

	public void Populate(SidebarLinkData data, SidebarLinkLocation location)
	{
		mData = data;
		mLocation = location;
		isDataSet = data != null;
		if (titleText != null && data != null)
		{
			titleText.text = data.Title.StartsWith("!!") ? LORNETIALocalization.Get(data.Title) : data.Title;
		}
	}

	public string GetOfferID()
	{
		return mData == null ? string.Empty : mData.OfferId;
	}

	public void OpenUriLink()
	{
		if (mData != null && !string.IsNullOrEmpty(mData.Uri))
		{
			Application.OpenURL(mData.Uri);
		}
	}

	public void ResetAdvertTimer()
	{
		advertTimerExpired = false;
		mTimeLeft = mData == null ? 0f : mData.DisplaySeconds;
	}

	/// <summary>
	/// Called each frame while shown: counts the display time down, and drops the data once the
	/// link's schedule has ended, so the sidebar removes the button.
	/// </summary>
	public void Update()
	{
		if (!isDataSet)
		{
			return;
		}
		if (!mData.IsActive())
		{
			isDataSet = false;
			return;
		}
		mTimeLeft -= Time.deltaTime;
		if (mTimeLeft <= 0f)
		{
			advertTimerExpired = true;
		}
	}

	public void ForceDataReset()
	{
		mData = null;
		isDataSet = false;
	}

	public void DoShowTween()
	{
		ButtonParent.SetActive(true);
		ShowButtonTween.Play();
	}

	public IEnumerator ActivateSparkleWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (sparkle != null)
		{
			sparkle.SetActive(true);
		}
	}

	public SidebarLinkLocation Location
	{
		get
		{
			return mLocation;
		}
	}
}
