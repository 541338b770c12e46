/*
 * Closed integer interval whose constructor orders the ends so Start is never greater than End. It
 * offers containment, clamping, overlap, merging, shifting, and mapping of a fractional parameter
 * onto the range. Merge, Offset and FromParams all build new intervals through the ordering
 * constructor.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api.Geometry
{
    public struct GraphicsInterval : IEquatable<GraphicsInterval>
    {
        public static readonly GraphicsInterval Empty = new GraphicsInterval(0, 0);

        public GraphicsInterval(int start, int end)
        {
            if (start <= end)
            {
                Start = start;
                End = end;
            }
            else
            {
                Start = end;
                End = start;
            }
        }

        public int End { get; }

        /// <summary>
        /// Integer division truncates toward zero: (1+4)/2 is 2 and (-3+0)/2 is -1.
        /// </summary>
        public int Middle => (Start + End) / 2;

        /// <summary>
        /// Ends are inclusive, so [3,3] has Size 0 yet Contains(3) is true.
        /// </summary>
        public int Size => End - Start;

        public int Start { get; }

        public bool Contains(int value)
        {
            return (value >= Start) && (value <= End);
        }

        public int Clamp(int value)
        {
            if (value < Start)
            {
                return Start;
            }

            if (value > End)
            {
                return End;
            }

            return value;
        }

        public bool Equals(GraphicsInterval other)
        {
            return Start.Equals(other.Start) && End.Equals(other.End);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            return other is GraphicsInterval interval && Equals(interval);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked, so the multiply wraps on overflow instead of throwing.
                return (End * 397) ^ Start;
            }
        }

        /// <summary>
        /// Inclusive on both ends: [0,5] and [5,9] overlap because they share 5.
        /// </summary>
        public bool Overlaps(GraphicsInterval other)
        {
            return (other.End >= Start) && (other.Start <= End);
        }

        /// <summary>
        /// Linear interpolation truncated toward zero: [10,20] with 0.25 gives 12.5, then 12.
        /// Parameters outside 0..1 extrapolate beyond the interval.
        /// </summary>
        public int ValueFromParam(double param)
        {
            return (int)(Start + (Size * param));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsInterval left, GraphicsInterval right)
        {
            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsInterval left, GraphicsInterval right)
        {
            return !left.Equals(right);
        }

        public static GraphicsInterval Merge(GraphicsInterval interval, int value)
        {
            return new GraphicsInterval(Math.Min(interval.Start, value), Math.Max(interval.End, value));
        }

        public static GraphicsInterval Merge(GraphicsInterval first, GraphicsInterval second)
        {
            return new GraphicsInterval(Math.Min(first.Start, second.Start), Math.Max(first.End, second.End));
        }

        public static GraphicsInterval Offset(GraphicsInterval interval, int offset)
        {
            return new GraphicsInterval(interval.Start + offset, interval.End + offset);
        }

        /// <summary>
        /// Because the constructor reorders the ends, startParam greater than endParam still yields
        /// an ordered interval.
        /// </summary>
        public static GraphicsInterval FromParams(GraphicsInterval interval, double startParam, double endParam)
        {
            return new GraphicsInterval(interval.ValueFromParam(startParam), interval.ValueFromParam(endParam));
        }
    }
}
