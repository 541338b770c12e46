/*
 * Compares boxed values as T, ordinally when T is string and with T's default comparer otherwise,
 * through one shared instance per T.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Diagnostics.Tracer.Internal;

internal sealed class TracerComparer<T>: IComparer<object>
{
    public int Compare(object? x, object? y)
    {
        if (typeof(T) == typeof(string))
        {
            return String.Compare((string?)x, (string?)y, StringComparison.Ordinal);
        }
        return Comparer<T>.Default.Compare((T?)x, (T?)y);
    }

    public static readonly IComparer<object> Default = new TracerComparer<T>();
}
