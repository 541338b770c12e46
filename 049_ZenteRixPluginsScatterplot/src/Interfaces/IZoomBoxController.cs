using System;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// A superset of IZoomController that lets one do zoom box oriented stuff.
    /// </summary>
    public interface IZoomBoxController : IZoomController
    {
        /// <summary>
        /// Raised when the CanRedoZoomChanged
        /// </summary>
        event EventHandler<ZoomCapabilityChangedEventArgs> CanRedoZoomChanged;

        /// <summary>
        /// Raised when the CanUndoZoomChanged
        /// </summary>
        event EventHandler<ZoomCapabilityChangedEventArgs> CanUndoZoomChanged;

        /// <summary>
        /// Redo the most recent zoom box operation.
        /// </summary>
        void RedoZoomBox();

        /// <summary>
        /// Clears the ZoomHistory
        /// </summary>
        void UndoAllZooms();

        /// <summary>
        /// Undo the most recent zoom box operation.
        /// </summary>
        void UndoZoomBox();
    }
}
