// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListBoxItemAdapter (Actipro WPF grids): how a tree list box's items are dragged.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListBoxItemAdapter
    {
        /// <summary>
        /// Puts the dragged items in the data object (as a list of the items) and gives the drag effects allowed.
        /// </summary>
        public virtual DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, IEnumerable<object> items)
        {
            dataObject.SetData(items.ToList());
            return DragDropEffects.Copy | DragDropEffects.Move;
        }
    }
}
