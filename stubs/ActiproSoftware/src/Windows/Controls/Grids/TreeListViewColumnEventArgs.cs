// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListViewColumnEventArgs (Actipro WPF grids): the column an event is about.
using System;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListViewColumnEventArgs : EventArgs
    {
        public TreeListViewColumnEventArgs(TreeListViewColumn column)
        {
            Column = column;
        }

        public TreeListViewColumn Column { get; }
    }
}
