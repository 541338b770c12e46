/*
 * Empties a ConcurrentQueue by dequeuing and discarding items until none are left.
 */
using System.Collections.Concurrent;

namespace ZenteRix.Plugins.Scatterplot.Extensions;

internal static class ConcurrentQueueExtensions
{
    public static void Clear<T>(this ConcurrentQueue<T> queue)
    {
        while (queue.TryDequeue(out _))
        {
        }
    }
}
