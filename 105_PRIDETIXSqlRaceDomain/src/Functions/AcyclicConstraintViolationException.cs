using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Describes a vertex in a non-acyclic graph as a result of an acyclic graph operation.
    /// </summary>
    /// <typeparam name="T">Graph object type.</typeparam>
    internal sealed class AcyclicConstraintViolationException<T> : Exception
    {
        /// <summary>
        /// Starts with the vertex where the cycle was found. Callers add more vertices while the
        /// exception travels back up, so the path runs from that vertex outward.
        /// </summary>
        private readonly List<DirectedAcyclicGraphVertex<T>> cyclicPath;

        /// <summary>
        /// Initialises a new instance of the <see cref="AcyclicConstraintViolationException{T}"/> class with a 
        /// specified error message.
        /// </summary>
        public AcyclicConstraintViolationException(string message, DirectedAcyclicGraphVertex<T> vertex) : base(message)
        {
            this.cyclicPath = new List<DirectedAcyclicGraphVertex<T>>() { vertex };
        }

        /// <summary>
        /// Gets the sequence of vertices forming the path that is cyclic.
        /// </summary>
        public IReadOnlyList<DirectedAcyclicGraphVertex<T>> CyclicPath
        {
            get { return this.cyclicPath; }
        }

        /// <summary>
        /// Adds a vertex to the collection of vertices describing a path.
        /// </summary>
        /// <param name="vertex">Vertex in the path.</param>
        public void CyclicPathIncludes(DirectedAcyclicGraphVertex<T> vertex)
        {
            cyclicPath.Add(vertex);
        }
        
    }
}
