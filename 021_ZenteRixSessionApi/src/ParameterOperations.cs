using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     Parameter operations are bit- and byte-wise operations that encode information in the underlying bits and bytes of
    ///     a parameter.  ParameterOperations prescribe a mask for the data of interest, a separate mask for encoded error
    ///     information, a shift right operation, and a value offset that occurs before the transformation by the parameter
    ///     conversion.
    /// </summary>
    public sealed class ParameterOperations
    {
        /// <summary>
        /// None keeps every data bit (mask of all ones), has no error bits, no shift and no offset,
        /// so raw values pass through unchanged.
        /// </summary>
        public static readonly ParameterOperations None = new ParameterOperations(0xFFFFFFFF, 0, 0, 0.0);
        private readonly uint dataMask;
        private readonly uint errorMask;
        private readonly int shiftRight;
        private readonly double valueOffset;

        public ParameterOperations(uint dataMask, uint errorMask, int shiftRight, double valueOffset)
        {
            this.dataMask = dataMask;
            this.errorMask = errorMask;
            this.shiftRight = shiftRight;
            this.valueOffset = valueOffset;
        }

        /// <summary>
        ///     Mask form the intermediate result
        /// </summary>
        public uint DataMask
        {
            get { return dataMask; }
        }

        /// <summary>
        ///     Mask for encoded error information
        /// </summary>
        public uint ErrorMask
        {
            get { return errorMask; }
        }

        /// <summary>
        ///     Shift output result (for bit-wise data)
        /// </summary>
        public int ShiftRight
        {
            get { return shiftRight; }
        }

        /// <summary>
        ///     Value offset applied before the parameter conversion
        /// </summary>
        public double ValueOffset
        {
            get { return valueOffset; }
        }

        private bool Equals(ParameterOperations other)
        {
            return dataMask == other.dataMask && errorMask == other.errorMask && shiftRight == other.shiftRight &&
                   valueOffset.Equals(other.valueOffset);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is ParameterOperations && Equals((ParameterOperations) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The masks are cast to int unchecked, so a mask such as 0xFFFFFFFF becomes -1
                // rather than overflowing.
                int hashCode = (int) dataMask;
                hashCode = (hashCode*397) ^ (int) errorMask;
                hashCode = (hashCode*397) ^ shiftRight;
                hashCode = (hashCode*397) ^ valueOffset.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(ParameterOperations left, ParameterOperations right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ParameterOperations left, ParameterOperations right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Masks are printed as eight lower-case hex digits, so None's data mask shows as
            // 0xffffffff.
            return string.Format("DataMask: 0x{0}, ErrorMask: 0x{1}, ShiftRight: {2}, ValueOffset: {3}",
                dataMask.ToString("x8"), errorMask.ToString("x8"), shiftRight, valueOffset);
        }
    }
}
