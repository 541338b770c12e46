/*
 * Event arguments for a change of the selected scatterplot, carrying the previous and the current
 * render details.
 */
using System;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public class SelectedScatterplotChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Parameters come in previous-then-current order, while the properties list Current first;
        /// either may be null, since nothing here checks.
        /// </summary>
        public SelectedScatterplotChangedEventArgs(IScatterplotRenderDetails previous, IScatterplotRenderDetails current)
        {
            Previous = previous;
            Current = current;
        }

        public IScatterplotRenderDetails Current { get; }
        public IScatterplotRenderDetails Previous { get; }
    }
}
