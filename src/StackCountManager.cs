/*
 * Keeps one counter per StackCountType, located by the bit position of its flag value. A mask
 * query sums every type it overlaps. Subscribers register under a mask and, whenever an
 * overlapping type changes, receive the summed total for their mask.
 */
using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

public class StackCountManager : Singleton<StackCountManager>
{
	/// <summary>
	/// There is one slot per defined enum value; GetIndex maps a value to its highest set bit, so a
	/// value of 8 uses index 3.
	/// </summary>
	private int[] StackCounts = new int[Enum.GetValues(typeof(StackCountType)).Length];

	private Dictionary<int, Action<int>> OnStackCountChangedEvents = new Dictionary<int, Action<int>>();

	/// <summary>
	/// For example, a value of 4 shifts to 2 (count 1), then 1 (count 2), then 0, and returns 2.
	/// Both 1 and 0 return 0.
	/// </summary>
	private static int GetIndex(StackCountType type)
	{
		int num = (int)type;
		int num2 = 0;
		while ((num >>= 1) > 0)
		{
			num2++;
		}
		return num2;
	}

	public int Get(StackCountType type)
	{
		// A negative stored count, such as -1, is reported as 1.
		if (StackCounts[GetIndex(type)] < 0)
		{
			return 1;
		}
		return StackCounts[GetIndex(type)];
	}

	/// <summary>
	/// For example, with values 1, 2 and 4, a mask of 5 returns Get(1) + Get(4).
	/// </summary>
	public int Get(int types)
	{
		int num = 0;
		foreach (StackCountType value in Enum.GetValues(typeof(StackCountType)))
		{
			if (((int)value & types) > 0)
			{
				num += Get(value);
			}
		}
		return num;
	}

	public void Set(StackCountType type, int newCount)
	{
		// The comparison uses Get, so with -1 stored, Set(type, 1) counts as unchanged and
		// dispatches nothing.
		if (Get(type) != newCount)
		{
			StackCounts[GetIndex(type)] = newCount;
			DispatchChangedEvent(type);
		}
	}

	/// <summary>
	/// Adds to the raw stored value and always dispatches, even for a delta of 0. A stored -1 plus
	/// 1 becomes 0.
	/// </summary>
	public void Increment(StackCountType type, int delta = 1)
	{
		StackCounts[GetIndex(type)] += delta;
		DispatchChangedEvent(type);
	}

	private void DispatchChangedEvent(StackCountType changedType)
	{
		int num = (int)changedType;
		foreach (KeyValuePair<int, Action<int>> onStackCountChangedEvent in OnStackCountChangedEvents)
		{
			// A listener fires when its mask shares any bit with the changed type, and it receives
			// the total for its whole mask.
			if (onStackCountChangedEvent.Value != null && (onStackCountChangedEvent.Key & num) > 0)
			{
				onStackCountChangedEvent.Value(Get(onStackCountChangedEvent.Key));
			}
		}
	}

	public void SubscribeToChanged(StackCountType type, Action<int> callback)
	{
		SubscribeToChanged((int)type, callback);
	}

	/// <summary>
	/// Callbacks are combined per exact mask key, and each new callback is called immediately with
	/// the current total.
	/// </summary>
	public void SubscribeToChanged(int types, Action<int> callback)
	{
		if (OnStackCountChangedEvents.ContainsKey(types))
		{
			Dictionary<int, Action<int>> onStackCountChangedEvents = OnStackCountChangedEvents;
			onStackCountChangedEvents[types] = (Action<int>)Delegate.Combine(onStackCountChangedEvents[types], callback);
		}
		else
		{
			OnStackCountChangedEvents.Add(types, callback);
		}
		callback(Get(types));
	}

	public void UnsubscribeFromChanged(StackCountType type, Action<int> callback)
	{
		UnsubscribeFromChanged((int)type, callback);
	}

	/// <summary>
	/// The key stays in place even when its delegate becomes null; dispatch skips null delegates.
	/// </summary>
	public void UnsubscribeFromChanged(int types, Action<int> callback)
	{
		if (OnStackCountChangedEvents.ContainsKey(types))
		{
			Dictionary<int, Action<int>> onStackCountChangedEvents = OnStackCountChangedEvents;
			onStackCountChangedEvents[types] = (Action<int>)Delegate.Remove(onStackCountChangedEvents[types], callback);
		}
	}
}
