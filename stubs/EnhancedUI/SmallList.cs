// Stand-in for the scroller library's SmallList: a plain growing list that the scroller keeps its
// cell sizes and offsets in.
using System.Collections.Generic;

namespace EnhancedUI
{
	public class SmallList<T>
	{
		readonly List<T> items = new List<T>();

		public int Count
		{
			get { return items.Count; }
		}

		public T this[int i]
		{
			get { return items[i]; }
			set { items[i] = value; }
		}

		public void Add(T item)
		{
			items.Add(item);
		}

		public void Clear()
		{
			items.Clear();
		}
	}
}
