using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.Abstractions;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// In-memory repository that several threads may read and change at once.
    /// </summary>
    public class ThreadSafeInMemoryRepository<TKey, TValue> : IInMemoryRepository<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, TValue> items = new();

        public TValue Get(TKey key)
        {
            // A missing key returns default(TValue), the same as a stored default.
            return items.TryGetValue(key, out var value) ? value : default;
        }

        public IReadOnlyList<TValue> GetAll(Func<TValue, bool> predicate)
        {
            // Copies into a new list, so the caller holds a snapshot while others write. A null
            // predicate returns every value.
            return predicate is null ? items.Values.ToList() : items.Values.Where(predicate).ToList();
        }

        public void AddOrUpdate(TKey key, TValue value)
        {
            // Last write wins; an existing value is replaced, not merged.
            items[key] = value;
        }

        public bool Remove(TKey key)
        {
            return items.TryRemove(key, out _);
        }
    }
}
