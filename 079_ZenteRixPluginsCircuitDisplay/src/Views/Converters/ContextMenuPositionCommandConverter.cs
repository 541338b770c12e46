using ZenteRix.Api.Presentation.Commands;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Converters
{
    /// <summary>
    /// Value converter that can be used as a replacement for DelegateCommand which
    ///   passes the relative position (of the ContextMenu) as
    ///   a parameter to the command.
    /// </summary>
    internal sealed class ContextMenuPositionCommandConverter : OneWayValueConverterBase
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the bound value is not a DelegateCommand of nullable Point.
            DelegateCommand<Point?> command = (DelegateCommand<Point?>)value;
            // Only a boxed Thickness parameter gives an offset; any other parameter is ignored.
            Thickness? offset = parameter as Thickness?;

            // Function to retrieve relative position from given ContextMenu
            Func<ContextMenu, Point> getPosition = offset.HasValue
                ? (ContextMenu e) =>
                {
                    // Normalize the position
                    Point position = e.TranslatePoint(new Point(), e.PlacementTarget);
                    // Subtracting the Left and Top offsets moves the menu's position, relative to
                    // its placement target, into the offset content's coordinates.
                    return new Point(position.X - offset.Value.Left, position.Y - offset.Value.Top);
                }
                : (ContextMenu e) => e.TranslatePoint(new Point(), e.PlacementTarget);

            // The wrapper expects the ContextMenu as its parameter, and the position is worked out
            // again on every Execute and CanExecute call.
            return new DelegateCommand<ContextMenu>(
                e => command.Execute(getPosition(e)),
                e => command.CanExecute(getPosition(e)));
        }
    }
}
