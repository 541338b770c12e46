// Stand-in for Actipro's SyntaxEditor text framework: the per-document property bag (used to cache one tagger a document).
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Utility
{
    public class PropertyDictionary
    {
        private readonly Dictionary<object, object> values = new Dictionary<object, object>();

        public T GetOrCreateSingleton<T>(object key, Func<T> create)
        {
            lock (values)
            {
                if (values.TryGetValue(key, out var value))
                    return (T)value;
                T created = create();
                values[key] = created;
                return created;
            }
        }
    }
}
