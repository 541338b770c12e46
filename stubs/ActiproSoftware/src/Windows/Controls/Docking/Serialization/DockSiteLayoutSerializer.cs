// Stand-in for ActiproSoftware.Windows.Controls.Docking.Serialization.DockSiteLayoutSerializer (Actipro WPF controls): saves and restores where a dock site's windows stand, as XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    /// <summary>
    /// The layout is a DockSiteLayout element. Under Content, each container that holds windows is
    /// a UIElement (UniqueId, SelectedWindowUniqueId, side or floating bounds) whose UIElement
    /// children are its windows (UniqueId, SerializationId). Closed tool windows are listed under
    /// ClosedWindows. Windows are matched by serialization id when the layout is loaded.
    /// </summary>
    public class DockSiteLayoutSerializer
    {
        private const string RootName = "DockSiteLayout";
        private const string ContentName = "Content";
        private const string ElementName = "UIElement";
        private const string ClosedWindowsName = "ClosedWindows";
        private const string ToolWindowContainerType = "ToolWindowContainer";
        private const string DocumentContainerType = "TabbedMdiContainer";

        public DockSiteSerializationBehavior SerializationBehavior { get; set; }

        public DockingWindowDeserializationBehavior ToolWindowDeserializationBehavior { get; set; }

        public DockingWindowDeserializationBehavior DocumentWindowDeserializationBehavior { get; set; }

        public string SaveToString(DockSite dockSite)
        {
            var content = new XElement(ContentName);
            foreach (var host in new[] { dockSite.PrimaryDockHost }.Concat(dockSite.FloatingDockHosts))
            {
                foreach (var container in host.Containers)
                {
                    var windows = container.Windows.Where(window => window.DockSite == dockSite && IsSaved(window)).ToList();
                    if (windows.Count > 0)
                    {
                        content.Add(SaveContainer(dockSite, host, container, windows));
                    }
                }
            }

            var closedWindows = new XElement(ClosedWindowsName,
                dockSite.ToolWindows.Cast<DockingWindow>().Concat(dockSite.DocumentWindows)
                    .Where(window => window.ParentContainer == null && IsSaved(window))
                    .Select(SaveWindow));

            return new XElement(RootName, content, closedWindows).ToString(SaveOptions.DisableFormatting);
        }

        public void LoadFromString(string layout, DockSite dockSite)
        {
            var root = XElement.Parse(layout);
            foreach (var containerElement in root.Elements(ContentName).Elements(ElementName))
            {
                var selectedUniqueId = (string)containerElement.Attribute("SelectedWindowUniqueId");
                foreach (var windowElement in containerElement.Elements(ElementName))
                {
                    var placement = ReadPlacement(windowElement, true);
                    placement.ContainerUniqueId = ReadGuid(containerElement, "UniqueId");
                    placement.IsDocumentContainer = (string)containerElement.Attribute("Type") == DocumentContainerType;
                    placement.Side = Enum.TryParse((string)containerElement.Attribute("Side"), out Side side) ? side : Side.Right;
                    placement.Extent = ReadDouble(containerElement, "Extent");
                    placement.IsSelected = (string)windowElement.Attribute("UniqueId") == selectedUniqueId;
                    var floatingGroup = (string)containerElement.Attribute("FloatingGroupId");
                    if (floatingGroup != null)
                    {
                        placement.FloatingGroupId = Guid.Parse(floatingGroup);
                        placement.FloatingBounds = new Rect(ReadDouble(containerElement, "Left"), ReadDouble(containerElement, "Top"), ReadDouble(containerElement, "Width"), ReadDouble(containerElement, "Height"));
                    }
                    Restore(dockSite, (string)windowElement.Attribute("SerializationId"), (string)windowElement.Attribute("Type"), placement);
                }
            }

            foreach (var windowElement in root.Elements(ClosedWindowsName).Elements(ElementName))
            {
                Restore(dockSite, (string)windowElement.Attribute("SerializationId"), (string)windowElement.Attribute("Type"), ReadPlacement(windowElement, false));
            }
        }

        private static XElement SaveContainer(DockSite dockSite, DockHost host, DockingWindowContainer container, IEnumerable<DockingWindow> windows)
        {
            var element = new XElement(ElementName,
                new XAttribute("Type", container is ToolWindowContainer ? ToolWindowContainerType : DocumentContainerType),
                new XAttribute("UniqueId", container.UniqueId));
            if (container.SelectedWindow != null)
            {
                element.Add(new XAttribute("SelectedWindowUniqueId", container.SelectedWindow.UniqueId));
            }
            if (container is ToolWindowContainer toolWindowContainer)
            {
                element.Add(new XAttribute("Side", toolWindowContainer.Side));
                var extent = host.GetExtent(toolWindowContainer.Side);
                if (!double.IsNaN(extent))
                {
                    element.Add(new XAttribute("Extent", extent.ToString(CultureInfo.InvariantCulture)));
                }
            }

            var floatingGroupId = dockSite.GetFloatingGroupId(host);
            if (floatingGroupId.HasValue)
            {
                element.Add(new XAttribute("FloatingGroupId", floatingGroupId.Value));
                if (host.FloatingContainer is FrameworkElement floating)
                {
                    var window = floating as Window;
                    element.Add(new XAttribute("Left", (window?.Left ?? double.NaN).ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("Top", (window?.Top ?? double.NaN).ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("Width", floating.ActualWidth.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("Height", floating.ActualHeight.ToString(CultureInfo.InvariantCulture)));
                }
            }

            element.Add(windows.Select(SaveWindow));
            return element;
        }

        private static XElement SaveWindow(DockingWindow window)
        {
            var element = new XElement(ElementName,
                new XAttribute("Type", window is ToolWindow ? nameof(ToolWindow) : nameof(DocumentWindow)),
                new XAttribute("UniqueId", window.UniqueId),
                new XAttribute("SerializationId", window.SerializationId ?? string.Empty));
            if (!window.ContainerDockedSize.IsEmpty)
            {
                element.Add(new XAttribute("DockedWidth", window.ContainerDockedSize.Width.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("DockedHeight", window.ContainerDockedSize.Height.ToString(CultureInfo.InvariantCulture)));
            }
            return element;
        }

        private static LayoutPlacement ReadPlacement(XElement windowElement, bool isOpen)
        {
            var placement = new LayoutPlacement { WindowUniqueId = ReadGuid(windowElement, "UniqueId"), IsOpen = isOpen };
            var width = ReadDouble(windowElement, "DockedWidth");
            var height = ReadDouble(windowElement, "DockedHeight");
            if (!double.IsNaN(width) && !double.IsNaN(height))
            {
                placement.DockedSize = new Size(width, height);
            }
            return placement;
        }

        private static Guid ReadGuid(XElement element, string name)
        {
            return Guid.TryParse((string)element.Attribute(name), out var value) ? value : Guid.NewGuid();
        }

        private static double ReadDouble(XElement element, string name)
        {
            return double.TryParse((string)element.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : double.NaN;
        }

        private bool IsSaved(DockingWindow window)
        {
            return window is ToolWindow || SerializationBehavior == DockSiteSerializationBehavior.All;
        }

        /// <summary>
        /// Places the registered window with this serialization id, or keeps the place for it when
        /// the deserialization behaviour for its kind is lazy loading.
        /// </summary>
        private void Restore(DockSite dockSite, string serializationId, string type, LayoutPlacement placement)
        {
            if (string.IsNullOrEmpty(serializationId))
            {
                return;
            }

            var isTool = type == nameof(ToolWindow);
            if (!isTool && SerializationBehavior != DockSiteSerializationBehavior.All)
            {
                return;
            }

            IEnumerable<DockingWindow> registered = isTool ? dockSite.ToolWindows : dockSite.DocumentWindows;
            var window = registered.FirstOrDefault(candidate => candidate.SerializationId == serializationId);
            if (window != null)
            {
                dockSite.ApplyPlacement(window, placement);
                return;
            }

            var behavior = isTool ? ToolWindowDeserializationBehavior : DocumentWindowDeserializationBehavior;
            if (behavior == DockingWindowDeserializationBehavior.LazyLoad)
            {
                dockSite.PendingPlacements[serializationId] = placement;
            }
        }
    }
}
