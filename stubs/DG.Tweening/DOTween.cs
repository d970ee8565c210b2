// Stand-in for the DOTween library: a tween takes its start value when it starts (after its delay),
// moves its value to the end value over its duration, eased, as the frame loop's Time advances,
// and calls OnComplete at the end. A hidden runner object steps every tween from its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// This Ease has none of DOTween's Flash eases or its internal values, so code that names those
	/// cannot compile against it.
	/// </summary>
	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart,
		InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic,
		InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
	}

	public delegate void TweenCallback();

	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	public class Tween
	{
		readonly Func<Action<float>> begin;
		Action<float> apply;
		internal object target;
		internal float duration;
		internal float delay;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		float elapsed;
		bool alive = true;

		internal Tween(object target, float duration, Func<Action<float>> begin)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
		}

		public bool IsActive()
		{
			return alive;
		}

		public void Kill(bool complete = false)
		{
			if (!alive)
			{
				return;
			}
			if (complete)
			{
				Step(float.MaxValue);
			}
			alive = false;
		}

		internal void Step(float dt)
		{
			if (!alive)
			{
				return;
			}
			elapsed += dt;
			if (elapsed < delay)
			{
				return;
			}
			if (apply == null)
			{
				apply = begin();
			}
			float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
			apply(Easing.Evaluate(ease == Ease.Unset ? "OutQuad" : ease.ToString(), t));
			if (t >= 1f)
			{
				alive = false;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}
	}

	public class Tweener : Tween
	{
		internal Tweener(object target, float duration, Func<Action<float>> begin) : base(target, duration, begin)
		{
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenRunner runner;

		internal static Tweener Add(object target, float duration, Func<Action<float>> begin)
		{
			if (runner == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenRunner>();
			}
			Tweener t = new Tweener(target, duration, begin);
			tweens.Add(t);
			return t;
		}

		internal static void Step(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				t.Step(dt);
			}
			tweens.RemoveAll(t => !t.IsActive());
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(null, duration, () =>
			{
				float start = getter();
				return e => setter(start + (endValue - start) * e);
			});
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(null, duration, () =>
			{
				Vector3 start = getter();
				return e => setter(start + (endValue - start) * e);
			});
		}

		// Kills the tweens of a target (an object a shortcut tweened); returns how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			List<Tween> found = tweens.FindAll(t => t.IsActive() && Equals(t.target, targetOrId));
			foreach (Tween t in found)
			{
				t.Kill(complete);
			}
			return found.Count;
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			Tweener t = DOTween.To(getter, setter, endValue, duration);
			t.target = target;
			return t;
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, () => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			Tweener t = DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration);
			t.target = target;
			return t;
		}
	}

	// The hidden object whose Update steps the tweens.
	internal class DOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			DOTween.Step(Time.deltaTime);
		}
	}
}
