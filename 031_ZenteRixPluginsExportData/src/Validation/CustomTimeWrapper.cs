/*
 * Dependency object holding one TimeSpan, zero by default, for validation rules to compare
 * against.
 */
using System;
using System.Windows;

namespace ZenteRix.Plugins.ExportData.Validation
{
    internal class CustomTimeWrapper : DependencyObject
    {
        /// <summary>
        /// Registered under the name "Time", which bindings use, although the field is named
        /// StartProperty.
        /// </summary>
        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register("Time", typeof(TimeSpan), typeof(CustomTimeWrapper),
                                        new FrameworkPropertyMetadata(new TimeSpan()));

        internal TimeSpan Time
        {
            get { return (TimeSpan)GetValue(StartProperty); }
            set { SetValue(StartProperty, value); }
        }
    }
}
