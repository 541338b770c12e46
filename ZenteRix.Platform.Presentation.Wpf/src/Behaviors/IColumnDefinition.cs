using System.Windows.Controls;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// A column of a data grid whose columns are built from definitions (header, bound property, place, width, shown).
    /// </summary>
    public interface IColumnDefinition
    {
        string Header { get; set; }

        int Index { get; set; }

        bool IsVisible { get; set; }

        string Property { get; set; }

        DataGridLength Width { get; set; }
    }
}
