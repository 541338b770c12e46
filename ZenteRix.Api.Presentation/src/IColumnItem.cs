using System.Windows.Data;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A column of a grid as a view model describes it: its name, header, cell binding, width, place and visibility.
    /// </summary>
    public interface IColumnItem
    {
        string Name { get; }

        string Header { get; }

        /// <summary>
        /// The binding of the column's cells to a row's value.
        /// </summary>
        Binding Binding { get; }

        double Width { get; set; }

        int DisplayIndex { get; set; }

        bool IsVisible { get; set; }

        bool IsSortable { get; }

        /// <summary>
        /// The column stays in place at the grid's start.
        /// </summary>
        bool IsPinnedColumn { get; }

        /// <summary>
        /// The column shows a colour.
        /// </summary>
        bool IsColorColumn { get; }

        /// <summary>
        /// The column shows the row's data source.
        /// </summary>
        bool IsDataSourceColumn { get; }

        /// <summary>
        /// The column shows the row's state.
        /// </summary>
        bool IsStateColumn { get; }
    }
}
