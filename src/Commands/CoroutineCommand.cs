using System;
using System.Collections;
using UnityEngine;

namespace Commands
{
	/// <summary>
	/// Runs a coroutine on its owner (or on the shared runner when none is given) and completes
	/// when the coroutine ends.
	/// </summary>
	public class CoroutineCommand : Command
	{
		Func<IEnumerator> routine;

		MonoBehaviour owner;

		Coroutine running;

		public CoroutineCommand(Func<IEnumerator> routine, MonoBehaviour owner, float delay = 0f) : base(delay)
		{
			this.routine = routine;
			this.owner = owner;
		}

		MonoBehaviour Host
		{
			get
			{
				return owner != null ? owner : Runner.Instance;
			}
		}

		protected override void Execute()
		{
			running = Host.StartCoroutine(RunThenComplete());
		}

		IEnumerator RunThenComplete()
		{
			if (routine != null)
			{
				yield return Host.StartCoroutine(routine());
			}
			running = null;
			Complete();
		}

		public override void Stop()
		{
			StopRoutine();
			base.Stop();
		}

		// A coroutine has no known end state, so skipping only stops it.
		public override void SkipToEnd()
		{
			StopRoutine();
			base.SkipToEnd();
		}

		void StopRoutine()
		{
			if (running != null)
			{
				Host.StopCoroutine(running);
				running = null;
			}
		}
	}
}
