/*
 * Keeps zoom history as two stacks of from/to region pairs. PushZoom records a new zoom and drops
 * any redo entries. UndoZoom moves the newest pair to the redo stack and returns its From region;
 * RedoZoom moves it back and returns its To region. After each change the CanUndoZoom and
 * CanRedoZoom flags are recomputed, and each raises its event only when it flips.
 */
using ZenteRix.Plugins.Scatterplot.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    /// <summary>
    /// Handles the management of a history of zoom rectangles.
    /// </summary>
    public class ZoomHistoryManager : IZoomHistoryManager
    {
        public event EventHandler<ZoomCapabilityChangedEventArgs> CanRedoZoomChanged;
        public event EventHandler<ZoomCapabilityChangedEventArgs> CanUndoZoomChanged;

        public bool CanRedoZoom
        {
            get
            {
                return canRedoZoom;
            }
            private set
            {
                // Skipping equal values stops repeated events for the same state.
                if (canRedoZoom == value)
                {
                    return;
                }
                canRedoZoom = value;
                CanRedoZoomChanged?.Invoke(this, new ZoomCapabilityChangedEventArgs(value));
            }
        }

        public bool CanUndoZoom
        {
            get
            {
                return canUndoZoom;
            }
            private set
            {
                if (canUndoZoom == value)
                {
                    return;
                }
                canUndoZoom = value;
                CanUndoZoomChanged?.Invoke(this, new ZoomCapabilityChangedEventArgs(value));
            }
        }

        public Stack<ZoomPair> RedoStack { get; private set; }

        public int RedoStackDepth { get { return RedoStack.Count; } }

        public Stack<ZoomPair> UndoStack { get; private set; }

        public int UndoStackDepth { get { return UndoStack.Count; } }

        public ZoomHistoryManager()
        {
            UndoStack = new Stack<ZoomPair>();
            RedoStack = new Stack<ZoomPair>();
        }

        public void PushZoom(IZoomItem from, IZoomItem to)
        {
            UndoStack.Push(new ZoomPair(from, to));
            // A new zoom after an undo discards the redo branch. For example: push A to B, push B
            // to C, undo (returns B), then push B to D leaves the redo stack empty.
            if (RedoStack.Any())
            {
                RedoStack.Clear();
            }
            UpdateZoomCapabilities();
        }

        public IZoomItem RedoZoom()
        {
            if (!RedoStack.Any())
            {
                // Null tells the caller there is nothing to redo.
                return null;
            }

            ZoomPair redoItem = RedoStack.Pop();
            UndoStack.Push(redoItem);
            UpdateZoomCapabilities();
            return redoItem.To;
        }

        public IZoomItem UndoAllZooms()
        {
            if (!UndoStack.Any())
            {
                return null;
            }

            // Both stacks are emptied and null is returned, leaving the caller to choose the
            // unzoomed region.
            UndoStack.Clear();
            RedoStack.Clear();
            UpdateZoomCapabilities();
            return null;
        }

        public IZoomItem UndoZoom()
        {
            if (UndoStack.Count == 0)
            {
                // Returns null on an empty stack; ScatterplotZoomBoxController then falls back to
                // its default zoom.
                return null;
            }

            ZoomPair undoItem = UndoStack.Pop();
            RedoStack.Push(undoItem);
            UpdateZoomCapabilities();
            return undoItem.From;
        }

        /// <summary>
        /// Called after every stack change so the flags match the stack depths.
        /// </summary>
        private void UpdateZoomCapabilities()
        {
            CanRedoZoom = RedoStackDepth > 0;
            CanUndoZoom = UndoStackDepth > 0;
        }

        private bool canRedoZoom;
        private bool canUndoZoom;
    }
}
