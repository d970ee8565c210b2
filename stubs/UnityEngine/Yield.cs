// Stand-in for the engine's coroutine handle and yield instructions, which EngineLoop waits on.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal bool isDone;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime;
		float until = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (until < 0f)
				{
					until = Time.realtimeSinceStartup + waitTime;
				}
				return Time.realtimeSinceStartup < until;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool allowSceneActivation = true;
		public int priority;

		public event Action<AsyncOperation> completed;

		public bool isDone
		{
			get { return done; }
		}

		/// <summary>
		/// Progress is only 0 or 1 here, unlike Unity, which reports partial progress while the
		/// operation runs.
		/// </summary>
		public float progress
		{
			get { return done ? 1f : 0f; }
		}

		internal void Finish()
		{
			done = true;
			completed?.Invoke(this);
		}
	}
}
