using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace ZenteRix.Host
{
    /// <summary>
    /// Lets a visual tree owned by another thread render into a HostVisual on the UI thread. It is
    /// used for the busy indicator.
    /// </summary>
    internal sealed class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget visualTarget;

        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            this.visualTarget = new VisualTarget(hostVisual);
        }

        /// <summary>
        /// Always reports false, so the source never counts as disposed even after its thread shuts
        /// down.
        /// </summary>
        public override bool IsDisposed
        {
            get { return false; }
        }

        public override Visual RootVisual
        {
            get { return this.visualTarget.RootVisual; }
            set
            {
                // The old root is captured first because RootChanged needs both the old and the
                // new root.
                var oldRoot = this.visualTarget.RootVisual;

                // Set the root visual of the VisualTarget.  This visual will
                // now be used to visually compose the scene.
                this.visualTarget.RootVisual = value;

                // Tell the PresentationSource that the root visual has
                // changed.  This kicks off a bunch of stuff like the
                // Loaded event.
                RootChanged(oldRoot, value);

                // Kickoff layout...
                if (value is UIElement rootElement)
                {
                    // Nothing else lays out this detached tree. It measures with unlimited space
                    // and arranges at the desired size, so the element gets its own explicit size
                    // (e.g. 120x120).
                    rootElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                }
            }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return this.visualTarget;
        }
    }
}
