/*
 * Builds a context menu item with a label and a colour-picker combo box for a page. The combo box
 * lists Constants.SolidBrushes, draws each item as a 16 by 16 rectangle filled with that item, and
 * starts on the view model's current tab colour. A SelectionChanged trigger invokes the given
 * command with a ChangeColourParameters holding the view model, menu and combo box, so the command
 * reads the chosen value from the combo box itself.
 */
using ZenteRix.Api.Presentation.Pages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ZenteRix.Platform.Presentation.Wpf;
using Microsoft.Xaml.Behaviors;
using EventTrigger = Microsoft.Xaml.Behaviors.EventTrigger;

namespace ZenteRix.Host.Docking
{
    internal static class ContextMenuItemComboBoxFactory
    {
        /// <summary>
        /// A new brush is created on each read, so no two callers share an instance.
        /// </summary>
        public static Brush DefaultBrush { get { return new SolidColorBrush(Color.FromRgb(80, 80, 82)); } }
        public static Brush ErrorBrush { get { return Brushes.Red; } }

        public static MenuItem Create(IPageViewModel viewModel, ICommand command, ContextMenu menu, string menuText)
        {
            var textBlock = new TextBlock { Text = menuText, Margin = new Thickness(0, 3, 5, 0) };

            var rectFactory = new FrameworkElementFactory(typeof(Rectangle));
            // An empty Binding binds Fill to the data context itself, which for each item is the
            // brush from the items source.
            rectFactory.SetValue(Shape.FillProperty, new Binding());
            rectFactory.SetValue(FrameworkElement.HeightProperty, 16.0);
            rectFactory.SetValue(FrameworkElement.WidthProperty, 16.0);
            rectFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);

            var template = new DataTemplate { VisualTree = rectFactory };

            // Items are matched by each brush's Color property, which lets SelectedValue be set
            // from a Color rather than from a brush instance.
            var comboBox = new ComboBox
            {
                ItemsSource = Constants.SolidBrushes,
                SelectedValuePath = "Color",
                ItemTemplate = template,

                Height = 20.0,
                MaxWidth = 200.0,
                Margin = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(2, 1, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderBrush = DefaultBrush,
                SelectedValue = viewModel.TabColour.ToSolidColorBrush().Color
            };

            var parameters = new ChangeColourParameters(viewModel, menu, comboBox);
            var action = new InvokeCommandAction { Command = command, CommandParameter = parameters };
            var trigger = new EventTrigger { EventName = "SelectionChanged" };
            trigger.Actions.Add(action);

            var triggers = Interaction.GetTriggers(comboBox);
            triggers.Add(trigger);

            // Add these into the display context menu item
            var dp = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch };
            dp.Children.Add(textBlock);
            dp.Children.Add(comboBox);

            // Build the context menu item
            return new MenuItem { Header = dp, IsCheckable = false, IsEnabled = true };
        }
    }
}
