// Stand-in for ActiproSoftware.Windows.Controls.Docking.InteropFocusTracking (Actipro WPF controls): lets a native child window activate the docking window that shows it.
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// WPF does not see focus inside a hosted native window. When enabled on an HwndHost, the
    /// native window getting focus or a mouse click activates the docking window whose content
    /// holds the host.
    /// </summary>
    public static class InteropFocusTracking
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(InteropFocusTracking), new PropertyMetadata(false, HandleIsEnabledChanged));

        private static readonly ConditionalWeakTable<HwndHost, HwndSourceHook> Hooks = new ConditionalWeakTable<HwndHost, HwndSourceHook>();

        private const int WmSetFocus = 0x0007;
        private const int WmMouseActivate = 0x0021;

        public static bool GetIsEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        private static void HandleIsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is HwndHost host))
            {
                return;
            }

            if (Hooks.TryGetValue(host, out var oldHook))
            {
                host.MessageHook -= oldHook;
                Hooks.Remove(host);
            }

            if ((bool)e.NewValue)
            {
                HwndSourceHook hook = (IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
                {
                    if (msg == WmSetFocus || msg == WmMouseActivate)
                    {
                        ActivateContainingWindow(host);
                    }
                    return IntPtr.Zero;
                };
                Hooks.Add(host, hook);
                host.MessageHook += hook;
            }
        }

        private static void ActivateContainingWindow(DependencyObject element)
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is DockingWindowContainer container)
                {
                    container.SelectedWindow?.Select();
                    return;
                }
            }
        }
    }
}
