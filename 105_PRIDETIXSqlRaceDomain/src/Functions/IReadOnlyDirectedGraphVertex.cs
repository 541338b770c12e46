/*
 * Read-only vertex that holds a value and its edges to other vertices; T is covariant.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IReadOnlyDirectedGraphVertex<out T>
    {
        IReadOnlyCollection<IReadOnlyDirectedGraphVertex<T>> Edges { get; }
        T Value { get; }
    }
}
