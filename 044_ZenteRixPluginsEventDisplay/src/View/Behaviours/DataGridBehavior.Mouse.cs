using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Plugins.EventDisplay.Interfaces;

namespace ZenteRix.Plugins.EventDisplay.View.Behaviours
{
    public partial class DataGridBehavior
    {
        /// <summary>
        /// A left click on a row hands the row's event to PauseAndNotifyDataPointChanged, whose
        /// binding moves the timebase to that event; a click outside the rows changes nothing.
        /// </summary>
        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow row
                && row.Item is IEventDataItemViewModel eventDataItem)
            {
                PauseAndNotifyDataPointChanged = eventDataItem;
            }
        }
    }
}
