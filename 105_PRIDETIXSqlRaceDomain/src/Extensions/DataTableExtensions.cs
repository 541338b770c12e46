/*
 * Adds DataTable columns from name and type-name pairs. Each type name is resolved with
 * Type.GetType, so it must be a name that method can find, such as System.Int32 or an
 * assembly-qualified name.
 */
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class DataTableExtensions
    {
        internal static void AddColumns(this DataTable dataTable, IList<ColumnNameType> columnNameTypes)
        {
            foreach (var columnNameType in columnNameTypes)
            {
                // Columns are added in list order. A name already in the table makes the column
                // collection throw DuplicateNameException.
                dataTable.Columns.Add(new DataColumn(columnNameType.Name) { DataType = Type.GetType(columnNameType.Type) });
            }
        }

        internal static void AddColumn(this DataTable dataTable, ColumnNameType columnNameType)
        {
            dataTable.Columns.Add(new DataColumn(columnNameType.Name) { DataType = Type.GetType(columnNameType.Type) });
        }
    }
}
