/*
 * Plain settable data for one grid column: header text, position, visibility, bound property name
 * and width, exposed through IColumnDefinition.
 */
using System.Windows.Controls;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;

namespace ZenteRix.Plugins.GroupedBrowser.Views.Behaviors
{
    public class BrowserGroupItemColumnDefinition : IColumnDefinition
    {
        public string Header { get; set; }
        public int Index { get; set; }
        public bool IsVisible { get; set; }
        public string Property { get; set; }
        public DataGridLength Width { get; set; }
    }
}
