/*
 * Declares a component that produces a map from keys to lists of strings.
 */
using System.Collections.Generic;

namespace SELNEVO.Indexing.Components.Interfaces
{
    public interface IIndexBuilder
    {
        Dictionary<string, List<string>> Build();
    }
}
