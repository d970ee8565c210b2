// The engine stand-in's frame loop, which the host steps: it keeps the root objects, calls the
// lifecycle methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), runs the
// coroutines and Invoke timers, and carries out Destroy at the end of each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		class Routine
		{
			public MonoBehaviour owner;
			public Coroutine handle;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitFor;
			public float resumeAt;
		}

		class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
		}

		class State
		{
			public bool awoken;
			public bool enabledCalled;
			public bool started;
		}

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly Dictionary<Component, State> states = new Dictionary<Component, State>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		/// <summary>Frames stepped so far.</summary>
		public static int FrameCount { get; private set; }

		/// <summary>Called at the end of each frame, after Destroy; the scene manager loads here.</summary>
		public static event Action EndOfFrame;

		// Puts the stand-in back to its first state: every object gone, time at zero. What the
		// teardown itself makes (a singleton that an OnDestroy asks for) goes as well, else it lives
		// on into the next run.
		public static void Reset()
		{
			while (roots.Count > 0)
			{
				foreach (GameObject go in roots.ToList())
				{
					DestroyNow(go);
				}
			}
			roots.Clear();
			states.Clear();
			behaviours.Clear();
			routines.Clear();
			timers.Clear();
			pendingDestroy.Clear();
			EndOfFrame = null;
			FrameCount = 0;
			Time.Reset();
			Random.Reseed(0);
		}

		internal static void AddRoot(GameObject go)
		{
			if (!roots.Contains(go))
			{
				roots.Add(go);
			}
		}

		internal static void RemoveRoot(GameObject go)
		{
			roots.Remove(go);
		}

		internal static int RootIndex(GameObject go)
		{
			return roots.IndexOf(go);
		}

		public static IEnumerable<GameObject> Roots()
		{
			return roots.Where(r => !r.destroyed).ToList();
		}

		// Every live object, parents before their children.
		public static IEnumerable<GameObject> AllGameObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots.ToList())
			{
				Gather(root.transform, all);
			}
			return all;
		}

		static void Gather(Transform t, List<GameObject> all)
		{
			if (t.gameObject.destroyed)
			{
				return;
			}
			all.Add(t.gameObject);
			foreach (Transform child in t.children.ToList())
			{
				Gather(child, all);
			}
		}

		// UI parts live on a RectTransform.
		internal static bool NeedsRectTransform(Type type)
		{
			string ns = type.Namespace ?? "";
			return ns.StartsWith("UnityEngine.UI") || ns == "TMPro" || type.Name == "Canvas";
		}

		static State StateOf(Component c)
		{
			State s;
			if (!states.TryGetValue(c, out s))
			{
				s = new State();
				states[c] = s;
			}
			return s;
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				behaviours.Add(mb);
			}
			if (c.gameObject.activeInHierarchy)
			{
				Wake(c);
			}
		}

		static void Wake(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			State s = StateOf(c);
			if (!s.awoken)
			{
				s.awoken = true;
				Placeholders.FillFields(c);
				Call(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !s.enabledCalled && c.gameObject.activeInHierarchy && !c.destroyed)
			{
				s.enabledCalled = true;
				Call(c, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			State s;
			if (states.TryGetValue(c, out s) && s.enabledCalled)
			{
				s.enabledCalled = false;
				Call(c, "OnDisable");
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			List<GameObject> affected = new List<GameObject>();
			Gather(go.transform, affected);
			foreach (GameObject g in affected)
			{
				if (g != go && !g.activeSelf)
				{
					continue;
				}
				foreach (Component c in g.components.ToList())
				{
					if (nowActive)
					{
						if (g.activeInHierarchy)
						{
							Wake(c);
						}
					}
					else
					{
						Sleep(c);
						routines.RemoveAll(r => r.owner == c);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.gameObject.activeInHierarchy)
			{
				return;
			}
			if (b.enabled)
			{
				Wake(b);
			}
			else
			{
				Sleep(b);
			}
		}

		static MethodInfo Find(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
				if (found != null)
				{
					break;
				}
			}
			methodCache[key] = found;
			return found;
		}

		// Calls a lifecycle or message method by name, as the engine does, logging what it throws.
		internal static object CallByName(Component c, string name, object value)
		{
			MethodInfo m = Find(c.GetType(), name, value == null ? 0 : 1) ?? Find(c.GetType(), name, value == null ? 1 : 0);
			if (m == null)
			{
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static void Call(Component c, string name)
		{
			object result = CallByName(c, name, null);
			IEnumerator routine = result as IEnumerator;
			// Any called method that returns an IEnumerator becomes a coroutine here, Awake and
			// Update included; Unity runs Start this way, but Awake cannot act as a coroutine
			// there.
			if (routine != null && c is MonoBehaviour)
			{
				StartCoroutine((MonoBehaviour)c, routine);
			}
		}

		/// <summary>Sends a message such as OnApplicationQuit to every active behaviour.</summary>
		public static void Broadcast(string message, object value = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				if (!mb.destroyed && mb.isActiveAndEnabled)
				{
					CallByName(mb, message, value);
				}
			}
		}

		public static void Run(int frames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < frames; i++)
			{
				Step(deltaTime);
			}
		}

		// One frame: Start for the new behaviours, Update, the coroutines and timers, LateUpdate,
		// the end-of-frame coroutines, then Destroy.
		public static void Step(float deltaTime = 1f / 30f)
		{
			// No FixedUpdate, OnGUI or physics step runs in this frame, unlike Unity's player
			// loop, which calls FixedUpdate on its own fixed timestep.
			Time.Advance(deltaTime);
			FrameCount++;
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				State s;
				if (!mb.destroyed && mb.isActiveAndEnabled && states.TryGetValue(mb, out s) && !s.started)
				{
					s.started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				State s;
				if (!mb.destroyed && mb.isActiveAndEnabled && states.TryGetValue(mb, out s) && s.started)
				{
					Call(mb, "Update");
				}
			}
			RunTimers();
			RunRoutines(false);
			foreach (MonoBehaviour mb in behaviours.ToList())
			{
				State s;
				if (!mb.destroyed && mb.isActiveAndEnabled && states.TryGetValue(mb, out s) && s.started)
				{
					Call(mb, "LateUpdate");
				}
			}
			RunRoutines(true);
			RunDestroys();
			EndOfFrame?.Invoke();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			Routine r = new Routine { owner = owner, handle = new Coroutine { routine = routine } };
			r.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				r.handle.isDone = true;
				return r.handle;
			}
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		internal static void StopCoroutine(MonoBehaviour owner, object which)
		{
			foreach (Routine r in routines.ToList())
			{
				if (r.owner != owner)
				{
					continue;
				}
				// A string stops any coroutine whose enumerator type name holds the method name in
				// angle brackets, whichever overload started it; Unity's StopCoroutine(string)
				// stops only coroutines that were started by name.
				bool match = which == null || which == r.handle || r.stack.Contains(which as IEnumerator)
					|| (which is string && r.handle.routine.GetType().Name.Contains("<" + which + ">"));
				if (match)
				{
					r.handle.isDone = true;
					routines.Remove(r);
				}
			}
		}

		static bool Waiting(Routine r, bool endOfFrame)
		{
			object w = r.waitFor;
			if (w is WaitForEndOfFrame)
			{
				return !endOfFrame;
			}
			if (endOfFrame)
			{
				return true;
			}
			if (w is WaitForSeconds)
			{
				return Time.time < r.resumeAt;
			}
			if (w is WaitForSecondsRealtime)
			{
				return Time.realtimeSinceStartup < r.resumeAt;
			}
			if (w is Coroutine)
			{
				return !((Coroutine)w).isDone;
			}
			if (w is CustomYieldInstruction)
			{
				return ((CustomYieldInstruction)w).keepWaiting;
			}
			if (w is AsyncOperation)
			{
				return !((AsyncOperation)w).isDone;
			}
			return false;
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Routine r in routines.ToList())
			{
				if (!routines.Contains(r))
				{
					continue;
				}
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
				{
					r.handle.isDone = true;
					routines.Remove(r);
					continue;
				}
				if (!Waiting(r, endOfFrame))
				{
					Advance(r);
				}
			}
		}

		// Runs a coroutine until its next wait; nested enumerators run in place.
		static void Advance(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					r.stack.Clear();
					break;
				}
				if (!routines.Contains(r))
				{
					return;
				}
				if (!more)
				{
					r.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					r.stack.Push((IEnumerator)current);
					continue;
				}
				r.waitFor = current;
				if (current is WaitForSeconds)
				{
					r.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				}
				else if (current is WaitForSecondsRealtime)
				{
					r.resumeAt = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)current).waitTime;
				}
				return;
			}
			r.handle.isDone = true;
			routines.Remove(r);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			timers.RemoveAll(t => t.owner == owner && (method == null || t.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return timers.Any(t => t.owner == owner && (method == null || t.method == method));
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.ToList())
			{
				if (t.owner.destroyed)
				{
					timers.Remove(t);
					continue;
				}
				if (Time.time < t.at || !timers.Contains(t))
				{
					continue;
				}
				if (t.repeat > 0f)
				{
					t.at += t.repeat;
				}
				else
				{
					timers.Remove(t);
				}
				if (t.owner.isActiveAndEnabled)
				{
					CallByName(t.owner, t.method, null);
				}
			}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (!ReferenceEquals(obj, null))
			{
				pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> pair in pendingDestroy.ToList())
			{
				if (pair.Value <= Time.time)
				{
					pendingDestroy.Remove(pair);
					DestroyNow(pair.Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToList())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToList())
				{
					if (!(c is Transform))
					{
						DestroyComponent(c);
					}
				}
				Transform parent = go.transform.parent;
				if (parent != null)
				{
					parent.children.Remove(go.transform);
				}
				roots.Remove(go);
				go.transform.destroyed = true;
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					DestroyNow(comp.gameObject);
					return;
				}
				DestroyComponent(comp);
				comp.gameObject.RemoveComponent(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			Sleep(c);
			State s;
			if (states.TryGetValue(c, out s) && s.awoken)
			{
				Call(c, "OnDestroy");
			}
			states.Remove(c);
			c.destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				behaviours.Remove(mb);
				routines.RemoveAll(r => r.owner == mb);
				timers.RemoveAll(t => t.owner == mb);
			}
		}
	}
}
