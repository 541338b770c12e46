/*
 * Chooses a filter item's template by its group name.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Filter;

namespace ZenteRix.Plugins.SessionBrowser.Views.TemplateSelectors
{
    class FilterItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }

        public DataTemplate TimestampTemplate { get; set; }

        public DataTemplate LapTimeFilterItemTemplate { get; set; }

        public DataTemplate StateTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var filterItem = item as FilterItem;

            if(filterItem == null)
            {
                return null;
            }
            
            // Names match exactly and are case-sensitive. StartTime and EndTime share the
            // timestamp template. A null or unknown name falls to the default. A null item, or one
            // that is not a FilterItem, gets no template.
            switch (filterItem.GroupName)
            {
                case "StartTime":
                case "EndTime":
                    return this.TimestampTemplate;
                case "State":
                    return this.StateTemplate;
                default:
                    return this.DefaultTemplate;
            }
        }
    }
}
