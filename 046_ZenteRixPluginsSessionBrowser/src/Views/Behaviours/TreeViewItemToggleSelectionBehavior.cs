using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    /// <summary>
    /// This attached behavior allows the MVVM pattern to handle a selection toggle.
    /// By default, all treeviewitems are selected individually, and pressing control
    /// at the same time as clicking on a selected item will UNselect only the item
    /// clicked. We need to modify this to enable the deselection of an entire branch.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class TreeViewItemToggleSelectionBehavior
    {
        /// <summary>
        /// Handlers attach only on null to non-null and detach only on non-null to null. Replacing
        /// one command with another leaves them attached.
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(TreeViewItemToggleSelectionBehavior), new FrameworkPropertyMetadata(CommandChanged));

        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }

        private static void CommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // Targets that aren't FrameworkElements are ignored.
            if (target is not FrameworkElement targetElement)
                return;

            if (e.NewValue != null && e.OldValue == null)
            {
                targetElement.PreviewMouseLeftButtonDown += OnMouseLeftClickDown;
                targetElement.MouseLeftButtonUp += OnMouseLeftClickUp;
            }
            else if (e.NewValue == null && e.OldValue != null)
            {
                targetElement.PreviewMouseLeftButtonDown -= OnMouseLeftClickDown;
                targetElement.MouseLeftButtonUp -= OnMouseLeftClickUp;
            }
        }

        /*
         * Three different configurations:
         *      1) Ctrl-Click on UNselected. Set prevState false in *Down, evaluates "==" in Up, so sets to TRUE.
         *      2) Ctrl-Click on selected. Set prevState true in *Down, evaluates "==" in Up, so sets to FALSE.
         *      3) Plain click on selected. DOES NOT TRIGGER this behaviour.
         * 
         * Evaluate in Up to allow drag and drop.
         */
        private static bool previousState = false;
        /// <summary>
        /// Records the selection at press, on the tunnelling event before selection can change, so
        /// release can tell whether the click changed it.
        /// </summary>
        private static void OnMouseLeftClickDown(object sender, RoutedEventArgs e)
        {
            FilterFavouriteItem item = (sender as FrameworkElement).DataContext as FilterFavouriteItem;
            previousState = item.IsSelected;
        }

        /// <summary>
        /// Flips only when the selection is unchanged since the press and Ctrl is held. Example:
        /// Ctrl-click on a selected item leaves true, so it becomes false.
        /// </summary>
        private static void OnMouseLeftClickUp(object sender, RoutedEventArgs e)
        {
            FilterFavouriteItem item = (sender as FrameworkElement).DataContext as FilterFavouriteItem;

            // Only update if we're actually toggling (case 1 and 2)
            if (previousState == item.IsSelected && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                item.IsSelected = !item.IsSelected;
            }
        }
    }
}
