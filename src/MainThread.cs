using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;

/// <summary>
/// Runs work handed over from other threads (server replies) on the game's thread, in the order
/// given, on the next frame.
/// </summary>
public class MainThread : Singleton<MainThread>
{
	readonly Queue<Action> mCalls = new Queue<Action>();

	public void Call(Action action)
	{
		lock (mCalls)
		{
			mCalls.Enqueue(action);
		}
	}

	public void CallCoroutine(Func<IEnumerator> routine)
	{
		Call(() => StartCoroutine(routine()));
	}

	void Update()
	{
		while (true)
		{
			Action action;
			lock (mCalls)
			{
				if (mCalls.Count == 0)
				{
					return;
				}
				action = mCalls.Dequeue();
			}
			action();
		}
	}
}
