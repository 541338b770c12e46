/*
 * Concrete polyline whose AddLine folds each incoming segment into the point list instead of
 * storing segments. A segment starting away from the last point begins a new run, marked by an
 * open point. A start one pixel beside the last point of an axis-aligned run is snapped onto it.
 * When the last point lies exactly on the path from the previous point to the new end, the last
 * point is replaced by that end. Equality and hashing come from the shared point list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api.Geometry
{
    public sealed class GraphicsPolyline : GraphicsPolylineBase, IEquatable<GraphicsPolyline>
    {
        public GraphicsPolyline()
        {
        }

        public GraphicsPolyline(IEnumerable<GraphicsPolylinePoint> list) : base(list)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Equals(GraphicsPolyline other) => base.Equals(other);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            return other is GraphicsPolyline polyline && Equals(polyline);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            // XOR makes the hash independent of point order, and two identical points cancel each
            // other. Equal polylines still hash alike because Equals compares the sequences.
            return Items.Aggregate(0, (current, p) => current ^ p.GetHashCode()); // ! DO NOT CHANGE THE ORDER OF THE HASH.
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsPolyline left, GraphicsPolyline right)
        {
            // Same reference covers both sides being null. After that, a null left is unequal, and
            // a null right fails the type test in the base Equals.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsPolyline left, GraphicsPolyline right)
        {
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            if (left is null)
            {
                return true;
            }

            return !left.Equals(right);
        }

        /// <summary>
        /// The first segment just stores both ends. Later segments first go through the snapping
        /// rules, which look at the orientation of the last stored segment and need at least two
        /// points. Then they are appended either as a new run or as a continuation of the current
        /// one.
        /// </summary>
        protected override void AddLine(GraphicsLine line)
        {
            var lineStart = line.Start;
            var lineEnd = line.End;
            if (Items.Count == 0)
            {
                Add(lineStart); // First.
                Add(lineEnd);
                return;
            }

            var last = Items[Items.Count - 1];
            var lastPoint = last.Point;
            if (Items.Count > 1)
            {
                var penultimateLine = new GraphicsLine(Items[Items.Count - 2].Point, lastPoint);
                if (penultimateLine.IsHorizontal)
                {
                    // Example: points (0,0),(5,0) and new line (6,0)-(9,0). The start snaps to
                    // (5,0). The collinear check below then finds (5,0) on (0,0)-(9,0) and
                    // replaces it, leaving (0,0),(9,0).
                    if (line.IsHorizontal && lineStart.Y == lastPoint.Y &&
                        Math.Abs(lastPoint.X - lineStart.X) == 1)
                    {
                        // 2 unnumbered horizontal lines.
                        lineStart = lastPoint;
                    }
                    else if (line.IsVertical)
                    {
                        // Start is one row above or below the last point in the same column: the
                        // vertical segment is pulled back to begin at the last point.
                        if (lineStart.X == lastPoint.X && Math.Abs(lastPoint.Y - lineStart.Y) == 1)
                        {
                            // Unnumbered horizontal line and numbered vertical line backwards.
                            lineStart = lastPoint;
                        }
                        else if (lineStart.Y == lastPoint.Y && Math.Abs(lastPoint.X - lineStart.X) == 1)
                        {
                            // Unnumbered horizontal line and numbered vertical line downwards.
                            lastPoint = lineStart;
                            Items[Items.Count - 1] = new GraphicsPolylinePoint(lastPoint);
                        }
                    }
                }
                else if (penultimateLine.IsVertical)
                {
                    // Mirror of the horizontal cases: one-pixel gaps are closed either by moving
                    // the new start or by moving the last point.
                    if (line.IsVertical && lineStart.X == lastPoint.X && Math.Abs(lastPoint.Y - lineStart.Y) == 1)
                    {
                        // 2 unnumbered vertical lines.
                        lineStart = lastPoint;
                    }
                    else if (line.IsHorizontal)
                    {
                        if (lineStart.Y == lastPoint.Y && Math.Abs(lastPoint.X - lineStart.X) == 1)
                        {
                            // Unnumbered vertical line and numbered horizontal line backwards.
                            lineStart = lastPoint;
                        }
                        else if (lineStart.X == lastPoint.X && Math.Abs(lastPoint.Y - lineStart.Y) == 1)
                        {
                            // Unnumbered vertical line and numbered horizontal line downwards.
                            lastPoint = lineStart;
                            Items[Items.Count - 1] = new GraphicsPolylinePoint(lastPoint);
                        }
                    }
                }
            }

            // A start that differs even after snapping is stored as an open point, so Lines()
            // draws no segment from the previous point to it.
            if (lineStart != lastPoint)
            {
                Add(lineStart, true);
                Add(lineEnd);
                return;
            }

            // Unnumbered line contained within existing point of polyline.
            if (line.IsPoint)
            {
                return;
            }

            // Reachable when the list was seeded with a single point through the constructor or
            // Add(point).
            if (Items.Count == 1)
            {
                Add(lineEnd);
                return;
            }

            // An open last point begins a run, so it is kept rather than merged into the previous
            // run.
            if (last.IsOpen)
            {
                Add(lineEnd);
                return;
            }

            // Example: (0,0),(5,5) plus (5,5)-(8,8) gives (0,0),(8,8). Doubling back, as with
            // (0,0),(5,0) plus (5,0)-(2,0), leaves (5,0) off (0,0)-(2,0), so the end is appended.
            var lastLine = new GraphicsLine(Items[Items.Count - 2].Point, lineEnd);
            if (lastLine.IsPointOnLine(lastPoint))
            {
                Items[Items.Count - 1] = new GraphicsPolylinePoint(lineEnd);
            }
            else
            {
                Add(lineEnd);
            }
        }
    }
}
