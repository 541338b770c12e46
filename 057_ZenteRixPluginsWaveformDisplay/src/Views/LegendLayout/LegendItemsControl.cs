/*
 * An ItemsControl that adds one dependency property holding a ColumnWidthProvider, null by
 * default, so a shared provider can be set or bound in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    /// <summary>
    /// Currently used as the ItemsControl for a ColumnedWrapPanel.
    /// </summary>
    public class LegendItemsControl : ItemsControl
    {
        /// <summary>
        /// Registered without a change callback, so setting it only stores the value.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProviderProperty =
            DependencyProperty.Register(
                nameof(ColumnWidthProvider),
                typeof(ColumnWidthProvider),
                typeof(LegendItemsControl),
                new PropertyMetadata(null));

        public ColumnWidthProvider ColumnWidthProvider
        {
            get => (ColumnWidthProvider)GetValue(ColumnWidthProviderProperty);
            set => SetValue(ColumnWidthProviderProperty, value);
        }
    }
}
