using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// Dash pattern as alternating on and off run lengths, starting with on. Equality and hashing
    /// use pattern and offset, not LineCap.
    /// </summary>
    public sealed class LineStyle : IEquatable<LineStyle>
    {
        #region Constructors and Destructors

        private LineStyle(IReadOnlyList<int> pattern, int offset, bool calculateSequenceAndValue)
        {
            Pattern = pattern;
            // Total run length; for DotDash {1,2,2,2} Length is 7.
            Length = Pattern.Sum();
            Offset = offset;

            // "lazy" initialization
            this.sequence = null;
            this.value = 0;

            // Built-in styles compute their sequence up front; custom styles leave it to the first
            // read of Sequence or Value.
            if (calculateSequenceAndValue)
            {
                CalculateSequenceAndValue();
            }
        }

        private LineStyle(IReadOnlyList<int> pattern, int length, int offset, bool[] sequence, int value)
        {
            Pattern = pattern;
            Length = length;
            Offset = offset;
            this.sequence = sequence;
            this.value = value;
        }

        private void CalculateSequenceAndValue()
        {
            this.sequence = new bool[Length];
            var curr = true;
            var index = 0;
            foreach (var val in Pattern)
            {
                for (var i = 0; i < val; i++)
                {
                    if (curr)
                    {
                        // Sets bit i for each "on" position. For Dot {1,2} the sequence is on,
                        // off, off and Value is 1. Only 32 positions fit in an int, so a longer
                        // pattern overflows the shift.
                        this.value |= 1 << index;
                    }

                    this.sequence[index++] = curr;
                }

                // Each pattern entry flips between on and off, so even indices are on-runs and odd
                // indices are off-runs.
                curr = !curr;
            }
        }

        #endregion Constructors and Destructors

        #region Private Fields

        private bool[] sequence;

        private int value;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets a line style with 2 on and 7 off.
        /// </summary>
        public static LineStyle Custom2On7Off { get; } = new LineStyle(new[] { 2, 7 }, 0, true);

        /// <summary>
        /// Gets a line style with 4 on and 5 off.
        /// </summary>
        public static LineStyle Custom4On5Off { get; } = new LineStyle(new[] { 4, 5 }, 0, true);

        /// <summary>
        /// Gets a line style with 5 dash and 2 off.
        /// </summary>
        public static LineStyle CustomDash5On2Off { get; } = new LineStyle(new[] { 5, 2 }, 0, true);

        /// <summary>
        /// Gets dashed line style.
        /// </summary>
        public static LineStyle Dash { get; } = new LineStyle(new[] { 2, 2 }, 0, true);

        /// <summary>
        /// Gets dotted line style.
        /// </summary>
        public static LineStyle Dot { get; } = new LineStyle(new[] { 1, 2 }, 0, true);

        /// <summary>
        /// Gets dotted-dashed line style.
        /// </summary>
        public static LineStyle DotDash { get; } = new LineStyle(new[] { 1, 2, 2, 2 }, 0, true);

        /// <summary>
        /// Gets solid line style.
        /// </summary>
        public static LineStyle Solid { get; } = new LineStyle(new int[0], 0, true);

        /// <summary>
        /// Gets pattern length.
        /// </summary>
        public int Length { get; }

        /// <summary>
        /// Gets pen line cap.
        /// </summary>
        public PenLineCap LineCap { get; private set; }

        /// <summary>
        /// Gets offset.
        /// </summary>
        public int Offset { get; }

        /// <summary>
        /// Gets pattern.
        /// </summary>
        public IReadOnlyList<int> Pattern { get; }

        /// <summary>
        /// Gets line style on/off sequence.
        /// </summary>
        public IReadOnlyList<bool> Sequence
        {
            get
            {
                if (this.sequence == null)
                {
                    CalculateSequenceAndValue();
                }

                return this.sequence;
            }
        }

        /// <summary>
        /// Gets line style value.
        /// </summary>
        public int Value
        {
            get
            {
                if (this.sequence == null)
                {
                    CalculateSequenceAndValue();
                }

                return this.value;
            }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="other">Other line style.</param>
        /// <returns>Returns true when line styles have the same parameters.</returns>
        public bool Equals(LineStyle other)
        {
            if (other == null)
            {
                return false;
            }

            if (Offset != other.Offset)
            {
                return false;
            }

            // When both sides are computed, the bit mask plus Length stand in for the pattern;
            // runs past bit 31 do not contribute to that comparison.
            if (this.sequence != null && other.sequence != null)
            {
                return Length == other.Length && this.value == other.value;
            }

            // Copies made by CreateCustomOffset share the same Pattern instance, so a reference
            // match is enough once offsets agree.
            if (ReferenceEquals(Pattern, other.Pattern))
            {
                return true;
            }

            if (Length != other.Length)
            {
                return false;
            }

            return Pattern.SequenceEqual(other.Pattern);
        }

        /// <summary>
        /// Creates line style with custom pattern and offset.
        /// </summary>
        public static LineStyle CreateCustom(IEnumerable<int> pattern, int offset)
        {
            // Copies the input, so later changes to the caller's sequence do not affect this
            // style.
            return new LineStyle(pattern.ToList(), offset, false);
        }

        /// <summary>
        /// Creates line style with pre-defined line style and custom offset.
        /// </summary>
        /// <param name="lineStyle">Line style.</param>
        /// <param name="offset">Offset.</param>
        public static LineStyle CreateCustomOffset(LineStyle lineStyle, int offset)
        {
            // Solid keeps its own instance for any offset, since an empty pattern has nothing to
            // shift.
            if (ReferenceEquals(lineStyle, Solid) || lineStyle.Offset == offset)
            {
                return lineStyle;
            }

            // Passes the source's sequence array (possibly null) and value through, so the copy
            // shares any sequence already computed.
            return new LineStyle(lineStyle.Pattern, lineStyle.Length, offset, lineStyle.sequence, lineStyle.value);
        }

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="other">Other boxed value.</param>
        /// <returns>Returns true when line styles are equal.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            if (!(other is LineStyle))
            {
                return false;
            }

            return Equals((LineStyle)other);
        }

        /// <summary>
        /// Get hash code.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            var hashCode = Length;
            hashCode = (hashCode * 397) ^ Offset;

            return Pattern.Aggregate(hashCode, (current, val) => (current * 397) ^ val);
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="left">Left line style.</param>
        /// <param name="right">Right line style.</param>
        /// <returns>Returns true if line styles are equal.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(LineStyle left, LineStyle right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Not-equality operator.
        /// </summary>
        /// <param name="left">Left line style.</param>
        /// <param name="right">Right line style.</param>
        /// <returns>Returns true if line styles are not equal.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(LineStyle left, LineStyle right)
        {
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            if (ReferenceEquals(left, null))
            {
                return true;
            }

            return !left.Equals(right);
        }

        /// <summary>
        /// Changes this instance in place; calling it on a shared static such as Dash changes that
        /// style for every user.
        /// </summary>
        public LineStyle WithRoundLineCaps()
        {
            LineCap = PenLineCap.Round;
            return this;
        }

        #endregion Public Methods and Operators
    }
}
