using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Commands;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Converters
{
    /// <summary>
    /// Value converter that can be used as a replacement for DelegateCommand which
    ///   passes the relative mouse position as a parameter to the command.
    /// This converter expects the UI element to have focus (and capture the mouse)
    ///   when the command is fired since the relative position is retrieved
    ///   via <see cref="Mouse.GetPosition(IInputElement)"/>.
    /// </summary>
    internal sealed class MousePositionCommandConverter : OneWayValueConverterBase
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the bound value is not a DelegateCommand of nullable Point.
            DelegateCommand<Point?> command = (DelegateCommand<Point?>)value;
            // Only a boxed Thickness parameter gives an offset; a Thickness of 10,5 turns a mouse
            // point of 30,20 into 20,15.
            Thickness? offset = parameter as Thickness?;

            // Function to retrieve relative mouse position from given element
            Func<IInputElement, Point> getPosition = offset.HasValue
                ? (IInputElement e) =>
                {
                    // Normalize mouse position
                    Point position = Mouse.GetPosition(e);
                    return new Point(position.X - offset.Value.Left, position.Y - offset.Value.Top);
                }
                : Mouse.GetPosition;

            // The mouse position is read when the command is invoked, not when the binding
            // converts, so it follows the element passed at call time.
            return new DelegateCommand<IInputElement>(
                e => command.Execute(getPosition(e)),
                e => command.CanExecute(getPosition(e)));
        }
    }
}
