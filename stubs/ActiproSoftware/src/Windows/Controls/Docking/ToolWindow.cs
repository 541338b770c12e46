// Stand-in for ActiproSoftware.Windows.Controls.Docking.ToolWindow (Actipro WPF controls): a docking window that docks to a side of its dock site.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class ToolWindow : DockingWindow
    {
        public static readonly DependencyProperty DefaultDockSideProperty = DependencyProperty.Register(nameof(DefaultDockSide), typeof(Side), typeof(ToolWindow), new FrameworkPropertyMetadata(Side.Right, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleDefaultDockSideChanged));

        /// <summary>
        /// The side the window docks to until it has been docked somewhere else.
        /// </summary>
        public Side DefaultDockSide
        {
            get { return (Side)GetValue(DefaultDockSideProperty); }
            set { SetValue(DefaultDockSideProperty, value); }
        }

        /// <summary>
        /// The side of the dock site's own host the window was last docked to.
        /// </summary>
        internal Side? DockedSide { get; set; }

        internal override DockingMenuKind MenuKind => DockingMenuKind.ToolWindowTabContextMenu;

        /// <summary>
        /// Docks the window back into its dock site's own host, on the side it was last docked to.
        /// </summary>
        public void Dock()
        {
            DockSite.DockWindow(this);
        }

        /// <summary>
        /// Docks the window on a side of the dock site's own host.
        /// </summary>
        public void Dock(DockSite dockSite, Side side)
        {
            dockSite.DockWindow(this, dockSite.PrimaryDockHost, side);
        }

        /// <summary>
        /// Docks the window on a side of the host that holds the target window.
        /// </summary>
        public void Dock(DockingWindow target, Side side)
        {
            target.DockSite.DockWindow(this, target.DockHost ?? target.DockSite.PrimaryDockHost, side);
        }

        /// <summary>
        /// Auto-hides the window on a side of the dock site. The stand-in has no auto-hide tabs: the window is docked
        /// on that side.
        /// </summary>
        public void AutoHide(Side side)
        {
            Dock(DockSite, side);
        }

        /// <summary>
        /// A window docked in its dock site's own host moves when its default side changes.
        /// </summary>
        private static void HandleDefaultDockSideChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var window = (ToolWindow)sender;
            if (window.DockSite == null || !window.IsOpen || window.IsFloating || window.DockedSide == (Side)e.NewValue)
            {
                return;
            }

            window.DockedSide = (Side)e.NewValue;
            window.DockSite.DockWindow(window);
        }
    }
}
