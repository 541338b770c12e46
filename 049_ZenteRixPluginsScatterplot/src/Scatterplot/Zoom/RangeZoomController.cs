/*
 * Zooms the session timeline's visible range around a chosen value and redraws when that range
 * changes. ZoomRangeAroundTimelineValue reads the current timeline view and computes a new start
 * and end. It then raises TimebaseChanged with them rather than changing the view itself.
 * Initialization subscribes to the provider's RangeChanged event and disposal unsubscribes; each
 * range change requests a graphics refresh.
 */
using System;
using System.Linq;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Timeline;
using ZenteRix.Api;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;
using ZenteRix.Api.Data;
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    public class RangeZoomController : ScatterplotGraphicsItemBase, IRangeZoomController
    {
        public RangeZoomController(
            ILogger logger,
            IScatterplotScene scene,
            ISessionTimelineViewProvider timelineViewProvider)
            : base(logger, scene)
        {
            _timelineViewProvider = timelineViewProvider;
        }

        public event EventHandler<TimebaseAndPointChangedEventArgs> TimebaseChanged;
        public void ZoomRangeAroundTimelineValue(double value, int delta, IGenericAxisAdapter genericAxisAdapter)
        {
            ITimelineView timelineView = _timelineViewProvider.CurrentTimelineView;
            bool isZoomingIn = delta > 0;
            double min = timelineView.RangeStart;
            double max = timelineView.RangeEnd;
            double rangeLength = timelineView.RangeLength;

            // Guards the divisions below against an empty or inverted range.
            if (rangeLength <= 0)
            {
                return;
            }

            // Worked example: range 0 to 1000, value 250 and delta 120 give valuePosition 25,
            // difference 200 and scaledDifference 50. Zooming in yields 50 to 850 and zooming out
            // yields -50 to 1150. In both cases 250 stays at 25% of the new range.
            double valuePosition = ((value - min) / rangeLength) * 100.0;
            double difference = ((rangeLength / 100.0) * Math.Abs(delta)) - rangeLength;
            double scaledDifference = difference * valuePosition / 100.0;

            double newMin = isZoomingIn ? min + scaledDifference : min - scaledDifference;
            double newMax = isZoomingIn ?
                max - (difference - scaledDifference) :
                max + (difference - scaledDifference);
            // Reordering keeps calculatedMin no greater than calculatedMax whatever the sign of
            // difference.
            double calculatedMin = Math.Min(newMin, newMax);
            double calculatedMax = Math.Max(newMin, newMax);

            // Rejects a result narrower than the adapter's minimum only when it is also narrower
            // than the current range, so widening is still allowed.
            if (genericAxisAdapter != null &&
                ((calculatedMax - calculatedMin) < (genericAxisAdapter.GetMinRangeAllowed())) &&
                ((calculatedMax - calculatedMin) < timelineView.RangeLength))
            {
                return;
            }

            // The bounds are truncated to long, and the timeline point is passed on unchanged.
            TimebaseChanged?.Invoke(this, new TimebaseAndPointChangedEventArgs(
                new DataRange((long)calculatedMin, (long)calculatedMax), timelineView.Point));
        }

        protected override void OnDisposeManagedResources()
        {
            _timelineViewProvider.RangeChanged -= HandleRangeChanged;
        }

        protected override void OnInitialize()
        {
            _timelineViewProvider.RangeChanged += HandleRangeChanged;
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!Enabled)
            {
                return RenderType.None;
            }

            return RenderType.RenderGraphics;
        }

        private void HandleRangeChanged(object sender, RangeChangedEventArgs e)
        {
            RefreshGraphics();
        }

        private readonly ISessionTimelineViewProvider _timelineViewProvider;
    }
}
