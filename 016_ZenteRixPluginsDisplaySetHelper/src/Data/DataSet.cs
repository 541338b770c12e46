/*
 * Holds a fixed-capacity buffer of timestamped X/Y points in three parallel arrays sized to
 * MaxNumDataPoints, of which only the first NumDataPoints entries count. Capacity only grows,
 * through the constructor or Realloc. Array replacement and Clone take the same lock, so a clone
 * sees one matching set of arrays.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Data
{
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    public class DataSet : IDataSet
    {
        #region Member Variables
        private readonly object allocationLock = new object();
        #endregion

        #region Constructor
        public DataSet(int maxNumDataPoints)
        {
            Alloc(maxNumDataPoints);
        }
        /// <summary>
        /// Leaves all arrays null; only Clone uses it, and it sets every property itself.
        /// </summary>
        private DataSet()
        {
        }
        #endregion
        #region Implementation of IDataSet
        public bool HasNoZAxis { get; set; }

        public bool IsCompleted { get; set; }

        public bool IsEmpty => NumDataPoints == 0;

        public int MaxNumDataPoints { get; private set; }

        public int NumDataPoints { get; set; }

        public long[] Timestamps { get; private set; }

        public double[] XValues { get; private set; }

        public double[] YValues { get; private set; }

        public object Clone()
        {
            lock (allocationLock)
            {
                // The copy refers to the same three arrays, so writes through either instance are
                // visible to both until one of them reallocates.
                return new DataSet
                {
                    HasNoZAxis = HasNoZAxis,
                    IsCompleted = IsCompleted,
                    MaxNumDataPoints = MaxNumDataPoints,
                    NumDataPoints = NumDataPoints,
                    Timestamps = Timestamps,
                    XValues = XValues,
                    YValues = YValues
                };
            }
        }

        public void Realloc(int maxNumDataPoints)
        {
            Alloc(maxNumDataPoints);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Example: with capacity 100, a request for 50 returns at once and keeps the old contents;
        /// a request for 200 replaces all three arrays with new zeroed ones of length 200.
        /// </summary>
        private void Alloc(int maxNumDataPoints)
        {
            if (MaxNumDataPoints >= maxNumDataPoints)
            {
                return;
            }

            MaxNumDataPoints = maxNumDataPoints;

            lock (allocationLock)
            {
                Timestamps = new long[maxNumDataPoints];
                XValues = new double[maxNumDataPoints];
                YValues = new double[maxNumDataPoints];
            }
        }
        #endregion
    }
}
