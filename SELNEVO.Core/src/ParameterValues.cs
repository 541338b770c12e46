using System;

namespace SELNEVO.Core
{
    /// <summary>
    /// Samples read from a parameter. Values built with a release callback come from a pool:
    /// disposing them hands their arrays back through that callback.
    /// </summary>
    public class ParameterValues : ParameterValuesBase, IDisposable
    {
        private readonly Action<ParameterValues> release;

        /// <summary>
        /// An empty set of samples, with no arrays.
        /// </summary>
        public ParameterValues()
        {
            Data = new double[0];
            Timestamp = new long[0];
            DataStatus = new DataStatusType[0];
        }

        public ParameterValues(Action<ParameterValues> release)
            : this()
        {
            this.release = release;
        }

        /// <summary>
        /// The minimum of each sample; set in <see cref="DataResultMode.MinMax"/> mode.
        /// </summary>
        public double[] DataMin { get; set; }

        /// <summary>
        /// The maximum of each sample; set in <see cref="DataResultMode.MinMax"/> mode.
        /// </summary>
        public double[] DataMax { get; set; }

        /// <summary>
        /// The first value within each sample's interval, when that sample mode is asked for.
        /// </summary>
        public double[] DataFirst { get; set; }

        public DataResultMode DataResultMode { get; private set; }

        /// <summary>
        /// The number of samples the arrays have room for.
        /// </summary>
        public int MaxLength { get; private set; }

        /// <summary>
        /// Takes the given arrays (not copies) as the storage of one value a sample.
        /// </summary>
        public void AssignData(int maxLength, double[] data, long[] timestamp, DataStatusType[] dataStatus)
        {
            DataResultMode = DataResultMode.Discrete;
            MaxLength = maxLength;
            Data = data;
            DataMin = null;
            DataMax = null;
            DataFirst = null;
            Timestamp = timestamp;
            DataStatus = dataStatus;
        }

        /// <summary>
        /// Takes the given arrays (not copies) as the storage of a minimum and a maximum a sample.
        /// </summary>
        public void AssignDataMinMax(int maxLength, double[] dataMin, double[] dataMax, long[] timestamp, DataStatusType[] dataStatus)
        {
            DataResultMode = DataResultMode.MinMax;
            MaxLength = maxLength;
            Data = null;
            DataFirst = null;
            DataMin = dataMin;
            DataMax = dataMax;
            Timestamp = timestamp;
            DataStatus = dataStatus;
        }

        /// <summary>
        /// Grows or shrinks every array in use to newLength, keeping the samples that fit. Arrays
        /// that are not set stay unset.
        /// </summary>
        public void Resize(int newLength)
        {
            Data = ResizeArray(Data, newLength);
            DataMin = ResizeArray(DataMin, newLength);
            DataMax = ResizeArray(DataMax, newLength);
            DataFirst = ResizeArray(DataFirst, newLength);
            Timestamp = ResizeArray(Timestamp, newLength);
            DataStatus = ResizeArray(DataStatus, newLength);
            MaxLength = newLength;
            SampleCount = Math.Min(SampleCount, newLength);
        }

        /// <summary>
        /// Drops the arrays and the samples, leaving an empty value.
        /// </summary>
        public void Reset()
        {
            Data = null;
            DataMin = null;
            DataMax = null;
            DataFirst = null;
            Timestamp = null;
            DataStatus = null;
            SampleCount = 0;
            MaxLength = 0;
            DataResultMode = DataResultMode.Discrete;
        }

        /// <summary>
        /// Hands pooled arrays back to their pool; values without a release callback keep theirs.
        /// </summary>
        public void Dispose()
        {
            release?.Invoke(this);
        }

        private static T[] ResizeArray<T>(T[] array, int newLength)
        {
            if (array != null)
            {
                Array.Resize(ref array, newLength);
            }

            return array;
        }
    }
}
