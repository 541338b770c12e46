// Stand-in for ActiproSoftware.Windows.Controls.Docking.ToolWindowContainer (Actipro WPF controls): the tabbed container of tool windows docked to one side, with a title bar.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Holds the tool windows docked to one side of a host (or floating together). Its title bar
    /// (see Themes/Generic.xaml) shows the selected window's title.
    /// </summary>
    public class ToolWindowContainer : DockingWindowContainer
    {
        public static readonly DependencyProperty TitleBarContentAlignmentProperty = DependencyProperty.Register(nameof(TitleBarContentAlignment), typeof(HorizontalAlignment), typeof(ToolWindowContainer), new PropertyMetadata(HorizontalAlignment.Left));

        static ToolWindowContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolWindowContainer), new FrameworkPropertyMetadata(typeof(ToolWindowContainer)));
        }

        internal ToolWindowContainer(DockHost dockHost, Side side) : base(dockHost)
        {
            Side = side;
            TabStripPlacement = Dock.Bottom;
        }

        public ToolWindow SelectedToolWindow => SelectedItem as ToolWindow;

        public HorizontalAlignment TitleBarContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(TitleBarContentAlignmentProperty); }
            set { SetValue(TitleBarContentAlignmentProperty, value); }
        }

        internal Side Side { get; }

        internal override bool CanHold(DockingWindow window)
        {
            return window is ToolWindow;
        }
    }
}
