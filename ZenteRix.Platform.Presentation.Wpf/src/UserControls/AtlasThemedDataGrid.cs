using ActiproSoftware.Windows.Controls.DataGrid;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls
{
    /// <summary>
    /// The program's data grid: Actipro's themed data grid, so that grids in the displays follow the
    /// application's theme.
    /// </summary>
    public class AtlasThemedDataGrid : ThemedDataGrid
    {
    }
}
