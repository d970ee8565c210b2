// Stand-in for the iTween library: each call puts a tween component on the target object, which
// moves, turns, scales, shakes, punches or counts a value over "time" seconds (after "delay") as the
// frame loop's Time advances, sends "onupdate" with each value and "oncomplete" at the end, then
// removes itself. Arguments come in a Hashtable as iTween takes them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
		easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic
	}

	enum Kind { Move, Rotate, RotateAdd, Scale, Shake, Punch, Value }

	Kind kind;
	Hashtable args;
	float duration;
	float delay;
	string ease;
	bool local;
	float elapsed;
	bool started;
	Vector3 from;
	Vector3[] path;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		}
		return table;
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		Hashtable lower = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			lower[((string)e.Key).ToLowerInvariant()] = e.Value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = lower;
		// Only "time" sets the length in this stub; iTween's "speed" and "looptype" arguments are
		// ignored, so every tween runs once.
		tween.duration = lower.ContainsKey("time") ? Convert.ToSingle(lower["time"]) : 1f;
		tween.delay = lower.ContainsKey("delay") ? Convert.ToSingle(lower["delay"]) : 0f;
		tween.ease = lower.ContainsKey("easetype") ? lower["easetype"].ToString() : (kind == Kind.Shake || kind == Kind.Punch ? "linear" : "easeOutExpo");
		tween.local = lower.ContainsKey("islocal") && (bool)lower["islocal"];
	}

	static Hashtable Args(string key, object value, float time)
	{
		return Hash(key, value, "time", time);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Launch(target, Kind.Move, Args("position", position, time));
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Rotate, args);
	}

	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, Kind.RotateAdd, args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Kind.Scale, Args("scale", scale, time));
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Shake, Args("amount", amount, time));
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Punch, Args("amount", amount, time));
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Value, args);
	}

	Vector3 Current
	{
		get
		{
			switch (kind)
			{
				case Kind.Move:
				case Kind.Shake:
					return local || kind == Kind.Shake ? transform.localPosition : transform.position;
				case Kind.Rotate:
				case Kind.RotateAdd:
					return local ? transform.localEulerAngles : transform.eulerAngles;
				case Kind.Value:
					return new Vector3(Convert.ToSingle(args["from"]), 0f, 0f);
				default:
					return transform.localScale;
			}
		}
		set
		{
			switch (kind)
			{
				case Kind.Move:
				case Kind.Shake:
					if (local || kind == Kind.Shake)
					{
						transform.localPosition = value;
					}
					else
					{
						transform.position = value;
					}
					break;
				case Kind.Rotate:
				case Kind.RotateAdd:
					if (local)
					{
						transform.localEulerAngles = value;
					}
					else
					{
						transform.eulerAngles = value;
					}
					break;
				// ValueTo here handles only numbers and sends a float to onupdate, unlike iTween,
				// which also tweens vectors, colours and rects.
				case Kind.Value:
					if (args.ContainsKey("onupdate"))
					{
						gameObject.SendMessage((string)args["onupdate"], value.x, SendMessageOptions.DontRequireReceiver);
					}
					break;
				default:
					transform.localScale = value;
					break;
			}
		}
	}

	Vector3 Arg(string key, Vector3 otherwise)
	{
		object value = args[key];
		if (value is Transform)
		{
			return key == "rotation" ? ((Transform)value).eulerAngles : ((Transform)value).position;
		}
		return value is Vector3 ? (Vector3)value : otherwise;
	}

	// Fixes where the tween runs from and to, once its delay is over.
	void Begin()
	{
		started = true;
		from = Current;
		Vector3 to = from;
		switch (kind)
		{
			case Kind.Move:
				to = Arg("position", from);
				to.x = args.ContainsKey("x") ? Convert.ToSingle(args["x"]) : to.x;
				to.y = args.ContainsKey("y") ? Convert.ToSingle(args["y"]) : to.y;
				to.z = args.ContainsKey("z") ? Convert.ToSingle(args["z"]) : to.z;
				break;
			case Kind.Rotate:
				to = Arg("rotation", from);
				to = new Vector3(Nearest(from.x, to.x), Nearest(from.y, to.y), Nearest(from.z, to.z));
				break;
			case Kind.RotateAdd:
				to = from + Arg("amount", Vector3.zero);
				break;
			case Kind.Scale:
				to = Arg("scale", from);
				break;
			case Kind.Value:
				to = new Vector3(Convert.ToSingle(args["to"]), 0f, 0f);
				break;
		}
		// A given path is followed in straight pieces, unlike iTween, which runs a curve through
		// the path's points.
		Vector3[] given = args["path"] as Vector3[];
		path = given != null && given.Length > 0 ? given : new[] { from, to };
	}

	// The angle equal to "to" that is the shorter way round from "from".
	static float Nearest(float from, float to)
	{
		float d = ((to - from) % 360f + 540f) % 360f - 180f;
		return from + d;
	}

	// The point at share e of the way along the path's straight pieces.
	Vector3 Along(float e)
	{
		float at = e * (path.Length - 1);
		int i = Mathf.Clamp((int)Math.Floor(at), 0, Math.Max(0, path.Length - 2));
		Vector3 a = path[i];
		Vector3 b = path[Math.Min(i + 1, path.Length - 1)];
		return a + (b - a) * (at - i);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay)
		{
			return;
		}
		if (!started)
		{
			Begin();
		}
		float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
		float e = Easing.Evaluate(ease, t);
		Vector3 amount = Arg("amount", Vector3.zero);
		if (kind == Kind.Shake)
		{
			Current = t >= 1f ? from : from + Vector3.Scale(amount, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (1f - t);
		}
		else if (kind == Kind.Punch)
		{
			Current = from + amount * ((float)Math.Sin(t * Math.PI * 4) * (1f - t));
		}
		else
		{
			Current = Along(e);
		}
		if (t >= 1f)
		{
			Destroy(this);
			// oncomplete is sent to this object with no argument, unlike iTween, which can send it
			// to "oncompletetarget" with "oncompleteparams"; onupdate above likewise ignores
			// "onupdatetarget".
			if (args.ContainsKey("oncomplete"))
			{
				gameObject.SendMessage((string)args["oncomplete"], null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
