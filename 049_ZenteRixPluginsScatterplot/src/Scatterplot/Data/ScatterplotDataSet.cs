/*
 * Holds the point buffers of one scatterplot series: parallel arrays of timestamps and X, Y and Z
 * coordinates sized to a capacity, with NumDataPoints marking how many entries are in use.
 * Capacity only grows. Each growth replaces all four arrays together under a lock that Clone also
 * takes, so a clone always sees four arrays from a single allocation.
 */
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Data
{
    public class ScatterplotDataSet : IScatterplotDataSet
    {
        private readonly object allocationLock = new();

        public ScatterplotDataSet(int maxNumDataPoints)
        {
            Alloc(maxNumDataPoints);
        }

        /// <summary>
        /// Used only by Clone, which sets every property through its object initializer.
        /// </summary>
        private ScatterplotDataSet()
        {
        }

        public bool HasNoZAxis { get; set; }

        public bool IsCompleted { get; set; }

        public bool IsEmpty => NumDataPoints == 0;

        public int MaxNumDataPoints { get; private set; }

        public int NumDataPoints { get; set; }

        public long[] Timestamps { get; private set; }

        public float[] XCoords { get; private set; }

        public float[] YCoords { get; private set; }

        public float[] ZCoords { get; private set; }

        /// <summary>
        /// The clone gets the same array instances, not copies, so writes through either object
        /// show up in both.
        /// </summary>
        public object Clone()
        {
            lock (allocationLock)
            {
                return new ScatterplotDataSet
                {
                    HasNoZAxis = HasNoZAxis,
                    IsCompleted = IsCompleted,
                    MaxNumDataPoints = MaxNumDataPoints,
                    NumDataPoints = NumDataPoints,
                    Timestamps = Timestamps!,
                    XCoords = XCoords!,
                    YCoords = YCoords!,
                    ZCoords = ZCoords!
                };
            }
        }

        public void Realloc(int maxNumDataPoints)
        {
            Alloc(maxNumDataPoints);
        }

        private void Alloc(int maxNumDataPoints)
        {
            // A request at or below the current capacity does nothing, so a fresh set asked for 0
            // points keeps null arrays. When growing, new zero-filled arrays replace the old ones
            // and existing points are not carried over.
            if (MaxNumDataPoints >= maxNumDataPoints)
                return;

            MaxNumDataPoints = maxNumDataPoints;

            lock (allocationLock)
            {
                Timestamps = new long[maxNumDataPoints];
                XCoords = new float[maxNumDataPoints];
                YCoords = new float[maxNumDataPoints];
                ZCoords = new float[maxNumDataPoints];
            }
        }
    }
}
