using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Session Summary tree list box item adapter.
    /// </summary>
    /// <seealso cref="TreeListBoxItemAdapter" />
    internal class DataSourceSessionSummariesTreeListBoxItemAdapter : TreeListBoxItemAdapter
    {
        /// <summary>
        /// Initializes a data object that is used to transfer this adapter's items via drag and drop.
        /// </summary>
        /// <param name="sourceControl">The control the drag starts from.</param>
        /// <param name="dataObject">The data object.</param>
        /// <param name="items">The dragged items.</param>
        /// <returns>The allowed drag and drop effects.</returns>
        public override DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, System.Collections.Generic.IEnumerable<object> items)
        {
            // Items that are not session summaries are dropped, so the drop target only ever
            // receives DataSourceSessionSummaryViewModel items, possibly an empty list.
            var adapteredItems = items.Where(s => s is DataSourceSessionSummaryViewModel)
                .Cast<DataSourceSessionSummaryViewModel>().ToList();
            // The data object passed in is replaced, so the list is stored in a fresh object keyed
            // by its own type.
            dataObject = new DataObject();
            dataObject.SetData(adapteredItems);
            // DoDragDrop blocks until the drop ends, so the drag has already finished when this
            // method returns.
            DragDrop.DoDragDrop(sourceControl, dataObject, DragDropEffects.Move | DragDropEffects.Copy);
            
            return DragDropEffects.All;
        }
    }
}
