// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListBox (Actipro WPF grids): a list box of tree items (a renderer: the tree is shown flat here).
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListBox : ListBox
    {
    }
}
