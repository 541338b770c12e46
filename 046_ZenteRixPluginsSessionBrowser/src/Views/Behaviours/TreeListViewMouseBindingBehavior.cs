/*
 * Runs a bound command on a double-click over a tree list view row, with exact Ctrl and Shift
 * matching read from the keyboard state at click time. The handler listens on
 * PreviewMouseDoubleClick and walks up the visual tree from the clicked element to confirm it lies
 * inside a row. It then checks the modifiers, asks the tree's data context to refresh its selected
 * session summaries, and executes the command if it can. Double-clicks outside any row are left
 * alone.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal sealed class TreeListViewMouseBindingBehavior : Behavior<TreeListView>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(TreeListViewMouseBindingBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(TreeListViewMouseBindingBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty RequireControlProperty =
            DependencyProperty.Register("RequireControl", typeof(bool), typeof(TreeListViewMouseBindingBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty RequireShiftProperty =
            DependencyProperty.Register("RequireShift", typeof(bool), typeof(TreeListViewMouseBindingBehavior), new PropertyMetadata(false));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool RequireControl
        {
            get { return (bool)GetValue(RequireControlProperty); }
            set { SetValue(RequireControlProperty, value); }
        }

        public bool RequireShift
        {
            get { return (bool)GetValue(RequireShiftProperty); }
            set { SetValue(RequireShiftProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseDoubleClick += HandleAssociatedObjectMouseDoubleClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseDoubleClick -= HandleAssociatedObjectMouseDoubleClick;
        }

        /// <summary>
        /// Recursive walk from the element through its visual parents that returns the first one
        /// that is a T. It returns null once a parent is missing or is not a FrameworkElement; e.g.
        /// clicking text inside a row climbs until it reaches the TreeListViewItem.
        /// </summary>
        private object FindAncestorOfType<T>(FrameworkElement element)
        {
            if (element is T)
            {
                return element;
            }

            FrameworkElement parentFrameworkElement = VisualTreeHelper.GetParent(element) as FrameworkElement;

            if (parentFrameworkElement == null)
            {
                return null;
            }

            return FindAncestorOfType<T>(parentFrameworkElement);
        }

        private void HandleAssociatedObjectMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With no command bound, the double-click is left unhandled for the tree.
            if (Command == null)
            {
                return;
            }

            // Sources that are not FrameworkElements, such as text runs, end the check here and
            // are ignored.
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;

            if (originalSource == null)
            {
                return;
            }

            if (FindAncestorOfType<TreeListViewItem>(originalSource) == null)
            {
                return;
            }

            // The keyboard is read globally because mouse event args carry no keyboard device.
            // RequireControl false rejects a Ctrl double-click, so plain and Ctrl double-clicks
            // can drive different bindings.
            if (RequireControl)
            {
                if ((!Keyboard.IsKeyDown(Key.LeftCtrl)) && (!Keyboard.IsKeyDown(Key.RightCtrl)))
                {
                    return;
                }
            }
            else
            {
                if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
                {
                    return;
                }
            }

            // Shift follows the same exact-match rule; e.g. with RequireShift true and
            // RequireControl false, only Shift alone qualifies.
            if (RequireShift)
            {
                if ((!Keyboard.IsKeyDown(Key.LeftShift)) && (!Keyboard.IsKeyDown(Key.RightShift)))
                {
                    return;
                }
            }
            else
            {
                if ((Keyboard.IsKeyDown(Key.LeftShift)) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    return;
                }
            }

            ((IDataSourceSessionSummariesViewModel)((TreeListView)sender).DataContext).RefreshSelectedSessionSummaries();

            // The refresh above runs first, so CanExecute and Execute see the current selection;
            // the cast requires the tree's DataContext to implement
            // IDataSourceSessionSummariesViewModel.
            if (Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }

            // Marked handled even if CanExecute is false, so the tree does not also process this
            // double-click.
            e.Handled = true;
        }
    }
}
