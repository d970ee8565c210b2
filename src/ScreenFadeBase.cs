using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;

/// <summary>
/// A full screen plane that fades to black and back. The callback of a fade is called when the
/// plane has reached its alpha; a new fade replaces one still running, and its callback with it.
/// </summary>
public class ScreenFadeBase<T> : Singleton<T> where T : MonoBehaviour
{
	public Image FadePlane;

	// Seconds of a fade when the caller gives none.
	public float FadeDuration = 0.3f;

	Coroutine mFade;

	protected override void Awake()
	{
		base.Awake();
		if (FadePlane == null)
		{
			FadePlane = new GameObject("FadePlane").AddComponent<Image>();
			FadePlane.transform.SetParent(transform, false);
			FadePlane.color = new Color(0f, 0f, 0f, 0f);
			FadePlane.gameObject.SetActive(false);
		}
	}

	public bool IsAnimationActive()
	{
		return mFade != null;
	}

	// Fades the plane in to black; with _instant it is black at once.
	public void ShowBlackFade(EventDelegate.Callback _callback = null, bool _instant = false, float _duration = -1f)
	{
		FadeTo(1f, _callback, _instant ? 0f : _duration);
	}

	// Fades the plane out and hides it.
	public void HideBlackFade(EventDelegate.Callback _callback = null, bool _instant = false, float _duration = -1f)
	{
		FadeTo(0f, _callback, _instant ? 0f : _duration);
	}

	protected void FadeTo(float _alpha, EventDelegate.Callback _callback, float _duration)
	{
		if (mFade != null)
		{
			StopCoroutine(mFade);
			mFade = null;
		}
		if (_duration < 0f)
		{
			_duration = FadeDuration;
		}
		FadePlane.gameObject.SetActive(true);
		if (_duration <= 0f || !gameObject.activeInHierarchy)
		{
			SetAlpha(_alpha);
			if (_callback != null)
			{
				_callback();
			}
			return;
		}
		mFade = StartCoroutine(Fade(_alpha, _callback, _duration));
	}

	IEnumerator Fade(float _alpha, EventDelegate.Callback _callback, float _duration)
	{
		float from = FadePlane.color.a;
		float time = 0f;
		while (time < _duration)
		{
			yield return null;
			time += Time.deltaTime;
			SetAlpha(Mathf.Lerp(from, _alpha, time / _duration));
		}
		SetAlpha(_alpha);
		mFade = null;
		if (_callback != null)
		{
			_callback();
		}
	}

	// A clear plane is hidden so that it takes no taps.
	void SetAlpha(float _alpha)
	{
		Color color = FadePlane.color;
		color.a = _alpha;
		FadePlane.color = color;
		FadePlane.gameObject.SetActive(_alpha > 0f);
	}
}
