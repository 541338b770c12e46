/*
 * Binary-search helpers for a List that is kept sorted by a selected key. FindMatchingIndex finds
 * some element whose key equals the target. FindEndOfMatches then widens that hit to the first or
 * last of a run of equal keys, or turns a miss into a boundary index. ExtractRangeIncluding uses
 * both boundaries to copy an inclusive key range.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.SqlRace.SsnFileLoader;

internal static class ListExtensions
{

    public static int FindFirstIndex<TItem, TValue>(this List<TItem> list, Func<TItem, TValue> valueSelector, TValue value)
        where TItem : class where TValue : IComparable<TValue>, IEquatable<TValue>
    {
        // When keys repeat, BinarySearch may land on any of the duplicates, so the result is
        // walked back to the first one.
        var (valueComparer, index) = list.FindMatchingIndex(valueSelector, value);
        return FindEndOfMatches(list, valueComparer, value, index, TargetInstance.First);
    }


    public static int FindLastIndex<TItem, TValue>(this List<TItem> list, Func<TItem, TValue> valueSelector, TValue value)
        where TItem : class where TValue : IComparable<TValue>, IEquatable<TValue>
    {
        var (valueComparer, index) = list.FindMatchingIndex(valueSelector, value);
        return FindEndOfMatches(list, valueComparer, value, index, TargetInstance.Last);
    }

    /// <summary>
    ///     Extracts the range of <see cref="TItem">TItem</see>'s comprised between the <paramref name="startTimestamp" />
    ///     and <paramref name="endTimestamp" />, obtained using the <paramref name="valueSelector" />.
    ///     The first and last returned items, are the <see cref="TItem">TItem</see>'s just after or equal to the
    ///     <paramref name="startTimestamp" />, and just before or equal to <paramref name="endTimestamp" />
    /// </summary>
    public static IEnumerable<TItem> ExtractRangeIncluding<TItem, TValue>(this List<TItem> events, Func<TItem, TValue> valueSelector, TValue startTimestamp, TValue endTimestamp)
        where TItem : class where TValue : IComparable<TValue>, IEquatable<TValue>
    {
        var startIndex = events.FindFirstIndex(valueSelector, startTimestamp);
        var endIndex = events.FindLastIndex(valueSelector, endTimestamp);
        // For keys 10,20,30 and the range 25..25, start is 2 and end is 1, so count is 0 and an
        // empty list is returned. Math.Max keeps a negative count out of the capacity argument,
        // where it would throw.
        var count = endIndex - startIndex + 1;
        var extractedEvents = new List<TItem>(Math.Max(count, 0));
        if (count < 1)
            return extractedEvents;

        for (var i = startIndex; i < events.Count && i <= endIndex; i++)
            extractedEvents.Add(events[i]);

        return extractedEvents;
    }


    internal static (ValueComparer<TItem, TValue> comparer, int index) FindMatchingIndex<TItem, TValue>(this List<TItem> list, Func<TItem, TValue> valueSelector, TValue value)
        where TItem : class where TValue : IComparable<TValue>, IEquatable<TValue>
    {
        var valueComparer = new ValueComparer<TItem, TValue>(valueSelector, value);
        // BinarySearch is only valid if the list is sorted by the selected key. The item argument
        // is null because the comparer was built holding the target value.
        return (valueComparer, list.BinarySearch(null, valueComparer));
    }


    private static int FindEndOfMatches<TItem, TValue>(IReadOnlyList<TItem> list, ValueComparer<TItem, TValue> valueComparer, TValue value, int index, TargetInstance direction)
        where TValue : IComparable<TValue>, IEquatable<TValue>
    {
        // A miss returns the complement of the first index whose key is larger. For keys 10,20,30
        // and target 25 that index is 2, so First returns 2 and Last returns 1, the nearest
        // elements on either side of the gap.
        if (index < 0)
        {
            if (direction != TargetInstance.Last)
                return ~index;

            return ~index - 1;
        }

        // On a hit, the loop steps by the enum's -1 or +1 toward index 0 or the last index while
        // the neighbour's key still equals the target. For keys 10,20,20,20,30 and a hit at 2,
        // First ends at 1 and Last ends at 3.
        var listEnd = direction == TargetInstance.First ? 0 : list.Count - 1;
        var directionInt = (int)direction;
        while (index != listEnd)
        {
            if (!valueComparer.GetValue(list[index + directionInt]).Equals(value))
                break;
            index = index + directionInt;
        }

        return index;
    }

    /// <summary>
    /// The numeric values are used directly as the step direction in FindEndOfMatches.
    /// </summary>
    private enum TargetInstance
    {
        First = -1,
        Last = 1
    }
}
