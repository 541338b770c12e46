/*
 * Declares a source that loads a key-to-string-list index map.
 */
using System.Collections.Generic;

namespace SELNEVO.Indexing.Components.Interfaces
{
    public interface IIndexReader
    {
        Dictionary<string, List<string>> Read();
    }
}
