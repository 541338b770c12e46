// Stand-in for ActiproSoftware.Windows.Controls.Grids.ColumnSortDirection (Actipro WPF grids): the sort arrow a column header shows.
namespace ActiproSoftware.Windows.Controls.Grids
{
    public enum ColumnSortDirection
    {
        Ascending,
        Descending
    }
}
