using System.Collections.Generic;

namespace ZenteRix.Api.Data.Serialization
{
    /// <summary>
    /// A dictionary that the workbook is saved with (written and read as its key/value pairs).
    /// </summary>
    public sealed class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
