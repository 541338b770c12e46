using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Keyed store of items held in memory.
    /// </summary>
    public interface IInMemoryRepository<TKey, TValue>
    {
        /// <summary>
        /// Returns default when the key is not held.
        /// </summary>
        TValue Get(TKey key);

        /// <summary>
        /// Items the predicate accepts, or every item when it is null.
        /// </summary>
        IReadOnlyList<TValue> GetAll(Func<TValue, bool> predicate);

        void AddOrUpdate(TKey key, TValue value);

        bool Remove(TKey key);
    }
}
