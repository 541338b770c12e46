// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockSite (Actipro WPF controls): the control that holds docking windows, docked, tabbed and floating, and tells subclasses what happens to them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using ActiproSoftware.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Shows its own <see cref="DockHost"/> and opens floating hosts in windows of their own.
    /// Windows are generated for the items of <see cref="DocumentItemsSource"/> and
    /// <see cref="ToolItemsSource"/> (the item is the window's DataContext and Content; the item
    /// container style is applied to the window), and destroyed when their item goes.
    /// Windows move only between this dock site and dock sites linked to it.
    /// </summary>
    public class DockSite : ContentControl
    {
        public static readonly DependencyProperty DocumentItemsSourceProperty = DependencyProperty.Register(nameof(DocumentItemsSource), typeof(IEnumerable), typeof(DockSite), new PropertyMetadata(null, HandleItemsSourceChanged));
        public static readonly DependencyProperty ToolItemsSourceProperty = DependencyProperty.Register(nameof(ToolItemsSource), typeof(IEnumerable), typeof(DockSite), new PropertyMetadata(null, HandleItemsSourceChanged));
        public static readonly DependencyProperty DocumentItemContainerStyleProperty = DependencyProperty.Register(nameof(DocumentItemContainerStyle), typeof(Style), typeof(DockSite), new PropertyMetadata(null));
        public static readonly DependencyProperty ToolItemContainerStyleProperty = DependencyProperty.Register(nameof(ToolItemContainerStyle), typeof(Style), typeof(DockSite), new PropertyMetadata(null));

        private readonly List<ToolWindow> toolWindows = new List<ToolWindow>();
        private readonly List<DocumentWindow> documentWindows = new List<DocumentWindow>();
        private readonly List<DockSite> linkedDockSites = new List<DockSite>();
        private readonly List<DockHost> floatingDockHosts = new List<DockHost>();
        private readonly Dictionary<object, DockingWindow> generatedDocumentWindows = new Dictionary<object, DockingWindow>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<object, DockingWindow> generatedToolWindows = new Dictionary<object, DockingWindow>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Guid, DockHost> floatingGroups = new Dictionary<Guid, DockHost>();
        private ContextContentAlignment toolWindowsTitleBarContextContentAlignment;
        private DockingWindow primaryDocument;

        public DockSite()
        {
            PrimaryDockHost = new DockHost(this, false);
            Content = PrimaryDockHost;
            CloseAllDocumentsCommand = new DelegateCommand<object>(parameter => CloseWindows(Documents.Cast<DockingWindow>().ToList()));
        }

        public event EventHandler<DockingMenuEventArgs> MenuOpening;

        public event EventHandler<DockingWindowEventArgs> WindowRegistered;

        public event EventHandler<DockingWindowEventArgs> WindowUnregistered;

        public event EventHandler<DockingWindowsEventArgs> WindowsOpened;

        public event EventHandler<DockingWindowsEventArgs> WindowsClosing;

        public event EventHandler<DockingWindowsEventArgs> WindowsClosed;

        public event EventHandler<DockingWindowsEventArgs> WindowsDragged;

        public event EventHandler<DockingWindowEventArgs> PrimaryDocumentChanged;

        public event EventHandler<FloatingWindowOpeningEventArgs> FloatingWindowOpening;

        public IEnumerable DocumentItemsSource
        {
            get { return (IEnumerable)GetValue(DocumentItemsSourceProperty); }
            set { SetValue(DocumentItemsSourceProperty, value); }
        }

        public IEnumerable ToolItemsSource
        {
            get { return (IEnumerable)GetValue(ToolItemsSourceProperty); }
            set { SetValue(ToolItemsSourceProperty, value); }
        }

        public Style DocumentItemContainerStyle
        {
            get { return (Style)GetValue(DocumentItemContainerStyleProperty); }
            set { SetValue(DocumentItemContainerStyleProperty, value); }
        }

        public Style ToolItemContainerStyle
        {
            get { return (Style)GetValue(ToolItemContainerStyleProperty); }
            set { SetValue(ToolItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// The host this dock site shows itself.
        /// </summary>
        public DockHost PrimaryDockHost { get; }

        /// <summary>
        /// The document area in the middle of the dock site; the tool windows dock around it.
        /// </summary>
        public UIElement Child => PrimaryDockHost.DocumentContainer;

        public IList<DockHost> FloatingDockHosts => floatingDockHosts.AsReadOnly();

        public IList<ToolWindow> ToolWindows => toolWindows.AsReadOnly();

        public IList<DocumentWindow> DocumentWindows => documentWindows.AsReadOnly();

        /// <summary>
        /// The open documents in tab order: the dock site's own host first, then the floating hosts.
        /// </summary>
        public IList<DocumentWindow> Documents => new[] { PrimaryDockHost }.Concat(floatingDockHosts)
            .SelectMany(host => host.DocumentContainer.Windows)
            .OfType<DocumentWindow>()
            .Where(window => window.DockSite == this)
            .ToList();

        public ICommand CloseAllDocumentsCommand { get; }

        /// <summary>
        /// Title of the floating windows opened from now on that hold documents.
        /// </summary>
        public string FloatingWindowTitle { get; set; }

        /// <summary>
        /// Icon of the floating windows opened from now on that hold documents.
        /// </summary>
        public ImageSource FloatingWindowIcon { get; set; }

        /// <summary>
        /// True: floating hosts open in popups over this dock site; false: in windows of their own.
        /// </summary>
        public bool UseHostedPopups { get; set; }

        /// <summary>
        /// Where the title bars of the tool window containers place their content.
        /// </summary>
        public ContextContentAlignment ToolWindowsTitleBarContextContentAlignment
        {
            get { return toolWindowsTitleBarContextContentAlignment; }
            set
            {
                toolWindowsTitleBarContextContentAlignment = value;
                foreach (var host in new[] { PrimaryDockHost }.Concat(floatingDockHosts))
                {
                    host.ApplyTitleBarContentAlignment(TitleBarContentAlignment);
                }
            }
        }

        internal HorizontalAlignment TitleBarContentAlignment => toolWindowsTitleBarContextContentAlignment == ContextContentAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left;

        /// <summary>
        /// Places from a loaded layout for windows that were not registered yet, by serialization id;
        /// each is used when its window first opens.
        /// </summary>
        internal Dictionary<string, LayoutPlacement> PendingPlacements { get; } = new Dictionary<string, LayoutPlacement>();

        public void LinkDockSite(DockSite dockSite)
        {
            if (dockSite == null)
            {
                throw new ArgumentNullException(nameof(dockSite));
            }

            if (dockSite != this && !linkedDockSites.Contains(dockSite))
            {
                linkedDockSites.Add(dockSite);
            }
        }

        public void UnlinkDockSite(DockSite dockSite)
        {
            if (!linkedDockSites.Remove(dockSite))
            {
                throw new ArgumentException("The dock site is not linked to this dock site.", nameof(dockSite));
            }
        }

        public void ActivateNextDocument()
        {
            ActivateDocument(1);
        }

        public void ActivatePreviousDocument()
        {
            ActivateDocument(-1);
        }

        protected virtual void OnWindowRegistered(DockingWindowEventArgs e)
        {
            WindowRegistered?.Invoke(this, e);
        }

        protected virtual void OnWindowUnregistered(DockingWindowEventArgs e)
        {
            WindowUnregistered?.Invoke(this, e);
        }

        protected virtual void OnWindowsOpened(DockingWindowsEventArgs e)
        {
            WindowsOpened?.Invoke(this, e);
        }

        protected virtual void OnWindowsClosing(DockingWindowsEventArgs e)
        {
            WindowsClosing?.Invoke(this, e);
        }

        protected virtual void OnWindowsClosed(DockingWindowsEventArgs e)
        {
            WindowsClosed?.Invoke(this, e);
        }

        protected virtual void OnWindowsDragged(DockingWindowsEventArgs e)
        {
            WindowsDragged?.Invoke(this, e);
        }

        protected virtual void OnPrimaryDocumentChanged(DockingWindowEventArgs e)
        {
            PrimaryDocumentChanged?.Invoke(this, e);
        }

        protected virtual void OnFloatingWindowOpening(FloatingWindowOpeningEventArgs e)
        {
            FloatingWindowOpening?.Invoke(this, e);
        }

        internal bool CanExchangeWindowsWith(DockSite dockSite)
        {
            return dockSite == this || linkedDockSites.Contains(dockSite) || dockSite.linkedDockSites.Contains(this);
        }

        internal void RaiseMenuOpening(DockingWindow window, DockingMenuEventArgs e)
        {
            MenuOpening?.Invoke(this, e);
        }

        internal void RaiseWindowsDragged(DockingWindow window)
        {
            OnWindowsDragged(new DockingWindowsEventArgs(new[] { window }));
        }

        internal void SetPrimaryDocument(DockingWindow document)
        {
            if (ReferenceEquals(primaryDocument, document))
            {
                return;
            }

            primaryDocument = document;
            OnPrimaryDocumentChanged(new DockingWindowEventArgs(document));
        }

        /// <summary>
        /// Opens a closed window where a loaded layout put it, else a tool window on the side it was
        /// last docked to (its default side at first) and a document in the middle.
        /// </summary>
        internal void OpenWindow(DockingWindow window)
        {
            if (window.ParentContainer != null)
            {
                SetOpenState(window, true);
                return;
            }

            if (window.SerializationId != null && PendingPlacements.TryGetValue(window.SerializationId, out var placement))
            {
                PendingPlacements.Remove(window.SerializationId);
                ApplyPlacement(window, placement);
                return;
            }

            DockingWindowContainer container = window is ToolWindow toolWindow
                ? PrimaryDockHost.GetToolWindowContainer(toolWindow.DockedSide ?? toolWindow.DefaultDockSide)
                : PrimaryDockHost.DocumentContainer;
            PlaceWindow(window, container);
            SetOpenState(window, true);
            OnWindowsOpened(new DockingWindowsEventArgs(new[] { window }));
            if (window is DocumentWindow && primaryDocument == null)
            {
                SetPrimaryDocument(window);
            }
        }

        /// <summary>
        /// Closes the open windows among these unless a closing handler cancels; closed windows stay
        /// registered and can be opened again.
        /// </summary>
        internal bool CloseWindows(IList<DockingWindow> windows)
        {
            var openWindows = windows.Where(window => window.ParentContainer != null).ToList();
            if (openWindows.Count == 0)
            {
                foreach (var window in windows)
                {
                    SetOpenState(window, false);
                }
                return true;
            }

            var e = new DockingWindowsEventArgs(openWindows);
            OnWindowsClosing(e);
            if (e.Cancel)
            {
                foreach (var window in openWindows)
                {
                    SetOpenState(window, true);
                }
                return false;
            }

            foreach (var window in openWindows)
            {
                RemoveFromContainer(window);
                SetOpenState(window, false);
            }

            if (openWindows.Contains(primaryDocument))
            {
                SetPrimaryDocument(Documents.FirstOrDefault());
            }

            OnWindowsClosed(e);
            return true;
        }

        internal void DestroyWindow(DockingWindow window)
        {
            if (window.ParentContainer != null)
            {
                RemoveFromContainer(window);
                SetOpenState(window, false);
                OnWindowsClosed(new DockingWindowsEventArgs(new[] { window }));
            }

            RemoveRegistration(window);
            OnWindowUnregistered(new DockingWindowEventArgs(window));
            foreach (var generated in new[] { generatedDocumentWindows, generatedToolWindows })
            {
                foreach (var item in generated.Where(pair => pair.Value == window).Select(pair => pair.Key).ToList())
                {
                    generated.Remove(item);
                }
            }

            if (ReferenceEquals(primaryDocument, window))
            {
                SetPrimaryDocument(Documents.FirstOrDefault());
            }
        }

        /// <summary>
        /// Moves the windows together into a new floating host, unless they already float alone in one.
        /// </summary>
        internal void FloatWindows(IList<DockingWindow> windows)
        {
            var floating = windows.Where(window => window.CanFloat).ToList();
            if (floating.Count == 0)
            {
                return;
            }

            var first = floating[0];
            if (first.IsFloating && first.DockHost.Windows.Count() == floating.Count && floating.All(window => window.DockHost == first.DockHost))
            {
                return;
            }

            var host = new DockHost(this, true);
            floatingDockHosts.Add(host);
            foreach (var window in floating)
            {
                DockingWindowContainer container = window is ToolWindow toolWindow
                    ? host.GetToolWindowContainer(toolWindow.DockedSide ?? toolWindow.DefaultDockSide)
                    : host.DocumentContainer;
                PlaceWindow(window, container);
                SetOpenState(window, true);
            }

            var size = first.ContainerDockedSize;
            var bounds = size.IsEmpty ? Rect.Empty : new Rect(double.NaN, double.NaN, size.Width, size.Height);
            ShowFloatingHost(host, first.ParentContainer, bounds);
        }

        internal void AttachWindow(DockingWindow window, DockingWindow target)
        {
            var container = target.ParentContainer ?? throw new InvalidOperationException("A window can only be attached to an open window.");
            if (!CanExchangeWindowsWith(container.DockHost.DockSite) || !container.CanHold(window))
            {
                throw new InvalidOperationException("The window cannot be attached to the target window.");
            }

            var wasOpen = window.ParentContainer != null;
            PlaceWindow(window, container);
            SetOpenState(window, true);
            if (!wasOpen)
            {
                OnWindowsOpened(new DockingWindowsEventArgs(new[] { window }));
            }
        }

        internal void DockWindow(ToolWindow window)
        {
            DockWindow(window, PrimaryDockHost, window.DockedSide ?? window.DefaultDockSide);
        }

        internal void DockWindow(ToolWindow window, DockHost host, Side side)
        {
            var wasOpen = window.ParentContainer != null;
            PlaceWindow(window, host.GetToolWindowContainer(side));
            SetOpenState(window, true);
            if (!wasOpen)
            {
                OnWindowsOpened(new DockingWindowsEventArgs(new[] { window }));
            }
        }

        /// <summary>
        /// Puts the window in the container as its selected tab. A window moved into a host of a
        /// linked dock site is registered with that dock site from then on, before it is selected,
        /// so it becomes the active window of that dock site.
        /// </summary>
        internal void PlaceWindow(DockingWindow window, DockingWindowContainer container)
        {
            var oldContainer = window.ParentContainer;
            if (oldContainer == container)
            {
                return;
            }

            oldContainer?.Items.Remove(window);

            var targetSite = container.DockHost.DockSite;
            if (window.DockSite != targetSite)
            {
                window.DockSite?.RemoveRegistration(window);
                targetSite.AddRegistration(window);
            }

            container.Items.Add(window);
            container.SelectedWindow = window;

            if (window is ToolWindow toolWindow && container is ToolWindowContainer toolWindowContainer && !container.DockHost.IsFloating)
            {
                toolWindow.DockedSide = toolWindowContainer.Side;
                toolWindow.SetCurrentValue(ToolWindow.DefaultDockSideProperty, toolWindowContainer.Side);
            }

            container.DockHost.ArrangeContainers();
            if (oldContainer != null && oldContainer.DockHost != container.DockHost)
            {
                oldContainer.DockHost.DockSite.ReleaseHost(oldContainer.DockHost);
            }
        }

        /// <summary>
        /// Puts a window where a loaded layout says it stood.
        /// </summary>
        internal void ApplyPlacement(DockingWindow window, LayoutPlacement placement)
        {
            window.UniqueId = placement.WindowUniqueId;
            if (!placement.DockedSize.IsEmpty)
            {
                window.ContainerDockedSize = placement.DockedSize;
            }

            if (!placement.IsOpen)
            {
                RemoveFromContainer(window);
                SetOpenState(window, false);
                return;
            }

            var host = PrimaryDockHost;
            var isNewHost = false;
            if (placement.FloatingGroupId.HasValue && !floatingGroups.TryGetValue(placement.FloatingGroupId.Value, out host))
            {
                host = new DockHost(this, true);
                floatingDockHosts.Add(host);
                floatingGroups.Add(placement.FloatingGroupId.Value, host);
                isNewHost = true;
            }

            DockingWindowContainer container = placement.IsDocumentContainer ? host.DocumentContainer : host.GetToolWindowContainer(placement.Side);
            if (!container.CanHold(window))
            {
                return;
            }

            container.UniqueId = placement.ContainerUniqueId;
            var wasOpen = window.ParentContainer != null;
            var selected = container.SelectedWindow;
            PlaceWindow(window, container);
            container.SelectedWindow = placement.IsSelected || selected == null ? window : selected;
            if (!host.IsFloating && !placement.IsDocumentContainer && !double.IsNaN(placement.Extent))
            {
                host.SetExtent(placement.Side, placement.Extent);
            }
            SetOpenState(window, true);

            if (isNewHost)
            {
                ShowFloatingHost(host, container, placement.FloatingBounds);
            }
            if (!wasOpen)
            {
                OnWindowsOpened(new DockingWindowsEventArgs(new[] { window }));
            }
        }

        internal Guid? GetFloatingGroupId(DockHost host)
        {
            if (!host.IsFloating)
            {
                return null;
            }

            foreach (var pair in floatingGroups)
            {
                if (pair.Value == host)
                {
                    return pair.Key;
                }
            }
            return host.UniqueId;
        }

        private static void HandleItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dockSite = (DockSite)sender;
            var isTools = e.Property == ToolItemsSourceProperty;
            NotifyCollectionChangedEventHandler handler = isTools ? dockSite.HandleToolItemsChanged : dockSite.HandleDocumentItemsChanged;
            if (e.OldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= handler;
            }
            if (e.NewValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += handler;
            }

            dockSite.SynchroniseGeneratedWindows(isTools);
        }

        private static void SetOpenState(DockingWindow window, bool isOpen)
        {
            window.IsSynchronisingOpenState = true;
            try
            {
                window.SetCurrentValue(DockingWindow.IsOpenProperty, isOpen);
            }
            finally
            {
                window.IsSynchronisingOpenState = false;
            }
        }

        private void HandleDocumentItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SynchroniseGeneratedWindows(false);
        }

        private void HandleToolItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SynchroniseGeneratedWindows(true);
        }

        /// <summary>
        /// Destroys the windows whose items left the source and generates windows for new items.
        /// </summary>
        private void SynchroniseGeneratedWindows(bool isTools)
        {
            var source = isTools ? ToolItemsSource : DocumentItemsSource;
            var generated = isTools ? generatedToolWindows : generatedDocumentWindows;
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            var current = new HashSet<object>(items, ReferenceEqualityComparer.Instance);

            foreach (var item in generated.Keys.Where(item => !current.Contains(item)).ToList())
            {
                var window = generated[item];
                generated.Remove(item);
                window.Destroy();
            }

            foreach (var item in items.Where(item => !generated.ContainsKey(item)))
            {
                generated.Add(item, GenerateWindow(item, isTools));
            }
        }

        /// <summary>
        /// A generated window opens at once unless its container style sets IsOpen to false.
        /// </summary>
        private DockingWindow GenerateWindow(object item, bool isTool)
        {
            DockingWindow window = isTool ? new ToolWindow() : new DocumentWindow();
            window.IsContainerForItem = true;
            window.DataContext = item;
            var style = isTool ? ToolItemContainerStyle : DocumentItemContainerStyle;
            if (style != null)
            {
                window.Style = style;
            }
            if (DependencyPropertyHelper.GetValueSource(window, ContentControl.ContentProperty).BaseValueSource == BaseValueSource.Default)
            {
                window.Content = item;
            }

            AddRegistration(window);
            OnWindowRegistered(new DockingWindowEventArgs(window));

            if (window.IsOpen || DependencyPropertyHelper.GetValueSource(window, DockingWindow.IsOpenProperty).BaseValueSource == BaseValueSource.Default)
            {
                OpenWindow(window);
            }
            return window;
        }

        private void AddRegistration(DockingWindow window)
        {
            window.DockSite = this;
            if (window is ToolWindow toolWindow)
            {
                toolWindows.Add(toolWindow);
            }
            else
            {
                documentWindows.Add((DocumentWindow)window);
            }
        }

        private void RemoveRegistration(DockingWindow window)
        {
            if (window is ToolWindow toolWindow)
            {
                toolWindows.Remove(toolWindow);
            }
            else
            {
                documentWindows.Remove((DocumentWindow)window);
            }
            window.DockSite = null;
        }

        private void RemoveFromContainer(DockingWindow window)
        {
            var container = window.ParentContainer;
            if (container == null)
            {
                return;
            }

            container.Items.Remove(window);
            container.DockHost.DockSite.ReleaseHost(container.DockHost);
        }

        private void ReleaseHost(DockHost host)
        {
            host.ArrangeContainers();
            if (host.IsFloating && host.IsEmpty)
            {
                CloseFloatingHost(host);
            }
        }

        private void CloseFloatingHost(DockHost host)
        {
            floatingDockHosts.Remove(host);
            foreach (var groupId in floatingGroups.Where(pair => pair.Value == host).Select(pair => pair.Key).ToList())
            {
                floatingGroups.Remove(groupId);
            }

            if (host.FloatingContainer is Popup popup)
            {
                popup.IsOpen = false;
            }
            else if (host.FloatingContainer is Window window && !host.IsClosing)
            {
                host.IsClosing = true;
                window.Close();
            }
        }

        /// <summary>
        /// Tells subclasses a floating host opens, then shows it. A window that holds tool windows
        /// takes the selected tool window's title; others take the dock site's floating title and icon.
        /// Closing the window closes its windows, unless a closing handler cancels.
        /// </summary>
        private void ShowFloatingHost(DockHost host, DockingWindowContainer child, Rect bounds)
        {
            OnFloatingWindowOpening(new FloatingWindowOpeningEventArgs(host, child));

            var width = bounds.IsEmpty || double.IsNaN(bounds.Width) ? 400d : bounds.Width;
            var height = bounds.IsEmpty || double.IsNaN(bounds.Height) ? 300d : bounds.Height;
            if (UseHostedPopups)
            {
                var popup = new Popup { Child = host, PlacementTarget = this, Placement = PlacementMode.Center, StaysOpen = true, Width = width, Height = height };
                host.FloatingContainer = popup;
                popup.IsOpen = true;
                return;
            }

            var toolWindowContainer = child as ToolWindowContainer;
            var window = new Window
            {
                Content = host,
                Title = toolWindowContainer != null ? toolWindowContainer.SelectedWindow?.Title : FloatingWindowTitle,
                Width = width,
                Height = height
            };
            if (toolWindowContainer == null && FloatingWindowIcon != null)
            {
                window.Icon = FloatingWindowIcon;
            }

            var owner = Window.GetWindow(this);
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }
            if (bounds.IsEmpty || double.IsNaN(bounds.X) || double.IsNaN(bounds.Y))
            {
                window.WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = bounds.X;
                window.Top = bounds.Y;
            }

            window.Closing += (sender, e) =>
            {
                if (host.IsClosing)
                {
                    return;
                }

                host.IsClosing = true;
                if (!CloseWindows(host.Windows.ToList()))
                {
                    host.IsClosing = false;
                    e.Cancel = true;
                }
            };
            window.Closed += (sender, e) => CloseFloatingHost(host);
            window.Activated += (sender, e) =>
            {
                if (host.DocumentContainer.SelectedWindow is DocumentWindow document)
                {
                    SetPrimaryDocument(document);
                }
            };

            host.FloatingContainer = window;
            window.Show();
        }

        private void ActivateDocument(int step)
        {
            var documents = Documents;
            if (documents.Count == 0)
            {
                return;
            }

            var index = documents.IndexOf(primaryDocument as DocumentWindow);
            var next = index < 0
                ? (step > 0 ? 0 : documents.Count - 1)
                : (index + step + documents.Count) % documents.Count;
            documents[next].Activate();
        }
    }
}
