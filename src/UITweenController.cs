using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays a group of tweeners as one: the group is playing until the longest tweener (delay plus
/// duration) has run, then the waiting callbacks are called.
/// </summary>
public class UITweenController : MonoBehaviour
{
	// The tweeners of the group; when none are set, the ones on this object are used.
	public UITweener[] Tweens;
	// Objects the group switches on as it starts, and off as it ends (a popup's frame, say).
	public GameObject[] showOnPlay;
	public GameObject[] hideOnFinish;

	bool mPlaying;
	float mEndTime;
	List<EventDelegate.Callback> mCallbacks = new List<EventDelegate.Callback>();
	List<System.Action<object>> mParamCallbacks = new List<System.Action<object>>();
	List<object> mParams = new List<object>();

	void Awake()
	{
		if (Tweens == null || Tweens.Length == 0)
		{
			Tweens = GetComponents<UITweener>();
		}
	}

	// Length of the group: the latest end of its tweeners.
	float GetLength()
	{
		float length = 0f;
		if (Tweens != null)
		{
			foreach (UITweener tween in Tweens)
			{
				if (tween != null)
				{
					length = Mathf.Max(length, tween.delay + tween.duration);
				}
			}
		}
		return length;
	}

	// The stand-in tweeners make no sound, so playSounds has nothing to turn off.
	public void Play(bool playSounds = true)
	{
		if (Tweens == null)
		{
			Awake();
		}
		foreach (UITweener tween in Tweens)
		{
			if (tween != null)
			{
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
		SetActive(showOnPlay, true);
		mPlaying = true;
		mEndTime = Time.time + GetLength();
		if (GetLength() <= 0f)
		{
			Finish();
		}
	}

	// The callback is called once when the group has finished.
	public void PlayWithCallback(EventDelegate.Callback callback, bool showVfx = true)
	{
		if (callback != null)
		{
			mCallbacks.Add(callback);
		}
		Play();
	}

	public void PlayWithCallbackAndParam(System.Action<object> callback, object param, bool oneShot = true)
	{
		if (callback != null)
		{
			mParamCallbacks.Add(callback);
			mParams.Add(param);
		}
		Play();
	}

	public bool AnyTweenPlaying()
	{
		if (mPlaying && Time.time >= mEndTime)
		{
			Finish();
		}
		return mPlaying;
	}

	void Update()
	{
		if (mPlaying && Time.time >= mEndTime)
		{
			Finish();
		}
	}

	// Ends the group now, at its final state, and calls the waiting callbacks.
	public void End()
	{
		if (mPlaying)
		{
			Finish();
		}
	}

	// Jumps to the final state even when the group was not playing.
	public void ForceEnd()
	{
		mPlaying = true;
		Finish();
	}

	// Stops the group where it is and drops its callbacks; the next Play starts from the beginning.
	public void StopAndReset()
	{
		mPlaying = false;
		mCallbacks.Clear();
		mParamCallbacks.Clear();
		mParams.Clear();
		ResetToBeginning();
	}

	public void ResetToBeginning()
	{
		mEndTime = Time.time + GetLength();
		if (Tweens == null)
		{
			return;
		}
		foreach (UITweener tween in Tweens)
		{
			if (tween != null)
			{
				tween.enabled = false;
			}
		}
	}

	static void SetActive(GameObject[] objects, bool active)
	{
		foreach (GameObject go in objects ?? new GameObject[0])
		{
			go.SetActive(active);
		}
	}

	void Finish()
	{
		mPlaying = false;
		SetActive(hideOnFinish, false);
		// Callbacks may play this group again, so they are taken off before being called.
		List<EventDelegate.Callback> callbacks = new List<EventDelegate.Callback>(mCallbacks);
		List<System.Action<object>> paramCallbacks = new List<System.Action<object>>(mParamCallbacks);
		List<object> parameters = new List<object>(mParams);
		mCallbacks.Clear();
		mParamCallbacks.Clear();
		mParams.Clear();
		foreach (EventDelegate.Callback callback in callbacks)
		{
			callback();
		}
		for (int i = 0; i < paramCallbacks.Count; i++)
		{
			paramCallbacks[i](parameters[i]);
		}
	}
}
