/*
 * A static string-keyed event bus. AddListener and RemoveListener keep one combined
 * Action<EventInfo> per event name in a shared dictionary. Invoke wraps its arguments in an
 * EventInfo and calls each listener registered under that name. Listeners read the arguments by
 * position through Get, which returns null or default instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace MisaFen
{

        public class EventInfo
        {
                object[] info;

                /// <summary>
                /// With params, callers pass arguments inline and the array is stored as given, so
                /// Count is its length, 0 when none are passed.
                /// </summary>
                public EventInfo(string eventName, params object[] eventInfo)
                {
                        EventName = eventName;
                        info = eventInfo;
                }

                public string EventName { get; private set; }

                public int Count { get { return info.Length; } }

                public object Get(int index)
                {
                        if (index >= 0 && index < info.Length)
                        {
                                return info[index];
                        }

                        return null;
                }

                /// <summary>
                /// Returns default(T) both when the index is outside 0..Count-1 and when the stored
                /// value is not a T. For example, Get&lt;int&gt;(0) on a stored "5" gives 0, and a
                /// stored null also gives default because null never passes the is check.
                /// </summary>
                public T Get<T>(int index)
                {
                        if (index >= 0 && index < info.Length)
                        {
                                if (info[index] is T)
                                {
                                        return (T)info[index];
                                }
                        }

                        return default(T);
                }

        }

        public static class GlobalEvent
        {
                /// <summary>
                /// Holds one combined delegate per event name; RemoveListener drops a key once its
                /// chain becomes empty.
                /// </summary>
                static Dictionary<string, Action<EventInfo>> observers = new Dictionary<string, Action<EventInfo>>();

                public static void AddListener(string eventName, Action<EventInfo> evt)
                {
                        if (observers.ContainsKey(eventName))
                        {
                                // Adding the same handler twice subscribes it twice, so it runs
                                // twice per Invoke and needs two RemoveListener calls.
                                observers[eventName] += evt;
                        }
                        else
                        {
                                observers.Add(eventName, evt);
                        }
                }

                public static void RemoveListener(string eventName, Action<EventInfo> evt)
                {
                        if (observers.ContainsKey(eventName))
                        {
                                // Delegate subtraction removes the last matching occurrence;
                                // removing a handler that was never added leaves the chain
                                // unchanged.
                                observers[eventName] -= evt;

                                if (observers[eventName] == null)
                                {
                                        observers.Remove(eventName);
                                }
                        }
                }

                public static void Invoke(string eventName, params object[] eventInfo)
                {
                        // Every listener receives this same EventInfo instance and so shares one
                        // argument array.
                        EventInfo info = new EventInfo(eventName, eventInfo);

                        if (observers.ContainsKey(eventName))
                        {
                                // Each listener runs in its own try, so one that throws is
                                // reported and the rest of the chain still runs.
                                foreach (Delegate listener in observers[eventName].GetInvocationList())
                                {
                                        try
                                        {
                                                ((Action<EventInfo>)listener)(info);
                                        }
                                        catch (Exception e)
                                        {
                                                UnityEngine.Debug.LogException(e);
                                        }
                                }
                        }
                }

        }

}
