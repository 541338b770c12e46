using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// Shared presentation values: <see cref="SolidBrushes"/> is the palette offered where the user picks a
    /// colour (a page tab's colour), WPF's named brushes in their declared order.
    /// </summary>
    public static class Constants
    {
        public static IReadOnlyList<SolidColorBrush> SolidBrushes { get; } =
            typeof(Brushes).GetProperties(BindingFlags.Public | BindingFlags.Static)
                           .Select(p => (SolidColorBrush)p.GetValue(null))
                           .ToList();
    }
}
