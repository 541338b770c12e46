// Stand-in for ActiproSoftware.Windows.Controls.DataGrid.ThemedDataGrid (Actipro DataGrid.Contrib.Wpf): the WPF data grid in the application's theme.
namespace ActiproSoftware.Windows.Controls.DataGrid
{
    public class ThemedDataGrid : System.Windows.Controls.DataGrid
    {
    }
}
