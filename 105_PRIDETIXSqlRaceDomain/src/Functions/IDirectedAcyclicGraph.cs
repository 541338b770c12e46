/*
 * Mutable graph that is a collection of vertices wrapping items of type T. On top of ICollection
 * it adds item-level add, find, remove and try-add operations.
 */
using System.Collections;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IDirectedAcyclicGraph<T> : ICollection<DirectedAcyclicGraphVertex<T>>
    {
        void Add(T item);
        DirectedAcyclicGraphVertex<T> FindVertexFor(T item);
        bool RemoveVertexFor(T item);
        bool TryAdd(DirectedAcyclicGraphVertex<T> vertex);
        /// <summary>
        /// The bool reports whether a vertex was added, and the vertex is handed back through the
        /// out parameter.
        /// </summary>
        bool TryAddVertexFor(T item, out DirectedAcyclicGraphVertex<T> vertex);
    }
}
