// Stand-in for the tabbed window containers of ActiproSoftware.Windows.Controls.Docking (Actipro WPF controls): a tab control holding docking windows, which takes windows dropped on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// A tab control whose tabs are docking windows. Each belongs to one <see cref="DockHost"/>.
    /// </summary>
    public abstract class DockingWindowContainer : TabControl
    {
        protected DockingWindowContainer(DockHost dockHost)
        {
            DockHost = dockHost;
            UniqueId = Guid.NewGuid();
            AllowDrop = true;
        }

        public DockHost DockHost { get; }

        public Guid UniqueId { get; internal set; }

        /// <summary>
        /// The windows in tab order.
        /// </summary>
        public IEnumerable<DockingWindow> Windows => Items.OfType<DockingWindow>().ToList();

        public DockingWindow SelectedWindow
        {
            get { return SelectedItem as DockingWindow; }
            set { SelectedItem = value; }
        }

        /// <summary>
        /// Whether a window of this kind may be put in this container.
        /// </summary>
        internal abstract bool CanHold(DockingWindow window);

        /// <summary>
        /// A click on a tab, or in the selected window's content, activates that window.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            (ContainerFromElement((DependencyObject)e.OriginalSource) as DockingWindow ?? SelectedWindow)?.Select();
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = CanAccept(e.Data.GetData(typeof(DockingWindow)) as DockingWindow) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var window = e.Data.GetData(typeof(DockingWindow)) as DockingWindow;
            if (!CanAccept(window))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            window.DockSite.PlaceWindow(window, this);
            e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        /// <summary>
        /// A dragged window is taken when it is of the right kind, comes from this host's dock site
        /// or one linked to it, and may be attached to the windows already here.
        /// </summary>
        private bool CanAccept(DockingWindow window)
        {
            if (window?.DockSite == null || window.ParentContainer == this || !CanHold(window))
            {
                return false;
            }

            if (!window.DockSite.CanExchangeWindowsWith(DockHost.DockSite))
            {
                return false;
            }

            return Items.Count == 0 || window.CanAttach;
        }
    }
}
