// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListViewItem (Actipro WPF grids): the container of an item of a tree list view.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListViewItem : ListBoxItem
    {
    }
}
