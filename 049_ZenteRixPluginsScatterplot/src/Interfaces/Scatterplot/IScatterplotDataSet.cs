using System;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// An interface for a data set used for (efficiency) reasons by the scatterplot
    /// </summary>
    /// <remarks>Must be cloneable to support best fit line enabling.</remarks>
    public interface IScatterplotDataSet : ICloneable
    {
        /// <summary>
        /// If true, there is no z-axis data.
        /// </summary>
        bool HasNoZAxis { get; set; }

        /// <summary>
        /// Sets or gets whether the interpolation has completed
        /// </summary>
        /// <remarks>Informs the scatterplot that we can plot partial results at this point. Until this is set, the scatterplot
        /// will continue to display an empty plot. When we're done, call this with a "true" value.</remarks>
        bool IsCompleted { get; set; }

        /// <summary>
        /// Returns true if this does not have a valid XY set.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Gets and sets the number of data points actually present.
        /// </summary>
        /// <remarks>If this is zero, XCoords and YCoords will be zero length.</remarks>
        int NumDataPoints { get; set; }

        /// <summary>
        /// Timestamps associated with the X and Y coordinates
        /// </summary>
        /// <remarks>Null if there's a flat sample rate</remarks>
        long[] Timestamps { get; }

        /// <summary>
        /// Gets the array of X coordinates.
        /// </summary>
        float[] XCoords { get; }

        /// <summary>
        /// Gets the array of Y coordinates.
        /// </summary>
        float[] YCoords { get; }

        /// <summary>
        /// Gets the array of Z coordinates.
        /// </summary>
        float[] ZCoords { get; }
    }
}
