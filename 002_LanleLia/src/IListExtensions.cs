/*
 * Adds an in-place shuffle to any IList; lists with zero or one item are left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public static class IListExtensions
{
    /// <summary>Shuffles the list in place</summary>
	public static void Shuffle<T>(this IList<T> ts)
    {
        var count = ts.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            // The integer Range excludes count, so r falls within i to count-1.
            var r = UnityEngine.Random.Range(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }
}
