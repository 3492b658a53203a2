/*
 * Priority queue that hands out the value with the smallest key, keeping entries in a SortedList
 * ordered by descending key and a Hashtable of queued values so each value is queued at most once.
 */
using System;
using System.Collections;

public class PriorityQueue {
	private class SansEqualityComparer: IComparer {
		public int Compare(Object key1, Object key2) {
			int result = ((IComparable)key1).CompareTo(key2);
			if (result != 0)
				return -result;
			// Never returning 0 lets SortedList accept entries with equal keys, which it would
			// otherwise reject as duplicates.
			return 1; // just use whatever comes first
		}
	}

	private SortedList entries;
	private Hashtable queuedValues;
	
	public PriorityQueue(int initialCapacity=11) {
		this.entries = new SortedList(new SansEqualityComparer(), initialCapacity);
		this.queuedValues = new Hashtable();
	}

	public bool Enqueue(object key, object val) {
		if (! queuedValues.ContainsKey(val)) {
			queuedValues.Add(val, null);
			entries.Add(key, val);
			return true;
		} else
			return false;
	}
	
	public object Dequeue() {
		// The smallest key sits at the end: keys 5, 2, 8 are stored as 8, 5, 2, so the value keyed
		// 2 comes out. An empty queue throws.
		object val = entries.GetByIndex(entries.Count-1);
		entries.RemoveAt(entries.Count-1);
		queuedValues.Remove(val);
		return val;
	}

	public void UpdateKey(object newKey, object val) {
		entries.RemoveAt(entries.IndexOfValue(val));
		entries.Add(newKey, val);
	}

	public bool Contains(object val) {
		return queuedValues.Contains(val);
	}

	public bool Remove(object val) {
		if (queuedValues.ContainsKey(val)) {
			queuedValues.Remove(val);
			entries.RemoveAt(entries.IndexOfValue(val));
			return true;
		} else
			return false;
	}

	public int Count
	{ get { return entries.Count; }}

	public override string ToString()
	{ return String.Format("[PriorityQueue] Count:{0}", Count); }
}
