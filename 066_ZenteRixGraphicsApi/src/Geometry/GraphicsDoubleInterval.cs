using System;
using System.Runtime.CompilerServices;
using ZenteRix.Api;

namespace ZenteRix.Graphics.Api.Geometry
{
    /// <summary>
    /// Represents an immutable interval of double values.
    /// </summary>
    public struct GraphicsDoubleInterval : IEquatable<GraphicsDoubleInterval>
    {
        /// <summary>
        /// Default value: Start and End are both 0, giving a zero-size interval at 0.
        /// </summary>
        public static readonly GraphicsDoubleInterval Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsDoubleInterval"/> structure.
        /// </summary>
        public GraphicsDoubleInterval(double start, double end)
        {
            // Bounds are reordered, so Start <= End always holds for built instances and Size is
            // never negative.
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

        public double End { get; }

        /// <summary>
        /// Gets a value indicating middle of the interval, i.e. "(start + end) / 2".
        /// </summary>
        public double Middle => (Start + End) / 2;

        public double Size => End - Start;

        public double Start { get; }

        public bool Contains(double value)
        {
            // Both ends are inclusive, so a zero-size interval contains its single value.
            return value >= Start && value <= End;
        }

        public double Clamp(double value)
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

        /// <summary>
        /// Determines whether this double interval equals another graphics double interval.
        /// </summary>
        public bool Equals(GraphicsDoubleInterval other)
        {
            // Uses ExtendedMath's comparison, while GetHashCode uses the raw bits, so two values
            // counted as equal may still hash differently.
            return !ExtendedMath.IsNot(Start, other.Start) && !ExtendedMath.IsNot(End, other.End);
        }

        /// <summary>
        /// Determines whether this double interval equals another object.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            if (!(other is GraphicsDoubleInterval))
            {
                return false;
            }

            return Equals((GraphicsDoubleInterval)other);
        }

        /// <summary>
        /// Gets hash code.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (End.GetHashCode() * 397) ^ Start.GetHashCode();
            }
        }

        /// <summary>
        /// Checks whether two intervals overlap.
        /// </summary>
        public bool Overlaps(GraphicsDoubleInterval other)
        {
            // Inclusive at both ends, so intervals that only touch at a point count as
            // overlapping.
            return other.End >= Start && other.Start <= End;
        }

        /// <summary>
        /// Linear interpolation: param 0 gives Start, 1 gives End, and values outside 0..1
        /// extrapolate. For [10,20], 0.25 gives 12.5.
        /// </summary>
        public double ValueFromParam(double param)
        {
            return Start + (Size * param);
        }

        /// <summary>
        /// Double interval equality operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(GraphicsDoubleInterval left, GraphicsDoubleInterval right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Double interval inequality operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(GraphicsDoubleInterval left, GraphicsDoubleInterval right)
        {
            return !left.Equals(right);
        }

        public static GraphicsDoubleInterval Merge(GraphicsDoubleInterval interval, double value)
        {
            // Widens the interval just enough to include the value; a value already inside leaves
            // it unchanged.
            return new GraphicsDoubleInterval(Math.Min(interval.Start, value), Math.Max(interval.End, value));
        }

        public static GraphicsDoubleInterval Merge(GraphicsDoubleInterval first, GraphicsDoubleInterval second)
        {
            return new GraphicsDoubleInterval(
                Math.Min(first.Start, second.Start),
                Math.Max(first.End, second.End));
        }

        public static GraphicsDoubleInterval Offset(GraphicsDoubleInterval interval, double offset)
        {
            return new GraphicsDoubleInterval(interval.Start + offset, interval.End + offset);
        }

        /// <summary>
        /// Create interval from param.
        /// </summary>
        /// <param name="interval">Interval.</param>
        /// <param name="startParam">Start param.</param>
        /// <param name="endParam">End param.</param>
        public static GraphicsDoubleInterval FromParams(GraphicsDoubleInterval interval, double startParam, double endParam)
        {
            // The constructor reorders the result, so startParam greater than endParam still
            // yields a valid interval.
            return new GraphicsDoubleInterval(
                interval.ValueFromParam(startParam),
                interval.ValueFromParam(endParam));
        }
    }
}
