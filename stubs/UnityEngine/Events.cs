// Stand-in for the engine's UnityEvent and UnityAction: the calls set in a prefab (a target and a
// method name, copied with the prefab), then the listeners added at run time, in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	// A call set in a prefab: a method of a component, by name.
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		// A set argument ("onClick=>Method:argument" in the table), given to a one-parameter method.
		public string argument;
	}

	public abstract class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public int GetPersistentEventCount()
		{
			return persistentCalls.Count;
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				if (call.target == null)
				{
					continue;
				}
				if (call.argument != null)
				{
					System.Reflection.MethodInfo one = Array.Find(call.target.GetType().GetMethods(), m => m.Name == call.methodName && m.GetParameters().Length == 1 && (m.GetParameters()[0].ParameterType == typeof(string) || m.GetParameters()[0].ParameterType.IsPrimitive || m.GetParameters()[0].ParameterType.IsEnum));
					Type p = one.GetParameters()[0].ParameterType;
					// The text argument is parsed here, enums by name; the engine stores it typed.
					one.Invoke(call.target, new[] { p.IsEnum ? Enum.Parse(p, call.argument) : Convert.ChangeType(call.argument, p, System.Globalization.CultureInfo.InvariantCulture) });
					continue;
				}
				// Picks its method by name when run: parameterless first, else one matching the
				// arguments' runtime types (none if the first is null); the engine instead follows
				// the call mode saved with the call.
				System.Reflection.MethodInfo method = call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes);
				if (method == null && args.Length > 0 && args[0] != null)
				{
					method = call.target.GetType().GetMethod(call.methodName, Array.ConvertAll(args, a => a.GetType()));
				}
				if (method != null)
				{
					method.Invoke(call.target, method.GetParameters().Length == 0 ? null : args);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> call in listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}
