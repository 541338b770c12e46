/*
 * Turns a dragged zoom box into a new zoom region inside the current one, and keeps that region in
 * step with undo/redo history. StartZoomBox and UpdateZoomBoxPosition pass positions to the zoom
 * box. EndZoomBox maps the box corners into the current region, records the old and new regions
 * with the history manager, then makes the new one current. Every change of CurrentZoom raises
 * ZoomChanged, and the capability events are forwarded to the history manager.
 */
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using System;
using System.Linq;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    public class ScatterplotZoomBoxController : IScatterplotZoomBoxController
    {
        /// <summary>
        /// Unit range on both axes, used whenever no zoom is set or the history yields nothing.
        /// </summary>
        public static readonly IZoomItem DefaultZoom = new ZoomItem(0, 1, 0, 1);

        private readonly IDisplayBorder border;
        private readonly IZoomBox zoomBox;
        private readonly IZoomHistoryManager zoomHistoryManager;
        private IZoomItem currentZoom;

        public ScatterplotZoomBoxController(
            IDisplayBorder border,
            IZoomBox zoomBox,
            IZoomHistoryManager zoomHistoryManager)
        {
            this.border = border;
            this.zoomBox = zoomBox;
            this.zoomHistoryManager = zoomHistoryManager;
        }

        public event EventHandler<ZoomCapabilityChangedEventArgs> CanRedoZoomChanged
        {
            add { zoomHistoryManager.CanRedoZoomChanged += value; }
            remove { zoomHistoryManager.CanRedoZoomChanged -= value; }
        }

        public event EventHandler<ZoomCapabilityChangedEventArgs> CanUndoZoomChanged
        {
            add { zoomHistoryManager.CanUndoZoomChanged += value; }
            remove { zoomHistoryManager.CanUndoZoomChanged -= value; }
        }

        public event EventHandler<EventArgs> ZoomChanged;

        public IZoomItem CurrentZoom
        {
            get
            {
                return currentZoom ?? DefaultZoom;
            }
            set
            {
                // ZoomItem compares all four bounds, so setting an equal region raises no
                // ZoomChanged.
                if (CurrentZoom.Equals(value))
                {
                    return;
                }

                currentZoom = value;
                OnZoomChanged();
            }
        }

        public void EndZoomBox(bool cancel)
        {
            // The box is ended before the cancel check, so it stops drawing in both cases.
            zoomBox.EndZoomBox();

            if (cancel)
            {
                return;
            }

            double regionWidth = CurrentZoom.XAxisMaximum - CurrentZoom.XAxisMinimum;
            double regionHeight = CurrentZoom.YAxisMaximum - CurrentZoom.YAxisMinimum;

            // Each corner becomes an offset into the current region. For example, border Left 0,
            // Width 100, region 0 to 1 and a box X from 20 to 70 give offsets 0.2 and 0.7.
            double screenMinX = (zoomBox.Start.X - border.Left) / border.Width * regionWidth;
            double screenMinY = (zoomBox.Start.Y - border.Bottom) / border.Height * regionHeight;
            double screenMaxX = (zoomBox.End.X - border.Left) / border.Width * regionWidth;
            double screenMaxY = (zoomBox.End.Y - border.Bottom) / border.Height * regionHeight;

            // A box with no width or no height, such as a click without a drag, leaves the zoom
            // unchanged.
            if (screenMinX.Equals(screenMaxX) || screenMinY.Equals(screenMaxY))
            {
                return;
            }

            double zoomAxisXMin = Math.Min(screenMinX, screenMaxX);
            double zoomAxisYMax = Math.Max(screenMinY, screenMaxY);
            double zoomAxisXMax = Math.Max(screenMinX, screenMaxX);
            double zoomAxisYMin = Math.Min(screenMinY, screenMaxY);
            zoomAxisXMin = CurrentZoom.XAxisMinimum + zoomAxisXMin;
            // Maximum minus the remaining span equals minimum plus offset, so the example above
            // yields X from 0.2 to 0.7.
            zoomAxisYMax = CurrentZoom.YAxisMaximum - (regionHeight - zoomAxisYMax);
            zoomAxisXMax = CurrentZoom.XAxisMaximum - (regionWidth - zoomAxisXMax);
            zoomAxisYMin = CurrentZoom.YAxisMinimum + zoomAxisYMin;

            ZoomItem newZoom = new ZoomItem(zoomAxisXMin, zoomAxisXMax, zoomAxisYMin, zoomAxisYMax);
            // Recorded before CurrentZoom changes, so undo returns the region that was shown.
            zoomHistoryManager.PushZoom(CurrentZoom, newZoom);
            CurrentZoom = newZoom;
        }

        public void StartZoomBox(PointF position)
        {
            zoomBox.StartZoomBox(position);
        }

        public void UpdateZoomBoxPosition(PointF position)
        {
            zoomBox.UpdateZoomBoxPosition(position);
        }

        #region IZoomController
        public void RedoZoomBox()
        {
            // With no redo entry, the current region is kept.
            CurrentZoom = zoomHistoryManager.RedoZoom() ?? CurrentZoom;
        }

        public void UndoAllZooms()
        {
            // ZoomHistoryManager.UndoAllZooms returns null, so with that manager this resets to
            // DefaultZoom.
            CurrentZoom = zoomHistoryManager.UndoAllZooms() ?? DefaultZoom;
        }

        public void UndoZoomBox()
        {
            CurrentZoom = zoomHistoryManager.UndoZoom() ?? DefaultZoom;
        }
        #endregion // IZoomController

        private void OnZoomChanged()
        {
            ZoomChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
