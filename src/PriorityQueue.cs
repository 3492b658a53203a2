using System;
using System.Collections;

public class PriorityQueue {
	/// <summary>
	/// Reverses the order so the highest key sorts last, and never returns 0, so equal keys can
	/// coexist in the SortedList instead of throwing as duplicates.
	/// </summary>
	private class SansEqualityComparer: IComparer {
		public int Compare(Object key1, Object key2) {
			int result = ((IComparable)key1).CompareTo(key2);
			if (result != 0)
				return -result;
			return 1; // just use whatever comes first
		}
	}

	private SortedList Q;
	/// <summary>
	/// Holds the queued values as a set, so a value can be queued only once and Contains runs
	/// without a scan.
	/// </summary>
	private Hashtable S;
	
	public PriorityQueue(int initialCapacity=11) {
		this.Q = new SortedList(new SansEqualityComparer(), initialCapacity);
		this.S = new Hashtable();
	}

	public bool Enqueue(object key, object val) {
		if (! S.ContainsKey(val)) {
			S.Add(val, null);
			Q.Add(key, val);
			return true;
		} else
			return false;
	}
	
	public object Dequeue() {
		// Takes the last entry, which holds the highest key; throws when the queue is empty.
		object val = Q.GetByIndex(Q.Count-1);
		Q.RemoveAt(Q.Count-1);
		S.Remove(val);
		return val;
	}

	public void UpdateKey(object newKey, object val) {
		// Finds the value by linear scan; the value must already be queued.
		Q.RemoveAt(Q.IndexOfValue(val));
		Q.Add(newKey, val);
	}

	public bool Contains(object val) {
		return S.Contains(val);
	}

	public bool Remove(object val) {
		if (S.ContainsKey(val)) {
			S.Remove(val);
			Q.RemoveAt(Q.IndexOfValue(val));
			return true;
		} else
			return false;
	}

	public int Count
	{ get { return Q.Count; }}

	public override string ToString()
	{ return String.Format("[PriorityQueue] Count:{0}", Count); }
}
