/*
 * Runs a bound command when a chosen key is pressed on a tree list view, with exact Ctrl and Shift
 * matching. It listens on PreviewKeyDown, so it sees keys before the tree does. When key and
 * modifiers match, it first asks the tree's data context to refresh its selected session
 * summaries, then executes the command if it can. Command, CommandParameter, Key and both modifier
 * flags are dependency properties, so they can be bound from markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal sealed class TreeListViewKeyBindingBehavior : Behavior<TreeListView>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(TreeListViewKeyBindingBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(TreeListViewKeyBindingBehavior), new PropertyMetadata(null));

        /// <summary>
        /// The default Key.None means no ordinary key press matches until Key is set.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(Key), typeof(TreeListViewKeyBindingBehavior), new PropertyMetadata(Key.None));

        public static readonly DependencyProperty RequireControlProperty =
            DependencyProperty.Register("RequireControl", typeof(bool), typeof(TreeListViewKeyBindingBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty RequireShiftProperty =
            DependencyProperty.Register("RequireShift", typeof(bool), typeof(TreeListViewKeyBindingBehavior), new PropertyMetadata(false));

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

        public Key Key
        {
            get { return (Key)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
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
            AssociatedObject.PreviewKeyDown += HandleAssociatedObjectPreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= HandleAssociatedObjectPreviewKeyDown;
        }

        private void HandleAssociatedObjectPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With no command bound, no refresh is done and the key is not marked handled.
            if (Command == null)
            {
                return;
            }

            if (e.Key == Key)
            {
                // Modifiers must match exactly: with RequireControl true either Ctrl must be down,
                // and with it false either Ctrl being down rejects the press; e.g. with
                // RequireControl false, Ctrl+Delete does not fire a Delete binding.
                if (RequireControl)
                {
                    if ((!e.KeyboardDevice.IsKeyDown(Key.LeftCtrl)) && (!e.KeyboardDevice.IsKeyDown(Key.RightCtrl)))
                    {
                        return;
                    }
                }
                else
                {
                    if ((e.KeyboardDevice.IsKeyDown(Key.LeftCtrl)) || (e.KeyboardDevice.IsKeyDown(Key.RightCtrl)))
                    {
                        return;
                    }
                }

                // Shift is matched the same way, so with RequireShift unset, Shift plus the key
                // falls through to other handlers.
                if (RequireShift)
                {
                    if ((!e.KeyboardDevice.IsKeyDown(Key.LeftShift)) && (!e.KeyboardDevice.IsKeyDown(Key.RightShift)))
                    {
                        return;
                    }
                }
                else
                {
                    if ((e.KeyboardDevice.IsKeyDown(Key.LeftShift)) || (e.KeyboardDevice.IsKeyDown(Key.RightShift)))
                    {
                        return;
                    }
                }

                ((IDataSourceSessionSummariesViewModel)((TreeListView)sender).DataContext).RefreshSelectedSessionSummaries();

                // Runs after the refresh above, so CanExecute sees the refreshed selection; the
                // tree's DataContext has to implement IDataSourceSessionSummariesViewModel for
                // that cast to succeed.
                if (Command.CanExecute(CommandParameter))
                {
                    Command.Execute(CommandParameter);
                }

                // Marked handled even when CanExecute is false, so a matching key never reaches
                // the tree's own key handling.
                e.Handled = true;
            }
        }
    }
}
