using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Base class for maps.
    /// </summary>
    public abstract class MapBase : EntityBase
    {
        /// <summary>
        /// Not serialized, so Session is null after deserialization until it is set again.
        /// </summary>
        [NonSerialized] private SessionBase session;

        /// <summary>Constructor with arguments specified.</summary>
        /// <param name="name">Name of the map. </param>
        /// <param name="description">Description of the map. </param>
        /// <param name="units">Units of the map. </param>
        /// <param name="format">Format of the map. </param>
        /// <param name="conversionXFunctionName">X conversion function. </param>
        /// <param name="conversionValueFunctionName">Value conversion function. </param>
        protected MapBase(string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName)
        {
            Name = name;
            Description = description;
            Units = units;
            Format = format;
            ConversionXFunctionName = conversionXFunctionName;
            ConversionValueFunctionName = conversionValueFunctionName;
        }

        /// <summary>Name of the map.</summary>
        public string Name { get; private set; }

        /// <summary>Description of the map.</summary>
        public string Description { get; private set; }

        /// <summary>Units of the map.</summary>
        public string Units { get; private set; }

        /// <summary>Format of the map.</summary>
        public string Format { get; private set; }

        /// <summary>X conversion function.</summary>
        public string ConversionXFunctionName { get; private set; }

        /// <summary>Value conversion function.</summary>
        public string ConversionValueFunctionName { get; private set; }

        /// <summary>Map values.</summary>
        public double[] Values { get; internal set; }

        /// <summary>X Break points.</summary>
        public double[] BreakXPoints { get; internal set; }

        internal SessionBase Session
        {
            get => session;
            set => session = value;
        }

        internal protected static byte[] GetBytes(double[] values)
        {
            // Each double takes 8 bytes in machine byte order. For example, 3 values give 24
            // bytes.
            var result = new byte[values.Length * 8];
            Buffer.BlockCopy(values, 0, result, 0, result.Length);
            return result;
        }

        internal protected static double[] GetValuesFromBytes(byte[] data)
        {
            // The data length must be a multiple of 8, otherwise the copy throws. For example, 24
            // bytes give 3 doubles.
            var result = new double[data.Length / 8];
            Buffer.BlockCopy(data, 0, result, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Validates map data.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="conversionYFunctionName"></param>
        /// <param name="breakXPoints"></param>
        /// <param name="breakYPoints"></param>
        protected void ValidateBilinearMapArguments(ICollection<double> values, string conversionYFunctionName,
                                                    ICollection<double> breakXPoints, ICollection<double> breakYPoints)
        {
            // Expects values and breakXPoints to be non-null already; ValidateDataPoints checks
            // both.
            if (string.IsNullOrEmpty(conversionYFunctionName)) throw new ArgumentNullException("conversionYFunctionName", "conversionYFunctionName cannot be null or emtpy.");
            if (breakYPoints == null) throw new ArgumentNullException("breakYPoints", "breakYPoints cannot be null.");

            if (breakYPoints.Count == 0) throw new ArgumentException("breakYPoints cannot be a zero length array.", "breakYPoints");
            // At most 1000 Y break points, the same limit as for X.
            if (breakYPoints.Count > 1000) throw new ArgumentException("breakYPoints cannot have a length > 1000.", "breakYPoints");

            // For example, 4 X points by 3 Y points require 12 values.
            if (breakXPoints.Count * breakYPoints.Count != values.Count)
                throw new ArgumentException("Number of elements in the values array must be equal to the product of the elements in the breakXPoints and breakYPoints array.");
        }

        /// <summary>
        /// Validates the length of the break points array matches the values array for one dimensional maps.
        /// </summary>
        /// <param name="breakXPoints">The break x points.</param>
        /// <param name="values">The values.</param>
        protected void ValidateLinearMapArguments(double[] breakXPoints, double[] values)
        {
            // One value per X break point.
            if (breakXPoints.Length != values.Length)
            {
                throw new ArgumentException("Number of elements in the values array must be equal to the number of elements in the breakXPoints array.");
            }
        }

        /// <summary>
        /// Validates base constructor arguments
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="units"></param>
        /// <param name="format"></param>
        /// <param name="conversionXFunctionName"></param>
        /// <param name="conversionValueFunctionName"></param>
        protected static void ValidateBaseArguments(string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName)
        {
            // Description is required but, unlike name, units and format, has no length limit
            // here.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name", "name cannot be null or empty.");
            if (string.IsNullOrEmpty(description)) throw new ArgumentNullException("description", "description cannot be null or empty.");
            if (string.IsNullOrEmpty(units)) throw new ArgumentNullException("units", "units cannot be null or empty.");
            if (string.IsNullOrEmpty(format)) throw new ArgumentNullException("format", "format cannot be null or empty.");

            // The limits are 150 characters for name and 50 each for units and format.
            ValidationHelper.ValidateArgumentLength(name, "name", 150);
            ValidationHelper.ValidateArgumentLength(units, "units", 50);
            ValidationHelper.ValidateArgumentLength(format, "format", 50);

            // These are checked only after the length limits have passed.
            if (string.IsNullOrEmpty(conversionXFunctionName)) throw new ArgumentNullException("conversionXFunctionName", "conversionXFunctionName cannot be null or empty.");
            if (string.IsNullOrEmpty(conversionValueFunctionName)) throw new ArgumentNullException("conversionValueFunctionName", "conversionValueFunctionName cannot be null or empty.");
        }

        /// <summary>
        /// Validates map data.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="breakXPoints"></param>
        protected static void ValidateDataPoints(ICollection<double> values, ICollection<double> breakXPoints)
        {
            if (values == null) throw new ArgumentNullException("values", "values cannot be null.");
            if (values.Count == 0) throw new ArgumentException("values cannot be a zero length array.", "values");

            if (breakXPoints == null) throw new ArgumentNullException("breakXPoints", "breakXPoints cannot be null.");
            if (breakXPoints.Count == 0) throw new ArgumentException("breakXPoints cannot be a zero length array.", "breakXPoints");
            if (breakXPoints.Count > 1000) throw new ArgumentException("breakXPoints cannot have a length > 1000.", "breakXPoints");
        }

        /// <summary>
        /// A binary search over ascending breakpoints from start to end inclusive, where end must
        /// be greater than start. It returns the exact match or the lower index of the enclosing
        /// cell. With {0,10,20,30}, 15 gives 1 and 30 gives 3. Values outside the range give 0 or
        /// the second-to-last index.
        /// </summary>
        protected int LocateValueCell(double[] breakpoints, int start, int end, double value)
        {
            var middleIndex = Convert.ToInt32(start + (end - start) / 2);

            // End is checked first, so a value equal to the last breakpoint returns end and not
            // the cell below it.
            if (breakpoints[end] == value)
            {
                return end;
            }
            // Two adjacent breakpoints form the cell, and its lower index is the answer.
            if (start + 1 == end)
            {
                return start;
            }

            if (breakpoints[middleIndex] == value)
            {
                return middleIndex;
            }
            if (breakpoints[middleIndex] > value)
            {
                return LocateValueCell(breakpoints, start, middleIndex, value);
            }

            return LocateValueCell(breakpoints, middleIndex, end, value);
        }

        /// <summary>
        /// Overriden ToString. Type and name pretty printed.
        /// </summary>
        /// <returns>Type and name pretty printed.</returns>
        public override string ToString()
        {
            return string.Format("Type: {0}, Name: {1}", GetType().Name, Name);
        }
    }
}
