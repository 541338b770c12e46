/*
 * Runs an action for every item as separate thread-pool tasks and blocks until all of them finish.
 */
namespace PRIDETIX.SqlRace.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    internal static class ParallelExtensions
    {
        public static void ParallelForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            Task.WaitAll(collection.Select(item => Task.Run(() => action(item))).ToArray());
        }
    }
}
