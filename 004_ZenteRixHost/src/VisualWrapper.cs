using System;
using System.Windows;
using System.Windows.Media;

namespace ZenteRix.Host
{
    // The wrapper Visual we will make our visual child. This class simply holds onto
    // a Visual object.
    [System.Windows.Markup.ContentProperty("Child")]
    public sealed class VisualWrapper : FrameworkElement
    {
        // We own a child Visual. This is a WPF-provided base class
        private Visual child;

        // The Child property provides a settable reference to our visual child.
        public Visual Child
        {
            // Returns the single visual child, or null.
            get
            {
                return this.child;
            }
            set
            {
                // If we already own a child, remove
                // it from our ownership before adding the new child.
                if (this.child != null)
                {
                    // The old child must be detached first. A visual can have only one parent, so
                    // it could not be reused elsewhere otherwise.
                    this.RemoveVisualChild(this.child);
                }

                this.child = value;

                // If the new child is non-null, add it to our ownership.
                if (this.child != null)
                {
                    // A null value just clears the child, leaving zero children.
                    this.AddVisualChild(this.child);
                }
            }
        }

        // Return the number of visual children we own.
        protected override int VisualChildrenCount
        {
            get
            {
                // This count must stay in step with GetVisualChild, or WPF tree walks will fail.
                return this.child != null ? 1 : 0;
            }
        }

        // Returns a child at the specified index from a parent's collection of child elements.
        // Our class only owns zero or one visual.
        protected override Visual GetVisualChild(int index)
        {
            if ((this.child != null) && (0 == index))
            {
                return this.child;
            }

            // Any index other than 0, or any index when there is no child, throws.
            throw new ArgumentOutOfRangeException("index");
        }
    }
}
