/*
 * Makes a double click on a tool window's title bar float the selected tool window and maximise
 * its floating window, then docks it again when that window's state next changes. On attach, the
 * behaviour finds the enclosing ToolWindowContainer and listens to preview left-button presses on
 * its element. The selected tool window is kept in a field between the click and the StateChanged
 * handler, which unsubscribes itself so it runs once per float.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Host.Docking
{
    [ExcludeFromCodeCoverage]
    public sealed class ToolWindowTitleBarBehaviour : Behavior<FrameworkElement>
    {
        private ToolWindowContainer toolWindowContainer;
        private ToolWindow toolWindow;
        
        protected override void OnAttached()
        {
            base.OnAttached();
            
            var associatedObject = AssociatedObject as DependencyObject;
            toolWindowContainer = associatedObject.FindParent<ToolWindowContainer>();
            AssociatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            
            AssociatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectMouseLeftButtonDown;
        }

        private void HandleAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // A ClickCount above one catches double and later clicks; single clicks pass through
            // to the title bar untouched.
            if (mouseButtonEventArgs.ClickCount > 1)
            {
                // The toolWindow must be stored as state, as the event handler StateChanged is called on the Window.
                toolWindow = toolWindowContainer.SelectedToolWindow;
                toolWindow.CaptureMouse();
                toolWindow.Float();
                
                var window = Window.GetWindow(toolWindow);
                if (window != null)
                {
                    window.WindowState = WindowState.Maximized;
                    window.StateChanged += StateChanged;
                }
                
                // Marking the event handled stops later handlers on the route from also acting on
                // the double click.
                mouseButtonEventArgs.Handled = true;
            }
        }

        private void StateChanged(object sender, System.EventArgs e)
        {
            var window = (Window) sender;
            window.StateChanged -= StateChanged;
            
            toolWindow.Dock();
        }
    }
}
