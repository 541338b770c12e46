/*
 * Base polyline storing an ordered list of points with open flags, plus a lazily rebuilt list of
 * the drawn segments. Every public mutator clears isLinesInitialised, and Lines() rebuilds the
 * segments only when that flag is false. Single points are appended directly, while the segment
 * overloads hand each line to the derived AddLine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Graphics.Api.Geometry
{
    public abstract class GraphicsPolylineBase : IGraphicsPolyline, IEquatable<IGraphicsPolyline>
    {
        /// <summary>
        /// False whenever Items may have changed since the last Lines() build. It starts false, so
        /// seeded points are turned into segments on the first call.
        /// </summary>
        private bool isLinesInitialised;
        /// <summary>
        /// Lines() returns this same instance, so a list obtained earlier shows a later rebuild.
        /// </summary>
        private readonly List<GraphicsLine> lines = new List<GraphicsLine>();

        /// <summary>
        /// Derived AddLine writes to Items directly. The public segment overloads reset the cache
        /// flag after AddLine returns, which covers those writes.
        /// </summary>
        protected List<GraphicsPolylinePoint> Items { get; } = new List<GraphicsPolylinePoint>();

        protected GraphicsPolylineBase()
        {
        }

        protected GraphicsPolylineBase(IEnumerable<GraphicsPolylinePoint> list)
        {
            Items.AddRange(list);
        }

        public GraphicsPolylinePoint this[int index]
        {
            get => Items[index];
            protected set
            {
                Items[index] = value;
                isLinesInitialised = false;
            }
        }

        public int Count => Items.Count;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerator<GraphicsPolylinePoint> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Equals(IGraphicsPolyline other)
        {
            // Accepts only GraphicsPolylineBase instances and compares points and open flags in
            // order. The concrete subclass is not compared.
            if (other is not GraphicsPolylineBase otherPolyline)
            {
                return false;
            }

            return Items.SequenceEqual(otherPolyline.Items);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(int x, int y, bool isOpen = false)
        {
            Items.Add(new GraphicsPolylinePoint(x, y, isOpen));
            isLinesInitialised = false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(GraphicsPoint point, bool isOpen = false)
        {
            Items.Add(new GraphicsPolylinePoint(point, isOpen));
            isLinesInitialised = false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(int x1, int y1, int x2, int y2)
        {
            AddLine(new GraphicsLine(x1, y1, x2, y2));
            isLinesInitialised = false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(GraphicsPoint start, GraphicsPoint end)
        {
            AddLine(new GraphicsLine(start, end));
            isLinesInitialised = false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Add(GraphicsLine line)
        {
            AddLine(line);
            isLinesInitialised = false;
        }

        public void Clear()
        {
            Items.Clear();
            isLinesInitialised = false;
        }

        /// <summary>
        /// Walks the points in order. Each non-open point after the first gets a segment from its
        /// predecessor, and an open point starts a new run. Example: A, B, C(open), D gives A-B and
        /// C-D. Fewer than two points gives an empty list, and the first point's flag is never
        /// read.
        /// </summary>
        public IReadOnlyList<GraphicsLine> Lines()
        {
            if (!isLinesInitialised)
            {
                lines.Clear();

                if (Items.Count > 1)
                {
                    var prev = Items[0].Point;
                    for (var i = 1; i < Items.Count; i++)
                    {
                        var next = Items[i].Point;
                        if (!Items[i].IsOpen)
                        {
                            var line = new GraphicsLine(prev, next);
                            lines.Add(line);
                        }

                        prev = next;
                    }
                }

                isLinesInitialised = true;
            }

            return lines;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            // Same order-independent XOR as GraphicsPolyline, so both agree on a given point list.
            return Items.Aggregate(0, (current, p) => current ^ p.GetHashCode()); // ! DO NOT CHANGE THE ORDER OF THE HASH.
        }

        protected abstract void AddLine(GraphicsLine line);
    }
}
