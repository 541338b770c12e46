using System.Windows;
using System.Windows.Media;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Platform.Presentation.Wpf.CommandSignalHandlers
{
    /// <summary>
    /// Finds the view that shows a display view model among the program's open windows.
    /// </summary>
    internal static class DisplayViewFinder
    {
        /// <summary>
        /// The display view whose data context is the view model; null when no open window shows it.
        /// </summary>
        public static FrameworkElement FindView(object displayViewModel)
        {
            if (Application.Current == null)
            {
                return null;
            }

            foreach (Window window in Application.Current.Windows)
            {
                var view = FindView(window, displayViewModel);
                if (view != null)
                {
                    return view;
                }
            }

            return null;
        }

        private static FrameworkElement FindView(DependencyObject element, object displayViewModel)
        {
            if (element is FrameworkElement frameworkElement && element is IDisplay && frameworkElement.DataContext == displayViewModel)
            {
                return frameworkElement;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var view = FindView(VisualTreeHelper.GetChild(element, i), displayViewModel);
                if (view != null)
                {
                    return view;
                }
            }

            return null;
        }
    }
}
