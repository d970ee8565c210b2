using System;
using System.Collections;
using UnityEngine;

namespace Commands
{
	/// <summary>
	/// One step of a timed sequence. Start waits the delay, then runs the step; onComplete is
	/// raised once when it has run to its end. Stop and SkipToEnd end it without raising onComplete.
	/// </summary>
	public abstract class Command
	{
		public event Action<Command> onComplete;

		// Seconds waited between Start and the step itself.
		public float delay;

		public bool inProgress { get; private set; }

		Coroutine delayRoutine;

		protected Command(float delay = 0f)
		{
			this.delay = delay;
		}

		public void Start()
		{
			if (inProgress)
			{
				return;
			}
			inProgress = true;
			if (delay > 0f)
			{
				delayRoutine = Runner.Instance.StartCoroutine(WaitThenExecute());
			}
			else
			{
				Execute();
			}
		}

		IEnumerator WaitThenExecute()
		{
			yield return new WaitForSeconds(delay);
			delayRoutine = null;
			Execute();
		}

		// Runs the step; it calls Complete when done, at once or later.
		protected abstract void Execute();

		// Stops the step where it is.
		public virtual void Stop()
		{
			StopDelay();
			inProgress = false;
		}

		// Ends the step at once in its final state, whether it was started or not.
		public virtual void SkipToEnd()
		{
			StopDelay();
			inProgress = false;
		}

		protected void Complete()
		{
			if (!inProgress)
			{
				return;
			}
			inProgress = false;
			if (onComplete != null)
			{
				onComplete(this);
			}
		}

		void StopDelay()
		{
			if (delayRoutine != null)
			{
				Runner.Instance.StopCoroutine(delayRoutine);
				delayRoutine = null;
			}
		}

		/// <summary>
		/// Object that runs the delays and the coroutines of commands that have no owner.
		/// </summary>
		public class Runner : MonoBehaviour
		{
			static Runner instance;

			public static Runner Instance
			{
				get
				{
					if (instance == null)
					{
						GameObject go = new GameObject("CommandRunner");
						DontDestroyOnLoad(go);
						instance = go.AddComponent<Runner>();
					}
					return instance;
				}
			}
		}
	}
}
