using System;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Api.Core;
namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// An interface for a graphics item that the user can interact with to place a best fit reference line.
    /// State: Controlled by the scatterplot
    /// </summary>
    internal interface IReferenceLinePlacer : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// The reference line color.
        /// </summary>
        AtlasColor Color
        {
            // Only the color of the reference line is exposed here; where the line sits comes from
            // the handles, read back through GetRelativePoints.
            get;
            // Setting the color affects only how the line is drawn, not the points returned by
            // GetRelativePoints, which are relative to the display and not to the sample set.
            set;
        }

        /// <summary>
        /// Indicate whether the handle is active or not.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Close the handle
        /// </summary>
        void Close();

        /// <summary>
        /// Get the relative points.
        /// </summary>
        /// <remarks>The points are relative to the scatterplot display, not to the sample set</remarks>
        double[] GetRelativePoints();

        /// <summary>
        /// Return true if the line placer has an active handle underneath the dataPosition
        /// </summary>
        /// <param name="dataPosition">The position to check</param>
        bool HasActiveHandle(PointF dataPosition);

        /// <summary>
        /// Open the handle active state.
        /// </summary>
        void Open();

        /// <summary>
        /// The mouse has moved: update the necessary handle.
        /// </summary>
        /// <param name="dataPosition">The position</param>
        void UpdateActiveHandle(PointF dataPosition);
    }
}
