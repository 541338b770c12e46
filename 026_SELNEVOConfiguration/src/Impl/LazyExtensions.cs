/*
 * Lookup helpers over a lazily built dictionary; every method reads Value, which builds the
 * dictionary on first use, and missing keys are skipped or yield default instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELNEVO.Configuration.Impl
{
    internal static class LazyExtensions
    {
        /// <summary>
        /// A key with no entry returns default(T), which is null for reference types, so callers
        /// must check the result.
        /// </summary>
        public static T Find<T>(this Lazy<IDictionary<string, T>> lazy, string key)
        {
            if (!lazy.Value.TryGetValue(key, out T value))
            {
                return default;
            }
            return value;
        }

        /// <summary>
        /// Results follow the order of keys, missing keys are dropped, and duplicates repeat: keys
        /// "a","x","a" with only "a" present give two copies of its value.
        /// </summary>
        public static IReadOnlyCollection<T> FindCollection<T>(this Lazy<IDictionary<string, T>> lazy, IEnumerable<string> keys)
        {
            var dictionary = lazy.Value;
            var items = new List<T>();
            foreach (var key in keys)
            {
                if (dictionary.TryGetValue(key, out var value))
                {
                    items.Add(value);
                }
            }
            return items.AsReadOnly();
        }

        /// <summary>
        /// Flattens every found collection into one list in key order, so keys "a","b" mapping to
        /// [1,2] and [3] give [1,2,3].
        /// </summary>
        public static IReadOnlyCollection<T> FindCollection<T>(this Lazy<IDictionary<string, ReadOnlyCollection<T>>> lazy, IEnumerable<string> keys)
        {
            var dictionary = lazy.Value;
            var items = new List<T>();
            foreach (var key in keys)
            {
                if (dictionary.TryGetValue(key, out var value))
                {
                    items.AddRange(value);
                }
            }
            return items.AsReadOnly();
        }
    }
}
