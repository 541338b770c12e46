using System;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// A graphics items for filtering the scatterplot shown points with respect to the PrimaryParameterController's time range.
    /// </summary>
    public interface IRangeZoomController : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// Fires when the timebase range changed.
        /// </summary>
        event EventHandler<TimebaseAndPointChangedEventArgs> TimebaseChanged;

        /// <summary>
        /// Zooms the timeline range around the given timeline value; the delta sets the direction
        /// and amount, and the adapter maps between axis and timeline values.
        /// </summary>
        void ZoomRangeAroundTimelineValue(double value, int delta, IGenericAxisAdapter genericAxisAdapter);
    }
}
