/*
 * Chooses the data template for each Go To marker list item by its view-model type: separator, lap
 * marker or general marker, each template supplied through a property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

namespace ZenteRix.Plugins.GoTo.Views
{
    internal class MarkerTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LapMarkerDataTemplate { get; set; }
        public DataTemplate MarkerDataTemplate { get; set; }
        public DataTemplate SeparatorDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Patterns are tried from top to bottom, so a type that matches more than one case
            // gets the first, and null or any other type throws.
            return item switch
            {
                GotoSeparatorMarkerItemViewModel => SeparatorDataTemplate,
                GotToLapMarkerItemViewModel => LapMarkerDataTemplate,
                GoToMarkerItemViewModel => MarkerDataTemplate,
                _ => throw new ArgumentOutOfRangeException(nameof(item), item, $"The item of type '{item?.GetType()}' is not supported by this template selector."),
            };
        }
    }
}
