using System;
using System.Collections.Generic;

/// <summary>
/// Orders keys from low to high and never reports two keys as equal, so a SortedList can hold
/// several entries with the same key (the A* frontier of RoutRule).
/// </summary>
public class DuplicateKeyComparerLowToHigh<TKey> : IComparer<TKey> where TKey : IComparable {
	public int Compare(TKey x, TKey y) {
		int result = x.CompareTo(y);
		if (result == 0) {
			return 1;
		}
		return result;
	}
}
