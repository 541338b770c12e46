/*
 * Builds a context menu item with a label and a text box that starts with the view model's title,
 * for renaming it. When the text box loses focus, a trigger invokes the given command with a
 * RenameParameters holding the view model, menu and text box, so the command reads the new text
 * from the text box. The label and text box sit side by side in a DockPanel that serves as the
 * menu item's header.
 */
using ZenteRix.Api.Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Platform.Presentation.Wpf;
using Microsoft.Xaml.Behaviors;
using EventTrigger = Microsoft.Xaml.Behaviors.EventTrigger;

namespace ZenteRix.Host.Docking
{
    internal static class ContextMenuItemTextBoxFactory
    {
        /// <summary>
        /// Expression-bodied, so each read returns a new brush, whereas ErrorBrush returns the same
        /// shared red brush every time.
        /// </summary>
        public static Brush DefaultBrush => new SolidColorBrush(Color.FromRgb(80, 80, 82));

        public static Brush ErrorBrush { get; } = Brushes.Red;

        public static MenuItem Create(IScopedActiveViewModel viewModel, ICommand command, ContextMenu menu, string menuText)
        {
            var textBlock = new TextBlock { Text = menuText, Margin = new Thickness(0, 3, 5, 0) };
            var textBox = new TextBox
            {
                Text = viewModel.Title,
                Height = 20.0,
                MaxWidth = 200.0,
                Margin = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(2, 1, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderBrush = DefaultBrush
            };

            var parameters = new RenameParameters(viewModel, menu, textBox);
            var action = new InvokeCommandAction { Command = command, CommandParameter = parameters };
            var trigger = new EventTrigger { EventName = "LostFocus" };
            trigger.Actions.Add(action);
            var triggers = Interaction.GetTriggers(textBox);
            triggers.Add(trigger);

            // Add these into the page group context menu item
            var dp = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch };
            dp.Children.Add(textBlock);
            dp.Children.Add(textBox);

            // Build the context menu item
            return new MenuItem { Header = dp, IsCheckable = false, IsEnabled = true };
        }
    }
}
