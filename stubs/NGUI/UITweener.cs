// Stand-in for the UI tween library's UITweener and its tweens (position, scale, rotation,
// transform, alpha, colour, width). Once played, a tween waits its delay, then runs its factor from
// 0 to 1 (or back) over its duration as the frame loop's Time advances, shaped by its curve, applies
// the value to its target (its own transform unless set), and at the end runs onFinished.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	// Not serialized, so that a tween made without a scene file drives its own transform rather than a placeholder.
	[System.NonSerialized] public Transform target;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float direction = 1f;
	float waitLeft;
	bool playing;

	public float tweenFactor
	{
		get { return factor; }
		set { Sample(Mathf.Clamp01(value)); }
	}

	public bool isPlaying
	{
		get { return playing; }
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		waitLeft = delay;
		playing = true;
		enabled = true;
	}

	// Back to where the present direction starts.
	public void ResetToBeginning()
	{
		Sample(direction > 0f ? 0f : 1f);
	}

	public void ResetToZero()
	{
		Sample(0f);
	}

	// Takes the target afresh (after it was changed) and the parts of it that the tween drives.
	public void Cache()
	{
		if (target == null)
		{
			target = transform;
		}
		OnCache();
	}

	protected virtual void OnCache()
	{
	}

	void Sample(float at)
	{
		factor = at;
		if (target == null)
		{
			Cache();
		}
		OnUpdate(animationCurve.Evaluate(at));
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (waitLeft > 0f)
		{
			waitLeft -= dt;
			return;
		}
		float next = factor + (duration > 0f ? dt / duration : 1f) * direction;
		bool finished = false;
		if (next > 1f || next < 0f)
		{
			if (style == Style.Loop)
			{
				next -= Mathf.Floor(next);
			}
			else if (style == Style.PingPong)
			{
				direction = -direction;
				next = next > 1f ? 2f - next : -next;
			}
			else
			{
				next = Mathf.Clamp01(next);
				finished = true;
			}
		}
		Sample(next);
		if (finished)
		{
			playing = false;
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	protected abstract void OnUpdate(float value);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float value)
	{
		target.localPosition = from + (to - from) * value;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float value)
	{
		target.localScale = from + (to - from) * value;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float value)
	{
		target.localEulerAngles = from + (to - from) * value;
	}
}

// Moves, turns and scales the target from one transform's place to another's.
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	protected override void OnUpdate(float value)
	{
		Transform start = from != null ? from : target;
		if (to == null)
		{
			return;
		}
		target.position = start.position + (to.position - start.position) * value;
		target.rotation = Quaternion.Slerp(start.rotation, to.rotation, value);
		target.localScale = start.localScale + (to.localScale - start.localScale) * value;
	}
}

// Fades the target's CanvasGroup, or else its Graphic.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	CanvasGroup group;
	Graphic graphic;

	protected override void OnCache()
	{
		group = target.GetComponent<CanvasGroup>();
		graphic = target.GetComponent<Graphic>();
	}

	protected override void OnUpdate(float value)
	{
		float alpha = from + (to - from) * value;
		if (group != null)
		{
			group.alpha = alpha;
		}
		else if (graphic != null)
		{
			Color c = graphic.color;
			c.a = alpha;
			graphic.color = c;
		}
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Graphic graphic;

	protected override void OnCache()
	{
		graphic = target.GetComponent<Graphic>();
	}

	protected override void OnUpdate(float value)
	{
		if (graphic != null)
		{
			graphic.color = from + (to - from) * value;
		}
	}
}

public class TweenWidth : UITweener
{
	public float from = 100f;
	public float to = 100f;

	protected override void OnUpdate(float value)
	{
		RectTransform rect = target as RectTransform;
		if (rect != null)
		{
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, from + (to - from) * value);
		}
	}
}

// Grows the button, and any objects added to it, while it is held down.
public class UIButtonScale : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
{
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	readonly List<Transform> scaled = new List<Transform>();
	readonly Dictionary<Transform, Vector3> restScale = new Dictionary<Transform, Vector3>();

	public void SetAdditionalScaleObjects(params Transform[] objects)
	{
		scaled.Clear();
		scaled.AddRange(objects);
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}
		foreach (Transform t in Scaled())
		{
			restScale[t] = t.localScale;
			t.localScale = Vector3.Scale(t.localScale, pressed);
		}
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		foreach (KeyValuePair<Transform, Vector3> rest in restScale)
		{
			if (rest.Key != null)
			{
				rest.Key.localScale = rest.Value;
			}
		}
		restScale.Clear();
	}

	IEnumerable<Transform> Scaled()
	{
		yield return transform;
		foreach (Transform t in scaled)
		{
			if (t != null && t != transform)
			{
				yield return t;
			}
		}
	}
}
