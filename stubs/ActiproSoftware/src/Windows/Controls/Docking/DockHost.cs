// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockHost (Actipro WPF controls): one area of docking windows, the dock site's own or a floating window's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Docking.Primitives;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Lays out tool window containers docked to its sides, each with a splitter, around a document
    /// container that fills the middle. Containers with no windows are left out; when there are no
    /// documents the last docked container fills the middle instead.
    /// </summary>
    public class DockHost : ContentControl
    {
        private const double DefaultExtent = 200d;
        private static readonly Side[] DockOrder = { Side.Top, Side.Bottom, Side.Left, Side.Right };

        private readonly DockPanel panel = new DockPanel { LastChildFill = true };
        private readonly Dictionary<Side, ToolWindowContainer> toolWindowContainers = new Dictionary<Side, ToolWindowContainer>();
        private readonly Dictionary<Side, SplitContainerSplitter> splitters = new Dictionary<Side, SplitContainerSplitter>();
        private readonly Dictionary<Side, double> extents = new Dictionary<Side, double>();

        internal DockHost(DockSite dockSite, bool isFloating)
        {
            DockSite = dockSite;
            IsFloating = isFloating;
            UniqueId = Guid.NewGuid();
            DocumentContainer = new TabbedMdiContainer(this);
            Content = panel;
            ArrangeContainers();
        }

        public Guid UniqueId { get; internal set; }

        public DockSite DockSite { get; }

        internal bool IsFloating { get; }

        internal TabbedMdiContainer DocumentContainer { get; }

        /// <summary>
        /// The floating window (or hosted popup) that shows this host; null for the dock site's own host.
        /// </summary>
        internal FrameworkElement FloatingContainer { get; set; }

        internal bool IsClosing { get; set; }

        internal IEnumerable<DockingWindowContainer> Containers => toolWindowContainers.Values.Cast<DockingWindowContainer>().Concat(new[] { DocumentContainer });

        internal IEnumerable<DockingWindow> Windows => Containers.SelectMany(container => container.Windows);

        internal bool IsEmpty => !Windows.Any();

        internal ToolWindowContainer GetToolWindowContainer(Side side)
        {
            if (!toolWindowContainers.TryGetValue(side, out var container))
            {
                container = new ToolWindowContainer(this, side) { TitleBarContentAlignment = DockSite.TitleBarContentAlignment };
                toolWindowContainers.Add(side, container);

                var splitter = new SplitContainerSplitter(side);
                splitter.DragDelta += HandleSplitterDragDelta;
                splitters.Add(side, splitter);
            }
            return container;
        }

        internal double GetExtent(Side side)
        {
            return extents.TryGetValue(side, out var extent) ? extent : double.NaN;
        }

        internal void SetExtent(Side side, double extent)
        {
            extents[side] = extent;
            ArrangeContainers();
        }

        internal void ApplyTitleBarContentAlignment(HorizontalAlignment alignment)
        {
            foreach (var container in toolWindowContainers.Values)
            {
                container.TitleBarContentAlignment = alignment;
            }
        }

        /// <summary>
        /// Rebuilds the layout from the containers that hold windows.
        /// </summary>
        internal void ArrangeContainers()
        {
            panel.Children.Clear();

            ToolWindowContainer lastDocked = null;
            foreach (var side in DockOrder)
            {
                if (!toolWindowContainers.TryGetValue(side, out var container) || container.Items.Count == 0)
                {
                    continue;
                }

                var dock = ToDock(side);
                DockPanel.SetDock(container, dock);
                DockPanel.SetDock(splitters[side], dock);
                if (!extents.ContainsKey(side))
                {
                    extents[side] = InitialExtent(container, side);
                }
                SetContainerExtent(container, side, extents[side]);

                panel.Children.Add(container);
                panel.Children.Add(splitters[side]);
                lastDocked = container;
            }

            if (DocumentContainer.Items.Count > 0 || lastDocked == null)
            {
                panel.Children.Add(DocumentContainer);
                return;
            }

            // No documents: the last docked container takes the middle, without its splitter.
            panel.Children.Remove(splitters[lastDocked.Side]);
            lastDocked.Width = double.NaN;
            lastDocked.Height = double.NaN;
        }

        private static Dock ToDock(Side side)
        {
            switch (side)
            {
                case Side.Left:
                    return Dock.Left;
                case Side.Top:
                    return Dock.Top;
                case Side.Right:
                    return Dock.Right;
                default:
                    return Dock.Bottom;
            }
        }

        private static bool IsHorizontal(Side side)
        {
            return side == Side.Left || side == Side.Right;
        }

        private static double InitialExtent(ToolWindowContainer container, Side side)
        {
            var window = container.SelectedWindow ?? container.Windows.First();
            var size = window.ContainerDockedSize;
            var extent = IsHorizontal(side) ? size.Width : size.Height;
            return extent > 0d && !double.IsInfinity(extent) ? extent : DefaultExtent;
        }

        private static void SetContainerExtent(ToolWindowContainer container, Side side, double extent)
        {
            if (IsHorizontal(side))
            {
                container.Width = extent;
                container.Height = double.NaN;
            }
            else
            {
                container.Height = extent;
                container.Width = double.NaN;
            }
        }

        /// <summary>
        /// Dragging a splitter towards the middle grows its container; the size stays within the
        /// selected window's minimum and maximum container size.
        /// </summary>
        private void HandleSplitterDragDelta(object sender, DragDeltaEventArgs e)
        {
            var splitter = (SplitContainerSplitter)sender;
            var side = splitter.Side;
            var container = toolWindowContainers[side];
            var change = side == Side.Left ? e.HorizontalChange
                : side == Side.Right ? -e.HorizontalChange
                : side == Side.Top ? e.VerticalChange
                : -e.VerticalChange;

            var window = container.SelectedWindow;
            var min = window == null ? 0d : IsHorizontal(side) ? window.ContainerMinSize.Width : window.ContainerMinSize.Height;
            var max = window == null ? double.PositiveInfinity : IsHorizontal(side) ? window.ContainerMaxSize.Width : window.ContainerMaxSize.Height;

            var extent = Math.Min(Math.Max(GetExtent(side) + change, min), max);
            extents[side] = extent;
            SetContainerExtent(container, side, extent);
        }
    }
}
