/*
 * Converts in both directions between the program's Position values and the docking library's Side
 * values for WPF bindings. Left, Top and Right map to their namesakes, and any other value, Bottom
 * included, maps to Bottom. A null or differently typed value makes the unboxing cast throw.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls;
using ZenteRix.Api;

namespace ZenteRix.Host.Docking
{
    public sealed class ToolItemDockSideConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Position) value switch
            {
                Position.Left => Side.Left,
                Position.Top => Side.Top,
                Position.Right => Side.Right,
                _ => Side.Bottom
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Side) value switch
            {
                Side.Left => Position.Left,
                Side.Top => Position.Top,
                Side.Right => Position.Right,
                _ => Position.Bottom
            };
        }
    }
}
