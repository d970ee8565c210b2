// Stand-in for the UI tween library's EventDelegate: a callback kept in a list (a tween's
// onFinished) and run when the list is executed.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	// Removed from its list once it has run.
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public bool Execute()
	{
		if (callback == null)
		{
			return false;
		}
		callback();
		return true;
	}

	// Runs every delegate of the list in order, dropping the one-shot ones.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null)
			{
				continue;
			}
			del.Execute();
			if (del.oneShot)
			{
				list.Remove(del);
			}
		}
	}
}
