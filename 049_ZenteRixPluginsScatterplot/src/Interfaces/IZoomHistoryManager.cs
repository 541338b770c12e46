using System;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// An interface for the object that stores zoom information in the scatterplot.
    /// </summary>
    public interface IZoomHistoryManager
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
        /// Gets whether or not a zoom redo can occur.
        /// </summary>
        bool CanRedoZoom { get; }

        /// <summary>
        /// Gets whether or not a zoom undo can occur.
        /// </summary>
        bool CanUndoZoom { get; }

        /// <summary>
        /// Gets the top of the redo stack.
        /// </summary>
        int RedoStackDepth { get; }

        /// <summary>
        /// Gets the top of the undo stack.
        /// </summary>
        int UndoStackDepth { get; }

        /// <summary>
        /// Push the new zoom values.
        /// </summary>
        /// <param name="from">The from value</param>
        /// <param name="to">The to value</param>
        void PushZoom(IZoomItem from, IZoomItem to);

        /// <summary>
        /// Redo the zoom and get the item (or return null)
        /// </summary>
        IZoomItem RedoZoom();

        /// <summary>
        /// Clear the undo stack and empty the redo stack
        /// </summary>
        IZoomItem UndoAllZooms();

        /// <summary>
        /// Undo the zoom and get the item (or return null)
        /// </summary>
        IZoomItem UndoZoom();
    }
}
