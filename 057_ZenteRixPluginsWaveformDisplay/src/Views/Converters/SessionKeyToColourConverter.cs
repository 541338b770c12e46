/*
 * Turns a CompositeSessionKey into a brush in the colour of the matching session in the bound
 * legend's columns. Because the converter derives from DependencyObject, LegendViewModel can be
 * set by binding.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Converters
{
    using ActiproSoftware.Windows.Extensions;
    using System.Globalization;
    using System.Windows.Media;
    using ZenteRix.Plugins.WaveformDisplay.ViewModels;
    using SELNEVO.Core;

    internal class SessionKeyToColourConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty LegendViewModelProperty = DependencyProperty.Register(nameof(LegendViewModel), 
            typeof(LegendViewModel), typeof(SessionKeyToColourConverter), new PropertyMetadata(default(LegendViewModel)));

        public LegendViewModel LegendViewModel
        {
            get => (LegendViewModel)GetValue(LegendViewModelProperty);
            set => SetValue(LegendViewModelProperty, value);
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sessionKey = value as CompositeSessionKey?;
            // With no legend bound, or with a value that is not a CompositeSessionKey, the result
            // is null.
            if (LegendViewModel == null || ! sessionKey.HasValue)
                return null;

            // Since sessionKey has a value, a column matches only when its session, model and key
            // are all non-null and the key equals sessionKey. The first matching column wins.
            var column = LegendViewModel.Columns.FirstOrDefault(s => { var k = s.Session?.Model?.Key; return k.HasValue != sessionKey.HasValue ? false : k.HasValue ? k.GetValueOrDefault() == sessionKey.GetValueOrDefault() : true; });
            // When no column matches, the result is null.
            return column?.Session.Color.ToSolidColorBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
