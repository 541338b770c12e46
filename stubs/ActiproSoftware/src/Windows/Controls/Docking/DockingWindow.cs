// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockingWindow (Actipro WPF controls): a window of a dock site, shown as a tab of a container, which can be floated, attached, closed and reopened.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// The tab header shows <see cref="Title"/>; the content shows in the container while the tab
    /// is selected. Right-clicking the tab opens the window's menu; dragging the tab onto another
    /// container moves the window there, and dropping it anywhere else floats it.
    /// </summary>
    public abstract class DockingWindow : TabItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(DockingWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(DockingWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty SerializationIdProperty = DependencyProperty.Register(nameof(SerializationId), typeof(string), typeof(DockingWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DockingWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleIsOpenChanged));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(DockingWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleIsActiveChanged));
        public static readonly DependencyProperty CanAttachProperty = DependencyProperty.Register(nameof(CanAttach), typeof(bool), typeof(DockingWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register(nameof(CanClose), typeof(bool), typeof(DockingWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty CanFloatProperty = DependencyProperty.Register(nameof(CanFloat), typeof(bool), typeof(DockingWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty ContainerDockedSizeProperty = DependencyProperty.Register(nameof(ContainerDockedSize), typeof(Size), typeof(DockingWindow), new PropertyMetadata(Size.Empty));
        public static readonly DependencyProperty ContainerMinSizeProperty = DependencyProperty.Register(nameof(ContainerMinSize), typeof(Size), typeof(DockingWindow), new PropertyMetadata(new Size(0d, 0d)));
        public static readonly DependencyProperty ContainerMaxSizeProperty = DependencyProperty.Register(nameof(ContainerMaxSize), typeof(Size), typeof(DockingWindow), new PropertyMetadata(new Size(double.PositiveInfinity, double.PositiveInfinity)));

        private Point? dragStart;

        protected DockingWindow()
        {
            UniqueId = Guid.NewGuid();
            SetBinding(HeaderProperty, new Binding(nameof(Title)) { Source = this });
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public string SerializationId
        {
            get { return (string)GetValue(SerializationIdProperty); }
            set { SetValue(SerializationIdProperty, value); }
        }

        /// <summary>
        /// True while the window is shown in a container. Setting it opens or closes the window.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// True for the window of its dock site that was activated last; activating another window of the site
        /// (or setting its IsActive) clears it.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public bool CanAttach
        {
            get { return (bool)GetValue(CanAttachProperty); }
            set { SetValue(CanAttachProperty, value); }
        }

        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        public bool CanFloat
        {
            get { return (bool)GetValue(CanFloatProperty); }
            set { SetValue(CanFloatProperty, value); }
        }

        public Size ContainerDockedSize
        {
            get { return (Size)GetValue(ContainerDockedSizeProperty); }
            set { SetValue(ContainerDockedSizeProperty, value); }
        }

        public Size ContainerMinSize
        {
            get { return (Size)GetValue(ContainerMinSizeProperty); }
            set { SetValue(ContainerMinSizeProperty, value); }
        }

        public Size ContainerMaxSize
        {
            get { return (Size)GetValue(ContainerMaxSizeProperty); }
            set { SetValue(ContainerMaxSizeProperty, value); }
        }

        public Guid UniqueId { get; internal set; }

        /// <summary>
        /// The dock site the window is registered with; null once destroyed.
        /// </summary>
        public DockSite DockSite { get; internal set; }

        /// <summary>
        /// Whether the dock site generated the window for an item of its document or tool items source.
        /// </summary>
        public bool IsContainerForItem { get; internal set; }

        public DockingWindowContainer ParentContainer => ItemsControl.ItemsControlFromItemContainer(this) as DockingWindowContainer;

        public DockHost DockHost => ParentContainer?.DockHost;

        public DateTime LastActiveDateTime { get; private set; }

        internal bool IsFloating => DockHost?.IsFloating ?? false;

        internal abstract DockingMenuKind MenuKind { get; }

        /// <summary>
        /// Set while the dock site itself changes <see cref="IsOpen"/>, so the change is not acted on twice.
        /// </summary>
        internal bool IsSynchronisingOpenState { get; set; }

        public void Activate()
        {
            Select();
            if (DockHost.FloatingContainer is Window floatingWindow)
            {
                floatingWindow.Activate();
            }
            Focus();
        }

        /// <summary>
        /// Activates the window, giving it the keyboard focus only when asked to.
        /// </summary>
        public void Activate(bool focus)
        {
            if (focus)
            {
                Activate();
            }
            else
            {
                Select();
            }
        }

        /// <summary>
        /// Opens the window where a loaded layout put it, else in its default place.
        /// </summary>
        public void Open()
        {
            DockSite.OpenWindow(this);
        }

        public void Attach(DockingWindow target)
        {
            DockSite.AttachWindow(this, target);
        }

        public void Close()
        {
            DockSite.CloseWindows(new DockingWindow[] { this });
        }

        /// <summary>
        /// Closes the window without asking and unregisters it from its dock site.
        /// </summary>
        public void Destroy()
        {
            DockSite?.DestroyWindow(this);
        }

        public void Float()
        {
            DockSite.FloatWindows(new DockingWindow[] { this });
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            MarkActive();
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            if (DockSite == null)
            {
                return;
            }

            var menu = new ContextMenu { PlacementTarget = this };
            if (CanFloat && !IsFloating)
            {
                AddMenuItem(menu, "Float", Float);
            }
            if (this is ToolWindow toolWindow && IsFloating)
            {
                AddMenuItem(menu, "Dock", toolWindow.Dock);
            }
            if (CanClose)
            {
                AddMenuItem(menu, "Close", Close);
            }
            if (this is DocumentWindow)
            {
                menu.Items.Add(new MenuItem { Header = "Close All Documents", Command = DockSite.CloseAllDocumentsCommand });
            }

            DockSite.RaiseMenuOpening(this, new DockingMenuEventArgs(this, MenuKind, menu));
            menu.IsOpen = true;
            e.Handled = true;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragStart = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart == null || e.LeftButton != MouseButtonState.Pressed || DockSite == null)
            {
                return;
            }

            var offset = e.GetPosition(this) - dragStart.Value;
            if (Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            dragStart = null;
            var dockSite = DockSite;
            var effect = DragDrop.DoDragDrop(this, new DataObject(typeof(DockingWindow), this), DragDropEffects.Move);
            if (effect == DragDropEffects.None)
            {
                if (!CanFloat)
                {
                    return;
                }
                Float();
            }
            (DockSite ?? dockSite).RaiseWindowsDragged(this);
        }

        private static void AddMenuItem(ContextMenu menu, string header, Action action)
        {
            var item = new MenuItem { Header = header };
            item.Click += (sender, args) => action();
            menu.Items.Add(item);
        }

        private static void HandleIsOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var window = (DockingWindow)sender;
            if (window.IsSynchronisingOpenState || window.DockSite == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                window.DockSite.OpenWindow(window);
            }
            else
            {
                window.DockSite.CloseWindows(new[] { window });
            }
        }

        private static void HandleIsActiveChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ((DockingWindow)sender).DeactivateOtherWindows();
            }
        }

        private void DeactivateOtherWindows()
        {
            foreach (var window in DockSite?.ToolWindows.Concat<DockingWindow>(DockSite.DocumentWindows).Where(w => w != this) ?? Enumerable.Empty<DockingWindow>())
            {
                window.SetCurrentValue(IsActiveProperty, false);
            }
        }

        /// <summary>
        /// Opens the window if needed and makes it the selected and last active one, leaving the
        /// keyboard focus where it is.
        /// </summary>
        internal void Select()
        {
            if (!IsOpen)
            {
                DockSite.OpenWindow(this);
            }

            ParentContainer.SelectedWindow = this;
            MarkActive();
        }

        private void MarkActive()
        {
            LastActiveDateTime = DateTime.Now;
            DeactivateOtherWindows();
            SetCurrentValue(IsActiveProperty, true);
            if (this is DocumentWindow && IsOpen)
            {
                DockSite?.SetPrimaryDocument(this);
            }
        }
    }
}
