/*
 * Reverse lookup: scans the pairs in order and returns the key of the first one whose value equals
 * the given value, or default(TKey) if none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace AtlasVideoControl
{
    public static class DictionaryExtensions
    {
        public static TKey FindKeyByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }
            // With duplicate values, the key returned depends on the dictionary's enumeration
            // order.
            return dictionary.Where(pair => pair.Value.Equals(value)).Select(pair => pair.Key).FirstOrDefault();
        }
    }
}
