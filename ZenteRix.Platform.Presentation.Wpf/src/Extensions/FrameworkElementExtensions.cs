using System;
using System.Windows;

namespace ZenteRix.Platform.Presentation.Wpf.Extensions
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Gives the element an end of life: the dispose action runs each time the element leaves the visual tree
        /// (unloaded), so what it subscribed while shown is released.
        /// </summary>
        public static void IsDisposable(this FrameworkElement element, Action dispose)
        {
            element.Unloaded += (sender, e) => dispose();
        }
    }
}
