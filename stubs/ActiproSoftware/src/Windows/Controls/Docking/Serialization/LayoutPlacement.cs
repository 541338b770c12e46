// Stand-in for the saved window places of ActiproSoftware.Windows.Controls.Docking.Serialization (Actipro WPF controls): where one window stood in a saved layout.
using System;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    internal sealed class LayoutPlacement
    {
        public Guid WindowUniqueId { get; set; }

        public bool IsOpen { get; set; }

        public Guid ContainerUniqueId { get; set; }

        public bool IsDocumentContainer { get; set; }

        public Side Side { get; set; }

        public double Extent { get; set; } = double.NaN;

        public bool IsSelected { get; set; }

        public Size DockedSize { get; set; } = Size.Empty;

        /// <summary>
        /// Windows with the same group floated together in one window.
        /// </summary>
        public Guid? FloatingGroupId { get; set; }

        public Rect FloatingBounds { get; set; } = Rect.Empty;
    }
}
