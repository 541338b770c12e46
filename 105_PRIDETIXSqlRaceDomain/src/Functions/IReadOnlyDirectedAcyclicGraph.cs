/*
 * Read-only graph view that gives its vertices as a list and checks membership by item.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IReadOnlyDirectedAcyclicGraph<T>
    {
        IReadOnlyList<IReadOnlyDirectedGraphVertex<T>> Vertices { get; }

        bool ContainsVertexFor(T item);
    }
}
