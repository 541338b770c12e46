/*
 * Returns true when a TreeViewItem is the last container of its parent ItemsControl; for example,
 * index 2 of 3 items gives true. ConvertBack always returns false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    public sealed class TreeViewLineConverter : IValueConverter
    {
        #region

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of any other type makes this cast throw.
            var x = (TreeViewItem)value;
            var ic = ItemsControl.ItemsControlFromItemContainer(x);

            // An item with no parent ItemsControl gives false.
            return x != null && ic != null && (ic.ItemContainerGenerator.IndexFromContainer(x) == ic.Items.Count - 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }

        #endregion
    }
}
