using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// A vertex holding one item and the edges to the vertices it depends on; an edge that would
    /// close a cycle is refused.
    /// </summary>
    internal sealed class DirectedAcyclicGraphVertex<T> : IReadOnlyDirectedGraphVertex<T>
    {
        private readonly List<DirectedAcyclicGraphVertex<T>> edges = new List<DirectedAcyclicGraphVertex<T>>();

        public DirectedAcyclicGraphVertex(T value)
        {
            Value = value;
        }

        public IReadOnlyCollection<IReadOnlyDirectedGraphVertex<T>> Edges => edges;

        public T Value { get; }

        /// <summary>
        /// Throws AcyclicConstraintViolationException, with the path from the target back to this
        /// vertex, when the target already reaches this vertex.
        /// </summary>
        public void AddEdge(DirectedAcyclicGraphVertex<T> target)
        {
            target.ThrowIfReaches(this);
            if (!edges.Contains(target))
            {
                edges.Add(target);
            }
        }

        private void ThrowIfReaches(DirectedAcyclicGraphVertex<T> vertex)
        {
            if (ReferenceEquals(this, vertex))
            {
                throw new AcyclicConstraintViolationException<T>($"An edge to '{Value}' would create a cycle", this);
            }

            foreach (var edge in edges)
            {
                try
                {
                    edge.ThrowIfReaches(vertex);
                }
                catch (AcyclicConstraintViolationException<T> ex)
                {
                    ex.CyclicPathIncludes(this);
                    throw;
                }
            }
        }
    }
}
