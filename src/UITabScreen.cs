/*
 * Base for a tab's content screen, with empty hooks for subclasses. Intro and Outro play optional
 * tweens and then call their finish step. An outro ends by running the caller's callback, then
 * Cleanup, then destroying the object.
 */
using UnityEngine;

public class UITabScreen : MonoBehaviour
{
	[SerializeField]
	private UITweenController introTween;
	[SerializeField]
	private UITweenController outroTween;
	public virtual void Setup()
	{
	}
	public virtual void Cleanup()
	{
	}
	public virtual void Populate(UIScreen.ScreenInfo info)
	{
	}
	public virtual void OnIntroFinished()
	{
	}

	public virtual void OnFocus()
	{
	}
	public virtual void OnLostFocus()
	{
	}
	public virtual bool CloseScreen()
	{
		return true;
	}

	public virtual void Intro()
	{
		if (introTween != null)
		{
			introTween.PlayWithCallback(new EventDelegate.Callback(OnIntroFinished), true);
		}
		else
		{
			OnIntroFinished();
		}
	}
	public virtual void Outro(EventDelegate.Callback onFinished)
	{
		if (outroTween != null)
		{
			outroTween.PlayWithCallback(delegate
			{
				OnOutroFinished(onFinished);
			}, true);
		}
		else
		{
			OnOutroFinished(onFinished);
		}
	}
	/// <summary>
	/// The caller's callback runs before Cleanup and Destroy.
	/// </summary>
	private void OnOutroFinished(EventDelegate.Callback callback)
	{
		if (callback != null)
		{
			callback();
		}
		Cleanup();
		UnityEngine.Object.Destroy(base.gameObject);
	}
	/// <summary>
	/// UITabManager checks this to block switching during a transition.
	/// </summary>
	public bool AnyTweenPlaying()
	{
		return (introTween != null && introTween.AnyTweenPlaying()) || (outroTween != null && outroTween.AnyTweenPlaying());
	}
}
