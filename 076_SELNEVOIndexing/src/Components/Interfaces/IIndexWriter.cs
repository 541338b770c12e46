/*
 * Declares a sink that persists a key-to-string-list index map.
 */
using System.Collections.Generic;

namespace SELNEVO.Indexing.Components.Interfaces
{
    public interface IIndexWriter
    {
        void Write(Dictionary<string, List<string>> index);
    }
}
