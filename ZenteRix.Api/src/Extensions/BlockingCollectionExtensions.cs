using System.Collections.Concurrent;

namespace ZenteRix.Api.Extensions
{
    public static class BlockingCollectionExtensions
    {
        /// <summary>
        /// Takes every item queued now (they are dropped).
        /// </summary>
        public static void Clear<T>(this BlockingCollection<T> collection)
        {
            while (collection.TryTake(out _))
            {
            }
        }
    }
}
